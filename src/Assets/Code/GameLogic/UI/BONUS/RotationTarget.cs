/*
 * Keeps a UI marker over the point five units ahead of the player along the current entity's
 * target rotation. It hides the marker's first child while there is no player controller or
 * in-game camera.
 */
using Assets.Code.Generic;
using Assets.Code.UI;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.BONUS
{
	public class RotationTarget : MonoBehaviour
	{
		private void Update()
		{
			if (PlayerController.Instance == null || !Monosingleton<InGameCamera>.Exists)
			{
				base.transform.GetChild(0).gameObject.SetActive(value: false);
				return;
			}
			base.transform.GetChild(0).gameObject.SetActive(value: true);
			// Converts world to screen with the in-game camera, then screen to world with the UI
			// camera, so the marker overlays that point in UI space.
			base.transform.position = Monosingleton<UICamera>.Instance.GetComponent<Camera>().ScreenToWorldPoint(Monosingleton<InGameCamera>.Instance.GetComponent<Camera>().WorldToScreenPoint(PlayerController.Instance.CurrentLivingEntity.TargetRotation * base.transform.forward * 5f + PlayerController.Instance.transform.position));
			base.transform.localEulerAngles = new Vector3(0f, 0f, (PlayerController.Instance.CurrentLivingEntity.TargetRotation * base.transform.forward).z);
		}
	}
}
