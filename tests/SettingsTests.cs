/*
 * These tests drive a whole game through a Game harness: Do sends scripted clicks, key presses,
 * knob drags and waits. They then check the screen text, PlayerPrefs, the log and live scene
 * objects. A setting is either changed through the menus or written ahead of time by Prefs, which
 * saves it to a temp file that is passed to a new Game. Each Game is disposed by its using block.
 * The reload test opens two Games on one file in turn, so the second reads what the first saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.UI.Settings;
using FeedAndGrow;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        // a PlayerPrefs file holding what the action sets
        static string Prefs(Action set)
        {
            Host.Reset();
            var file = Path.GetTempFileName();
            // The file must be assigned before set runs and Save is called, or the saved values
            // would not land in the returned file.
            Host.PrefsFile = file;
            set();
            PlayerPrefs.Save();
            return file;
        }

        [Fact]
        public void AKeyButtonTakesTheNextKeyPressedAndTheGameObeysIt()
        {
            using (var game = new Game())
            {
                game.Do("click Settings", "click Controls");
                var screen = game.Screen();
                foreach (var key in new[] { "Forward/Key: W", "Backward/Key: S", "Sprint/Key: LeftShift", "Action0/Key: Mouse1", "Action1/Key: Mouse0", "Action2/Key: Mouse2", "Action3/Key: Mouse3", "Menu/Key: Tab" })
                {
                    Assert.Contains("ControlsPanel/" + key, screen);
                }

                // Clicking a second key button while the first is waiting cancels the first, which
                // shows its old key W again.
                game.Do("click Forward");
                Assert.Contains("ControlsPanel/Forward/Key: *press key*", game.Screen());
                game.Do("click Backward");
                Assert.Contains("ControlsPanel/Forward/Key: W", game.Screen());
                Assert.Contains("ControlsPanel/Backward/Key: *press key*", game.Screen());

                game.Do("click Forward", "key UpArrow");
                screen = game.Screen();
                Assert.Contains("ControlsPanel/Forward/Key: UpArrow", screen);
                Assert.Contains("ControlsPanel/Backward/Key: S", screen);
                Assert.Equal((int)KeyCode.UpArrow, PlayerPrefs.GetInt("Controls/Forward", 0));
                // A second click on the waiting Backward button stops the wait, so Z is ignored
                // and S is kept.
                game.Do("click Backward", "click Backward", "key Z");
                Assert.Contains("ControlsPanel/Backward/Key: S", game.Screen());

                game.Do("click Play", "click Reef", "wait 1", "click Spectate");
                var camera = InGameCamera.Instance.transform;
                var start = camera.position;
                // After the rebind, a second of W leaves the spectate camera still, while UpArrow
                // moves it more than half a unit along its own forward axis.
                game.Do("key W 1");
                Assert.Equal(start, camera.position);
                game.Do("key UpArrow 1");
                Assert.True(Vector3.Dot(camera.position - start, camera.forward) > 0.5f);
            }
        }

        [Fact]
        public void SlidersSetClampShowAndKeepTheirValuesAndTheGameUsesThem()
        {
            using (var game = new Game())
            {
                // A drag of 5 gives 50%, so the knob runs from x 0 to x 10 and 5 / 10 = 0.5 is
                // stored; a further drag of 30 is clamped at 100% with the knob at x 10.
                game.Do("click Settings", "click Controls", "drag MouseIntensity/Knob 5");
                Assert.Contains("MouseIntensity/Value: 50%", game.Screen());
                Assert.Equal(0.5f, PlayerPrefs.GetFloat("Controls/MouseIntensity", 0f));
                game.Do("drag MouseIntensity/Knob 30");
                Assert.Contains("MouseIntensity/Value: 100%", game.Screen());
                Assert.Equal(10f, Commands.Find<Transform>("MouseIntensity/Knob").localPosition.x);

                // The FishAmount and FogDistance values set here are what the Reef map uses below
                // for its fish count and the fog start distance.
                game.Do("click Gameplay", "drag FishAmount/Knob -5");
                Assert.Contains("FishAmount/Value: 33%", game.Screen());
                game.Do("click Graphics", "drag FogDistance/Knob 10");
                Assert.Contains("FogDistance/Value: 100%", game.Screen());
                Assert.Equal(1f, PlayerPrefs.GetFloat("Graphics/FogDistance", 0f));

                game.Do("click Play", "click Reef", "wait 3");
                Assert.Equal(4, Game.All<Bibos>().Length);
                Assert.Equal(12079f + 50000f, InGameCamera.Instance.GetComponent<GlobalFog>().startDistance);
            }
        }

        [Fact]
        public void TheKeptTickRateSetsTheFixedStepAndGameplayThenFollowsTheFrameRate()
        {
            // A kept tick rate of 0 gives a logged Speed of 2 at start.
            var prefs = Prefs(() => PlayerPrefs.SetFloat("TickRate", 0f));
            using (var game = new Game(prefs: prefs))
            {
                game.Do("click Play", "click Reef", "wait 1");
                Assert.Contains("[Log] Speed: 2", game.Log.ToString());
                // After 100 frames of 0.08 s, the fixed step is expected to have followed the
                // frame time. Speed is then twenty times that step, about 0.08 × 20 = 1.6.
                for (int i = 0; i < 100; i++) Host.Frame(0.08f);
                Assert.InRange(Time.fixedDeltaTime, 0.07f, 0.09f);
                Assert.Equal(Time.fixedDeltaTime * 20f, Gameplay.Speed);
            }
        }

        [Fact]
        public void GraphicsSettingsTurnTheCameraEffectsTheFpsLabelAndLightsOnOrOff()
        {
            using (var game = new Game())
            {
                game.Do("click Play", "click Reef", "wait 1.5");
                Assert.Matches("text UI/FPS: FPS: [0-9]+", game.Screen());
                Assert.True(InGameCamera.Instance.GetComponent<Bloom>().enabled);
                Assert.True(Commands.Find<LightInstance>("Map/Light") != null);
                game.Do("click Back", "wait 0.5");
                // After leaving the game, the private static OnQualityChange field on Graphics
                // must be null again, so every handler added during play has been removed.
                Assert.Null(typeof(Graphics).GetField("OnQualityChange", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
            }

            // BLOOM and DISPLAY_FPS are stored as floats, and 0 turns each off. The Good quality
            // level keeps SunShafts on but leaves no Map/Light in the scene.
            var prefs = Prefs(() =>
            {
                PlayerPrefs.SetFloat("Graphics/BLOOM", 0f);
                PlayerPrefs.SetFloat("Graphics/DISPLAY_FPS", 0f);
                PlayerPrefs.SetInt("Graphics/Quality", (int)QualityLevel.Good);
            });
            using (var game = new Game(prefs: prefs))
            {
                game.Do("click Play", "click Reef", "wait 1.5");
                Assert.DoesNotContain("text UI/FPS", game.Screen());
                Assert.False(InGameCamera.Instance.GetComponent<Bloom>().enabled);
                Assert.True(InGameCamera.Instance.GetComponent<SunShafts>().enabled);
                Assert.True(Commands.Find<LightInstance>("Map/Light") == null);
            }
        }

        [Fact]
        public void SoundEffectsPlayThroughThePoolAndVolumesAreKept()
        {
            var prefs = Prefs(() => { PlayerPrefs.SetFloat("SoundVolume", 0.8f); PlayerPrefs.SetFloat("MusicVolume", 0.4f); });
            using (var game = new Game(prefs: prefs))
            {
                var audio = Audiomanager.Instance;
                var music = audio.GetComponent<AudioSource>();
                Assert.True(music.isPlaying && music.loop && music.clip.name == "Music");
                // The music source plays in a loop at 0.08 with MusicVolume 0.4.
                Assert.Equal(0.08f, music.volume, 4);
                // The effect's volume is SoundVolume times the volume passed in: 0.8 × 0.5 = 0.4.
                audio.PlaySoundEffect("Hit1", Vector3.one, 0.5f);
                var effect = audio.GetComponentsInChildren<AudioSoundEffect>().Single();
                Assert.Equal(Vector3.one, effect.transform.position);
                Assert.Equal("Hit1", effect.clip.name);
                Assert.Equal(0.4f, effect.volume, 4);
                Assert.True(effect.GetComponent<AudioSource>().isPlaying);

                // At 0.2 s the effect is still playing and is not pooled. By 0.7 s it has returned
                // to the pool as its only entry, ready for reuse.
                game.Run(0.2f);
                Assert.Empty(audio.Pool);
                game.Run(0.5f);
                Assert.Same(effect, audio.Pool.Single());
                // An unknown clip name only logs an error; no second effect object is created.
                audio.PlaySoundEffect("Nope", Vector3.zero, 1f);
                Assert.Contains("[Error] Not found audio: Nope", game.Log.ToString());
                Assert.Single(audio.GetComponentsInChildren<AudioSoundEffect>());

                // A Run of zero seconds lets the Destroy take effect. The manager then writes the
                // changed MusicVolume of 0.3 to PlayerPrefs and keeps SoundVolume at 0.8.
                Audiomanager.MusicVolume = 0.3f;
                UnityEngine.Object.Destroy(audio.gameObject);
                game.Run(0f);
                Assert.Equal(0.3f, PlayerPrefs.GetFloat("MusicVolume", 0f));
                Assert.Equal(0.8f, PlayerPrefs.GetFloat("SoundVolume", 0f));
            }
        }

        [Fact]
        public void EveryFishSwimsWithALoopingSoundLouderWhenFastAndClose()
        {
            using (var game = Game.Reef())
            {
                var camera = InGameCamera.Instance.transform.position;
                var fish = Game.All<Bibos>().Take(2).ToArray();
                Assert.All(fish, f => Assert.True(f.Swim.loop && f.Swim.isPlaying && f.Swim.clip.name == "Swim"));
                fish[0].Swim.volume = fish[1].Swim.volume = 0f;
                // Position and velocity are set again each frame so physics cannot carry the fish
                // away. One fish stays one unit ahead of the camera and the other 100 units ahead,
                // both moving at speed 3.
                for (int i = 0; i < 60; i++)
                {
                    fish[0].rigidbody.velocity = fish[1].rigidbody.velocity = Vector3.forward * 3f;
                    fish[0].transform.position = camera + Vector3.forward;
                    fish[1].transform.position = camera + Vector3.forward * 100f;
                    game.Run(0f);
                }
                // Only the close fish's swim sound rises from the zeroed volume; the far one stays
                // silent.
                Assert.True(fish[0].Swim.volume > 0f);
                Assert.Equal(0f, fish[1].Swim.volume);
            }
        }

        [Fact]
        public void SettingsSurviveAReloadOfThePrefsFile()
        {
            var prefs = Path.GetTempFileName();
            using (var game = new Game(prefs: prefs))
            {
                // The first game rebinds Menu to M and sets mouse intensity to 50% before
                // quitting. The second game, opened on the same file, must show both.
                game.Do("click Settings", "click Controls", "click Menu", "key M", "drag MouseIntensity/Knob 5", "quit");
            }
            using (var game = new Game(prefs: prefs))
            {
                game.Do("click Settings", "click Controls");
                var screen = game.Screen();
                Assert.Contains("ControlsPanel/Menu/Key: M", screen);
                Assert.Contains("MouseIntensity/Value: 50%", screen);
                Assert.Equal(5f, Commands.Find<Transform>("MouseIntensity/Knob").localPosition.x);
            }
        }
    }
}
