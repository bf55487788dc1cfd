/*
 * Shows the local player's spawn status each frame. It shows nothing while a fish is controlled, a
 * fading hint while spectating, and otherwise a respawn countdown or a not-enough-points message.
 * Once the countdown ends and Space is pressed, it asks the server to spawn the selected fish.
 * With no network Player, it instead pays the fish's cost and spawns it locally at a random active
 * spawn point.
 */
using Assets.Code.Generic;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.Things.Referencing;
using Assets.Code.Maps;
using Assets.Code.UI.Extensions;
using UnityEngine;

namespace Assets.Code.UI
{
    public class MyFishState : MonoBehaviour
    {
        /// <summary>
        /// Static, so the countdown carries across frames and instances; this class only counts it
        /// down and adds to it.
        /// </summary>
        public static float RespawnTimer = 5f;

        private tk2dTextMesh TextMesh;

        private void Start()
        {
            TextMesh = GetComponent<tk2dTextMesh>();
        }

        private void Update()
        {
            if (PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity != null)
            {
                TextMesh.text = string.Empty;
            }
            else if (SpectateButton.IsSpectating)
            {
                TextMesh.text = "Spectating\n" + "Press [TAB] to open menu.";
                // Fades the text from white to transparent over 3 s, then restores white and
                // clears the text; a new fade starts on each frame this branch runs.
                StartCoroutine(Ease._Colors(Color.white, new Color(1, 1, 1, 0), 3f, EaseType.InOut, color => TextMesh.color = color, () =>
                    {
                        TextMesh.color = Color.white;
                        TextMesh.text = string.Empty;
                    }));
            }
            else
            {
                if (FishSelectButton.CurrentlySelectedLivingEntity.Cost <= PlayerCurrency.Amount)
                {
                    RespawnTimer -= Time.deltaTime;
                    // Clamped to 0–9999 and shown truncated, so 4.7 s reads "4".
                    RespawnTimer = Mathf.Clamp(RespawnTimer, 0f, 9999f);

                    TextMesh.text = "Respawn available in " + (int)RespawnTimer + " seconds...\n" + "Press [" + (KeyCode)Settings.Controls.Instance.Get(Settings.Controls.Setting.Menu) + "] to open menu.";

                    // Below 0.1 s the message switches to asking for Space.
                    if (RespawnTimer < 0.1f)
                    {
                        TextMesh.text = "Press [Space] if you're ready\n" + " or press [" + (KeyCode)Settings.Controls.Instance.Get(Settings.Controls.Setting.Menu) + "] to open menu.";
                        if (Input.GetKeyDown(KeyCode.Space))
                        {
                            if (Player.Exists)
                            {
                                // Raises the timer to at least 0.9 s, so Space is not accepted
                                // again until it counts back below 0.1, about 0.8 s later.
                                RespawnTimer += 0.9f;
                                Player.Instance.SendToServer(new SpawnRequestPacket(FishSelectButton.CurrentlySelectedLivingEntity.GetComponent<ResourceReference>().path));
                            }
                            else
                            {
                                PlayerCurrency.Amount -= FishSelectButton.CurrentlySelectedLivingEntity.Cost;

                                // The int overload of Random.Range excludes the upper bound, so
                                // any spawn in the selected fish's list can be picked.
                                var pos = Map.Instance.ActiveSpawns[FishSelectButton.CurrentlySelectedLivingEntity][Random.Range(0, Map.Instance.ActiveSpawns[FishSelectButton.CurrentlySelectedLivingEntity].Count)].transform.position;
                                PlayerController controller = Instantiate(FishSelectButton.CurrentlySelectedLivingEntity.gameObject).AddComponent<PlayerController>();
                                controller.transform.position = pos;
                                // The new fish starts at its smallest size, and the main camera
                                // jumps to it.
                                controller.GetComponent<LivingEntity>().Scale = controller.GetComponent<LivingEntity>().MinSize;
                                Camera.main.transform.position = pos;
                            }
                        }
                    }
                }
                else
                {
                    TextMesh.text = "You don't have enough points\n" + "to spawn with the selected fish.\n" + "...\n" + "Press [" + (KeyCode)Settings.Controls.Instance.Get(Settings.Controls.Setting.Menu) + "] to open menu and select\n" + "a cheaper one.";
                }
            }
        }
    }
}
