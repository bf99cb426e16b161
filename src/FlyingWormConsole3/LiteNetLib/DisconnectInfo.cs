/*
 * Groups the reason a peer disconnected, the socket error code and a reader over any extra data.
 */
using FlyingWormConsole3.LiteNetLib.Utils;

namespace FlyingWormConsole3.LiteNetLib
{
    public struct DisconnectInfo
    {
        public DisconnectReason Reason;
        public int SocketErrorCode;
        public NetDataReader AdditionalData;
    }
}
