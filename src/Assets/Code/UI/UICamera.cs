/*
 * Marks the UI camera, and RequireComponent makes Unity add a Camera next to it.
 */
using Assets.Code.Generic;
using UnityEngine;

namespace Assets.Code.UI
{
    [RequireComponent(typeof(Camera))]
    public class UICamera : Monosingleton<UICamera>
    {
    }
}
