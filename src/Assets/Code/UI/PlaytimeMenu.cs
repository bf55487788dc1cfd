/*
 * Switches between the pause menu and play. STATE true means playing: the menu panel (first child)
 * is hidden, the cursor is locked and hidden, and the HUD is shown unless spectating. STATE false
 * shows the menu and frees the cursor. The menu key toggles the state, Turn applies every side
 * effect, and Update reapplies the cursor each frame.
 */
using Assets.Code.Generic;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.UI;
using UnityEngine;

namespace Assets.Code.UI
{
    public class PlaytimeMenu : MonoBehaviour
    {
        public static bool STATE = false;
        public static PlaytimeMenu Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            PlaytimeBar.Instance.gameObject.SetActive(false);
            Cursor.lockState = CursorLockMode.None;
        }

        private void Update()
        {
            if (Input.GetKeyUp((KeyCode)Settings.Controls.Instance.Get(Settings.Controls.Setting.Menu)))
            {
                // Passing the panel's current visibility flips it: an open menu closes into play,
                // and a closed one opens.
                Turn(transform.GetChild(0).gameObject.activeSelf);
            }

            Cursor.lockState = STATE ? CursorLockMode.Locked : CursorLockMode.None;
            Cursor.visible = !STATE;
        }

        public void Turn(bool state)
        {
            STATE = state;

            transform.GetChild(0).gameObject.SetActive(!STATE);

            if (!Player.Exists || Server.Active)
            {
                // Only offline or on the hosting instance does opening the menu slow time to
                // 0.001; returning to play restores 1.
                Time.timeScale = state ? 1 : 0.001f;
            }

            PlaytimeBar.Instance.gameObject.SetActive(STATE);
            // The HUD appears only while playing and not spectating.
            MyHealth.Instance.gameObject.SetActive(STATE && !SpectateButton.IsSpectating);
            MyEnergy.Instance.gameObject.SetActive(STATE && !SpectateButton.IsSpectating);
            MyExperience.Instance.gameObject.SetActive(STATE && !SpectateButton.IsSpectating);
            MyLevel.Instance.gameObject.SetActive(STATE && !SpectateButton.IsSpectating);

            if (SpectateButton.IsSpectating)
            {
                // Checked first so Turn never adds a second SpectateController to the camera.
                if (InGameCamera.Instance.gameObject.GetComponent<SpectateController>() == null)
                {
                    InGameCamera.Instance.gameObject.AddComponent<SpectateController>();
                }
            }
            else
            {
                if (InGameCamera.Instance.gameObject.GetComponent<SpectateController>() != null)
                {
                    Destroy(InGameCamera.Instance.gameObject.GetComponent<SpectateController>());
                }
            }

            if (SpectateButton.IsSpectating)
            {
                transform.GetChild(0).gameObject.SetActive(!STATE);
            }

            Cursor.lockState = STATE ? CursorLockMode.Locked : CursorLockMode.None;
            Cursor.visible = !STATE;
        }


    }
}
