/*
 * Three connection states: in progress, connected or disconnected.
 */
using System.Net.Sockets;

namespace FlyingWormConsole3.LiteNetLib
{
    public enum ConnectionState
    {
        InProgress,
        Connected,
        Disconnected
    }
}
