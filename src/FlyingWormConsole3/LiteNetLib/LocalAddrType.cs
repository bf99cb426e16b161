/*
 * Bit flags for address families; All is 3, which is IPv4 and IPv6 together.
 */
using System;

namespace FlyingWormConsole3.LiteNetLib
{
    [Flags]
    public enum LocalAddrType
    {
        IPv4 = 1,
        IPv6 = 2,
        All = 3
    }
}
