/*
 * Runs in the loading scene. Callers set the static SceneName and OnLoad, then Load switches to
 * this scene, and this object survives the next switch. It loads SceneName asynchronously while
 * filling an 800-wide bar and a percent label, then calls OnLoad once, clears it and destroys
 * itself. The in-game camera stays disabled for the whole load.
 */
using System;
using System.Collections;

using Assets.Code.Generic;
using Assets.Code.GameLogic;

using UnityEngine;

namespace Assets.Code.UI
{
    public class LoadingScreen : MonoBehaviour
    {
        /// <summary>
        /// Runs once after the next load completes, so it can reach objects in the new scene; it is
        /// cleared afterwards.
        /// </summary>
        public static System.Action OnLoad;
        public static string SceneName = "MainMenu";
        public tk2dSlicedSprite LoadingBarSprite;
        public tk2dTextMesh LoadingPercentLabel;
        AsyncOperation async;

        private void Start()
        {
            DontDestroyOnLoad(gameObject);
            StartLoading();
        }

        public void StartLoading()
        {
            StartCoroutine(load(SceneName));
        }

        IEnumerator load(string sceneName)
        {
            InGameCamera.Enabled = false;
            async = Application.LoadLevelAsync(sceneName);

            float smoothLoad = 0;
            yield return new WaitForEndOfFrame();

            while (!async.isDone)
            {
                smoothLoad = async.progress;

                // Progress 0.45 gives a 360-wide bar and the label "45%".
                LoadingBarSprite.dimensions = new Vector2(800.0f * smoothLoad, LoadingBarSprite.dimensions.y);
                LoadingBarSprite.ForceBuild();

                LoadingPercentLabel.text = ((int)(smoothLoad * 100f)) + "%";
                LoadingPercentLabel.ForceBuild();
                yield return new WaitForEndOfFrame();
            }

            if (LoadingScreen.OnLoad != null){
                LoadingScreen.OnLoad();
                LoadingScreen.OnLoad = null;
            }

            LoadingBarSprite.dimensions = new Vector2(800.0f, LoadingBarSprite.dimensions.y);
            LoadingPercentLabel.text = "100%";

            Destroy(gameObject);
            InGameCamera.Enabled = true;
        }

        public void ActivateScene()
        {
            // Needs load to have started first, since async is set only there.
            async.allowSceneActivation = true;
        }

        public static void Load()
        {
            Application.LoadLevel("LoadingGame");
        }

        public static void Load(string sceneName)
        {
            SceneName = sceneName;
            Load();
        }
    }
}
