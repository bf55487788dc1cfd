/*
 * Tracks which visible objects are near the parent LivingEntity about three times a second,
 * reporting arrivals through Confront and departures through Miss. Awake links the component to
 * its parent entity and switches the object off when a Player singleton exists. Each tick first
 * drops at most one entry that has left the forward-shifted sphere or been destroyed. It then adds
 * every Branch-visible thing that lies within GroupRange of the entity's own position.
 */
using UnityEngine;
using Assets.Code;
using System.Collections.Generic;
using Assets.Code.GameLogic.Net;
using Assets.Code.Generic;

namespace Assets.Code.GameLogic.Things.Extensions
{
    public class ViewRadius : MonoBehaviour
    {
        /// <summary>
        /// The tick interval is 1 / UpdatePerSec, so a value of 3 gives about 0.333 seconds.
        /// </summary>
        private const float UpdatePerSec = 3;
        private float _updateTime;

        public bool         Active { get; set; }
        public LivingEntity Main;
        public List<ActiveThing> thingsIn = new List<ActiveThing>(10);

        void Awake()
        {
            Main        = GetComponentInParent<LivingEntity>();
            Main.Radius = this;
            if (Monosingleton<Player>.Exists)
            {
                gameObject.SetActive(false);
            }
            
        
        }

        void FixedUpdate()
        {
            _updateTime += Time.deltaTime;
            if (_updateTime > 1 / UpdatePerSec)
            {
                // Resetting to zero rather than subtracting discards the overshoot, so ticks are
                // never run back to back.
                _updateTime = 0;
               
                if (Main.Branch != null)
                {
                    for (var i = 0; i < thingsIn.Count; i++)
                    {
                        var thingIn = thingsIn[i];
                        if (thingIn != null)
                        {
                            // The exit sphere is centered 0.4 × GroupRange ahead of the entity.
                            // With GroupRange 10, the center sits 4 units forward, so a thing
                            // stays tracked from 6 units behind to 14 units ahead.
                            if (Vector3.Distance(thingIn.Position,
                                Main.Position + Main.Forward*Main.GroupRange*0.4f) > Main.GroupRange)
                            {
                                Main.Miss(thingIn);
                                thingsIn.Remove(thingIn);
                                // Removing while indexing forward would skip the next entry, so
                                // the loop stops after one removal. Any other departures are
                                // handled on later ticks.
                                break;
                            }
                        }
                        else
                        {
                            // Destroyed entries are dropped without calling Miss, one per tick.
                            thingsIn.Remove(null);
                            break;
                        }
                    }

                    foreach (var thing in Main.Branch.ObjectsVisible)
                    {
                        // Entry is measured from the entity itself, not from the shifted exit
                        // center. Contains keeps an entry from being added twice, so Confront
                        // fires once per stay in the list.
                        if (thing != null && thing != Main && 
                            Vector3.Distance(thing.Position, Main.Position) < Main.GroupRange && !thingsIn.Contains(thing))
                        {
                            thingsIn.Add(thing);
                            Main.Confront(thing);
                        }
                    }
                }
            }
        }
        
        void OnDrawGizmos()
        {
            if (Main != null)
            {
                // Draws the exit sphere around the transform, matching the offset that FixedUpdate
                // uses for departures.
                Gizmos.DrawWireSphere(transform.position + transform.forward*Main.GroupRange*0.4f, Main.GroupRange);
            }
        }
    }
}
