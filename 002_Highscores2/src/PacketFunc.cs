/*
 * Callback signature for a packet, given the local receiver, reader, sender and type byte.
 */
using Microsoft.Xna.Framework.Net;

namespace Highscores2
{
    public delegate void PacketFunc(LocalNetworkGamer player, PacketReader reader, NetworkGamer sender, byte type);
}
