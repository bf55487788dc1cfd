/*
 * Registry of action prefabs loaded from the ThingActions resources folder and keyed by action
 * type. Spawn instantiates a copy of the prefab for the given type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Actions
{
    public static class ThingActions
    {
        private static Dictionary<ThingAction.Type, ThingAction> dic;

        static ThingActions()
        {
            dic = new Dictionary<ThingAction.Type, ThingAction>();
            var actions = Resources.LoadAll<ThingAction>("ThingActions");
            foreach (var item in actions)
            {
                // Dictionary.Add throws on a duplicate type, and Spawn throws KeyNotFoundException
                // for a type with no prefab.
                dic.Add(item._Type, item);
            }
        }

        public static ThingAction Spawn(ThingAction.Type t)
        {
            return (Object.Instantiate(dic[t].gameObject) as GameObject).GetComponent<ThingAction>();
        }
    }
}
