/*
 * The base class for edible things. Each started instance is kept in the static AllFood set until
 * it is destroyed. OnFoodAppeared is raised once in Start for any listener. TakeDamage is
 * overridden to do nothing, so food cannot be damaged.
 */
using UnityEngine;
using Assets.Code.Things.Extensions;
using Assets.Code.GameLogic.Things;
using System.Collections.Generic;
using Assets.Code.GameLogic.Things.Foods;
using System;

namespace Assets.Code.Things
{
    public class Food : ActiveThing
    {
        /// <summary>
        /// This set is shared by every Food subclass. Because it is a HashSet, an instance appears
        /// in it at most once.
        /// </summary>
        public static HashSet<Food> AllFood = new HashSet<Food>();
        public static Action<Food> OnFoodAppeared;
       
        /// <summary>
        /// The Inspector limits BonusValue to 0.1..3.
        /// </summary>
        [Range(0.1f, 3f)]
        public float BonusValue = 1;
       
        protected override void Start()
        {
            base.Start();
            AllFood.Add(this);
            
            rigidbody = GetComponent<Rigidbody>();

            // The delegate is null when nothing has subscribed, hence the check before raising it.
            if (OnFoodAppeared != null)
            {
                OnFoodAppeared(this);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AllFood.Remove(this);            
        }

        public override void TakeDamage(float damage, ActiveThing attacker)
        {
            
        }
    }
}
