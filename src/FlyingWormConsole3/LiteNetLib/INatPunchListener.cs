/*
 * Callbacks for NAT introduction: one when a request arrives and one on success, each with the
 * token.
 */
using System.Net.Sockets;

namespace FlyingWormConsole3.LiteNetLib
{
    public interface INatPunchListener
    {
        void OnNatIntroductionRequest(NetEndPoint localEndPoint, NetEndPoint remoteEndPoint, string token);
        void OnNatIntroductionSuccess(NetEndPoint targetEndPoint, string token);
    }
}
