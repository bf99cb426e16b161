/*
 * Kinds of unconnected message: plain, discovery request or discovery response.
 */
namespace FlyingWormConsole3.LiteNetLib
{
    public enum UnconnectedMessageType
    {
        Default,
        DiscoveryRequest,
        DiscoveryResponse
    }
}
