/*
 * Lists the four buy screen states, from showing USPs to returning to the menu.
 */
namespace PelroZa
{
    public enum BuyState
    {
        ShowUSPs,
        ShowThankYou,
        ExitGame,
        GoToMenu
    }
}
