/*
 * Contract for types that write themselves to a NetDataWriter and read themselves back from a
 * NetDataReader.
 */
using FlyingWormConsole3.LiteNetLib.Utils;

namespace FlyingWormConsole3.LiteNetLib.Utils
{
    public interface INetSerializable
    {
        void Serialize(NetDataWriter writer);
        void Desereialize(NetDataReader reader);
    }
}
