/*
 * Drives one eye of a LivingEntity. In play mode it registers with the entity, scales inversely to
 * the entity's size, tilts with Anger and swells with Pain. It also feeds EyeSlide and Focus into
 * shader properties of a material copy. Eyes under one parent share that copy: the first eye whose
 * Start finds none clones the renderer's material and owns it, and only the owner writes shader
 * values. OnEnable and OnDisable swap between the copy and the original material. In edit mode,
 * Update only refreshes Main from the parent.
 */
using UnityEngine;
using Assets.Code.GameLogic.UI;
using System.Collections.Generic;
using System;

namespace Assets.Code.Things.Extensions
{
    [ExecuteInEditMode]
    public class Eye : MonoBehaviour
    {
        public enum EyeType
        {
            Left,
            Right
        }

        public EyeType Type;
        public LivingEntity Main;
        /// <summary>
        /// The eye's resting local angles are captured in Start; Anger tilts the eye relative to
        /// them.
        /// </summary>
        private Vector3 defaultEulers;
        private Vector3 DefaultSize;
        private float updateTime;
        private List<Renderer> renderers;
        private Material _defaultMaterial;
        private Material _customMaterial;
        private float _defaultSlide;
        private float _slide;
        private float _defaultScale;
        private Vector3 _defaultOffset;
        private Vector3 _offset;
        /// <summary>
        /// This is set to false when the eye borrows a sibling's copy, so the shared material is
        /// written by only one eye.
        /// </summary>
        private bool materialIsMine = true;

        /// <summary>
        /// These cache the last applied rotation and scale, so the transform is written only when
        /// the change is large enough.
        /// </summary>
        private Quaternion rotation;
        private Vector3    scale;

        void Start()
        {
            if (Application.isPlaying)
            {
                defaultEulers = transform.localEulerAngles;

                if (Main != null)
                {
                    Main.AddEye(this);
                    DefaultSize = transform.localScale;
                    transform.localScale = NormalScale();
                    // On growth, the eye snaps to its new base size; Update then eases the Pain
                    // swelling back in.
                    Main.OnGrow += (f) =>
                    {
                        transform.localScale = NormalScale();
                    };
                }

                renderers = new List<Renderer>();
                renderers.AddRange(GetComponentsInChildren<Renderer>());

                if (renderers.Count > 0)
                {
                    _defaultMaterial = renderers[0].sharedMaterial;

                    // Only materials exposing this property get a copy, and the others keep their
                    // shared material untouched.
                    if (_defaultMaterial.HasProperty("_vieckoSlide") && _customMaterial == null)
                    {
                        for (var i = 0; i < transform.parent.childCount; i++)
                        {
                            var sibling = transform.parent.GetChild(i).GetComponent<Eye>();
                            if (sibling != null && sibling._customMaterial != null)
                            {
                                _customMaterial = sibling._customMaterial;
                                materialIsMine  = false;
                                break;
                            }
                        }

                        if (_customMaterial == null)
                        {
                            // The clone lets shader edits affect only this creature's eyes rather
                            // than every user of the shared asset. Default values are read only by
                            // the owning eye, because only it writes them back.
                            _customMaterial = Instantiate(_defaultMaterial) as Material;

                            _defaultSlide  = _defaultMaterial.GetFloat("_vieckoSlide");
                            _defaultOffset = _defaultMaterial.GetVector("_duhovkaOffset");
                            _defaultScale  = _defaultMaterial.GetFloat("_eyeScale");
                        }

                        // A disabled eye leaves its renderers alone; OnEnable assigns the copy
                        // later.
                        if (enabled)
                        {
                            foreach (var r in renderers)
                            {
                                r.sharedMaterial = _customMaterial;
                            }
                        }
                    }
                }
            }
        }

        void Update()
        {
            if (!Application.isPlaying)
            {
                Main = GetComponentInParent<LivingEntity>();
                return;
            }

            updateTime += Time.deltaTime;

            // Each unit of Anger adds 45° of local z tilt. The eye eases toward that tilt at
            // Time.deltaTime × 5 per frame and applies it only once the change exceeds 1°.
            var newRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(defaultEulers + new Vector3(0, 0, Main.Anger * 45)), Time.deltaTime * 5);
            if (Quaternion.Angle(rotation, newRotation) > 1)
            {
                transform.localRotation = rotation = newRotation;
            }

            // Pain / 2 is clamped to 0..1, so at Pain 2 or more the eye targets double its normal
            // size.
            var newScale = Vector3.Lerp(transform.localScale, NormalScale() * (1 + Mathf.Clamp01(Main.Pain / 2)), Time.deltaTime * 5);
            if (scale != newScale)
            {
                transform.localScale = scale = newScale;
            }

            if (_customMaterial != null && materialIsMine)
            {
                // Any change in the slide value triggers a write, because the threshold is zero.
                var newvieckoSlide = _defaultSlide + Main.EyeSlide * 2;
                if (Mathf.Abs(_slide - newvieckoSlide) > 0)
                {
                    _slide = newvieckoSlide;
                    _customMaterial.SetFloat("_vieckoSlide", _slide);
                }
                
                // The iris moves sideways by Focus (clamped to ±1) × 0.075 / _defaultScale. For
                // example, Focus 1 with _defaultScale 0.5 shifts it 0.15 on x. Changes under 0.05
                // are not written.
                var newOffset = _defaultOffset + Mathf.Clamp(Main.Focus, -1, 1) * Vector3.right / _defaultScale * 0.075f;
                if (Vector3.Distance(_offset, newOffset) > 0.05f)
                {
                    _offset = newOffset;
                    _customMaterial.SetVector("_duhovkaOffset", _offset);
                }
            }
        }

        /// <summary>
        /// Restores the original material on every renderer, skipping any renderer that has been
        /// destroyed.
        /// </summary>
        void OnDisable()
        {
            if (Application.isPlaying && _customMaterial != null)
            {
                foreach (var r in renderers)
                {
                    if (r != null)
                    {
                        r.sharedMaterial = _defaultMaterial;
                    }
                }
            }
        }

        void OnEnable()
        {
            if (Application.isPlaying && _customMaterial != null)
            {
                foreach (var r in renderers)
                {
                    if (r != null)
                    {
                        r.sharedMaterial = _customMaterial;
                    }
                }
            }
        }

        /// <summary>
        /// The factor is 2 − Scale / 1.2, clamped to 1..1.75. Scale 0.6 gives 1.5, Scale 0.3 or
        /// less gives 1.75, and Scale 1.2 or more gives 1, so small creatures get relatively larger
        /// eyes.
        /// </summary>
        Vector3 NormalScale()
        {
            return DefaultSize * Mathf.Clamp(2 - Main.Scale / 1.2f, 1, 1.75f);
        }
    }
}
