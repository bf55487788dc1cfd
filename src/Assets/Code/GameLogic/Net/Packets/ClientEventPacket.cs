using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.Maps;
using LLNS;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class ClientEventPacket : PacketForServer
    {
        public ThingAction.Type a;
        public int id;

        public ClientEventPacket()
        {
        }

        public ClientEventPacket(ThingAction.Type a, int id)
        {
            this.a = a;
            this.id = id;
        }

        protected override int GetOpCode()
        {
            return 9;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            // The id goes out as a short, so thing ids outside the short range do not survive the
            // trip.
            bytestream.AddByte((int)a);
            bytestream.AddShort(id);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            a = (ThingAction.Type)bytestream.GetUnsignedByte();
            id = bytestream.GetShort();
        }

        /// <summary>
        /// Eat tries to eat the thing; any other type tries to damage it. The as-cast gives null
        /// when that id's thing is not an ActiveThing.
        /// </summary>
        public override void Execute(Client client)
        {
            if (client.Fish == null)
                return;

            var thing = Map.Instance.Things[id] as ActiveThing;
            if (a == ThingAction.Type.Eat)
                client.Fish.AttepmtToEat(thing);
            else
                client.Fish.AttepmtToDamage(thing);
        }
    }
}
