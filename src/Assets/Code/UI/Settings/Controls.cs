/*
 * Stores key bindings and mouse intensity in PlayerPrefs. Each Setting's key is read lazily: the
 * first Get looks it up under "Controls/" plus the setting's name, falls back to DefaultFor, and
 * caches the result in _data. Set updates the cache and saves at once.
 */
using Assets.Code.Generic;

using System.Collections.Generic;

using UnityEngine;

namespace Assets.Code.UI.Settings
{
    public class Controls : Monosingleton<Controls>
    {
        #region Setting enum
        public enum Setting
        {
            Forward,
            Backward,
            Sprint,
            Action0,
            Action1,
            Action2,
            Action3,
            Menu
        }
        #endregion
        private float _mouseIntensity;
        /// <summary>
        /// Cache of bindings already read or set; a setting is absent until its first Get or Set.
        /// </summary>
        private Dictionary<Setting, KeyCode> _data = new Dictionary<Setting, KeyCode>();

        protected override void Awake()
        {
            base.Awake();
            MouseIntensity = PlayerPrefs.GetFloat("Controls/MouseIntensity", 1f);
        }


        private KeyCode DefaultFor(Setting value)
        {
            switch (value)
            {
                case Setting.Forward:
                    return KeyCode.W;
                case Setting.Backward:
                    return KeyCode.S;
                case Setting.Sprint:
                    return KeyCode.LeftShift;
                case Setting.Action0:
                    return KeyCode.Mouse1;
                case Setting.Action1:
                    return KeyCode.Mouse0;
                case Setting.Action2:
                    return KeyCode.Mouse2;
                case Setting.Action3:
                    return KeyCode.Mouse3;
                case Setting.Menu:
                    return KeyCode.Tab;
            }

            // Reached only for values outside the enum, such as an int cast to Setting; Escape is
            // then the fallback.
            Debug.LogError("missing setting default for: " + value);

            return KeyCode.Escape;
        }

        /// <summary>
        /// Each assignment writes and saves PlayerPrefs immediately.
        /// </summary>
        public float MouseIntensity { get { return _mouseIntensity; } set { _mouseIntensity = value; PlayerPrefs.SetFloat("Controls/MouseIntensity", MouseIntensity); PlayerPrefs.Save(); } }

        public int Get(Setting s)
        {
            if (!_data.ContainsKey(s))
            {
                // For Menu, the key is "Controls/Menu" and the default is Tab.
                _data.Add(s, (KeyCode)PlayerPrefs.GetInt("Controls/" + s, (int)DefaultFor(s)));
            }
            // Returned as an int; callers cast it back to KeyCode.
            return (int)_data[s];
        }

        public void Set(Setting s, KeyCode value)
        {
            _data[s] = value;

            PlayerPrefs.SetInt("Controls/" + s, (int)_data[s]);
            PlayerPrefs.Save();
        }
    }
}
