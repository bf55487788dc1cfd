/*
 * Base for packets executed on the server, given the sending client.
 */
using LLNS;

namespace Assets.Code.GameLogic.Net.Packets
{
    public abstract class PacketForServer : BasePacket
    {
        public abstract void Execute(Client client);
    }
}
