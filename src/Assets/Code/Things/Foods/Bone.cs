/*
 * A Food subclass with no members of its own; it behaves exactly as Food.
 */
using Assets.Code.GameLogic.Things.Extensions;
using UnityEngine;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.Net;
using Assets.Code.Generic;

namespace Assets.Code.Things.Foods
{
    public class Bone : Food {
        
    }
}
