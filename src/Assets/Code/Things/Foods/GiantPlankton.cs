/*
 * A Food that shares Plancton's static Amount counter. When no Player singleton exists, it drifts
 * through random pushes and spins.
 */
using System;
using Assets.Code.GameLogic.Things.Extensions;
using UnityEngine;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.Net;
using Assets.Code.Generic;

namespace Assets.Code.Things.Foods
{
    public class GiantPlankton : Food
    {        
        protected override void Awake()
        {
            base.Awake();
            // The counter is incremented in Awake, not Start, so an instance counts as soon as it
            // exists.
            Plancton.Amount++;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Plancton.Amount--;
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            if (Monosingleton<Player>.Exists)
            {
                return;
            }

            // The integer Random.Range gives 0..99, so at Speed 1 values 0..9 pass, about 10% of
            // steps. The push has a magnitude equal to Speed along forward.
            if (UnityEngine.Random.Range(0, 100) < 10f * Assets.Code.GameLogic.UI.Settings.Gameplay.Speed)
            {
                rigidbody.AddForce(transform.forward * Assets.Code.GameLogic.UI.Settings.Gameplay.Speed);
            }

            if (UnityEngine.Random.Range(0, 100) < 10f * Assets.Code.GameLogic.UI.Settings.Gameplay.Speed)
            {
                // The integer ranges exclude their maximum: x is −10..4, while y and z are −5..4.
                rigidbody.AddTorque(UnityEngine.Random.Range(-10, 5), UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(-5, 5));
            }
        }
    }
}
