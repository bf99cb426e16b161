/*
 * Reasons a peer connection ended. They cover socket errors, connections that failed or timed out,
 * and closes started by either side. Reason is the first value, so a default DisconnectInfo reads
 * as SocketReceiveError.
 */
using System.Net.Sockets;

namespace FlyingWormConsole3.LiteNetLib
{
    /// <summary>
    /// Specifies the reason for peer's disconnection.
    /// </summary>
    public enum DisconnectReason
    {
        /// <summary>
        /// Failure while receiving on the socket.
        /// </summary>
        SocketReceiveError,

        /// <summary>
        /// Cannot establish initial connection to peer.
        /// </summary>
        ConnectionFailed,

        /// <summary>
        /// Established connection has fallen.
        /// </summary>
        Timeout,

        /// <summary>
        /// Failure while sending on the socket.
        /// </summary>
        SocketSendError,

        /// <summary>
        /// Connection was successfully gracefully closed by remote peer.
        /// </summary>
        RemoteConnectionClose,

        /// <summary>
        /// <see cref="NetPeer.Disconnect()"/> or <see cref="NetManager.DisconnectPeer(NetPeer)"/> was called.
        /// </summary>
        DisconnectPeerCalled
    }
}
