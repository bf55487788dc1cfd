using UnityEngine;

namespace Assets.Code.GameLogic.Net
{
    // client side: holds a thing of the server's map kinematic and eases it to where the server last said it is
    public class NetworkInterpolator : MonoBehaviour
    {
        public Vector3 NextPosition;
        public Vector3 Rotation;

        private void Awake()
        {
            NextPosition = transform.position;
            Rotation = transform.eulerAngles;
            GetComponent<Rigidbody>().isKinematic = true;
        }

        /// <summary>
        /// Each frame closes a deltaTime*10 share of the remaining gap. At 60 fps that is about a
        /// sixth; at 10 fps or slower it snaps straight to the target.
        /// </summary>
        private void Update()
        {
            transform.position = Vector3.Lerp(transform.position, NextPosition, Time.deltaTime * 10f);
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(Rotation), Time.deltaTime * 10f);
        }
    }
}
