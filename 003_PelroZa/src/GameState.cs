/*
 * Declares three state enums: main menu screens, pause submenus and result screen phases.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    public enum MainMenuState { Splash, Main, Story, Survival, Instructions, Credits, Buy, Highscore}
    public enum PauseState { MainPause, Options, Exit }
    enum ResultState { PrePhase, ReallyScore, Time, MamaScore, Highscore, Ready}
}
