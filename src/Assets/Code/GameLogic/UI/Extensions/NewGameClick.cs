/*
 * Starts a game from a menu button in one of two ways. With an address set, it connects the shared
 * Player to that server and logs in once connected. With no address, it loads the scene named
 * after this GameObject through the loading scene. After that load it removes the UI camera's
 * AudioListener and, when Host is set, adds a Server to the map.
 */
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Generic;
using Assets.Code.Maps;
using Assets.Code.UI;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Extensions
{
    public class NewGameClick : MonoBehaviour
    {
        /// <summary>
        /// When true and no address is given, the loaded map also runs a Server.
        /// </summary>
        public bool Host;
        public string IpAdress = string.Empty;

        private void StartGame()
        {
            // An empty address selects the local path below; any non-empty text is used as a
            // remote address.
            if (!string.IsNullOrEmpty(IpAdress))
            {
                var dialogue = Dialogue.ShowWait("Attempting to connect to:\n" + IpAdress);
                // Both handlers close the wait dialogue. Connecting sends a login with a fixed
                // username; failing shows an error and destroys the Player object.
                Player.Instance.OnConnect += () =>
                    {
                        Destroy(dialogue.gameObject);
                        Dialogue.ShowWait("Waiting for server to respond...");
                        Player.Instance.SendToServer(new LoginPacket
                            {
                                Username = "No username specified"
                            });
                    };
                Player.Instance.OnFailedToConnect += () =>
                    {
                        Destroy(dialogue.gameObject);
                        Dialogue.ShowOk("Couldn't connect to:\n" + IpAdress);

                        Destroy(Player.Instance.gameObject);
                    };
                Player.Instance.Connect(IpAdress);
            }
            else
            {
                // The loading scene loads the scene named by this GameObject's name, and OnLoad
                // runs only after that scene has loaded.
                LoadingScreen.SceneName = name;
                LoadingScreen.OnLoad = delegate
                    {
                        if (UICamera.Instance.GetComponent<AudioListener>() != null)
                        {
                            Destroy(UICamera.Instance.GetComponent<AudioListener>());
                        }

                        if (Host)
                        {
                            Map.Instance.gameObject.AddComponent<Server>();
                        }
                    };
                Application.LoadLevel("LoadingGame");
            }
        }
    }
}
