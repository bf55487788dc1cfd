/*
 * Base for packets executed on the client, with no connection argument.
 */
using LLNS;

namespace Assets.Code.GameLogic.Net.Packets
{
    public abstract class PacketForPlayer : BasePacket
    {
        public abstract void Execute();
    }
}
