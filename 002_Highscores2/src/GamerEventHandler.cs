/*
 * Callback signature for gamer events, receiving the sender and a GamerEventArgs.
 */
namespace Highscores2
{
    public delegate void GamerEventHandler(object sender, GamerEventArgs e);
}
