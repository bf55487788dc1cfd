/*
 * A plankton food that counts its live instances. A touching LivingEntity with EatsPlancton gains
 * Experience, and the cloud shrinks by the amount eaten. Its particle emission follows its size.
 */
using Assets.Code.GameLogic.Things.Extensions;
using UnityEngine;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.Net;
using Assets.Code.Generic;

namespace Assets.Code.Things.Foods
{
    public class Plancton : Food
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
            var thing = other.attachedRigidbody == null ? null : other.attachedRigidbody.GetComponent<LivingEntity>();
            if (thing != null && thing.EatsPlancton)
            {
                // The amount eaten is 0.05 + Scale × speed / 100, capped at the cloud's size. At
                // Scale 1 and speed 5, it eats 0.1 and gains about 0.033 Experience.
                var scale = Mathf.Clamp(0.05f + thing.Scale * thing.rigidbody.velocity.magnitude / 100, 0, _scale);
                thing.Experience += scale / 3;
                Scale -= scale;
            }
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

                _particleSystem = GetComponent<ParticleSystem>();
                // Both emission rate and particle lifetime are 10 × size, so a shrinking cloud
                // thins and fades faster.
                _particleSystem.emissionRate = 10 * _scale;
                _particleSystem.startLifetime = 10 * _scale;
            }
        }
    }
}
