/*
 * Wraps an AudioSource that it adds to its own GameObject in Awake and forwards the few settings
 * Audiomanager needs. After a non-looping clip has played for its length, the object appends
 * itself to Audiomanager.Pool for reuse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.GameLogic.Audio;
using Assets.Code.Generic;

public class AudioSoundEffect : MonoBehaviour
{
    private AudioSource s;

    private void Awake()
    {
        s = gameObject.AddComponent<AudioSource>();

    }

    #region shortcuts

    public AudioClip clip {
        get { return s.clip; }
        set { s.clip = value; }
    }

    public float spatialBlend {
        get { return s.spatialBlend; }
        set { s.spatialBlend = value; }
    }

    public AudioRolloffMode rolloffMode {
        get { return s.rolloffMode; }
        set { s.rolloffMode = value; }
    }
    public float maxDistance {
        get { return s.maxDistance; }
        set { s.maxDistance = value; }
    }

    public float volume
    {
        get { return s.volume; }
        set { s.volume = value; }
    }

    #endregion

    public void Play()
    {
        s.Play();
        if (!s.loop)
        {
            // A 2.5 s clip returns to the pool after 2.5 s, a null clip returns at once, and
            // looping sources never return.
            StartCoroutine(AddToPool(s.clip == null ? 0f : s.clip.length));
        }
    }

    IEnumerator AddToPool(float time)
    {
        yield return new WaitForSeconds(time);
        Monosingleton<Audiomanager>.Instance.Pool.AddLast(this);
    }
}
