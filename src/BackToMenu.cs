/*
 * Loads the MainMenu scene, destroys the in-game camera and gives the UI camera an AudioListener
 * in its place.
 */
using Assets.Code.UI;
using Assets.Code.GameLogic;
using Assets.Code.Generic;
using UnityEngine;

public class BackToMenu : MonoBehaviour
{
	private void Click()
	{
		Application.LoadLevel("MainMenu");
		Object.Destroy(Monosingleton<InGameCamera>.Instance.gameObject);
		Monosingleton<UICamera>.Instance.gameObject.AddComponent<AudioListener>();
	}
}
