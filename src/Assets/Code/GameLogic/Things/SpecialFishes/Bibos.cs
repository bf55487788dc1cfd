/*
 * Predator that may rally nearby Bibos in its Group against the other fish whenever it hits or is
 * hit. Targeting, retaliation and blood effects otherwise come from Predator.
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
    public class Bibos : Predator
    {
        protected override void DealDamage(ActiveThing thing, float damage)
        {
            base.DealDamage(thing, damage);

            // The fish this Bibos bites becomes the shared target too, not only fish that attack
            // it.
            HelpFriendsPls(thing);

        }

        public override void TakeDamage(float damage, ActiveThing Attacker)
        {
            base.TakeDamage(damage, Attacker);
            HelpFriendsPls(Attacker);

        }

        void HelpFriendsPls(ActiveThing Attacker)
        {

            // Each group member gets its own 50% roll. Only Bibos within 15 units that are not
            // already killing and not player-driven join in. A Shark as the opponent never
            // triggers the call.
            if (Group != null && !(Attacker is Shark))
            foreach(var fish in Group.Fishes)
            {   
                if (UnityEngine.Random.Range(0,100) < 50)
                {
                    var otherBibos = fish as Bibos;
                    if (otherBibos == null || Vector3.Distance(Position, otherBibos.Position) > 15 || otherBibos.state == State.Killing || otherBibos.IsContolledExternaly)
                         continue;
                    otherBibos.state = State.Killing;
                    otherBibos.TargetToEat = Attacker;
                }
                
            }
        }
    }
}
