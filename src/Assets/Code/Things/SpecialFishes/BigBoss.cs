/*
 * BigBoss is a Fish that rarely picks prey from what its Branch sees; Blue is an empty Fish
 * subclass that Mongo and Zibra extend.
 */
using UnityEngine;
using Assets.Code;
using Assets.Code.Generic;
using System;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Actions;

namespace Assets.Code.Things.SpecialFishes
{
    public class BigBoss : Fish
    {
        public float minFishSize = 1;

        protected override void FindTargetToEat()
        {
            // It searches on about 5% of calls and only when it has no target. Each visited entry
            // has a 10% chance of ending the search first, so later entries are reached less
            // often. It takes the first other LivingEntity whose Scale is at least minFishSize.
            if (TargetToEat == null && UnityEngine.Random.Range(0f, 100f) > 95f && Branch != null)
            {
                foreach (var thing in Branch.ObjectsVisible)
                {
                    if (UnityEngine.Random.Range(0f, 100f) > 90f)
                        break;

                    if (thing != null && thing != this && thing is LivingEntity)
                    {
                        var fish = thing as LivingEntity;

                        if (fish.Scale < minFishSize)
                            continue;

                        TargetToEat = thing;
                        break;
                    }

                }
            }
        }
    }

    public class Blue : Fish
    {
    }

}
