/*
 * Shows the frame rate on a text mesh, adding the network ping while a Player singleton exists. It
 * shows or hides itself as the DISPLAY_FPS graphics setting crosses 0.5.
 */
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Generic;
using UnityEngine;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;

namespace Assets.Code.GameLogic.UI.Extensions
{
	public class FPSLabel : MonoBehaviour
	{
		private float frameCount;

		private float dt;

		private float fps;

		private float updateRate = 1f;

		private tk2dTextMesh TextMesh;

		private void Awake()
		{
			TextMesh = GetComponent<tk2dTextMesh>();
			base.gameObject.SetActive(Graphics.Get(Graphics.Setting.DISPLAY_FPS) > 0.5f);
			// This is a static event, so OnDestroy must unsubscribe or the handler would outlive
			// the object.
			Graphics.OnChange += OnChange;
		}

		private void OnChange(Graphics.Setting setting, float f)
		{
			if (setting == Graphics.Setting.DISPLAY_FPS)
			{
				base.gameObject.SetActive(f > 0.5f);
			}
		}

		private void OnDestroy()
		{
			Graphics.OnChange -= OnChange;
		}

		private void Update()
		{
			frameCount += 1f;
			dt += Time.deltaTime;
			// With updateRate 1 the text refreshes about once a second: 61 frames over 1.02 s
			// gives 59.8, shown as 59, and the leftover 0.02 s starts the next window.
			if (dt > 1f / updateRate)
			{
				fps = frameCount / dt;
				frameCount = 0f;
				dt -= 1f / updateRate;
				TextMesh.text = "FPS: " + (int)fps + ((!Monosingleton<Player>.Exists) ? string.Empty : ("\nPing: " + Monosingleton<Player>.Instance.Ping + "ms"));
			}
		}
	}
}
