/*
 * Carries what a client needs to create its copy of a thing: ID, resource path, position, rotation
 * and scale. The server builds it from a live thing, reading the path from the thing's
 * ResourceReference. The client recreates the thing through the map's network instancing and then
 * applies the scale.
 */
using System;
using Assets.Code.Maps;
using LLNS;
using UnityEngine;
using Assets.Code.GameLogic.Things.Referencing;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class ThingInitPacket : PacketForPlayer
    {
        public ThingInitPacket()
        {

        }

        public ThingInitPacket(ActiveThing thing)
        {
            id = thing.ID;
            // Without a ResourceReference the client could not know what to load. This logs and
            // quits the application, leaving the remaining fields at their defaults.
            var res = thing.GetComponent<ResourceReference>();
            if (res == null)
            {
                Debug.LogError("Missing ResourceReference on: " + thing.name);
                Application.Quit();
                return;
            }
            reference = res.path;
            position = thing.Position;
            rotation = thing.Rotation;
            scale = thing.Scale;
            // An empty path is only logged; the packet is still built.
            if (string.IsNullOrEmpty(reference))
            {
                Debug.LogError("reference is invalid: " + thing);
            }
        }

        public int id;
        public string reference;
        public Vector3 position;
        public Vector3 rotation;
        public float scale;

        protected override int GetOpCode()
        {
            return 21;
        }

        /// <summary>
        /// The write order must match deSerialize exactly: ID, path, position, rotation, scale.
        /// </summary>
        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddShort(id);
            bytestream.AddString(reference);
            bytestream.AddPosition12B(position);
            bytestream.AddPosition12B(rotation);
            bytestream.AddFloat4B(scale);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            id = bytestream.GetShort();
            reference = bytestream.GetString();
            position = bytestream.GetPosition12B();
            rotation = bytestream.GetPosition12B();
            scale = bytestream.GetFloat4B();
        }

        public override void Execute()
        {
            if (Map.Instance == null)
                throw new Exception("Map not existing");

            var go = Map.Instance.NETInstanceThing(id, reference, position, rotation);
            // Scale is set after creation because NETInstanceThing takes only position and
            // rotation.
            go.Scale = scale;
        }
    }
}
