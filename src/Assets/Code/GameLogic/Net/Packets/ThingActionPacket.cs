/*
 * Sends the start or stop of an action cast by a living entity, so each client replays it on its
 * copy of that entity.
 */
using System;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.Maps;
using LLNS;
using UnityEngine;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class ThingActionPacket : PacketForPlayer
    {
        public int id;
        public ThingAction.Type a;
        public bool start;
        public ActiveThing t;

        public ThingActionPacket()
        {
            
        }
        /// <summary>
        /// The t field keeps the source entity but is not serialized. Only the ID, action type and
        /// start flag go on the wire.
        /// </summary>
        public ThingActionPacket(LivingEntity thing, ThingAction.Type a, bool start)
        {
            t = thing;
            this.id = thing.ID;
            this.a = a;
            this.start = start;
        }

        protected override int GetOpCode()
        {
            return 24;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddShort(id);
            // The action type and the start flag each take one byte, so the enum's values must fit
            // in a byte.
            bytestream.AddByte((int) a);
            bytestream.AddByte(start ? 1 : 0);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            id = bytestream.GetShort();
            a = (ThingAction.Type) bytestream.GetByte();
            start = bytestream.GetByte() == 1;
        }

        public override void Execute()
        {
            if (Map.Instance == null)
                throw new Exception("Map not existing");

            // The as cast gives null for things that are not living entities, so that case is
            // logged and skipped too.
            LivingEntity living = Map.Instance.Things[id] as LivingEntity;
            if (living == null)
            {
                Debug.LogError("Thing not existing " + id + " or is not a living enitity");
                return;
            }

            living.Cast(a, start);
        }
    }
}
