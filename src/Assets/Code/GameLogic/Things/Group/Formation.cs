/*
 * Empty component, used only as the type of FishGroup.Formation.
 */
using Assets.Code.Things;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Group
{
    public class Formation : MonoBehaviour
    { 
        
    }
}
