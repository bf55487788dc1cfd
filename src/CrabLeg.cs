/*
 * Adds this leg to its crab's Legs list on Start.
 */
using UnityEngine;
using Assets.Code.GameLogic.Things.Crabs;

public class CrabLeg : MonoBehaviour
{
    public Crab c;
    public bool even;
    void Start()
    {
        c.Legs.Add(this);
    }
}
