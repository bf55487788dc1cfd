/*
 * Shows this object only above Good quality and follows quality changes; unsubscribing on destroy
 * stops the static event from keeping this object referenced.
 */
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;

public class LightInstance : MonoBehaviour
{
    void Start()
    {
        gameObject.SetActive(Graphics.Quality > QualityLevel.Good);

        Graphics.OnQualityChange += OnQualityChange;
    }

    void OnQualityChange(QualityLevel Q)
    {
        gameObject.SetActive(Q > QualityLevel.Good);
    }

    void OnDestroy()
    {
        Graphics.OnQualityChange -= OnQualityChange;
    }
}
