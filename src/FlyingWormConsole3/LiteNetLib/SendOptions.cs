/*
 * Delivery modes for sent data, from unreliable to reliable and ordered.
 */
using System.Net.Sockets;

namespace FlyingWormConsole3.LiteNetLib
{
    public enum SendOptions
    {
        Unreliable,
        ReliableUnordered,
        Sequenced,
        ReliableOrdered
    }
}
