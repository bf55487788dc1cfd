/*
 * Drives a crab creature on top of LivingEntity: physics steering toward TargetRotation, swimming
 * along a surface, random wandering, obstacle avoidance and procedural leg and claw poses.
 * FixedUpdate and Movement only turn or steer the body when no Net.Player singleton exists and the
 * crab is not stunned. Movement's swimming branch advances LegTime. LateUpdate turns LegTime into
 * the shared cos value that swings every leg. Claws fills at runtime as each CrabClaw registers
 * itself in Start, so Awake must create the lists first.
 */
using UnityEngine;

using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.UI;
using System.Collections.Generic;

using Claw = Assets.Code.GameLogic.Things.Actions.Claw;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.Generic;
using Settings = Assets.Code.GameLogic.UI.Settings;

namespace Assets.Code.GameLogic.Things.Crabs
{
    public class Crab : LivingEntity
    {
        [HideInInspector]
        public List<CrabLeg> Legs;

        /// <summary>
        /// Filled by CrabClaw.Start; posed each LateUpdate toward their target angles.
        /// </summary>
        public List<CrabClaw> Claws;

        public CrabDamager Damager { get; set; }

        /// <summary>
        /// Gait phase, advanced only while swimming with layer 8 close below.
        /// </summary>
        public float LegTime;
        /// <summary>
        /// Smoothed leg swing factor that LateUpdate applies to every leg.
        /// </summary>
        public float cos;
        protected override void Awake()
        {
            // Creating the lists before base.Awake ensures they exist before any claw's Start adds
            // to them.
            this.Legs = new List<CrabLeg>();
            this.Claws = new List<CrabClaw>();
            base.Awake();
        }
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!Monosingleton<GameLogic.Net.Player>.Exists && !this.Stunned)
            {
                if (this.Bitten.Count == 0 && !this.Dead)
                {
                    // Crossing the current axis with the target axis gives a torque axis that
                    // turns the body toward the target. Its length is the sine of the angle
                    // between them, so the push fades as they line up.
                    if (Mathf.Abs(Vector3.Dot(this.transform.forward, this.TargetRotation * Vector3.forward)) > 0.01f)
                    {
                        this.rigidbody.AddTorque(Vector3.Cross(this.transform.forward, this.TargetRotation * Vector3.forward) * Settings.Gameplay.Speed * 60, ForceMode.Acceleration);
                    }
                    if (Mathf.Abs(Vector3.Dot(this.transform.up, this.TargetRotation * Vector3.up)) > 0.01f)
                    {
                        this.rigidbody.AddTorque(Vector3.Cross(this.transform.up, this.TargetRotation * Vector3.up) * Settings.Gameplay.Speed * 40, ForceMode.Acceleration);
                    }
                }
            }
        }
        protected override void Movement()
        {
            base.Movement();
            if (!Monosingleton<GameLogic.Net.Player>.Exists && !this.Stunned)
            {
                if (this.Bitten.Count > 0 && !this.Dead)
                {
                    // Prunes destroyed entries so Bitten.Count reflects only live biters.
                    this.Bitten.RemoveAll(thing => thing == null);
                    if (Mathf.Abs(Vector3.Dot(this.transform.forward, this.TargetRotation * Vector3.forward)) > 2f)
                    {
                        this.rigidbody.AddTorque(Vector3.Cross(this.transform.forward, this.TargetRotation * Vector3.forward) * Settings.Gameplay.Speed * 40, ForceMode.VelocityChange);
                    }
                    if (Mathf.Abs(Vector3.Dot(this.transform.up, this.TargetRotation * Vector3.up)) > 2f)
                    {
                        this.rigidbody.AddTorque(Vector3.Cross(this.transform.up, this.TargetRotation * Vector3.up) * Settings.Gameplay.Speed * 10, ForceMode.VelocityChange);
                    }
                }
                else if (!this.Dead)
                {
                    Vector3 euler = this.TargetRotation.eulerAngles;
                    // Eases roll (the z euler) toward zero while keeping pitch and yaw, stepping
                    // 0.1 degrees when externally controlled and otherwise 0.85 times Speed.
                    this.TargetRotation = Quaternion.RotateTowards(this.TargetRotation, Quaternion.Euler(new Vector3(euler.x, euler.y, 0f)), this.IsContolledExternaly ? 0.1f : 0.85f * Settings.Gameplay.Speed);
                    Vector3 localVelocity = this.transform.InverseTransformDirection(this.rigidbody.velocity);
                    // Cancels local sideways and vertical velocity and adds their sizes to forward
                    // motion; local (2,-1,0) at Speed 1 gives a change of (-0.2, 0.1, 0.3).
                    this.rigidbody.AddRelativeForce(new Vector3(-localVelocity.x, -localVelocity.y, Mathf.Abs(localVelocity.y) + Mathf.Abs(localVelocity.x)) * 0.1f * Settings.Gameplay.Speed, ForceMode.VelocityChange);
                }
            }

            if (this.IsSwimming && !this.Dead)
            {
                // Layer 8 within half a scale below walks the crab forward. Within 1.5 scales it
                // is pushed down locally. Otherwise it sinks in world space.
                if (Physics.Raycast(this.Position, this.transform.up * -1, this.Scale * 0.5f, 1 << 8))
                {
                    // Sprinting at Speed 1, CurrentSpeed 1 and Energy 0.67 gives val 0.75. That
                    // drains 0.0015 Energy and adds 0.375 forward.
                    float val = 0.5f * Settings.Gameplay.Speed * this.CurrentSpeed * (this.IsSprinting ? 1.5f * (0.33f + this.Energy) : 1);
                    if (this.IsSprinting)
                    {
                        this.Energy -= val / 500;
                    }
                    this.LegTime += val;
                    this.rigidbody.AddRelativeForce(Vector3.forward * val / 2f, ForceMode.VelocityChange);
                }
                else if (Physics.Raycast(this.Position, this.transform.up * -1, this.Scale * 1.5f, 1 << 8))
                {
                    this.rigidbody.AddRelativeForce(Vector3.down * Settings.Gameplay.Speed, ForceMode.VelocityChange);
                }
                else
                {
                    this.rigidbody.AddForce(Vector3.down / 2f * Settings.Gameplay.Speed, ForceMode.Acceleration);
                }
            }
        }
        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (this.IsSwimming && !this.Dead)
            {
                // Follows cos(LegTime) so the legs oscillate while walking, and relaxes to zero
                // otherwise.
                this.cos = Mathf.Lerp(this.cos, Mathf.Cos(this.LegTime), Time.deltaTime * 5f);
            }
            else
            {
                this.cos = Mathf.Lerp(this.cos, 0f, Time.deltaTime);
            }
            for (int i = 0; i < this.Legs.Count; i++)
            {
                var leg = this.Legs[i];
                // The sign from leg.even alternates legs: at cos 1 an even leg's parent gains 50
                // degrees on x and the leg gains 22.5 on y, while an odd leg goes the opposite
                // way.
                leg.transform.parent.localEulerAngles += new Vector3(50f, 0f, 0f) * (leg.even ? 1 : -1) * this.cos;
                leg.transform.localEulerAngles += new Vector3(0f, 15f, 0f) * (leg.even ? 1 : -1) * this.cos * 1.5f;
            }
            if (this._joint == null && !this.Dead)
            {
                for (int i = 0; i < this.Claws.Count; i++)
                {
                    var claw = this.Claws[i];
                    // MouthStrenght is the lerp fraction: 0 keeps the current pose, 1 snaps to
                    // defAngle plus Angle.
                    claw.transform.localRotation = Quaternion.Lerp(claw.transform.localRotation, Quaternion.Euler(claw.Angle + claw.defAngle), this.MouthStrenght);
                }
            }
        }

        /// <summary>
        /// Each call rolls independent chances scaled by Speed: 15% to start swimming, 20% to
        /// retarget, 5% to stop. Stopping is checked after starting, so both can happen in one
        /// call.
        /// </summary>
        protected override void RandomMovement(float ACTION = 1)
        {
            if (Random.Range(0f, 100f) < 15f * Settings.Gameplay.Speed)
            {
                this.IsSwimming = true;
            }
            if (Random.Range(0f, 100f) < 20f * Settings.Gameplay.Speed)
            {
                var euler = this.TargetRotation.eulerAngles;
                // Jitters pitch and yaw by up to 25 degrees, blends that toward facing Home, then
                // moves the target halfway there.
                this.TargetRotation = Quaternion.Lerp(this.TargetRotation,
                    Quaternion.Lerp(
                        Quaternion.Euler(new Vector3(
                        euler.x + Random.Range(-25f, 25f),
                        euler.y + Random.Range(-25f, 25f),
                        euler.z)),
                    Quaternion.LookRotation(this.Home - this.Position), 0.1f - this.RoamStrenght), 0.5f);
            }
            if (this.IsSwimming && Random.Range(0f, 100f) < 5f * Settings.Gameplay.Speed)
            {
                this.IsSwimming = false;
            }
        }
        protected override void DodgeObtacle()
        {
            RaycastHit hit;
            if (Random.Range(0f, 100f) < 10f * Settings.Gameplay.Speed)
            {
                // The probe reaches further as scale and Magnitude grow, and only hits layer 8.
                if (Physics.Raycast(new Ray(this.Position, this.Forward), out hit, 1.5f * this.Scale + 1 + this.Magnitude, 1 << 8))
                {
                    var normal = hit.normal;
                    // Turns at most 2 times Speed degrees toward facing along the hit normal, once
                    // with world up and once with world down as the up hint.
                    this.TargetRotation = Quaternion.RotateTowards(this.TargetRotation, Quaternion.LookRotation(normal, Vector3.up), 2f * Settings.Gameplay.Speed);
                    this.TargetRotation = Quaternion.RotateTowards(this.TargetRotation, Quaternion.LookRotation(normal, Vector3.down), 2f * Settings.Gameplay.Speed);
                }
            }
        }
    }
}
