/*
 * Empty subclass of Blue from Assets.Code.Things.SpecialFishes, so it behaves exactly like a plain
 * Fish.
 */
using UnityEngine;
using Assets.Code;
using Assets.Code.Things;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Actions;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Zibra : Assets.Code.Things.SpecialFishes.Blue
    {
    }
}
