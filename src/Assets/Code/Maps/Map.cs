/*
 * Holds the scene's map data and a fixed table of 4096 things, where each thing's ID is its slot
 * index. Add and Remove handle locally created things, raising OnAdd and OnRemove and keeping
 * ActiveThings in step. NETInstanceThing places a thing at an ID the caller supplies without
 * raising OnAdd, and NETDestroyThing clears a slot by ID. Awake also runs in edit mode, so
 * Instance is set there too, but the camera singletons and the ActiveSpawns grouping are only
 * built while playing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Net;
using Assets.Code.Generic;
using Assets.Code.UI;
using Object = UnityEngine.Object;

namespace Assets.Code.Maps
{
	[ExecuteInEditMode]
	public class Map : MonoBehaviour
	{
	    public MapQuadTree Root;

	    public Light Sun;

	    public List<NPCSpawn> NpcSpawns;
		/////////////////////////////////////////////////////
		/// PROPIEDADES
		/////////////////////////////////////////////////////
		public static Map Instance { get; private set; }

		public Boolean isHosting { get; set; }

	    public event Action<Thing> OnAdd;
	    public event Action<Thing> OnRemove;

	    [SerializeField]
	    private Thing[] _things = new Thing[4096];

	    public Thing[] Things
	    {
	        get { return _things; }
	    }


	    [HideInInspector]
	    public Dictionary<LivingEntity, List<NPCSpawn>> ActiveSpawns { get; private set; }

		/////////////////////////////////////////////////////
		/// MÉTODOS
		/////////////////////////////////////////////////////
		private void Awake()
		{
			Instance = this;
		    if (Application.isPlaying)
		    {
		        InGameCamera.CreateInstance();
                UICamera.CreateInstance();

                this.ActiveSpawns = new Dictionary<LivingEntity, List<NPCSpawn>>();
		        // Spawns sharing the same fish end up in one list, in NpcSpawns order.
		        foreach (NPCSpawn spawn in NpcSpawns)
		        {
		            if (!this.ActiveSpawns.ContainsKey(spawn.fish))
		            {
		                this.ActiveSpawns.Add(spawn.fish, new List<NPCSpawn>());
		            }
		            this.ActiveSpawns[spawn.fish].Add(spawn);
		        }
            }
        }

	    public List<ActiveThing> ActiveThings = new List<ActiveThing>(); 


	    public void Add(Thing thing)
	    {
	        int firstFree = -1;
	        // A linear scan for the lowest free slot, so IDs freed by Remove are reused first.
	        for (int i = 0; i < _things.Length; i++)
	        {
	            if (_things[i] == null)
	            {
	                firstFree = i;
	                break;
	            }
	        }
	        thing.ID = firstFree;
	        _things[firstFree] = thing;
            if (OnAdd != null)
	            OnAdd(thing);

            if (thing is ActiveThing)
                ActiveThings.Add(thing as ActiveThing);
        }
        public void Remove(Thing thing)
        {

            // IDs outside 0..4095 are rejected with a log, and nothing changes.
            if (_things.Length <= thing.ID || thing.ID < 0)
            {
                Debug.LogError("removing thing with wrong id: " + thing.ID);
                return;
            }

            // Handlers run before the slot is cleared, so they can still find the thing by its ID.
            if (OnRemove != null)
                OnRemove(thing);
            _things[thing.ID] = null;

            if (thing is ActiveThing)
                ActiveThings.Remove(thing as ActiveThing);
        }


        public ActiveThing NETInstanceThing(int id, string reference, Vector3 pos, Vector3 rot)
        {
            if (id < 0 || id >= _things.Length)
            {
                Debug.LogError("instancing thing with wrong id: " + id + " reference: " + reference);
                return null;
            }
            try
            {
                // Resources.Load paths omit the extension, so "a/b.prefab" becomes "a/b".
                ActiveThing thing = ((GameObject)(Instantiate(Resources.Load(reference.Replace(".prefab",string.Empty)), pos,
                    Quaternion.Euler(rot)))).GetComponent<ActiveThing>();

                thing.gameObject.AddComponent<NetworkInterpolator>();

                thing.ID = id;
                // An occupied slot is logged and then overwritten by the new thing.
                if (_things[id] != null)
                    Debug.LogError("Broken sync = "+id+ " there is " + _things[id] +" id: " + _things[id].ID+ " and replace with: " + reference);
                _things[id] = thing;
                ActiveThings.Add(thing);

                return thing;
            }
            catch (ArgumentException)
            {
                Debug.LogError("ArgumentException instancing prefab: " + reference);
            }
            return null;
        }
        public void NETDestroyThing(int id)
        {
            if (id < 0 || id >= _things.Length)
            {
                Debug.LogError("destroying thing with wrong id: " + id);
                return;
            }
            if (_things[id] != null)
            {

                // This only logs; the local player's entity is destroyed like any other thing.
                if (PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity.ID == id)
                {
                    Debug.Log("Destroying my player");
                }
                // NET_FORCEDREMOVE runs before Destroy, while the object is still alive.
                _things[id].NET_FORCEDREMOVE();
                Destroy(_things[id].gameObject);
                _things[id] = null;
            }
            else
            {
                Debug.LogError("WTF wtf");
            }
        }
    }
}
