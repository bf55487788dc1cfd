/*
 * Coroutine tweens: each public method wraps a Lerp into Run. Run steps an ease-in-out curve once
 * per frame, then lands on the end value and calls done.
 */
using System;
using System.Collections;
using UnityEngine;

public enum EaseType
{
    InOut
}

public static class Ease
{
    public static IEnumerator _Vector3(Vector3 from, Vector3 to, float time, EaseType type, Action<Vector3> step, Action done = null)
    {
        return Run(time, type, t => step(Vector3.Lerp(from, to, t)), done);
    }

    public static IEnumerator _Colors(Color from, Color to, float time, EaseType type, Action<Color> step, Action done = null)
    {
        return Run(time, type, t => step(Color.Lerp(from, to, t)), done);
    }

    private static IEnumerator Run(float time, EaseType type, Action<float> step, Action done)
    {
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            float k = t / time;
            // Quadratic ease-in-out: k 0.25 gives 0.125, and k 0.75 gives -1 + 2.5 * 0.75 = 0.875.
            step(k < 0.5f ? 2f * k * k : -1f + (4f - 2f * k) * k);
            yield return null;
        }
        // The loop stops before t reaches time, so this call makes the last value exactly the
        // target.
        step(1f);
        if (done != null)
        {
            done();
        }
    }
}
