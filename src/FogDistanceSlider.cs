/*
 * Maps a slider handle to Graphics.FogDistance. The x position divided by the background's scaled
 * width / 20 gives the value, which is written back, used to reposition the handle and shown as a
 * percentage.
 */
using UnityEngine;

public class FogDistanceSlider : MonoBehaviour
{
    public tk2dSlicedSprite background;
    public tk2dSlicedSprite Slider;
    public tk2dTextMesh TextMesh;

    private void Start()
    {
        Slider.transform.localPosition = new Vector3(background.dimensions.x * background.scale.x / 20f * Assets.Code.GameLogic.UI.Settings.Graphics.FogDistance, 0, 0);
    }

    private void LateUpdate()
    {
        Assets.Code.GameLogic.UI.Settings.Graphics.FogDistance = Slider.transform.localPosition.x / (background.dimensions.x * background.scale.x / 20f);
        Slider.transform.localPosition = new Vector3(background.dimensions.x * background.scale.x / 20f * Assets.Code.GameLogic.UI.Settings.Graphics.FogDistance, 0, 0);

        // A value of 0 shows 50% and 1 shows 100%.
        TextMesh.text = (int)(100f * (0.5f + 0.5f * Assets.Code.GameLogic.UI.Settings.Graphics.FogDistance)) + "%";
    }
}
