/*
 * Names what a session covers; HighscoresAndGame's value 3 equals HighscoresOnly and GameOnly
 * combined.
 */
namespace Highscores2
{
    public enum SessionType
    {
        None = 0,
        HighscoresOnly = 1,
        GameOnly = 2,
        HighscoresAndGame = 3,
    }
}
