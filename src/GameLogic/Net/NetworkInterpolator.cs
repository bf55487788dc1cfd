using UnityEngine;

namespace Assets.Code.GameLogic.Net
{
    public class NetworkInterpolator : MonoBehaviour
    {
        public Vector3 NextPosition;
        public Vector3 Rotation;
    }
}
