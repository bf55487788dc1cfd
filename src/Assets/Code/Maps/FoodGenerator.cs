/*
 * Keeps three kinds of food topped up inside a box between StartVector and EndVector. If a Player
 * singleton already exists, it disables itself in Start instead. Otherwise Start loads the
 * Plancton, Bumph and Shrimp prefabs from Resources/Food and starts a coroutine. Every 0.1 seconds
 * that coroutine compares each type's static Amount with its target and, when short, spawns one
 * item of that type on the surface below a random point. A tick whose downward ray hits nothing
 * spawns nothing for that type, so targets fill over several ticks.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.Generic;
using Assets.Code.Things;
using Assets.Code.Things.Foods;
using UnityEngine;

namespace Assets.Code.Maps
{
    public class FoodGenerator : MonoBehaviour
    {
        /// <summary>
        /// Targets per type; at most one of each is added per 0.1 s tick, so 10 plancton take at
        /// least one second to fill.
        /// </summary>
        public int PlanctonAmount = 10;
        public int ShrimpAmount = 10;
        public int BumphAmount = 30;

        private float Range;
        public List<Food> PlanctonList;
        public List<Bumph> BumphList;
        public List<Shrimp> ShrimpList;

        /// <summary>
        /// Only x and z of these bound the spawn area; rays start at y = 0 whatever their y values.
        /// </summary>
        public Vector3 StartVector;
        public Vector3 EndVector;

        private void Start()
        {
            if (Monosingleton<Player>.Exists)
            {
                enabled = false;
                return;
            }
            Range = Map.Instance.Root._size.x;
            // Random.Range(0, Count) in the coroutine excludes Count, so any loaded prefab can be
            // picked.
            BumphList = new List<Bumph>(Resources.LoadAll<Bumph>("Food"));
            PlanctonList = new List<Food>(Resources.LoadAll<Plancton>("Food"));
            ShrimpList = new List<Shrimp>(Resources.LoadAll<Shrimp>("Food"));
            StartCoroutine(CheckAndSpawn());
        }


        IEnumerator CheckAndSpawn()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.1f);
                if (Plancton.Amount < PlanctonAmount)
                {
                    RaycastHit hit;
                    // Casts 500 units down, hitting only colliders on the layer selected by mask
                    // 256.
                    Physics.Raycast(new Vector3(Random.Range(StartVector.x, EndVector.x), 0, Random.Range(StartVector.z, EndVector.z)), Vector3.down, out hit, 500, 256);
                    if (hit.collider != null)
                    {
                        // Plancton floats 5 units straight above the hit point, ignoring the
                        // surface slope.
                        var food =
                            (Instantiate(PlanctonList[Random.Range(0, PlanctonList.Count)].gameObject,
                                hit.point + Vector3.up * 5, Quaternion.identity) as GameObject).GetComponent<Food>();
                        food.Scale = Random.Range(food.MinSize, food.MaxSize);
                    }
                }

                if (Bumph.Amount < BumphAmount)
                {
                    RaycastHit hit;
                    Physics.Raycast(new Vector3(Random.Range(StartVector.x, EndVector.x), 0, Random.Range(StartVector.z, EndVector.z)), Vector3.down, out hit, 500, 256);
                    if (hit.collider != null)
                    {
                        // Bumph sits a quarter unit off the surface, rotated so its forward axis
                        // points along the surface normal.
                        var food =
                            (Instantiate(BumphList[Random.Range(0, BumphList.Count)].gameObject,
                                hit.point + hit.normal / 4, Quaternion.LookRotation(hit.normal)) as GameObject).GetComponent<Food>();
                        var size = Random.Range(food.MinSize, food.MaxSize);
                        food.Scale = size;
                    }
                }
                if (Shrimp.Amount < ShrimpAmount)
                {
                    RaycastHit hit;
                    Physics.Raycast(new Vector3(Random.Range(StartVector.x, EndVector.x), 0, Random.Range(StartVector.z, EndVector.z)), Vector3.down, out hit, 500, 256);
                    if (hit.collider != null)
                    {
                        // Shrimp spawns one unit out along the surface normal.
                        var food =
                            (Instantiate(ShrimpList[Random.Range(0, ShrimpList.Count)].gameObject,
                                hit.point + hit.normal, Quaternion.identity) as GameObject).GetComponent<Food>();
                        food.Scale = Random.Range(food.MinSize, food.MaxSize);
                    }
                }
            }
        }

        private void OnDrawGizmos()
        {
            // Uses the midpoint and extent of the two corners, e.g. (0,0,0) and (100,10,50) give
            // centre (50,5,25) and size (100,10,50).
            Gizmos.DrawWireCube((StartVector + EndVector)/2, (EndVector - StartVector));
        }
    }
}
