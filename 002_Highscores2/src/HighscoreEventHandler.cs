/*
 * Callback signature for highscore events, receiving the sender and a HighscoreEventArgs.
 */
namespace Highscores2
{
    public delegate void HighscoreEventHandler(object sender, HighscoreEventArgs e);

}
