/*
 * Per-tick movement update for one thing. The server builds one for each active thing flagged as
 * updated. The client hands the values to the thing's NetworkInterpolator instead of setting the
 * transform.
 */
using System;
using Assets.Code.Maps;
using LLNS;
using UnityEngine;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class ThingUpdatePacket : PacketForPlayer
    {
        public ThingUpdatePacket()
        {
        }

        public ThingUpdatePacket(ActiveThing thing)
        {
            t = thing;
            id = thing.ID;
            position = thing.Position;
            rotation = thing.Rotation;
        }

        public int id;
        public Vector3 position;
        public Vector3 rotation;
        public ActiveThing t;
        protected override int GetOpCode()
        {
            return 20;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddShort(id);
            // Position and rotation use compact encoders with range arguments of 256 (1 << 8) and
            // 360. deSerialize must pass the same values, or the decoded values won't match.
            bytestream.AddPosition6B(position, 1 << 8);
            bytestream.AddPosition3B(rotation, 360);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            id = bytestream.GetShort();
            position = bytestream.GetPosition6B(1 << 8);
            rotation = bytestream.GetPosition3B(360);
        }

        public override void Execute()
        {
            if (Map.Instance == null)
                throw new Exception("Map not existing");

            Thing lthing = Map.Instance.Things[id];
            if (lthing == null)
            {
                Debug.LogError("Thing not existing " + id);
                return;
            }

            // Only things carrying a NetworkInterpolator can take updates; any other thing is
            // logged and skipped.
            var inter = lthing.GetComponent<NetworkInterpolator>();
            if (inter == null)
            {
                Debug.LogError("null interpolator : " + lthing.name);
                return;
            }
            inter.NextPosition = position;
            inter.Rotation = rotation;
        }
    }
}
