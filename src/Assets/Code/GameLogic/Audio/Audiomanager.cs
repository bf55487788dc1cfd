/*
 * Plays positional one-shot sound effects from clips loaded under Resources/Audio, and keeps the
 * music and sound volume levels, reading them from PlayerPrefs in Awake and saving them in
 * OnDestroy. PlaySoundEffect takes an AudioSoundEffect from Pool or creates a new child object,
 * then configures and plays it. AudioSoundEffect appends itself back to Pool once its clip has
 * finished, so Pool is state shared by the two classes.
 */
using System.Collections.Generic;
using Assets.Code.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.Audio
{
    public class Audiomanager : Monosingleton<Audiomanager>
    {
        /// <summary>
        /// Backing value for MusicVolume; it is static, so it keeps its value whether or not an
        /// instance exists.
        /// </summary>
        private static float _musicVolume;
        /// <summary>
        /// Idle sound objects ready for reuse; AudioSoundEffect.AddToPool appends to the end and
        /// PlaySoundEffect takes from the front.
        /// </summary>
        public LinkedList<AudioSoundEffect> Pool = new LinkedList<AudioSoundEffect>();

        /// <summary>
        /// Clips keyed by asset name; two clips with the same name under Audio would make Add throw
        /// in Awake.
        /// </summary>
        private Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();

        public static float MusicVolume
        {
            get { return _musicVolume; }
            set
            {
                _musicVolume = value;
                // Without an instance the value is only stored; the music AudioSource gets a fifth
                // of it, e.g. 0.5 becomes 0.1.
                if (_instance != null)
                    Instance.GetComponent<AudioSource>().volume = value * 0.2f;
            }
        }

        public static float SoundVolume { get; set; }

        protected override void Awake()
        {
            base.Awake();
            if (Application.isPlaying)
            {
                // The 0.5 defaults apply until OnDestroy has saved values at least once.
                MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.5f);
                SoundVolume = PlayerPrefs.GetFloat("SoundVolume", 0.5f);
                foreach (AudioClip clip in Resources.LoadAll<AudioClip>("Audio"))
                {
                    _clips.Add(clip.name, clip);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
            PlayerPrefs.SetFloat("SoundVolume", SoundVolume);
        }

        public void PlaySoundEffect(string name, Vector3 pos, float volume)
        {
            AudioSoundEffect e;
            // Reuses the object that went idle first; a new child GameObject is only created when
            // the pool is empty.
            if (Pool.Count > 0)
            {
                e = Pool.First.Value;
                Pool.RemoveFirst();
            }
            else
            {
                GameObject g = new GameObject("sound");
                g.transform.parent = transform;
                e = g.AddComponent<AudioSoundEffect>();
            }
            e.transform.position = pos;
            try
            {
                // An unknown name logs an error and plays with no clip, which AudioSoundEffect
                // returns to the pool after zero seconds.
                e.clip = _clips[name];
            }
            catch (KeyNotFoundException)
            {
                Debug.LogError("Not found audio: " + name);
                e.clip = null;
            }
            e.spatialBlend = 1;
            e.rolloffMode = AudioRolloffMode.Linear;
            // Fully 3D with linear falloff, so the sound fades to silence 7 units from pos.
            e.maxDistance = 7;
            // The caller's volume is scaled by the global setting, e.g. 0.8 * 0.5 = 0.4.
            e.volume = volume * SoundVolume;
            e.Play();
        }
    }
}
