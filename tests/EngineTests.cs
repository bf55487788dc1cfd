using System.IO;
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EngineTests
    {
        [Fact]
        public void ASceneBuiltThroughTheHostWakesAndRunsTheScripts()
        {
            Host.Reset();
            Host.PrefsFile = Path.GetTempFileName();
            PlayerPrefs.SetFloat("TickRate", 1f);
            Dialogue dialogue = null;
            Host.RegisterScene("Test", () =>
            {
                new GameObject("Gameplay").AddComponent<Gameplay>();
                dialogue = new GameObject("Dialogue").AddComponent<Dialogue>();
            });
            Host.Play("Test");

            Assert.Equal(0.034f, Time.fixedDeltaTime, 3);
            Assert.Equal(0.68f, Gameplay.Speed, 3);

            Host.Frame(0.1f);
            Assert.InRange(dialogue.transform.localScale.x, 0.5f, 0.99f);
            for (int i = 0; i < 10; i++) Host.Frame(0.05f);
            Assert.Equal(Vector3.one, dialogue.transform.localScale);
            Host.Reset();
        }
    }
}
