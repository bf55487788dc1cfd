/*
 * Free-flying spectator camera that only responds while the playtime menu flag is set. Mouse
 * motion turns a target rotation whose roll is eased back toward zero, and movement keys push a
 * target position. Each frame the transform follows both with smoothing.
 */
using Assets.Code.Generic;
using Assets.Code.UI.Settings;
using UnityEngine;

public class SpectateController : MonoBehaviour
{

	public bool SmoothPosition = true;

	private Vector3 targetPosiion;

	private Quaternion targetRotation = Quaternion.identity;

	private void Start()
	{
		targetRotation = base.transform.rotation;
		targetPosiion = base.transform.position;
		GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>().focalTransform = null;
	}

	private void Update()
	{
		if (!Assets.Code.UI.PlaytimeMenu.STATE)
		{
			return;
		}
		Quaternion mouseTurn = Quaternion.Euler(new Vector3(-Input.GetAxis("Mouse Y"), Input.GetAxis("Mouse X"), 0f));
		Quaternion rotation = base.transform.rotation;
		// Mouse Y is negated so that moving the mouse up pitches the view up.
		targetRotation *= mouseTurn;
		Vector3 eulerAngles = targetRotation.eulerAngles;
		// Adding up pitch and yaw produces roll, so each frame the roll is pulled toward zero.
		eulerAngles.z = 0f;
		targetRotation = Quaternion.Lerp(targetRotation, Quaternion.Euler(eulerAngles), Time.deltaTime);
		// The real rotation trails the target at three times the frame time.
		base.transform.rotation = Quaternion.Lerp(rotation, targetRotation, Time.deltaTime * 3f);
		if (Input.GetKey((KeyCode)Monosingleton<Controls>.Instance.Get(Controls.Setting.Forward)))
		{
			// Sprint triples the speed: 2 units per second normally, 6 while sprinting.
			targetPosiion += base.transform.forward * Time.deltaTime * ((!Input.GetKey((KeyCode)Monosingleton<Controls>.Instance.Get(Controls.Setting.Sprint))) ? 1 : 3) * 2f;
		}
		// Strafing uses the fixed A and D keys, not the Controls bindings.
		if (Input.GetKey(KeyCode.A))
		{
			targetPosiion += base.transform.right * Time.deltaTime * ((!Input.GetKey((KeyCode)Monosingleton<Controls>.Instance.Get(Controls.Setting.Sprint))) ? 1 : 3) * -2f;
		}
		if (Input.GetKey(KeyCode.D))
		{
			targetPosiion += base.transform.right * Time.deltaTime * ((!Input.GetKey((KeyCode)Monosingleton<Controls>.Instance.Get(Controls.Setting.Sprint))) ? 1 : 3) * 2f;
		}
		// Backward moves at 2 units per second, ignores sprint, and is off while a networked
		// Player exists.
		if (Input.GetKey((KeyCode)Monosingleton<Controls>.Instance.Get(Controls.Setting.Backward)) && !Monosingleton<Assets.Code.GameLogic.Net.Player>.Exists)
		{
			targetPosiion += base.transform.forward * -1f * Time.deltaTime * 2f;
		}
		if (Input.GetKeyDown(KeyCode.F1))
		{
			SmoothPosition = !SmoothPosition;
		}
		// F1 toggles smoothing. When it is off, the lerp factor 1 snaps straight to the target.
		base.transform.position = Vector3.Lerp(base.transform.position, targetPosiion, SmoothPosition ? Time.deltaTime : 1f);
	}
}
