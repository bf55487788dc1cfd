using Assets.Code.GameLogic.Things.Actions;
using LLNS;

namespace Assets.Code.GameLogic.Net.Packets
{
    /// <summary>
    /// Sent by a player to start or stop casting an action. Opcode 8 must match on both ends.
    /// </summary>
    public class CastPacket : PacketForServer
    {
        public ThingAction.Type a;
        public bool start;

        public CastPacket()
        {
        }

        public CastPacket(ThingAction.Type a, bool start)
        {
            this.a = a;
            this.start = start;
        }

        protected override int GetOpCode()
        {
            return 8;
        }

        /// <summary>
        /// The action type travels in one byte, so type values must stay within 0..255.
        /// </summary>
        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddByte((int)a);
            bytestream.AddFlag(start);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            a = (ThingAction.Type)bytestream.GetUnsignedByte();
            start = bytestream.GetBitArray()[0];
        }

        /// <summary>
        /// Ignored until this client has a fish.
        /// </summary>
        public override void Execute(Client client)
        {
            if (client.Fish != null)
                client.Fish.Cast(a, start);
        }
    }
}
