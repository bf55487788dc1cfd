/*
 * Abstract Fish base for hunters. It puts the fish into Killing with a TargetToEat when it is hit,
 * when it bumps into a smaller fish of another type, or when it scans Radius, and it leaves blood
 * effects on fish it hurts. Subclasses mostly call these overrides first, then add group calls or
 * extra rules.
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

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public abstract class Predator : Fish
    {
        public override void TakeDamage(float damage, ActiveThing Attacker)
        {
            base.TakeDamage(damage, Attacker);

            // It retaliates only above half health, against an attacker up to 1.5 times its scale
            // or one with less health. For example, a Scale 2 fish takes on a Scale 3 attacker,
            // while it answers a Scale 5 attacker only if that one is weaker.
            if (Health > MaxHealth / 2f)
                if (Attacker.Scale <= Scale * 1.5f  || Attacker.Health < Health)
                {
                    state = State.Killing;
                    TargetToEat = Attacker;
                }
        }

        protected override void DealDamage(ActiveThing thing, float damage)
        {
            base.DealDamage(thing, damage);

            if (thing is Fish)
                try
                {
                    // The prefab index is the truncated average of both scales, so 3 and 2 give
                    // Blood2. When no such prefab loads, Instantiate throws ArgumentException, and
                    // the catch swallows it so no effect appears.
                    var b = Instantiate(Resources.Load("Effects/Blood" + (int)(thing.Scale / 2 + Scale / 2))) as GameObject;
                    b.transform.parent = thing.transform;
                    b.transform.localPosition = Vector3.zero;
                    b.transform.rotation = Quaternion.LookRotation(Position - thing.Position);
                }
                catch (ArgumentException)
                { }
        }

        protected override void FindTargetToEat()
        {
            base.FindTargetToEat();

            // It only fills an empty target, and returns at the first LivingEntity of another type
            // below 1.5 times its scale.
            if (TargetToEat == null && Radius != null)
                for (int i = 0; i < Radius.thingsIn.Count; i++)
                {
                    var t = Radius.thingsIn[i];
                    if (t is LivingEntity)
                        if (t.Scale < Scale * 1.5f)
                            if (t.GetType() != GetType())
                            {
                                TargetToEat = t;
                                return;
                            }
                }

        }

        protected override void OnCollisionEnter(Collision c)
        {
            base.OnCollisionEnter(c);
            // This is ignored while the fish is player-driven or at half health or below.
            if (!IsContolledExternaly && Health > MaxHealth / 2f && c.collider.attachedRigidbody != null)
            {
                var fish = c.collider.attachedRigidbody.GetComponent<Fish>();
                if (fish != null && fish.GetType() != GetType() && fish.Scale < Scale * 1.3f)
                {
                    state = State.Killing;
                    TargetToEat = fish;
                }
            }
        }

        private void OnDrawGizmos()
        {
            if (state == State.Killing)
            {
                Gizmos.color = Color.red;
                if (TargetToEat != null)
                {
                    Gizmos.DrawLine(Position, TargetToEat.Position);
                }
            }
        }

    }   
}
