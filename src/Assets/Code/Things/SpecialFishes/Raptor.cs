/*
 * Raptor lives in Assets.Code.Things.SpecialFishes but builds on the GameLogic Predator. Each hit
 * it deals or takes may rally other Raptors in its Group.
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
using Assets.Code.GameLogic.Things.SpecialFishes;

namespace Assets.Code.Things.SpecialFishes
{
    public class Raptor : Assets.Code.GameLogic.Things.SpecialFishes.Predator
    {
        protected override void DealDamage(ActiveThing thing, float damage)
        {
            base.DealDamage(thing, damage);

            CallForHelp(thing);
        }

        public override void TakeDamage(float damage, ActiveThing Attacker)
        {
            base.TakeDamage(damage, Attacker);
            CallForHelp(Attacker);
        }

        /// <summary>
        /// Any opponent that is not a Shark is shared. Each member gets a 50% roll, and Raptors
        /// already killing or stunned are passed over at any distance.
        /// </summary>
        void CallForHelp(ActiveThing thing)
        {   
            if (Group != null && !(thing is Shark))
                foreach (var fish in Group.Fishes)
                {
                    if (UnityEngine.Random.Range(0, 100) < 50)
                    {
                        var otherRaptor = fish as Raptor;
                        if (otherRaptor == null || otherRaptor.state == State.Killing || otherRaptor.state == State.StunnedOrSleeping)
                            continue;
                        otherRaptor.state = State.Killing;
                        otherRaptor.TargetToEat = thing;
                    }

                }
        }
    }
}
