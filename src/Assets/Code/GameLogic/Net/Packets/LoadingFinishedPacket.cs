/*
 * Runs on the server when a client reports that it has loaded the map scene. It queues an init
 * packet for every non-null active thing, then marks the client as loaded so broadcast updates
 * start reaching it.
 */
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Maps;
using LLNS;
using UnityEngine;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class LoadingFinishedPacket : PacketForServer
    {
        protected override int GetOpCode()
        {
            return 3;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
        }

        protected override void deSerialize(ByteStream bytestream)
        {
        }

        public override void Execute(Client client)
        {
            foreach (var item in Map.Instance.ActiveThings)
            {
                if (item == null)
                    continue;

                var packet = new ThingInitPacket(item);
                client.AddPacket(packet);
            }
            // This flag is set only after the snapshot is queued. The server's broadcast loops
            // check it, so the client's broadcasts are queued after its init packets.
            client.HasLoadedMap = true;
        }
    }
}
