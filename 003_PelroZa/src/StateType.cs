namespace PelroZa
{
    /// <summary>
    /// The names the states are registered under in Engine, for ChangeState and PauseState.
    /// </summary>
    static class StateType
    {
        public const string MainMenu = "MainMenu";
        public const string PlayerSelect = "PlayerSelect";
        public const string PauseMenu = "PauseMenu";
        public const string ResultScreen = "ResultScreen";
        public const string WinningScreen = "WinningScreen";
    }
}
