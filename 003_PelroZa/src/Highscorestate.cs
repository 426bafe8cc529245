/*
 * Lists the five high score screen states, including the buy screen.
 */
namespace PelroZa {
    enum Highscorestate
    {
        Menu,
        SurvivalOffline,
        SurvivalOnline,
        Story,
        DisplayBuyScreen
    }
}
