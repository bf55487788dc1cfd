/*
 * Tells clients to remove a thing by ID. The server sends it when the map removes an active thing.
 */
using System;
using Assets.Code.Maps;
using LLNS;
using UnityEngine;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class ThingDestroyPacket : PacketForPlayer
    {
        public int id;

        public ThingDestroyPacket()
        {
        }

        public ThingDestroyPacket(ActiveThing thing)
        {
            id = thing.ID;
        }
        protected override int GetOpCode()
        {
            return 22;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddShort(id);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            id = bytestream.GetShort();
        }

        public override void Execute()
        {
            // Throws if no map exists. The server sends this packet only to clients that reported
            // loading finished.
            if (Map.Instance == null)
                throw new Exception("Map not existing");

            Map.Instance.NETDestroyThing(id);
        }
    }
}
