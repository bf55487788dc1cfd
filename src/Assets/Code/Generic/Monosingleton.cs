using UnityEngine;

namespace Assets.Code.Generic
{
    /// <summary>
    /// Keeps one instance per type, which survives scene loads.
    /// </summary>
    public class Monosingleton<T> : MonoBehaviour where T : Monosingleton<T>
    {
        protected static T _instance;

        /// <summary>
        /// Reading Instance creates the object if none exists. Use Exists to check without creating
        /// one.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    CreateInstance();
                }
                return _instance;
            }
        }

        public static bool Exists
        {
            get { return _instance != null; }
        }

        public static void CreateInstance()
        {
            if (_instance != null)
            {
                return;
            }
            // Prefers a prefab in Resources named after the type. Otherwise it adds the component
            // to a new, empty GameObject.
            var prefab = Resources.Load<GameObject>(typeof(T).Name);
            if (prefab != null && prefab.GetComponent<T>() != null)
            {
                Instantiate(prefab);
            }
            else
            {
                new GameObject(typeof(T).Name).AddComponent<T>();
            }
        }

        protected virtual void Awake()
        {
            // A second copy destroys its whole GameObject.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _instance = (T)this;
            DontDestroyOnLoad(gameObject);
        }

        protected virtual void OnDestroy()
        {
            // Only the registered instance clears the slot.
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
