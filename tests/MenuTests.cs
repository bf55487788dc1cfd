/*
 * Plays the main menu through the Game harness. Tests click buttons by their labels, run simulated
 * time, and then check which objects are active, what Screen prints and what reached the captured
 * log. Objects are found by their exact hierarchy path. The promo tests start a local HTTP server
 * on a free port and wait in real time while the game downloads from it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Assets.Code.GameLogic;
using Assets.Code.UI;
using FeedAndGrow;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Returns the first live object whose path matches exactly; First throws when none does,
        /// and that fails the test.
        /// </summary>
        static GameObject Object(string path)
        {
            return UnityEngine.Host.Objects.First(o => UnityEngine.Host.PathOf(o.transform) == path);
        }

        [Fact]
        public void LeftButtonsShowTheirPanelAndHideTheOthersAndMiddleButtonsOpenTheRightPanel()
        {
            using (var game = new Game())
            {
                var play = Object("Menu/Play/PlayPanel");
                var settings = Object("Menu/Settings/SettingsPanel");
                // The Play panel starts hidden until its button is clicked.
                Assert.False(play.activeSelf);

                game.Do("click Play");
                Assert.True(play.activeSelf);
                // After one simulated second, the opened panel has settled at full scale.
                game.Do("wait 1");
                Assert.Equal(Vector3.one, play.transform.localScale);

                game.Do("click Settings", "wait 1");
                // Opening Settings hides the Play panel, so only one left-hand panel shows at a
                // time.
                Assert.False(play.activeSelf);
                Assert.True(settings.activeSelf);
                // Screen prints each text as a line of the form text, path, colon and value.
                Assert.Contains("text Menu/Settings/SettingsPanel/Graphics: Graphics", game.Screen());

                game.Do("click Controls", "wait 1");
                Assert.Contains("Controls/ControlsPanel/Forward/Key: W", game.Screen());
                game.Do("click Graphics", "wait 1");
                // Graphics and Controls are tabs inside Settings, and showing one hides the other.
                Assert.False(Object("Menu/Settings/SettingsPanel/Controls/ControlsPanel").activeSelf);
                Assert.True(Object("Menu/Settings/SettingsPanel/Graphics/GraphicsPanel").activeSelf);

                game.Do("click Website");
                // Opening a link is observed as an OpenURL line in the captured log.
                Assert.Contains("OpenURL http://feedandgrow.example/", game.Log.ToString());
            }
        }

        // a promo server on this machine: "/" answers "DESTINATION IMAGEURL", "/image" the image, anything else 404
        static HttpListener Serve(out string url)
        {
            // Binding port 0 lets the system pick a free port; its number is read and the socket
            // released so HttpListener can use it.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            url = "http://localhost:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            var image = url + "image";
            // Requests are answered on a background thread while the test thread runs frames, and
            // IsBackground keeps this thread from holding the process open.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContext throws once the listener is stopped or disposed, and that ends
                    // the thread.
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    var path = context.Request.Url.AbsolutePath;
                    // The root path answers with a destination link and the image address,
                    // separated by a space; every other path gets the body PNG.
                    var body = Encoding.UTF8.GetBytes(path == "/" ? "http://destination.example/ " + image : "PNG");
                    // Unknown paths are marked 404 but still get the same PNG body.
                    if (path != "/" && path != "/image") context.Response.StatusCode = 404;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        [Fact]
        public void ThePromoDownloadsItsLinkAndImageAndOpensTheDestination()
        {
            string url;
            // Using blocks dispose in reverse order, so the game shuts down before the server
            // stops.
            using (var server = Serve(out url))
            using (var game = new Game(url))
            {
                var plane = Object("Menu/Promo/Plane");
                // Until is used because the download runs on another thread and takes real time,
                // not frames.
                game.Until(() => plane.activeSelf);
                Assert.True(plane.activeSelf);
                Assert.False(Object("Menu/Promo/LoadingSprite").activeSelf);
                Assert.False(Object("Menu/Promo/LoadingLabel").activeSelf);

                // The click opens the destination that the root response named.
                game.Do("click Promo");
                Assert.Contains("OpenURL http://destination.example/", game.Log.ToString());
            }
        }

        [Fact]
        public void APromoServerErrorIsLoggedAndTheLoadingSignsHidden()
        {
            string url;
            using (var server = Serve(out url))
            using (var game = new Game(url + "missing"))
            {
                var label = Object("Menu/Promo/LoadingLabel");
                // The label hides once the download has ended, here with an error.
                game.Until(() => !label.activeSelf);
                Assert.False(label.activeSelf);
                Assert.False(Object("Menu/Promo/LoadingSprite").activeSelf);
                Assert.False(Object("Menu/Promo/Plane").activeSelf);
                Assert.Contains("[Error] Couldn't download", game.Log.ToString());
                Assert.Contains("404", game.Log.ToString());

                game.Do("click Promo");
                // With no downloaded link, clicking the promo opens nothing.
                Assert.DoesNotContain("OpenURL", game.Log.ToString());
            }
        }

        [Fact]
        public void PlayReefLoadsTheMapThroughTheLoadingScreen()
        {
            using (var game = new Game())
            {
                game.Do("click Play", "click Reef");
                // Choosing a map goes first to the LoadingGame scene, which shows progress.
                Assert.Equal("LoadingGame", Application.loadedLevelName);
                game.Run(2 * Game.Step);
                // After two frames the loading screen already shows a percentage from 10 to 99.
                Assert.Matches("text LoadingScreen/Percent: [1-9][0-9]%", game.Screen());

                game.Do("wait 1");
                Assert.Equal("Reef", Application.loadedLevelName);
                // Once the map is loaded, no LoadingScreen component is left.
                Assert.DoesNotContain(UnityEngine.Host.Objects, o => o.GetComponent<LoadingScreen>() != null);
                Assert.True(InGameCamera.Exists && InGameCamera.Instance.gameObject.activeSelf);
                // Once the map runs, the UI camera carries no AudioListener.
                Assert.Null(UICamera.Instance.GetComponent<AudioListener>());
                Assert.True(Object("UI/PlaytimeMenu/Menu").activeSelf);
                // Spectating by default shows the playtime menu and hides the playtime bar.
                Assert.False(Object("UI/PlaytimeBar").activeSelf);

                var screen = game.Screen();
                Assert.Contains("text UI/FishState: Spectating", screen);
                // The species lists hold clones of their example row, one per fish type.
                Assert.Contains("Predators/List/Example(Clone): Bibos", screen);
                Assert.Contains("Crabs/List/Example(Clone): Crab", screen);
            }
        }

        [Fact]
        public void DialoguesShowTheirTextAndTheOkButtonClosesThem()
        {
            using (var game = new Game())
            {
                // Both dialogues are opened directly rather than by a click, and they can be open
                // at the same time.
                Dialogue.ShowWait("Waiting for server to respond...");
                Dialogue.ShowOk("Couldn't connect to:\nnowhere");
                game.Run(0.5f);
                var screen = game.Screen();
                Assert.Contains("WaitDialogue(Clone)/Label: Waiting for server to respond...", screen);
                // Screen prints a line break inside a text as a spaced bar, so to, a break and
                // nowhere appear as to: | nowhere.
                Assert.Contains("OkDialogue(Clone)/Label: Couldn't connect to: | nowhere", screen);

                game.Do("click OK");
                Assert.DoesNotContain("OkDialogue", game.Screen());
                // OK closes only its own dialogue, and the wait dialogue stays.
                Assert.Contains("WaitDialogue", game.Screen());
            }
        }
    }
}
