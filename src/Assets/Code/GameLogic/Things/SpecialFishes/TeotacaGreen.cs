/*
 * Predator that may recruit other TeotacaGreen in its Group against the fish it fights, whether it
 * hits or is hit, unless that fish is a Shark.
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
    public class TeotacaGreen : Predator
    {
        protected override void DealDamage(ActiveThing thing, float damage)
        {
            base.DealDamage(thing, damage);

            // The victim of its own bite also becomes the group's target.
            CallForHelp(thing);
        }

        public override void TakeDamage(float damage, ActiveThing Attacker)
        {
            base.TakeDamage(damage, Attacker);
            CallForHelp(Attacker);
        }

        void CallForHelp(ActiveThing thing)
        {
            // Each member gets a 50% roll. Only TeotacaGreen that are neither killing nor stunned
            // join, and there is no distance limit, so a recruit may be anywhere in the group.
            if (Group != null && !(thing is Shark))
                foreach (var fish in Group.Fishes)
                {
                    if (UnityEngine.Random.Range(0, 100) < 50)
                    {
                        var otherTeotaca = fish as TeotacaGreen;
                        if (otherTeotaca == null || otherTeotaca.state == State.Killing || otherTeotaca.state == State.StunnedOrSleeping)
                            continue;
                        otherTeotaca.state = State.Killing;
                        otherTeotaca.TargetToEat = thing;
                    }

                }
        }
    }
}
