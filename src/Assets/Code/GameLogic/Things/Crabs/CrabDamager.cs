/*
 * Keeps a list of ActiveThings overlapping a crab's trigger, which claw attacks read. Start
 * registers this component as the crab's Damager. Trigger enter and exit add and remove the
 * ActiveThing on the other collider's rigidbody and skip the crab's own body. The Contains check
 * stops a thing with several colliders from being added twice.
 */
using UnityEngine;

using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things.Crabs;

using System.Collections.Generic;

namespace Assets.Code.GameLogic.Things.Crabs
{
    public class CrabDamager : MonoBehaviour
    {
        public Crab c;
        public List<ActiveThing> thingsIn = new List<ActiveThing>(10);
        // Use this for initialization
        void Start()
        {
            this.c.Damager = this;
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.attachedRigidbody != null && other.attachedRigidbody != this.c.rigidbody)
            {
                // GetComponent returns null when the rigidbody has no ActiveThing; such an entry
                // is added once and later pruned by Claw.
                ActiveThing at = other.attachedRigidbody.GetComponent<ActiveThing>();
                if (!this.thingsIn.Contains(at))
                {
                    this.thingsIn.Add(at);
                }
            }
        }
        void OnTriggerExit(Collider other)
        {
            if (other.attachedRigidbody != null && other.attachedRigidbody != this.c.rigidbody)
            {
                ActiveThing at = other.attachedRigidbody.GetComponent<ActiveThing>();
                if (this.thingsIn.Contains(at))
                {
                    this.thingsIn.Remove(at);
                }
            }
        }
    }
}
