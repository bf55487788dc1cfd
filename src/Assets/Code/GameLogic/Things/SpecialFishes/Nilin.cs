/*
 * Predator variant with its own retaliation, collision and prey rules. Each override runs the
 * Predator version first, except OnCollisionEnter, which replaces it and adds a stun check.
 */
using UnityEngine;
using Assets.Code;
using Assets.Code.Things;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Actions;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Nilin : Predator
    {
        public override void TakeDamage(float damage, ActiveThing Attacker)
        {
            base.TakeDamage(damage, Attacker);

            // Predator's rule has already run and may have set Killing; this only adds a case.
            // Above a third of max health and not stunned, it attacks anything at most half its
            // scale that also has less health, e.g. Scale 4 turns on a weaker attacker of Scale 2.
            if (Health > MaxHealth / 3f && state != State.StunnedOrSleeping)
                if (Attacker.Scale <= Scale / 2f  && Attacker.Health < Health)
                {
                    state = State.Killing;
                    TargetToEat = Attacker;
                }
        }

        protected override void DealDamage(ActiveThing thing, float damage)
        {
            base.DealDamage(thing, damage);
            if (thing != null)
            {
                // The prefab index is the truncated average of both scales: victim Scale 3 and own
                // Scale 2 give (int)(1.5 + 1) = 2, so "Effects/Blood2" is loaded.
                // Predator.DealDamage, called above, already spawns one for Fish victims, so those
                // get two.
                var b = Instantiate(Resources.Load("Effects/Blood" + (int)(thing.Scale / 2 + Scale / 2))) as GameObject;
                b.transform.parent = thing.transform;
                b.transform.localPosition = Vector3.zero;
                b.transform.rotation = Quaternion.LookRotation(Position - thing.Position);
            }
        }

        protected override void OnCollisionEnter(Collision c)
        {
            if (!IsContolledExternaly && state != State.StunnedOrSleeping && Health > MaxHealth / 2f && c.collider.attachedRigidbody != null)
            {
                var fish = c.collider.attachedRigidbody.GetComponent<Fish>();
                if (fish != null && fish.GetType() != GetType() && fish.Scale < Scale * 1.3f)
                {
                    state = State.Killing;
                    TargetToEat = fish;
                }
            }
        }

        protected override void FindTargetToEat()
        {
            base.FindTargetToEat();

            // This runs after Predator's search but without its empty-target check, so a match
            // here replaces that choice. The loop keeps the last Fish of another type under Scale
            // * EAT_SCALE.
            if (Radius != null)
                for (int i = 0; i < Radius.thingsIn.Count; i++)
                {
                    var t = Radius.thingsIn[i];
                    if (t.Scale < Scale * EAT_SCALE)
                        if (t is Fish && t.GetType() != GetType())
                        {
                            TargetToEat = t;
                        }
                }

        }

    }
}
