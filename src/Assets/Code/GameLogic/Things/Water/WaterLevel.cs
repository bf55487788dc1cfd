/*
 * Each physics step publishes this object's height as the shared ActiveThing.WaterLevel. When a
 * collider whose rigidbody carries an ActiveThing enters the trigger, it spawns a splash at water
 * height.
 */
using Assets.Code;
using Assets.Code.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Water
{
	public class WaterLevel : MonoBehaviour
	{
		private void FixedUpdate()
		{
			ActiveThing.WaterLevel = base.transform.position.y;
		}

		private void OnTriggerEnter(Collider other)
		{
			if (other.attachedRigidbody != null)
			{
				ActiveThing component = other.attachedRigidbody.GetComponent<ActiveThing>();
				if (component != null)
				{
					Vector3 position = component.transform.position;
					// Magnitude is clamped to 1–10.9 and truncated, choosing one of ten effects
					// (4.7 gives SplashEffect4). The splash sits at water height under the object
					// and faces up.
					Monosingleton<GFX>.Instance.Spawn("SplashEffect" + (int)Mathf.Clamp(component.Magnitude, 1f, 10.9f), new Vector3(position.x, ActiveThing.WaterLevel, position.z), Quaternion.LookRotation(Vector3.up));
				}
			}
		}
	}
}
