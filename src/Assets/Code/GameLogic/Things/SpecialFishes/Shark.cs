/*
 * Predator with its own obstacle avoidance, wandering and prey choice. Per-call chances scale with
 * Gameplay.Speed, and none of these overrides call the base version.
 */
using UnityEngine;
using Assets.Code;
using Assets.Code.Things;
using Assets.Code.Generic;
using System;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.UI.Settings;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Shark : Predator
    {
        protected override void DodgeObtacle()
        {
            RaycastHit hit;
            // There is a 70% × Speed chance per call. The ray runs along Forward, jittered up to
            // one unit per axis, against layer 8 only, with length 2.5 * Scale + 1 + Magnitude,
            // e.g. 7 units at Scale 2 and Magnitude 1.
            if (UnityEngine.Random.Range(0f, 100f) < 70f * Gameplay.Speed)
                if (Physics.Raycast(new Ray(Position, Forward + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))), out hit, 2.5f * Scale + 1 + Magnitude, 1 << 8))
                {
                    var normal = hit.normal;

                    // Two turns, each capped at 10 × Speed degrees, toward facing the hit normal:
                    // first with world up and then with down as the up reference.
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.up), 10f * Gameplay.Speed);
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.down), 10f * Gameplay.Speed);
                }
        }

        protected override void RandomMovement(float ACTION = 1)
        {
            if (UnityEngine.Random.Range(0f, 100f) < 10 * Gameplay.Speed)
                IsSwimming = true;

            if (UnityEngine.Random.Range(0f, 100f) < 10 * Gameplay.Speed)
            {
                var r = TargetRotation.eulerAngles;
                // Pitch and yaw are jittered by up to 15 degrees and mixed toward facing Home by
                // 0.1 - RoamStrenght, which Quaternion.Lerp clamps to 0..1. The result is then
                // applied halfway from the current target rotation.
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Lerp(Quaternion.Euler(new Vector3(r.x + UnityEngine.Random.Range(-15f, 15f), r.y + UnityEngine.Random.Range(-15f, 15f), r.z)),
                    Quaternion.LookRotation(Home - Position), 0.1f - RoamStrenght), 0.5f);

            }
            if (IsSwimming)
                if (UnityEngine.Random.Range(0f, 100f) < 5 * Gameplay.Speed)
                {
                    IsSwimming = false;
                }

        }

        protected override void FindTargetToEat()
        {
            if (Radius != null)
                for (int i = 0; i < Radius.thingsIn.Count; i++)
                {
                    var t = Radius.thingsIn[i];
                    // The size threshold is absolute, not relative to the shark. The last such
                    // Fish in Radius wins, and an earlier target is kept when none is found.
                    if (t.Scale > 1.1f)
                        if (t is Fish)
                        {
                            TargetToEat = t;
                        }
                }

        }
    }
}
