/*
 * An insect-swarm food that counts its live instances. Any LivingEntity with EatsInsects that
 * touches it grows, and the swarm shrinks by the same amount. Its particle emission rate and
 * lifetime follow its size.
 */
using Assets.Code.GameLogic.Things.Extensions;
using UnityEngine;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.Net;
using Assets.Code.Generic;

namespace Assets.Code.Things.Foods
{
    public class Insect : Food
    {
        private ParticleSystem _particleSystem;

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

        void OnTriggerEnter(Collider other)
        {
            // Colliders without a rigidbody, and bodies without a LivingEntity, are ignored.
            var thing = other.attachedRigidbody == null ? null : other.attachedRigidbody.GetComponent<LivingEntity>();
            if (thing != null && thing.EatsInsects)
            {
                // The bite is 0.1 + Scale × speed / 200, capped at the swarm's size. At Scale 1
                // and speed 10, the bite is 0.15. The setter clamps, so the swarm never drops
                // below MinSize.
                var scale = Mathf.Clamp(0.1f + thing.Scale * thing.rigidbody.velocity.magnitude / 200, 0, _scale);
                thing.Grow(scale);
                Scale -= scale;
            }
        }

        /// <summary>
        /// This empty override suppresses the base FixedUpdate entirely.
        /// </summary>
        protected override void FixedUpdate()
        {
            
        }

        public override float Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                _scale = Mathf.Clamp(value, MinSize, MaxSize);

                // The particle system is fetched on every set, so Scale works even before any
                // other setup has run.
                _particleSystem = GetComponent<ParticleSystem>();
                _particleSystem.emissionRate = 50 * _scale;
                _particleSystem.startLifetime = 0.5f * _scale;
            }
        }
    }
}
