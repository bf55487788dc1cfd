/*
 * Shows the quest window only while the Q key is held and hides it otherwise.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.UI
{
    public class MyQuest : MonoBehaviour
    {
        public GameObject Window;

        private void Start()
        {
        }

        private void Update()
        {
            Window.gameObject.SetActive(Input.GetKey(KeyCode.Q));
        }
    }
}
