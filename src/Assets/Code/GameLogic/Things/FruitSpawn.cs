/*
 * Grows fruit on a plant. When the slot is empty, it waits respawnDelay seconds, then instantiates
 * PrefabFruit at minimum size and hangs it on a spring joint. After that it enlarges the fruit
 * each physics step up to MaxSize. A joint break clears the slot, which restarts the countdown.
 * The component disables itself in Start when a Player singleton exists.
 */
using UnityEngine;
using Assets.Code.Things;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.Net;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Things.Foods;
using Settings = Assets.Code.GameLogic.UI.Settings;

namespace Assets.Code.GameLogic.Things
{
    [RequireComponent(typeof (Rigidbody))]
    public class FruitSpawn : MonoBehaviour
    {
        public Fruit PrefabFruit;
        private SpringJoint joint;
        private float GrowRate = 1;

        [SerializeField] private Fruit Current;
        [SerializeField] private float _delay;
        [SerializeField] private float respawnDelay = 30;
        
        /// <summary>
        /// This flag makes the countdown reset only once per empty period, not on every step.
        /// </summary>
        private bool spawning;

        void Start()
        {
            if (Monosingleton<Player>.Exists)
            {
                enabled = false;
            }
        }

        private void CreateJoint()
        {
            joint = gameObject.AddComponent<SpringJoint>();
            joint.spring = 200;
            joint.damper = 1;
            joint.minDistance = 0.05f;
            joint.maxDistance = 0.1f;
            // A breakForce of 1 lets the fruit tear off under a very small pull.
            joint.breakForce = 1;
            joint.breakTorque = 1;
        }

        void FixedUpdate()
        {
            if (Current == null)
            {
                if (!spawning)
                {
                    spawning = true;
                    // Current also reads as null once the fruit object is destroyed, so eating a
                    // fruit restarts the countdown too.
                    _delay = respawnDelay;                    
                }

                _delay -= Time.fixedDeltaTime;
                if (_delay <= 0)
                {
                    // Unity removes a joint after it breaks, so a fresh joint is created lazily
                    // before each spawn that needs one.
                    if (joint == null)
                    {
                        CreateJoint();
                    }

                    Current = (Instantiate(PrefabFruit.gameObject, transform.position + joint.anchor, Quaternion.identity) as GameObject).GetComponent<Fruit>();
                    Current.Scale = PrefabFruit.MinSize;
                    joint.connectedBody = Current.rigidbody;
                    spawning = false;
                }
            }
            else
            {
                if (Current.Scale < Current.MaxSize)
                {
                    // Growth is 0.001 × GrowRate × Speed per step. Growing by 1 unit at GrowRate 1
                    // and Speed 1 takes 1000 steps, which is 20 s at Unity's default 0.02 s step.
                    Current.Scale += 0.001f * GrowRate * Settings.Gameplay.Speed;
                }
            }
        }

        /// <summary>
        /// Unity calls this when a joint on this object breaks; clearing Current starts the respawn
        /// wait.
        /// </summary>
        void OnJointBreak(float breakForce)
        {
            Current = null;
        }
    }
}
