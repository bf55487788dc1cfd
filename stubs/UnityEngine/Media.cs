// Stand-in for Unity's animation, audio and rendering types: plain data that keeps what the scripts set
// (nothing is drawn or heard); Animation states advance their time; Camera does plain perspective maths.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float time, speed = 1f;
        public int layer;
        public bool enabled;
        public float length { get { return clip.length; } }
        /// <summary>
        /// Empty here, so the mixing transform is ignored; in Unity it limits the state to that
        /// transform and its children.
        /// </summary>
        public void AddMixingTransform(Transform mix) { }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        [NonSerialized] List<AnimationState> states = new List<AnimationState>();

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

        public void AddClip(AnimationClip newClip, string newName)
        {
            states.Add(new AnimationState { name = newName, clip = newClip });
            if (clip == null) clip = newClip;
        }

        internal override void CopyFrom(Component source, Func<object, object> remap)
        {
            base.CopyFrom(source, remap);
            foreach (var s in ((Animation)source).states)
            {
                states.Add(new AnimationState { name = s.name, clip = s.clip, time = s.time, speed = s.speed, layer = s.layer, enabled = s.enabled });
            }
        }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null) return false;
            // Other states on the layer are only disabled and keep their time, whereas Unity's
            // Play rewinds the animations it stops.
            foreach (var s in states.Where(s => s.layer == state.layer)) s.enabled = false;
            state.enabled = true;
            return true;
        }
        public void Stop()
        {
            foreach (var s in states)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }
        /// <summary>
        /// targetWeight is ignored and the state is only enabled, while Unity fades the state's
        /// weight toward it.
        /// </summary>
        public void Blend(string animation, float targetWeight)
        {
            var state = this[animation];
            if (state == null) return;
            state.enabled = true;
        }
        public void Sample() { }

        internal override void Tick(float dt)
        {
            // Time grows without limit and no state is disabled at the end of its clip, unlike
            // Unity, where a non-looping clip stops when it ends.
            foreach (var s in states.Where(s => s.enabled)) s.time += dt * s.speed;
        }
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, maxDistance = 500f;
        public bool loop, playOnAwake = true;
        [NonSerialized] internal bool awoken;
        public AudioRolloffMode rolloffMode;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true once set, while in Unity it turns false when a non-looping clip
        /// finishes.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    public class AudioListener : Behaviour { }

    public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

    public static class RenderSettings
    {
        public static Color fogColor;
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        internal byte[] bytes = new byte[0];
        public int width { get; private set; }
        public int height { get; private set; }
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Mesh : Object { }

    public class Material : Object
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(string name) { this.name = name; }

        internal override Object CloneAsset()
        {
            var copy = (Material)base.CloneAsset();
            copy.properties = new Dictionary<string, object>(properties);
            return copy;
        }

        T Get<T>(string name) { object v; return properties.TryGetValue(name, out v) ? (T)v : default(T); }
        /// <summary>
        /// True only for names set on this material, whereas Unity answers by the material's
        /// shader.
        /// </summary>
        public bool HasProperty(string name) { return properties.ContainsKey(name); }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public Vector4 GetVector(string name) { return Get<Vector4>(name); }
        public void SetVector(string name, Vector4 value) { properties[name] = value; }
        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetColor(string name, Color value) { properties[name] = value; }
        public Texture mainTexture { get { return Get<Texture>("_MainTex"); } set { properties["_MainTex"] = value; } }
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static implicit operator Vector4(Vector3 v) { return new Vector4(v.x, v.y, v.z, 0f); }
        public static implicit operator Vector3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        /// <summary>
        /// Returns the shared material itself, while Unity's getter gives the renderer its own copy
        /// on first use.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class ParticleRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class LODGroup : Component { }

    public class ParticleSystem : Component
    {
        public float emissionRate = 10f, startLifetime = 5f;
        public void Play() { }
    }

    public class Light : Behaviour { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.objects)
                {
                    if (go.destroyed || !go.activeInHierarchy || go.tag != "MainCamera") continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        float Focal { get { return Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = local.z == 0f ? 1e-5f : local.z;
            return new Vector3(Screen.width / 2f + local.x * Focal / z, Screen.height / 2f + local.y * Focal / z, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var local = new Vector3((position.x - Screen.width / 2f) * position.z / Focal, (position.y - Screen.height / 2f) * position.z / Focal, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
