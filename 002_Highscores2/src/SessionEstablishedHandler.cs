/*
 * Callback signature for a session being established, receiving a SessionEstablishedEventArgs.
 */
namespace Highscores2
{
    public delegate void SessionEstablishedHandler(object sender, SessionEstablishedEventArgs e);
}
