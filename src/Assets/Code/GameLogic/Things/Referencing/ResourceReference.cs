/*
 * Unity component that holds one path string, "none" until it is assigned.
 */
using Assets.Code;
using UnityEngine;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Maps;
using Assets.Code.Things;

namespace Assets.Code.GameLogic.Things.Referencing
{
    public class ResourceReference : MonoBehaviour
    {
        public string path = "none";
    }
}
