/*
 * Tells the client which thing is its own fish. The client adds a PlayerController to that thing
 * and moves the main camera to it.
 */
using Assets.Code.Maps;
using LLNS;
using UnityEngine;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class SpawnResultPacket : PacketForPlayer
    {
        public int id;

        protected override int GetOpCode()
        {
            return 6;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            // Written as a short and read back with GetShort, the same width every thing packet
            // here uses for IDs.
            bytestream.AddShort(id);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            id = bytestream.GetShort();
        }

        public override void Execute()
        {
            var pc = Map.Instance.Things[id].gameObject.AddComponent<PlayerController>();    
            Camera.main.transform.position = pc.transform.position;
            UnityEngine.Debug.Log("my fishid : " + id);
       
        }
    }
}
