/*
 * Fish that hunts by diving. EatTarget alternates between dropping deep and a sprinting rush up at
 * a point two units above the target, and falls back to its own random wandering when it has no
 * target.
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

namespace Assets.Code.Things.SpecialFishes
{
    public class Flyfish : Fish
    {
        public enum eatState
        {
            Positioning,
            Cathing
        }
        /// <summary>
        /// Starts at Positioning and is not reset when a target is dropped, so the next hunt
        /// resumes in whichever phase was last set.
        /// </summary>
        eatState EatState;

        protected override void EatTarget()
        {

            if (TargetToEat != null)
            {
                var dir = TargetToEat.Position + Vector3.up*2 - Position;
                var dist = dir.magnitude;
                switch (EatState)
                {
                    case eatState.Positioning:
                    {
                        IsSwimming = true;
                        if (Position.y > 20)
                            rigidbody.velocity *= 0.98f;

                        // Below 10, it faces away from the aim point and downward to gain depth;
                        // below -10, it switches to Cathing.
                        if (Position.y < 10)
                            TargetRotation = Quaternion.LookRotation(-dir + Vector3.down, Vector3.up);


                        if (Position.y < -10)
                          EatState = eatState.Cathing;
                            
                        break;
                    }

                    case eatState.Cathing:
                    {
                        RaycastHit hit;
                        // There is a 10% chance per call to check line of sight on layer 8 only,
                        // and a blocked line gives up the target.
                        if (UnityEngine.Random.Range(0, 100) > 90f && Physics.Raycast(new Ray(Position, dir.normalized), out hit, dist, 1 << 8))
                        {
                            TargetToEat = null;
                            break;
                        }
                        
                        IsSwimming = true;

                        // It rushes only while below 10; at 10 or higher it returns to
                        // Positioning, so the two phases cycle until the target is lost.
                        if (Position.y < 10)
                        {
                            TargetRotation = Quaternion.LookRotation(dir, Vector3.up);
                            IsSprinting = true;
                        }
                        else
                            EatState = eatState.Positioning;

                        // There is also a 0.5% chance per call of giving up regardless.
                        if (UnityEngine.Random.Range(0f, 100f) > 99.5f)
                        {
                            IsSprinting = false;
                            TargetToEat = null;
                        }

                        break;
                    }
                }
            }
            else
            {
                OpenMouth = false;
                IsSprinting = false;
                RandomMovement();
            }

        }

        protected override Vector3 FlightVector
        {
            get
            {
                return Vector3.down;
            }
        }

        protected override void RandomMovement(float ACTION = 1)
        {
            // Three independent 10% rolls per call start swimming, turn by up to 30 degrees in
            // pitch and yaw (applied halfway), and stop swimming. ACTION is not used.
            if (UnityEngine.Random.Range(0f, 100f) > 90)
            {
                IsSwimming = true;
            }
            if (UnityEngine.Random.Range(0f, 100f) > 90)
            {
                

                var r = TargetRotation.eulerAngles;
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(r.x + UnityEngine.Random.Range(-30f, 30f), r.y + UnityEngine.Random.Range(-30f, 30f), r.z)), 0.5f);
            }
            if (IsSwimming)
                if (UnityEngine.Random.Range(0f, 100f) > 90)
                {
                    IsSwimming = false;
                }
                
        }
    }
}
