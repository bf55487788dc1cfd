/*
 * Downloads a promo in two steps and shows it on a plane. The text at link holds a destination
 * address and an image address separated by a space; the image becomes the plane's texture, and a
 * click opens the destination. A spinner turns until the image arrives, after which the plane's
 * color eases to white. The whole object shrinks away while the middle panel is open and grows
 * back otherwise. Any download error hides the spinner and label and leaves the destination empty,
 * so clicks do nothing.
 */
using System.Collections;

using Assets.Code.UI;
using UnityEngine;

namespace Assets.Code.GameLogic.UI
{
    public class Promo : MonoBehaviour
    {
        public string link = "http://promo.example/test.html";

        public tk2dSprite LoadingSprite;
        public Renderer Plane;
        public tk2dTextMesh loadingLabel;
        public GameObject WebPlayerImage;

        private WWW www;
        private bool finished;

        private string _destinationLink;

        private void Start()
        {
            StartCoroutine(Continue());
        }

        private void Update()
        {
            if (Button.MiddlePanel != null && Button.MiddlePanel.gameObject.activeSelf)
            {
                // Each frame moves 8 × deltaTime of the remaining way, an exponential ease rather
                // than a tween with a fixed duration.
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime * 8);
            }
            else
            {
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one, Time.deltaTime * 8);
            }

            if (!finished)
            {
                // Spins the loading sprite one full turn per second.
                LoadingSprite.transform.localEulerAngles += Vector3.forward * Time.deltaTime * 360;
            }
            else
            {
                Plane.material.SetColor("_Color", Color.Lerp(Plane.material.GetColor("_Color"), Color.white, Time.deltaTime / 3));
            }
        }

        private IEnumerator Continue()
        {
            www = new WWW(link);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Couldn't download");
                Debug.LogError(www.error);

                LoadingSprite.gameObject.SetActive(false);
                loadingLabel.gameObject.SetActive(false);

                yield break;
            }

            Debug.Log("Downloaded:  " + www.text);
            // " "[0] is the space character. For the text "a b", a becomes the click target and b
            // the image to fetch.
            var links = www.text.Split(" "[0]);
            _destinationLink = links[0];
            www = new WWW(links[1]);

            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Couldn't download");
                Debug.LogError(www.error);

                LoadingSprite.gameObject.SetActive(false);
                loadingLabel.gameObject.SetActive(false);

                yield break;
            }

            Plane.material.mainTexture = www.texture;
            Plane.gameObject.SetActive(true);
            finished = true;
            LoadingSprite.gameObject.SetActive(false);
            loadingLabel.gameObject.SetActive(false);

        }

        private void OnClick()
        {
            if (string.IsNullOrEmpty(_destinationLink))
            {
                return;
            }
            Application.OpenURL(_destinationLink);
        }
    }
}
