/*
 * Keeps the insect count at Amount. Every 0.1 seconds, while Insect.Amount is below it, one insect
 * is spawned at a random spot inside the map with a 64-unit margin, and the current count is
 * copied into Current.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Things.Foods;
using UnityEngine;

namespace Assets.Code.Maps
{
    public class InsectGenerator : MonoBehaviour
    {
        public int Amount = 10;
        private float Range;
        public List<Insect> List;
        public int Current;

        private void Start()
        {
            Range = Map.Instance.Root._size.x;
            List = new List<Insect>(Resources.LoadAll<Insect>("Food"));
            StartCoroutine(CheckAndSpawn());
        }


        IEnumerator CheckAndSpawn()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.1f);
                if (Insect.Amount < Amount)
                {
                    RaycastHit hit;
                    // With a root size of 512, x and z fall in 64..448; the ray starts at height
                    // 100 and only hits the layer in mask 16.
                    Physics.Raycast(new Vector3(Random.Range(64, Range-64), 100, Random.Range(64, Range-64)), Vector3.down, out hit, 500, 16);
                    if (hit.collider != null)
                    {
                        var food =
                            (Instantiate(List[Random.Range(0, List.Count)].gameObject,
                                hit.point + Vector3.up * Random.Range(3f, 5), Quaternion.identity) as GameObject).GetComponent<Insect>();
                        food.Scale = Random.Range(0.5f, 5);
                    }
                }
                // Updated every tick, even when nothing spawns.
                this.Current = Insect.Amount;
            }

        }
    }
    
}
