/*
 * A food item that, when no Player singleton exists, hangs from a breakable spring joint added in
 * Awake. It keeps a count of live instances in Amount and rescales its joint anchor along with its
 * size.
 */
using Assets.Code.GameLogic.Things.Extensions;
using UnityEngine;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.Net;
using Assets.Code.Generic;

namespace Assets.Code.GameLogic.Things.Foods
{
    public class Bumph : Code.Things.Food
    {
        private SpringJoint joint;

        protected override void Awake()
        {
            base.Awake();

            // The joint exists only in this case, and the Scale setter repeats the same check
            // before it touches the joint.
            if (!Monosingleton<Player>.Exists)
            {
                joint = gameObject.AddComponent<SpringJoint>();
                joint.spring = 200;
                joint.damper = 1;
                joint.minDistance = 0.01f;
                joint.maxDistance = 0.1f;
                // The joint breaks under a force or torque above 12.
                joint.breakForce = 12;
                joint.breakTorque = 12;
                joint.anchor = new Vector3(0, 0, -1.261f);
            }
        }
        
        /// <summary>
        /// Incremented in Start and decremented in OnDestroy, so it counts Bumph instances that
        /// have started and are not yet destroyed.
        /// </summary>
        public static int Amount = 0;
        protected override void Start()
        {
            base.Start();
            Amount++;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Amount--;
        }

        public override float Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                // The size is clamped to MinSize..MaxSize and applied uniformly on all three axes.
                _scale = Mathf.Clamp(value, MinSize, MaxSize);
                transform.localScale = Vector3.one * _scale;

                if (!Monosingleton<Player>.Exists)
                {
                    // The anchor scales with size so it keeps the same relative spot; for example,
                    // a scale of 2 puts it at z = -2.522.
                    joint.anchor = new Vector3(0, 0, -1.261f) * _scale;
                }
            }
        }
    }
}
