// Stands in for LiteNetLib inside FlyingWormConsole3: the types its fragments in src/ name; no behaviour.
namespace FlyingWormConsole3.LiteNetLib
{
    public class NetEndPoint { }
}

namespace FlyingWormConsole3.LiteNetLib.Utils
{
    public class NetDataReader { }
    public class NetDataWriter { }
}
