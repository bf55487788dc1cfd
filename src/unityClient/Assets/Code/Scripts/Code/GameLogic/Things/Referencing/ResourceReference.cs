using Assets.Code;
using UnityEngine;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Maps;
using Assets.Code.Things;
using Assets.Code.MapEditor.Tools;
using Assets.Code.MapEditor;
using Assets.Code.MapEditor.Objects;
using Assets.Code.MapEditor.UI;
using Assets.Code.MapEditor.Tools.Scene;
using Assets.Code.MapEditor.Tools.Status;

namespace Assets.Code.GameLogic.Things.Referencing
{
    public class ResourceReference : MonoBehaviour
    {
        public string path = "none";
    }
}
