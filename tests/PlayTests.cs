/*
 * Drives the reef scene through scripted player input and checks what the player sees: choosing a
 * fish, spawning it, swimming, eating, the menu, spectating and going back to the main menu. Each
 * test opens a Game inside a using block, passing Game.Reef a starting number; with 10, spawning
 * TeotacaOrange leaves PlayerCurrency.Amount at 0. Input goes through game.Do commands such as
 * "click", "wait", "key" and "mouse", or straight through Host.Key followed by game.Run. Results
 * are read from singletons like PlayerController.Instance and PlaytimeMenu.Instance, or from the
 * text lines that game.Screen() returns. The Spawn helper sets the usual order: choose, wait out
 * the countdown, press Space, then read the controlled fish.
 */
using System.Linq;
using Assets.Code;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.BONUS;
using Assets.Code.Maps;
using Assets.Code.Things;
using Assets.Code.Things.SpecialFishes;
using Assets.Code.UI;
using Assets.Code.UI.Extensions;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PlayTests
    {
        // the fish chosen, counted down and spawned with Space
        static LivingEntity Spawn(Game game, string fish)
        {
            // Six seconds outlasts the five-second countdown shown for Bibos after a death, and
            // the last half second lets the spawn finish before the controller is read.
            game.Do("click " + fish, "wait 6", "key Space", "wait 0.5");
            // If Space came before the countdown ended, Instance is still null here, as the spawn
            // test shows, and this line throws.
            return PlayerController.Instance.CurrentLivingEntity;
        }

        /// <summary>
        /// The menu counts as open when the first child of the PlaytimeMenu object is active, not
        /// the menu object itself.
        /// </summary>
        static GameObject Menu { get { return PlaytimeMenu.Instance.transform.GetChild(0).gameObject; } }

        [Fact]
        public void TheListsShowPlayableFishCheapestFirstAndOnlyAnAffordableOneIsChosen()
        {
            using (var game = Game.Reef(10))
            {
                // Inactive buttons are left out, so only the fish offered in this reef are
                // compared.
                var buttons = Game.All<FishSelectButton>().Where(b => b.gameObject.activeSelf).ToArray();
                Assert.Equal(new[] { "Bibos", "TeotacaOrange", "TeotacaGreen", "Browurag", "Raptor", "Nilin", "Shark", "Crab" }, buttons.Select(b => b.ThisLivingEntity.name));
                // With 10 points the price labels split three ways: Bibos green, TeotacaOrange
                // yellow and Browurag red.
                Assert.Equal(Color.green, buttons[0].PriceLabel.color);
                Assert.Equal(Color.yellow, buttons[1].PriceLabel.color);
                Assert.Equal(Color.red, buttons[3].PriceLabel.color);
                Assert.True(buttons[0].GetComponentInChildren<Animation>()["Idle"].enabled);

                // Shark costs more than the 10 points, so the click keeps the menu open and starts
                // spectating instead of choosing it.
                game.Do("click Shark");
                Assert.True(Menu.activeSelf);
                Assert.True(SpectateButton.IsSpectating);

                // An affordable choice ends spectating, closes the menu and puts time back to
                // normal speed.
                game.Do("click TeotacaOrange");
                Assert.Equal("TeotacaOrange", FishSelectButton.CurrentlySelectedLivingEntity.name);
                Assert.False(SpectateButton.IsSpectating);
                Assert.False(Menu.activeSelf);
                Assert.Equal(1f, Time.timeScale);
            }
        }

        [Fact]
        public void TheChosenFishSpawnsAfterTheCountdownForItsCost()
        {
            using (var game = Game.Reef(10))
            {
                game.Do("click TeotacaOrange", "wait 1");
                // One second in, three are left, so TeotacaOrange's countdown starts at four
                // seconds.
                Assert.Contains("text UI/FishState: Respawn available in 3 seconds", game.Screen());
                // Space during the countdown does nothing, so no controller exists yet.
                game.Do("key Space");
                Assert.True(PlayerController.Instance == null);

                // One plus four seconds passes the four-second countdown.
                game.Do("wait 4");
                Assert.Contains("text UI/FishState: Press [Space]", game.Screen());
                game.Do("key Space");
                var fish = PlayerController.Instance.CurrentLivingEntity;
                Assert.Equal("TeotacaOrange", fish.name);
                Assert.Equal(fish.MinSize, fish.Scale);
                // The fish appears within one unit of one of the active spawn points for the
                // chosen species.
                Assert.Contains(Map.Instance.ActiveSpawns[FishSelectButton.CurrentlySelectedLivingEntity], s => Vector3.Distance(s.transform.position, fish.transform.position) < 1f);
                Assert.True(Vector3.Distance(Camera.main.transform.position, fish.transform.position) < 3f);
                // All 10 points went on TeotacaOrange, so the next respawn cannot be paid for.
                Assert.Equal(0, PlayerCurrency.Amount);

                fish.TakeDamage(1000f, fish);
                game.Do("wait 7");
                // After the death countdown the prompt says there are not enough points, not
                // "Press [Space]".
                Assert.Contains("text UI/FishState: You don't have enough points", game.Screen());
            }
        }

        [Fact]
        public void TheFishSwimsTurnsBitesWithTheCameraBehindAndTheHudShowsIt()
        {
            using (var game = Game.Reef(0))
            {
                var fish = Spawn(game, "Bibos");
                var start = fish.transform.position;
                game.Do("key W 3");
                // A positive dot product with the fish's forward vector means it moved ahead more
                // than half a unit over three seconds.
                Assert.True(Vector3.Dot(fish.transform.position - start, fish.transform.forward) > 0.5f);
                // A negative dot product puts the camera behind the fish.
                Assert.True(Vector3.Dot(Camera.main.transform.position - fish.transform.position, fish.transform.forward) < 0f);

                var rotation = fish.transform.rotation;
                game.Do("mouse 2 0 1");
                Assert.True(Quaternion.Angle(rotation, fish.transform.rotation) > 10f);

                // The button is held directly so the Bite action can be seen while it is still
                // down, then released so no input stays pressed.
                UnityEngine.Host.Key(KeyCode.Mouse0, true);
                game.Run(0.2f);
                Assert.IsType<Bite>(fish.Action);
                UnityEngine.Host.Key(KeyCode.Mouse0, false);

                var screen = game.Screen();
                Assert.Contains("text UI/PlaytimeBar/Health/Label: ", screen);
                Assert.Contains("bar Health: ", screen);
                Assert.Contains("text UI/PlaytimeBar/Level/Value: 1", screen);
                // The first child of the RotationTarget object is the marker that the HUD shows.
                Assert.True(UnityEngine.Host.Objects.First(o => o.GetComponent<RotationTarget>() != null).transform.GetChild(0).gameObject.activeSelf);
            }
        }

        // a thing of the sea placed in the player's mouth
        static T InTheMouth<T>(LivingEntity fish) where T : ActiveThing
        {
            // The player fish is skipped in case it is itself of type T.
            var thing = Game.All<T>().First(t => t != fish);
            thing.transform.position = fish._eater.transform.position;
            // Zero velocity keeps the thing in the mouth long enough to be eaten or bitten.
            thing.rigidbody.velocity = Vector3.zero;
            return thing;
        }

        [Fact]
        public void EatingPaysBitingMarksTheTargetAndTheHudShowsWhatHappens()
        {
            using (var game = Game.Reef(0))
            {
                var fish = Spawn(game, "Bibos");
                var food = InTheMouth<Bumph>(fish);
                food.Scale = 2f;
                game.Do("key Mouse1 1");
                // Unity objects compare equal to null once destroyed, so == null is used here
                // rather than Assert.Null.
                Assert.True(food == null);
                Assert.True(PlayerCurrency.Amount > 0);

                var blue = InTheMouth<Blue>(fish);
                // A five-second stun keeps Blue from swimming out of reach of the bite.
                blue.Stun(5f);
                float health = blue.Health;
                game.Do("key Mouse0 0.5", "wait 0.2");
                Assert.True(blue.Health < health);
                Assert.Same(blue, Target.Instance.Thing);
                Assert.True(Target.Instance.gameObject.activeSelf);

                // The 0.1 damage is expected to appear as the label "-10".
                fish.TakeDamage(0.1f, blue);
                fish.Stun(2f);
                var screen = game.Screen();
                Assert.Contains("BonusLabel(Clone)/Text: -10", screen);
                Assert.Contains("BonusLabel(Clone)/Text: stunned: 2s", screen);
                Assert.Contains(UnityEngine.Host.Objects, o => o.name == "BloodEffect(Clone)");
            }
        }

        [Fact]
        public void SprintingDrainsEnergyAndTheBackwardKeyBacksOff()
        {
            using (var game = Game.Reef(0))
            {
                var fish = Spawn(game, "Bibos");
                // Starting both runs at 0.5 energy makes the two drains comparable.
                fish.Energy = 0.5f;
                game.Do("key W 2");
                float swimming = fish.Energy;
                fish.Energy = 0.5f;
                // Holding LeftShift with W must leave less energy than plain swimming for the same
                // two seconds.
                game.Do("key W+LeftShift 2");
                Assert.True(fish.Energy < swimming);

                // Starting at rest means the backward key alone gives the movement that is
                // measured.
                fish.rigidbody.velocity = Vector3.zero;
                var start = fish.transform.position;
                game.Do("key S 1");
                Assert.True(Vector3.Dot(fish.transform.position - start, fish.transform.forward) < -0.1f);
            }
        }

        [Fact]
        public void ZoomingInPastHalfGoesFirstPersonAndQShowsTheQuest()
        {
            using (var game = Game.Reef(0))
            {
                var fish = Spawn(game, "Bibos");
                // The wait lets the camera settle; scrolling -10 zooms fully in, which parents the
                // camera to the fish and hides the fish's renderers.
                game.Do("wait 2", "scroll -10");
                Assert.Same(fish.transform, Camera.main.transform.parent);
                Assert.All(fish.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
                game.Do("key KeypadPlus");
                Assert.Null(Camera.main.transform.parent);
                Assert.All(fish.GetComponentsInChildren<Renderer>(), r => Assert.True(r.enabled));

                var quest = UnityEngine.Host.Objects.First(o => o.GetComponent<MyQuest>() != null).GetComponent<MyQuest>().Window;
                Assert.False(quest.activeSelf);
                UnityEngine.Host.Key(KeyCode.Q, true);
                // Run(0) handles one frame without moving time, enough for the Q press to open the
                // quest window.
                game.Run(0f);
                Assert.True(quest.activeSelf);
            }
        }

        [Fact]
        public void DeathRemovesTheControllerRestartsTheCountdownAndTheMenuChoosesAgain()
        {
            using (var game = Game.Reef(0))
            {
                var fish = Spawn(game, "Bibos");
                fish.TakeDamage(1000f, fish);
                game.Run(0.5f);
                // Death takes the PlayerController component off the old fish.
                Assert.True(fish.GetComponent<PlayerController>() == null);
                Assert.Contains("text UI/FishState: Respawn available in 5 seconds", game.Screen());

                game.Do("key Tab");
                Assert.True(Menu.activeSelf);
                // Choosing again from the menu gives a new fish, not the dead one.
                Assert.NotSame(fish, Spawn(game, "Bibos"));
            }
        }

        [Fact]
        public void TheMenuKeyTogglesTheMenuTimeTheCursorAndTheHud()
        {
            using (var game = Game.Reef(0))
            {
                Spawn(game, "Bibos");
                Assert.True(PlaytimeBar.Instance.gameObject.activeSelf);
                Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

                game.Do("key Tab");
                Assert.True(Menu.activeSelf);
                // The menu slows time to 0.001 instead of stopping it, and unlocks and shows the
                // cursor.
                Assert.Equal(0.001f, Time.timeScale);
                Assert.Equal(CursorLockMode.None, Cursor.lockState);
                Assert.True(Cursor.visible);
                Assert.False(PlaytimeBar.Instance.gameObject.activeSelf);

                game.Do("key Tab");
                Assert.False(Menu.activeSelf);
                Assert.Equal(1f, Time.timeScale);
                // Closing the menu brings the health HUD back.
                Assert.True(MyHealth.Instance.gameObject.activeSelf);
            }
        }

        [Fact]
        public void SpectatingKillsTheFishAndFliesTheCamera()
        {
            using (var game = Game.Reef(0))
            {
                var fish = Spawn(game, "Bibos");
                game.Do("key Tab", "click Spectate", "wait 0.1");
                // Spectating kills the player's fish first.
                Assert.True(fish.Dead);
                Assert.False(Menu.activeSelf);
                var spectate = InGameCamera.Instance.GetComponent<SpectateController>();
                Assert.NotNull(spectate);
                Assert.Contains("text UI/FishState: Spectating", game.Screen());

                var camera = InGameCamera.Instance.transform;
                var start = camera.position;
                game.Do("key W 1");
                Assert.True(Vector3.Dot(camera.position - start, camera.forward) > 0.5f);
                var rotation = camera.rotation;
                game.Do("mouse 2 0 1");
                Assert.True(Quaternion.Angle(rotation, camera.rotation) > 10f);
                game.Do("key F1");
                // F1 switches off smoothed camera movement.
                Assert.False(spectate.SmoothPosition);
            }
        }

        [Fact]
        public void BackToTheMenuSwapsTheCamerasAndTheReefStartsAgain()
        {
            using (var game = Game.Reef(0))
            {
                game.Do("click Back", "wait 0.5");
                // Going back unloads the reef and removes the in-game camera, so the AudioListener
                // moves to the UI camera.
                Assert.Equal("MainMenu", Application.loadedLevelName);
                Assert.False(InGameCamera.Exists);
                Assert.NotNull(UICamera.Instance.GetComponent<AudioListener>());

                game.Do("click Play", "click Reef", "wait 1");
                Assert.Equal("Reef", Application.loadedLevelName);
                Assert.True(InGameCamera.Exists);
                // Once the reef is loaded again the listener comes off the UI camera.
                Assert.Null(UICamera.Instance.GetComponent<AudioListener>());
                Assert.True(Spawn(game, "Bibos").GetComponent<PlayerController>() != null);
            }
        }
    }
}
