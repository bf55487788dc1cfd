/*
 * Checks the reef simulation when no player is involved: population and food regrowth, fish AI
 * that eats, sprints and hunts, levelling, bite damage, death chunks, collision stuns, eggs, the
 * water surface, schools, detail levels and groups that defend a member. Each test opens
 * Game.Reef() with no argument and lets time pass with game.Run, in seconds or in single Game.Step
 * frames. Helpers set scenes up: Alone moves the first fish of a type to (240, -20, 240) with food
 * one unit ahead, Spawn makes a prefab from a Resources path, and Put places and resizes a fish at
 * rest. Frame loops stop once the awaited event happens and have a cap, so a missing event makes
 * the test fail instead of hang.
 */
using System.Linq;
using Assets.Code;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.Things;
using Assets.Code.Things.Foods;
using Assets.Code.Things.SpecialFishes;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SeaTests
    {
        [Fact]
        public void SpawnsKeepEachSpeciesAtItsCountAndReplaceTheKilled()
        {
            using (var game = Game.Reef())
            {
                // Three seconds gives the spawners time to fill the reef.
                game.Run(3f);
                var bibos = Game.All<Bibos>();
                Assert.Equal(7, bibos.Length);
                // Each Bibos stays within 15 units of its Home.
                Assert.All(bibos, b => Assert.True(Vector3.Distance(b.Home, b.transform.position) < 15f));
                Assert.Equal(2, Game.All<Shark>().Length);

                // The 1000 damage comes from another Bibos; one second later the dead one is gone
                // and a replacement brings the count back to 7.
                bibos[0].TakeDamage(1000f, bibos[1]);
                game.Run(1f);
                Assert.True(bibos[0] == null);
                Assert.Equal(7, Game.All<Bibos>().Length);
            }
        }

        [Fact]
        public void FoodInsectsAndFruitRegrow()
        {
            using (var game = Game.Reef())
            {
                game.Run(4f);
                Assert.Equal(10, Plancton.Amount);
                Assert.Equal(30, Bumph.Amount);
                Assert.Equal(10, Shrimp.Amount);
                Assert.Equal(10, Insect.Amount);
                // Insects live above the surface and plankton within six units above the ground.
                Assert.All(Game.All<Insect>(), i => Assert.True(i.transform.position.y > FeedAndGrow.World.Surface));
                Assert.All(Game.All<Plancton>(), p => Assert.InRange(p.transform.position.y, FeedAndGrow.World.Ground, FeedAndGrow.World.Ground + 6f));

                // Fruit is counted at six seconds in total, later than the other food.
                game.Run(2f);
                var fruits = Game.All<Fruit>();
                Assert.Equal(3, fruits.Length);
                fruits[0].Remove();
                // One second after a removal the fruit is still missing, and five more seconds
                // bring it back to 3.
                game.Run(1f);
                Assert.Equal(2, Game.All<Fruit>().Length);
                game.Run(5f);
                Assert.Equal(3, Game.All<Fruit>().Length);
            }
        }
    

        // a fish alone in an empty corner, with a food right ahead of it
        static T Alone<T>(Game game, Food food) where T : LivingEntity
        {
            var fish = Game.All<T>().First();
            fish.transform.position = new Vector3(240f, -20f, 240f);
            // The identity rotation faces +z, so food one unit further along z is straight ahead.
            fish.transform.rotation = Quaternion.identity;
            fish.rigidbody.velocity = Vector3.zero;
            food.transform.position = new Vector3(240f, -20f, 241f);
            food.GetComponent<Rigidbody>().velocity = Vector3.zero;
            return fish;
        }

        static Food Spawn(string path)
        {
            // The prefab is made at the origin, so each caller moves it afterwards.
            return ((GameObject)Object.Instantiate(Resources.Load(path), Vector3.zero, Quaternion.identity)).GetComponent<Food>();
        }

        [Fact]
        public void AFishSeesFoodItMayEatAndEatsIt()
        {
            using (var game = Game.Reef())
            {
                var meat = Spawn("Food/Meat");
                var bibos = Alone<Bibos>(game, meat);
                // A low energy of 0.2 leaves room to show the gain from eating.
                float energy = bibos.Energy = 0.2f;
                game.Run(6f);
                Assert.True(meat == null);
                Assert.True(bibos.Energy > energy);
                // A level-up resets Experience to 0, so either a positive Experience or a level
                // above 1 counts as eating having paid.
                Assert.True(bibos.Experience > 0f || bibos.Level > 1);
            }
        }

        [Fact]
        public void AFishWithFullEnergySprintsToFarFood()
        {
            using (var game = Game.Reef())
            {
                var meat = Spawn("Food/Meat");
                var bibos = Alone<Bibos>(game, meat);
                // The meat moves to four units ahead, further than in the eating test.
                meat.transform.position = new Vector3(240f, -20f, 244f);
                bibos.Energy = 1f;
                // With full energy the fish must start sprinting within 90 frames.
                for (int i = 0; i < 90 && !bibos.IsSprinting; i++) game.Run(Game.Step);
                Assert.True(bibos.IsSprinting);
            }
        }

        [Fact]
        public void AFishLeavesFoodItDoesNotEat()
        {
            using (var game = Game.Reef())
            {
                var meat = Spawn("Food/Meat");
                // Blue is the fish that must not take the meat.
                var blue = Alone<Blue>(game, meat);
                game.Run(3f);
                Assert.True(meat != null);
                // The generic argument makes both values compare as ActiveThing.
                Assert.NotEqual<ActiveThing>(meat, blue.TargetToEat);
            }
        }

        [Fact]
        public void ExperiencePastTheThresholdLevelsUpAndGrows()
        {
            using (var game = Game.Reef())
            {
                var bibos = Game.All<Bibos>().First();
                // The threshold is scale / 4 / HealthStat; for example scale 1 with HealthStat 0.5
                // gives 0.5.
                float scale = bibos.Scale, threshold = scale / 4f / bibos.HealthStat;
                // Setting Experience alone decides the level: 90% of the threshold keeps level 1.
                bibos.Experience = threshold * 0.9f;
                Assert.Equal(1, bibos.Level);
                // At 110% of the threshold the fish reaches level 2 at once, Experience drops to 0
                // and the fish grows.
                bibos.Experience = threshold * 1.1f;
                Assert.Equal(2, bibos.Level);
                Assert.Equal(0f, bibos.Experience);
                Assert.True(bibos.Scale > scale);
            }
        }

        [Fact]
        public void BitesHurtOtherKindsOnlyAndScaleWithDamageStat()
        {
            using (var game = Game.Reef())
            {
                var bibos = Game.All<Bibos>().Take(2).ToArray();
                var shark = Game.All<Shark>().First();
                float health = bibos[1].Health;
                // A bite on a fish of the same kind leaves its health unchanged.
                bibos[0].AttepmtToDamage(bibos[1]);
                Assert.Equal(health, bibos[1].Health);

                // For example Scale 1 with DamageStat 0.9 gives (0.02 + 0.065) × 1.0 = 0.085.
                float sharkHealth = shark.Health, expected = (0.02f + bibos[0].Scale * bibos[0].Scale * 0.065f) * (0.1f + bibos[0].DamageStat);
                bibos[0].AttepmtToDamage(shark);
                // The damage never exceeds the shark's Scale, and the check allows 4 decimal
                // places.
                Assert.Equal(sharkHealth - Mathf.Min(expected, shark.Scale), shark.Health, 4);
                // The bitten shark switches to Killing and targets the Bibos that bit it.
                Assert.Equal(LivingEntity.State.Killing, shark.state);
                Assert.Same(bibos[0], shark.TargetToEat);
            }
        }

        [Fact]
        public void TheDeadBurstIntoChunksWithBlood()
        {
            using (var game = Game.Reef())
            {
                var shark = Game.All<Shark>().First();
                // A bigger shark is used for the death burst.
                shark.Scale = 2f;
                int meat = Game.All<Meat>().Length;
                shark.TakeDamage(1000f, shark);
                // Dead is true at once, but the object only goes away after time has passed.
                Assert.True(shark.Dead);
                game.Run(0.5f);
                Assert.True(shark == null);
                var names = Game.All<Meat>().Select(m => m.name).ToList();
                Assert.Contains("Head(Clone)", names);
                Assert.Contains("Tail(Clone)", names);
                Assert.Contains("Mid(Clone)", names);
                // Besides the head, tail and middle there are at least three plain Meat chunks.
                Assert.True(names.Count(n => n == "Meat(Clone)") >= 3);
                Assert.Contains(UnityEngine.Host.Objects, o => o.name == "Blood2(Clone)");
            }
        }

        [Fact]
        public void AHardCollisionStunsAFish()
        {
            using (var game = Game.Reef())
            {
                var bibos = Game.All<Bibos>().First();
                var meat = Spawn("Food/Meat");
                // Alone picks the same first Bibos, so bibos now sits at (240, -20, 240).
                Alone<Bibos>(game, meat);
                // Turning off the trigger lets the meat hit the fish physically.
                meat.GetComponent<Collider>().isTrigger = false;
                meat.transform.position = bibos.transform.position + Vector3.back * 1.2f;
                // Starting 1.2 units behind at 60 units a second, the meat reaches the fish in
                // about 0.02 seconds.
                meat.GetComponent<Rigidbody>().velocity = Vector3.forward * 60f;
                game.Run(0.2f);
                Assert.True(bibos.Stunned);
            }
        }

        [Fact]
        public void AnEggGrowsAndHatchesItsFish()
        {
            using (var game = Game.Reef())
            {
                // The egg is built by hand from a Rigidbody and SphereCollider before EggSphere is
                // added.
                var go = new GameObject("Egg");
                go.AddComponent<Rigidbody>();
                go.AddComponent<SphereCollider>();
                go.transform.position = new Vector3(200f, -20f, 200f);
                go.transform.localScale = Vector3.one * 0.5f;
                var egg = go.AddComponent<EggSphere>();
                var fish = ((GameObject)Object.Instantiate(Resources.Load("NPCS/Blue"), Vector3.zero, Quaternion.identity)).GetComponent<LivingEntity>();
                // One frame runs before Entity is set, so the components are started first.
                game.Run(0f);
                egg.Entity = fish;
                game.Run(0.5f);
                // The fish stays disabled while it is inside the egg.
                Assert.False(fish.enabled);
                game.Run(3f);
                Assert.True(egg == null);
                // The hatched fish starts stunned, with Home set to where the egg was.
                Assert.True(fish.enabled && fish.Stunned);
                Assert.Equal(new Vector3(200f, -20f, 200f), fish.Home);
            }
        }

        [Fact]
        public void ThingsCrossingTheSurfaceSplashAndAreDrawnBackDown()
        {
            using (var game = Game.Reef())
            {
                var meat = Spawn("Food/Meat");
                // The meat starts three units above the surface.
                meat.transform.position = new Vector3(200f, FeedAndGrow.World.Surface + 3f, 200f);
                game.Run(1f);
                Assert.Contains(UnityEngine.Host.Objects, o => o.name.StartsWith("SplashEffect"));
                // Within one second the meat is back below the surface and a splash object exists.
                Assert.True(meat.transform.position.y < FeedAndGrow.World.Surface);
            }
        }
    

        static T Put<T>(T fish, Vector3 position, float scale) where T : LivingEntity
        {
            fish.transform.position = position;
            fish.transform.rotation = Quaternion.identity;
            // TargetRotation is set to the same heading so the fish does not turn away from the
            // placed direction.
            fish.TargetRotation = Quaternion.identity;
            fish.rigidbody.velocity = Vector3.zero;
            fish.Scale = scale;
            return fish;
        }

        [Fact]
        public void APredatorHuntsBitesAndHoldsItsPrey()
        {
            using (var game = Game.Reef())
            {
                var raptor = Put(Game.All<Raptor>().First(), new Vector3(240f, -20f, 240f), 1.5f);
                // The prey is smaller, 1.2 units ahead and stunned, so the raptor can reach it.
                var prey = Put(Game.All<Blue>().First(), new Vector3(240f, -20f, 241.2f), 0.7f);
                prey.Stun(20f);
                float health = prey.Health;
                bool held = false;
                // A bite counts as held once the raptor has a joint, checked for up to 150 frames.
                for (int i = 0; i < 150 && !held; i++)
                {
                    game.Run(Game.Step);
                    held = raptor._joint != null;
                }
                Assert.True(held);
                Assert.True(prey.Health < health);
                // The held prey switches to Escaping and is listed in Bitten.
                Assert.Equal(LivingEntity.State.Escaping, prey.state);
                Assert.Contains(prey, raptor.Bitten);
                var joint = raptor._joint;
                game.Run(4f);
                // Four seconds later the joint has been destroyed, so the hold has let go.
                Assert.True(joint == null);
            }
        }

        [Fact]
        public void ACrabPinchesWithItsClaw()
        {
            using (var game = Game.Reef())
            {
                var crab = Put(Game.All<Assets.Code.GameLogic.Things.Crabs.Crab>().First(), new Vector3(240f, -20f, 240f), 1f);
                var prey = Put(Game.All<Blue>().First(), new Vector3(240f, -20f, 240.8f), 0.7f);
                prey.Stun(20f);
                float health = prey.Health;
                // External control keeps the crab's AI from casting on its own.
                crab.IsContolledExternaly = true;
                game.Run(Game.Step);
                // Casting with true starts the Claw action; later calls with false release it, up
                // to 60 frames or until the prey is hurt.
                crab.Cast(crab.DamageAction, true);
                Assert.IsType<Assets.Code.GameLogic.Things.Actions.Claw>(crab.Action);
                game.Run(0.5f);
                for (int i = 0; i < 60 && prey.Health >= health; i++)
                {
                    crab.Cast(crab.DamageAction, false);
                    game.Run(Game.Step);
                }
                Assert.True(prey.Health < health);
            }
        }

        [Fact]
        public void FishOfAKindSchoolBehindTheBiggest()
        {
            using (var game = Game.Reef())
            {
                game.Run(3f);
                var group = Game.All<Assets.Code.GameLogic.Things.Group.FishGroup>().First(g => g.Fishes.Count > 1);
                // Every member of a school is the same type as its leader, and the leader is the
                // largest.
                Assert.All(group.Fishes, f => Assert.Equal(group.Leader.GetType(), f.GetType()));
                Assert.Equal(group.Fishes.Max(f => f.Scale), group.Leader.Scale);
            }
        }

        [Fact]
        public void FishNearTheCameraShowTheirDetail()
        {
            using (var game = Game.Reef())
            {
                var camera = Assets.Code.GameLogic.InGameCamera.Instance.transform;
                var fish = Put(Game.All<Shark>().First(), camera.position + camera.forward * 5f, 1f);
                // The stun keeps the shark five units in front of the camera.
                fish.Stun(20f);
                game.Run(2.5f);
                Assert.True(fish.HighDetail && fish.MediumDetail);
                // Passing true also finds inactive children, since LowDetail is hidden while the
                // fish is close.
                var low = fish.GetComponentsInChildren<Transform>(true).First(t => t.name == "LowDetail");
                Assert.False(low.gameObject.activeSelf);
                Put(fish, camera.position + camera.forward * 100f, 1f);
                game.Run(2.5f);
                Assert.False(fish.HighDetail || fish.MediumDetail);
                Assert.True(low.gameObject.activeSelf);
                // At 100 units the low detail is shown and the first child's Animation is turned
                // off.
                Assert.False(fish.transform.GetChild(0).GetComponent<Animation>().enabled);
            }
        }

        [Fact]
        public void PlanktonSwumThroughGivesExperienceAndInsectsGrowth()
        {
            using (var game = Game.Reef())
            {
                var blue = Put(Game.All<Blue>().First(), new Vector3(240f, -20f, 240f), 0.5f);
                // The stun keeps the fish where the plankton and insect are placed.
                blue.Stun(20f);
                var plancton = Spawn("Food/Plancton");
                plancton.transform.position = blue.transform.position;
                game.Run(0.2f);
                Assert.True(blue.Experience > 0f);

                var insect = Spawn("Food/Insect");
                insect.transform.position = blue.transform.position;
                game.Run(0.2f);
                // The insect makes the fish grow past its starting scale of 0.5.
                Assert.True(blue.Scale > 0.5f);
            }
        }
    

        [Fact]
        public void ABittenRaptorCallsItsGroupForHelp()
        {
            using (var game = Game.Reef())
            {
                game.Run(3f);
                // The group needs at least three members so that another member can respond.
                var group = Game.All<Assets.Code.GameLogic.Things.Group.FishGroup>().First(g => g.Leader is Raptor && g.Fishes.Count > 2);
                var attacker = Game.All<Blue>().First();
                var victim = (Raptor)group.Fishes[0];
                victim.TakeDamage(0.01f, attacker);
                victim.TakeDamage(0.01f, attacker);
                // After two small hits from the Blue, some other member targets the attacker in
                // the Killing state.
                Assert.Contains(group.Fishes, f => f != victim && f.TargetToEat == attacker && f.state == LivingEntity.State.Killing);
            }
        }
    }
}
