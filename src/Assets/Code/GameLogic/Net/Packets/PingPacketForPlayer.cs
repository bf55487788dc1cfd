/*
 * Server echo of a ping, used by the client to measure round-trip time from the timestamp it sent.
 */
using System;
using Assets.Code;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Generic;
using LLNS;
using UnityEngine;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class PingPacketForPlayer : PacketForPlayer
    {
        private long time;

        public PingPacketForPlayer()
        {
            
        }
        /// <summary>
        /// Copies the timestamp the client sent, so the echo carries the client's own clock value
        /// back.
        /// </summary>
        public PingPacketForPlayer(PingPacketForServer p)
        {
            time = p.time;
        }

        protected override int GetOpCode()
        {
            return 10;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddLong(time);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            time = bytestream.GetLong();
        }

        public override void Execute()
        {
            // UTC tick difference divided by ticks per millisecond; for example, 450,000 ticks
            // gives 45 ms.
            Monosingleton<Player>.Instance.Ping = (DateTime.UtcNow.Ticks - time)/TimeSpan.TicksPerMillisecond;
        }
    }
}
