/*
 * Ties a slider handle to Controls.MouseIntensity. The handle's x position divided by the
 * background's scaled width / 20 gives a 0–1 value, which is clamped and saved. That value then
 * snaps the handle back into range and is shown as a percentage.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Settings
{
    public class ControlsSlider : MonoBehaviour
    {
        public tk2dSlicedSprite background;
        public tk2dSlicedSprite Slider;
        public tk2dTextMesh TextMesh;

        private void Start()
        {
            Slider.transform.localPosition = new Vector3(background.dimensions.x * background.scale.x / 20f * Assets.Code.UI.Settings.Controls.Instance.MouseIntensity,0,0);
        }

        private void LateUpdate()
        {
            // Example: width 200 and scale 1 give a travel of 10, so a handle at x 5 means 0.5 and
            // shows "50%". A handle at x 12 clamps to 1 and returns to x 10.
            Assets.Code.UI.Settings.Controls.Instance.MouseIntensity = Slider.transform.localPosition.x / (background.dimensions.x * background.scale.x / 20f);
            Assets.Code.UI.Settings.Controls.Instance.MouseIntensity = Mathf.Clamp01(Assets.Code.UI.Settings.Controls.Instance.MouseIntensity);
            Slider.transform.localPosition = new Vector3(background.dimensions.x * background.scale.x / 20f * Assets.Code.UI.Settings.Controls.Instance.MouseIntensity, 0, 0);

            TextMesh.text = (int)(Assets.Code.UI.Settings.Controls.Instance.MouseIntensity * 100f) + "%";
        }
    }
}
