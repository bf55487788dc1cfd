/*
 * Handles a client's request to spawn its fish from a named resource. The request is silently
 * dropped if the client already has a fish, the reference is empty, the resource doesn't load as a
 * GameObject, or the prefab has no living entity with a registered spawn point. Otherwise the fish
 * is instantiated at a random spawn point and marked as externally controlled and a network
 * player. Its gameplay events are wired to forward event packets to this client, and the client is
 * sent the new fish's ID.
 */
using Assets.Code;
using Assets.Code.Maps;
using LLNS;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class SpawnRequestPacket : PacketForServer
    {
        private string _reference;

        public SpawnRequestPacket()
        {

        }

        public SpawnRequestPacket(string reference)
        {
            _reference = reference;
        }

        protected override int GetOpCode()
        {
            return 5;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddString(_reference);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            _reference = bytestream.GetString();
        }

        public override void Execute(Client client)
        {
            // One fish per client: once Fish is set, repeat requests are ignored.
            if (client.Fish!=null)
                return;

            // INSTANTIATE
            if (string.IsNullOrEmpty(_reference))
                return;
            // Resources.Load takes a path without extension, so a reference such as
            // "Fish/Small.prefab" becomes "Fish/Small".
            var prefabObject = Resources.Load(_reference.Replace(".prefab", string.Empty)) as GameObject;
            if (prefabObject == null)
                return;
            var livingPrefab = prefabObject.GetComponent<LivingEntity>();
            // ActiveSpawns is keyed by the prefab's own component. Only prefabs registered with at
            // least one spawn point can be spawned.
            if (livingPrefab == null || !Map.Instance.ActiveSpawns.ContainsKey(livingPrefab) || Map.Instance.ActiveSpawns[livingPrefab].Count == 0)
            {
                Debug.LogWarning("Spawn request for unavailable reference: " + _reference);
                return;
            }
            // Random.Range with int bounds excludes the maximum, so with 3 spawn points the index
            // is 0, 1 or 2.
            var pos = Map.Instance.ActiveSpawns[livingPrefab][Random.Range(0, Map.Instance.ActiveSpawns[livingPrefab].Count)].transform.position;
            var go = UnityEngine.Object.Instantiate(livingPrefab.gameObject, pos, Quaternion.identity) as GameObject;
            var living = go.GetComponent<LivingEntity>();

            living.IsContolledExternaly = true;

            // LIVING 
            living.Scale = living.MinSize;
            living.name = client.PlayerName;

            // EVENTS
            living.OnGrow += new System.Action<float>((f) =>
            {
                client.AddPacket(new EventPacket
                {
                    _event = EventPacket.Event.Grow,
                    value = f,

                });
            });
            // The other thing's ID goes into the packet so the client can look it up in its own
            // map.
            living.OnDealDamage += new System.Action<ActiveThing, float>((t, f) =>
            {
                client.AddPacket(new EventPacket
                {
                    _event = EventPacket.Event.DealDamage,
                    value = f,
                    id = t.ID

                });
            });
            living.OnTakeDamage += new System.Action<float, ActiveThing>((f, t) =>
            {
                client.AddPacket(new EventPacket
                {
                    _event = EventPacket.Event.TakeDamage,
                    value = f,
                    id = t.ID

                });
            });
            living.OnExperience += new System.Action<float>((f) =>
            {
                client.AddPacket(new EventPacket
                {
                    _event = EventPacket.Event.TakeExperience,
                    value = f
                });
            });
            // The level is sent as a float value, and the client adds 1 to it when applying the
            // event.
            living.OnLevel += new System.Action<int>((f) =>
            {
                client.AddPacket(new EventPacket
                {
                    _event = EventPacket.Event.NewLevel,
                    value = f
                });
            });
            living.OnStun += new System.Action<float>((f) =>
            {
                client.AddPacket(new EventPacket
                {
                    _event = EventPacket.Event.Stun,
                    value = f
                });
            });

            // MAP				
            living.IsNetworkPlayer = true;

            // Set after the handlers are wired; this is the check that blocks further spawn
            // requests from this client.
            client.Fish = living;

            // RESPONSE
            var response = new SpawnResultPacket();
            // The client attaches its controller to the thing with this ID in its own map.
            response.id = living.ID;
            client.AddPacket(response);
        }
    }
}
