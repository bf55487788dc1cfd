using System;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Settings
{
    /// <summary>
    /// Graphics options stored in PlayerPrefs under keys that start with "Graphics/".
    /// </summary>
    public static class Graphics
    {
        public enum Setting
        {
            SUNSHAFTS,
            BLOOM,
            OCCULUSION,
            OBSCURANCE,
            DEPTH_BLUR,
            DISPLAY_FPS
        }

        public static event Action<Setting, float> OnChange;
        public static event Action<QualityLevel> OnQualityChange;

        public static float Get(Setting s)
        {
            // Options that were never set read as 1.
            return PlayerPrefs.GetFloat("Graphics/" + s, 1f);
        }

        public static float FogDistance
        {
            get { return PlayerPrefs.GetFloat("Graphics/FogDistance", 0.5f); }
            // Stored clamped to 0–1. The default is 0.5.
            set { PlayerPrefs.SetFloat("Graphics/FogDistance", Mathf.Clamp01(value)); }
        }

        public static QualityLevel Quality
        {
            get { return (QualityLevel)PlayerPrefs.GetInt("Graphics/Quality", (int)QualityLevel.Fantastic); }
        }
    }
}
