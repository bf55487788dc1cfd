/*
 * Drives the in-game camera's image effects. Each frame it tints the fog and the water depth
 * colour by camera height and sets the fog distances from the graphics settings. It also switches
 * effect components on or off whenever Graphics reports a change. Enabled is static, so it can be
 * set before the camera exists: Start applies the stored value, and later the setter applies it
 * directly. The OnChange subscription lasts only while the object is active, so turning Enabled
 * off also stops settings updates.
 */
using Assets.Code.Generic;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;

namespace Assets.Code.GameLogic
{
    public class InGameCamera : Monosingleton<InGameCamera>
    {
        private static bool _enabled = true;

        public static bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (Exists)
                    Instance.gameObject.SetActive(value);
            }
        }

        private void Start()
        {
            // Applies any Enabled value set before this instance existed.
            gameObject.SetActive(Enabled);
            GetComponent<SunShafts>().sunTransform = Map.Instance.Sun.transform;
            RefreshSettings();
            foreach (ParticleSystem particleSystem in GetComponentsInChildren<ParticleSystem>())
            {
                particleSystem.Play();
            }
        }

        [SerializeField]
        private Color32 fogColor;
        [SerializeField]
        private Color32 waterColor;

        public Material waterMaterial;

        private void Update()
        {
            if (Application.isPlaying)
            {
                // Color32.Lerp clamps t to 0..1, so both colours stay fully saturated down to y =
                // -23 and darken below it, reaching the half-black mix at y = -43, where 1.15 +
                // (-23 / 20) = 0.
                float deapfactor = 1.15f + ((20 + transform.position.y) / 20);
                RenderSettings.fogColor = Color32.Lerp(Color32.Lerp(Color.black, fogColor, 0.5f), fogColor, deapfactor);


                // With FogDistance 0.5, heightDensity becomes 80 and startDistance 37079.
                GetComponent<GlobalFog>().heightDensity = 60 + 40 * Graphics.FogDistance;
                GetComponent<GlobalFog>().startDistance = 12079 + 50000 * Graphics.FogDistance;

                waterMaterial.SetColor("_DepthColor", Color32.Lerp(Color32.Lerp(Color.black, waterColor, 0.5f), waterColor, deapfactor));
            }
        }

        private void RefreshSettings()
        {
            // Each effect is on only when its setting value is above 0.5.
            GetComponent<SunShafts>().enabled = Graphics.Get(Graphics.Setting.SUNSHAFTS) > 0.5f;
            GetComponent<Bloom>().enabled = Graphics.Get(Graphics.Setting.BLOOM) > 0.5f;
            GetComponent<ScreenSpaceAmbientOcclusion>().enabled = Graphics.Get(Graphics.Setting.OCCULUSION) > 0.5f;
            GetComponent<ScreenSpaceAmbientObscurance>().enabled = Graphics.Get(Graphics.Setting.OBSCURANCE) > 0.5f;
            GetComponent<DepthOfField>().enabled = Graphics.Get(Graphics.Setting.DEPTH_BLUR) > 0.5f;
        }

        /// <summary>
        /// Matches the OnChange signature; it ignores which setting changed and re-applies all of
        /// them.
        /// </summary>
        private void RefreshSettings(Graphics.Setting setting, float f)
        {
            RefreshSettings();
        }


        private void OnEnable()
        {
            // Paired with the removal in OnDisable, so a deactivated camera holds no handler.
            Graphics.OnChange += RefreshSettings;
        }

        private void OnDisable()
        {
            Graphics.OnChange -= RefreshSettings;
        }
    }
}
