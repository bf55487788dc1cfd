/*
 * Holds gameplay settings stored in PlayerPrefs and drives the physics step. TickRate sets
 * Time.fixedDeltaTime and the static Speed, and FishAmount is a clamped 0–1 value. FixedUpdate
 * later retunes the step to follow the smoothed frame time.
 */
using Assets.Code.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Settings
{
    public class Gameplay : Monosingleton<Gameplay>
    {
        private float _tickRate;
        private float _fishAmount;

        public float TickRate
        {
            get { return _tickRate; }
            set
            {
                _tickRate = Mathf.Clamp01(value);
                // TickRate 0 gives a step of 0.1 s and TickRate 1 gives 0.034 s. The default 0.5
                // gives 0.067 s, which makes Speed 1.34.
                Time.fixedDeltaTime = 0.1f - 0.066f * _tickRate;
                Speed = Time.fixedDeltaTime * 20f;

                Debug.Log("Speed: " + Speed);
                PlayerPrefs.SetFloat("TickRate", value);
            }
        }

        public float FishAmount
        {
            get { return _fishAmount; }
            set
            {
                _fishAmount = Mathf.Clamp01(value);
                PlayerPrefs.SetFloat("FishAmount", value);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            TickRate = PlayerPrefs.GetFloat("TickRate", 0.5f);
            FishAmount = PlayerPrefs.GetFloat("FishAmount", 0.5f);
        }

        private float deltaTime;

        public static float Speed { get; set; }

        private void Update()
        {
            // Smooths frame time by moving toward each frame's duration by a fraction equal to
            // that duration; it starts from 0.
            deltaTime = Mathf.Lerp(deltaTime, Time.deltaTime, Time.deltaTime);
        }

        private void FixedUpdate()
        {
            // When the smoothed frame time differs from the step by more than 0.01 s, the step
            // follows it, bounded to 0.033–0.1 s, replacing the value set through TickRate.
            if (Mathf.Abs(Time.fixedDeltaTime - deltaTime) > 0.01f)
            {
                Time.fixedDeltaTime = Mathf.Clamp(deltaTime, 0.033f, 1f / 10f);

                Speed = Time.fixedDeltaTime * 20f;
            }
        }
    }
}
