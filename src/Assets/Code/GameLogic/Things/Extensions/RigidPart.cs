/*
 * An empty marker component, enabled in edit mode, with no behavior.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Extensions
{
    [ExecuteInEditMode]
    public class RigidPart : MonoBehaviour
    {

    }
}
