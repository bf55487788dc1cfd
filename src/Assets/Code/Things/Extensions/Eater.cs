/*
 * Keeps a list of the ActiveThing components whose rigidbodies are inside this trigger, excluding
 * the owner's own body. Start enlarges the trigger sphere during play, and FixedUpdate refreshes
 * Main from the parent only outside play mode.
 */
using Assets.Code.Things.Extensions;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Assets.Code.Things.Extensions
{
    [ExecuteInEditMode]
    public class Eater : MonoBehaviour {

        public LivingEntity Main;
        public List<ActiveThing> thingsIn = new List<ActiveThing>(10);

        void Start () {
            if (Application.isPlaying) {
                // The radius is multiplied by 1.5 only at play time, so a radius of 1 becomes 1.5
                // without altering the edited value.
                GetComponent<SphereCollider>().radius *= 1.5f;
            }
        }

        void FixedUpdate()
        {
            if (!Application.isPlaying)
            {
                Main = GetComponentInParent<LivingEntity>();
            }
        }

        void OnTriggerEnter(Collider other)
        {
            // Colliders without a rigidbody are ignored, as is the owner's body. This check uses
            // Main, so Main must already be set.
            if (other.attachedRigidbody != null && other.attachedRigidbody != Main.rigidbody)
            {
                var thing = other.attachedRigidbody.GetComponent<ActiveThing>();
                // Contains prevents duplicates when several colliders of the same body enter the
                // trigger.
                if (!thingsIn.Contains(thing))
                {
                    thingsIn.Add(thing);
                }
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.attachedRigidbody != null && other.attachedRigidbody != Main.rigidbody)
            {
                var thing = other.attachedRigidbody.GetComponent<ActiveThing>();
                if (thingsIn.Contains(thing))
                {
                    thingsIn.Remove(thing);
                }
            }
        }
    }
}
