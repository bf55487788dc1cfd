/*
 * Draws a white debug ray along each contact normal whenever the jaw's collider hits something.
 */
using Assets.Code.Things.Extensions;
using UnityEngine;

public class Jaw : MonoBehaviour {

    void OnCollisionEnter(Collision collision)
        {
            foreach (ContactPoint contact in collision.contacts)
            {
                Debug.DrawRay(contact.point, contact.normal, Color.white);
            }
        }
}
