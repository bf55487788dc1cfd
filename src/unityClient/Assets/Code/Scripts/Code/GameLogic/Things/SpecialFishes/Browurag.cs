using Assets.Code.Things.Actions;
using UnityEngine;
using Assets.Code;
using Assets.Code.Things;
using Assets.Code.Generic;
using Pathfinding;
using Assets.Code.GameLogic.Maps;
using Assets.Code.GameLogic.Folders;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Utils.Network;
using Assets.Code.GameLogic.Generic;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Things.Enviroment;
using Assets.Code.GameLogic.Data;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things.Enviroment;
using Assets.Code.GameLogic.Things.Interaction;
using Energy;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Browurag : Predator
    {
    }
}
