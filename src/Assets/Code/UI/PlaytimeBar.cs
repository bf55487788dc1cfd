/*
 * Exposes the most recently awakened bar through Instance so PlaytimeMenu can show and hide it.
 */
using UnityEngine;

namespace Assets.Code.UI
{
    public class PlaytimeBar : MonoBehaviour {

        public static PlaytimeBar Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }
    }
}
