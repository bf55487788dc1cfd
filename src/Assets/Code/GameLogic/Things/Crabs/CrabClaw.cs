/*
 * Places a crab claw and previews its rotation in the editor, and during play registers the claw
 * with its Crab so the crab can pose it.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Crabs
{
    [ExecuteInEditMode]
    public class CrabClaw : MonoBehaviour
    {
        public Crab c;

        public Vector3 defAngle = Vector3.zero;
        public Vector3 Angle = Vector3.zero;

        public bool visualizeAngle;
        private void OnValidate()
        {
            // Captures the authored rest pose once, only while it is still zero.
            if (!Application.isPlaying && this.defAngle == Vector3.zero)
            {
                this.defAngle = this.transform.localEulerAngles;
            }
        }
        void Start()
        {
            if (Application.isPlaying)
            {
                this.c.Claws.Add(this);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // In edit mode either previews defAngle plus Angle or shows the rest pose.
            if (!Application.isPlaying)
            {
                if (this.visualizeAngle)
                {
                    this.transform.localEulerAngles = this.defAngle + this.Angle;
                }
                else
                {
                    this.transform.localEulerAngles = this.defAngle;
                }
            }
        }
        void LateUpdate()
        {
            if (Application.isPlaying)
            {
            }
        }
    }
}
