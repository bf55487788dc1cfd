/*
 * Sends a thing's new scale to clients. The server builds one each time a thing added after
 * startup raises OnScale.
 */
using System;
using Assets.Code.Maps;
using LLNS;
using UnityEngine;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class ThingScalePacket : PacketForPlayer
    {
        public int id;
        public float scale;
        public ActiveThing t;

        public ThingScalePacket()
        {
            
        }
        public ThingScalePacket(ActiveThing thing)
        {
            t = thing;
            id = thing.ID;
            scale = thing.Scale;
        }

        protected override int GetOpCode()
        {
            return 23;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddShort(id);
            // Uses the Float2B pair for both write and read, while ThingInitPacket sends the
            // initial scale with the Float4B pair.
            bytestream.AddFloat2B(scale);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            id = bytestream.GetShort();
            scale = bytestream.GetFloat2B();
        }

        public override void Execute()
        {
            if (Map.Instance == null)
                throw new Exception("Map not existing");

            // The as cast turns a thing that is not an ActiveThing into null, which is logged and
            // skipped.
            ActiveThing lthing = Map.Instance.Things[id] as ActiveThing;
            if (lthing == null)
            {
                Debug.LogError("Thing not existing " + id);
                return;
            }

            lthing.Scale = scale;
        }
    }
}
