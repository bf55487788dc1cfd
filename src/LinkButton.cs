/*
 * Opens the configured url with the platform's default handler when clicked.
 */
using UnityEngine;

public class LinkButton : MonoBehaviour
{
	public string url;

	private void OnClick()
	{
		Application.OpenURL(url);
	}
}
