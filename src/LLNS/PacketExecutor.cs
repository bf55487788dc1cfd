/*
 * Receiver of decoded packets: ConnectionHandler.Execute calls ExecutePacket, which passes each
 * packet on to the subclass.
 */
namespace LLNS
{
    public abstract class PacketExecutor
    {
        protected abstract void aExecutePacket(BasePacket packet);

        public void ExecutePacket(BasePacket packet)
        {
            aExecutePacket(packet);
        }
    }
}
