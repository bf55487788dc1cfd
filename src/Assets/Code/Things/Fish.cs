/*
 * A LivingEntity that animates swimming and an open mouth, steers toward TargetRotation, and joins
 * schools through FishGroup. When no Player singleton exists or IsMyPlayer is true, Update turns
 * the body toward TargetRotation. In that same case, Movement adjusts TargetRotation, damps
 * sideways drift and pulls stragglers toward their group's leading side. Movement also applies
 * forward thrust whenever IsSwimming holds, which drains Energy while sprinting. Confront, called
 * for things coming into view, creates or joins a group with a fish of exactly the same type.
 */
using Assets.Code.GameLogic.Things.Group;
using System;
using Assets.Code.GameLogic.Net;
using Assets.Code.Generic;
using Assets.Code.GameLogic.UI;
using UnityEngine;
using Settings = Assets.Code.GameLogic.UI.Settings;

namespace Assets.Code.Things
{
    public class Fish : LivingEntity
    {
        public FishGroup Group { get; set; }
        
        protected override void Start()
        {
            base.Start();

            // The head is taken as the jaw's parent; fish without a Jaw child have no head or jaw
            // to pose.
            _jaw = GetComponentInChildren<Jaw>();
            if (_jaw != null)
            {
                _head  = _jaw.transform.parent.gameObject;
            }

            if (HasOpenMouthAnimation)
            {
                // The mixing transform limits OpenMouth to the head's hierarchy, so it can layer
                // over the body swim animation.
                Animation["OpenMouth"].AddMixingTransform(_head.transform);
            }
        }

        private float updateTime;
        private float SwimSpeed;
        private float TurnSpeed = 1;

        protected override void Update()
        {
            base.Update();
            updateTime += Time.deltaTime;
            // Subtracting the interval keeps the remainder, so passes average one per 0.03 s. A
            // dead fish returns here on every frame and skips the mouth and steering code below.
            if (updateTime > 0.03f)
            {
                if (Dead)
                {
                    Animation.Stop();
                    return;
                }

                if (HighDetail)
                {
                    // The target is 0 when not swimming. Otherwise it is 0.5 + Magnitude /
                    // MovemSpeed², plus 0.2 when sprinting; for example, Magnitude 2 and
                    // MovemSpeed 2 give 1.0. SwimSpeed eases toward the target at 5 ×
                    // Time.deltaTime.
                    var speed = IsSwimming ? 0.5f + Magnitude / MovemSpeed / MovemSpeed + (IsSprinting ? 0.2f : 0) : 0;
                    SwimSpeed += (speed - SwimSpeed) * Time.deltaTime * 5;

                    Animation.Blend("Idle", 1f - SwimSpeed);
                    Animation.Blend("Swim", SwimSpeed);
                    // At SwimSpeed 1 and Scale 1, Swim plays at 0.5 + 1 / 5 = 0.7, or 1.5 while
                    // sprinting.
                    Animation["Swim"].speed = 0.5f + SwimSpeed / (3 + Scale * 2) + (IsSprinting ? 0.8f : 0);
                }
                updateTime -= 0.03f;
            }

            if (HighDetail && HasOpenMouthAnimation)
            {
                // While Action is set, the mouth animation is frozen, with speed 0, at time
                // MouthStrenght / 3. Otherwise it plays normally.
                var isHolding = Action != null;
                Animation.Blend("OpenMouth", isHolding ? 1 : 0);
                Animation["OpenMouth"].speed = isHolding ? 0 : 1;

                if (isHolding)
                {
                    Animation["OpenMouth"].time = MouthStrenght / 3;
                }
            }

            if (!Monosingleton<Player>.Exists || IsMyPlayer)
            {
                // While bitten, rotation is left to the torque applied in Movement.
                if (!Stunned && !Dead && Bitten.Count == 0)
                {
                    RotateToTargetFree();
                }
            }

        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            if (!Monosingleton<Player>.Exists)
            {
                // The float Random.Range gives about a 5% chance per step at Speed 1. TurnSpeed
                // then random-walks by up to ±2 within 1..5.
                if (UnityEngine.Random.Range(0f, 100) < 5f*Settings.Gameplay.Speed)
                {
                    TurnSpeed = UnityEngine.Mathf.Clamp(TurnSpeed + UnityEngine.Random.Range(-2f,2f), 1f, 5);                    
                }
            }
        }

        protected virtual void RotateToTargetFree()
        {
            // The blend factor is Time.deltaTime × (1 + 0.5 / Scale) × (6 if controlled
            // externally, else TurnSpeed), so a fish of Scale 0.5 turns twice as fast as one of
            // infinite size. Angular velocity is then zeroed so physics spin does not fight the
            // kinematic turn.
            rigidbody.MoveRotation(Quaternion.Lerp(transform.localRotation, TargetRotation, Time.deltaTime * (1 + 0.5f / Scale) * (IsContolledExternaly ? 6 : TurnSpeed)));
            rigidbody.angularVelocity = Vector3.zero;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // Jaw and head are posed by hand only when no OpenMouth animation exists and _joint is
            // null. At MouthStrenght 1, the jaw moves halfway to its open pose each frame and the
            // head a quarter of the way.
            if (!Dead && _joint == null && HighDetail)
            {
                if (!HasOpenMouthAnimation)
                {
                    if (_jaw != null)
                    {
                        _jaw.transform.localRotation = Quaternion.Lerp(_jaw.transform.localRotation, Quaternion.Euler(new Vector3(0, 250, 0)), MouthStrenght * 0.5f);
                    }

                    if (_head != null)
                    {
                        _head.transform.localRotation = Quaternion.Lerp(_head.transform.localRotation, Quaternion.Euler(new Vector3(0, -60, -180)), MouthStrenght * 0.25f);
                    }
                }
            }
        }

        protected override void Movement()
        {
            base.Movement();

            
            
            if (!Monosingleton<Player>.Exists || IsMyPlayer)
            {
                if (!Stunned && !Dead && !isAboveWaterLevel)
                {
                    // While bitten, destroyed biters are purged and the target drifts toward the
                    // current rotation. Torque pulls the body's forward and up axes toward the
                    // target only while each axis is more than 0.3 aligned in absolute dot
                    // product.
                    if (Bitten.Count > 0)
                    {
                        Bitten.RemoveAll(thing => thing == null);

                        TargetRotation = Quaternion.Lerp(TargetRotation, transform.rotation, Time.deltaTime * 2);

                        if (Mathf.Abs(Vector3.Dot(transform.forward, TargetRotation*Vector3.forward)) > 0.3f)
                        {
                            rigidbody.AddTorque((Vector3.Cross(transform.forward, TargetRotation*Vector3.forward)*(Settings.Gameplay.Speed)), ForceMode.VelocityChange);
                        }

                        if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up)) > 0.3f)
                        {
                            rigidbody.AddTorque((Vector3.Cross(transform.up, TargetRotation*Vector3.up)*(Settings.Gameplay.Speed)), ForceMode.VelocityChange);
                        }
                    }
                    else
                    {
                        var euler = TargetRotation.eulerAngles;
                        // Free fish level out toward 10° pitch and zero roll at 0.85 × Speed
                        // degrees per call, keeping their yaw. Externally controlled fish keep
                        // their pitch and step 1 degree.
                        TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(IsContolledExternaly ? euler.x : 10, euler.y, 0)), IsContolledExternaly ? 1 : 0.85f * Settings.Gameplay.Speed);

                        // A fish outside Density of the group center that is nearer the rear point
                        // (center − Direction) than the front point is turned toward the front
                        // point by up to 10 × Speed degrees and set swimming.
                        if (Group != null && !IsContolledExternaly && Vector3.Distance(Position, Group.Center) > Group.Density && 
                            Vector3.Distance(Position, Group.Center + Group.Direction) > Vector3.Distance(Position, Group.Center - Group.Direction))
                        {
                            TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Group.Center + Group.Direction - Position), Settings.Gameplay.Speed * 10);
                            IsSwimming = true;
                        }

                        var velocity = transform.InverseTransformDirection(rigidbody.velocity);
                        
                        // At Speed 1, this cancels 10% of local sideways and vertical velocity and
                        // adds the removed amount forward. For example, a local velocity of (1, 0,
                        // 0) gives a force of (−0.1, 0, 0.1).
                        rigidbody.AddRelativeForce(new Vector3(-velocity.x, -velocity.y, Mathf.Abs(velocity.y) + Mathf.Abs(velocity.x)) * 0.1f * Settings.Gameplay.Speed, ForceMode.VelocityChange);
                    }
                }
            }

            if (IsSwimming && !Dead && !isAboveWaterLevel)
            {
                // Sprinting multiplies thrust by 3 × (0.5 + Energy / 2): 3 at Energy 1 and 1.5 at
                // Energy 0, which equals the cruising factor. Energy drops by the force before the
                // ×15 thrust factor. At CurrentSpeed 1 and Speed 1, cruising thrust is 0.0035 ×
                // 1.5 × 15 ≈ 0.079 per call.
                var force = 0.0035f * Settings.Gameplay.Speed * CurrentSpeed * (IsSprinting ? 3 * (0.5f + Energy / 2) : 1.5f);

                if (IsSprinting)
                {
                    Energy -= force;
                }

                rigidbody.AddRelativeForce(Vector3.forward * force * 15, ForceMode.VelocityChange);
            }
        }

        public override void Confront(ActiveThing other)
        {
            base.Confront(other);


            // Grouping requires the exact same runtime type, so a subclass never groups with its
            // base type.
            if (MakeGroups && other.GetType() == GetType() && Group == null)
            {
                var otherFish = other as Fish;

                // The fish joins the other fish's group when it has one, otherwise the two form a
                // new group.
                if (Group == null)
                {
                    if (otherFish.Group == null)
                    {
                        FishGroup.CreateGroup(this, otherFish);
                    }
                    else
                    {
                        otherFish.Group.AddFish(this);
                    }
                }
                else if (otherFish.Group != null && otherFish.Group.Fishes.Count + Group.Fishes.Count <= FishGroup.MAX)
                {
                    FishGroup.MergeGroups(Group, otherFish.Group);
                }
            }
            
        }
    }
}
