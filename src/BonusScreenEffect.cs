/*
 * Full-screen flash that fades from opaque white to transparent over 0.75 s, then destroys itself.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(tk2dSlicedSprite))]
public class BonusScreenEffect : MonoBehaviour
{
	private tk2dSlicedSprite sprite;

	private void Start()
	{
		sprite = GetComponent<tk2dSlicedSprite>();
		// 1.1 × 1.25 = 1.375 times the screen size in pixels, so the sprite overfills the edges.
		sprite.dimensions = new Vector2(Screen.width, Screen.height) * 1.1f * 1.25f;
		StartCoroutine(Ease._Colors(Color.white, new Color(1f, 1f, 1f, 0f), 0.75f, EaseType.InOut, delegate(Color c)
		{
			sprite.color = c;
		}, delegate
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}));
	}
}
