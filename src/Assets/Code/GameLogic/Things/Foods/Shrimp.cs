/*
 * A Meat that counts its live instances and blends walk and swim animations depending on whether
 * it stands on ground. When no Player singleton exists, it also drives itself with physics forces.
 * FixedUpdate re-probes the ground with a downward raycast on about 4% of steps and pushes the
 * shrimp along its negative right axis, harder when grounded. Update reads the resulting grounded
 * flag to pick the animation.
 */
using System;
using Assets.Code.GameLogic.Things.Extensions;
using UnityEngine;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.Net;
using Assets.Code.Generic;

namespace Assets.Code.GameLogic.Things.Foods
{
    public class Shrimp : Code.Things.Foods.Meat
    {
        private Animation Animation;
        public static int Amount = 0;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Amount--;
        }

        protected override void Start()
        {
            base.Start();
            Amount++;
            Animation = GetComponent<Animation>();
        }

        private float updateTime;
        private bool  _isGrounded;

        protected override void Update()
        {
            base.Update();
            updateTime += Time.deltaTime;
            // The pass runs once the timer exceeds 0.1 but subtracts 0.2, leaving about -0.1, so
            // after the first pass the spacing is roughly 0.2 s. The dead path returns without
            // subtracting, so it stops the animation on every frame.
            if (updateTime > 0.1f)
            {
                if (Dead)
                {
                    Animation.Stop();
                    return;
                }

                // With Magnitude 1 and Scale 1, speed is 1.5 and Swim plays at 0.5 + 1.5 / 3 =
                // 1.0.
                var speed = 0.5f + Magnitude;
                Animation.Blend("Walk", _isGrounded ? 1 : 0);
                Animation.Blend("Swim", _isGrounded ? 0 : 1);
                Animation["Swim"].speed = 0.5f + speed / (3 * Scale);

                updateTime -= 0.2f;
            }
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            if (!Monosingleton<Player>.Exists)
            {
                // The integer Random.Range returns 0..99, so only 96 through 99 pass, which is
                // about 4% of physics steps. Between probes, the last grounded result is reused.
                if (UnityEngine.Random.Range(0, 100) > 95)
                {
                    RaycastHit hit;
                    // The ray is cast along -up with length 0.5 + 0.5 × Scale, which is 1 unit at
                    // Scale 1. The mask 256 selects only layer 8.
                    if (Physics.Raycast(new Ray(transform.position, transform.up * -1), out hit, (0.5f + 0.5f * Scale), 256))
                    {
                        _isGrounded = true;
                    }
                    else
                    {
                        _isGrounded = false;
                    }
                }

                if (_isGrounded)
                {
                    // VelocityChange ignores mass. Grounded shrimp move at 0.3 per step; swimming
                    // ones move at 0.1 per step and also get a torque about the world forward
                    // axis.
                    rigidbody.AddForce(transform.right * -0.3f * Assets.Code.GameLogic.UI.Settings.Gameplay.Speed,              ForceMode.VelocityChange);
                }
                else
                {
                    rigidbody.AddForce(transform.right * -0.1f * Assets.Code.GameLogic.UI.Settings.Gameplay.Speed,              ForceMode.VelocityChange);
                    rigidbody.AddTorque(Vector3.forward);
                }

            }
        }
    }
}
