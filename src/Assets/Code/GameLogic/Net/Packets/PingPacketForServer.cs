/*
 * Ping from the client. It stamps the send time, and the server returns that time unchanged in a
 * reply.
 */
using LLNS;
using System;
namespace Assets.Code.GameLogic.Net.Packets
{
    public class PingPacketForServer : PacketForServer
    {
        public long time;

        protected override int GetOpCode()
        {
            return 11;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            // Writes the current time instead of the time field, so a sender need not set it.
            bytestream.AddLong(DateTime.UtcNow.Ticks);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            time = bytestream.GetLong();
        }

        public override void Execute(Client c)
        {
            c.AddPacket(new PingPacketForPlayer(this));
        }
    }
}
