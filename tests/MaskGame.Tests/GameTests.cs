/*
 * The rounds as a player plays them through the example's scene: start, new game, the city,
 * masks, the heist, the next round, the end of time, the music and the menus.
 */
using System;
using System.Linq;
using MaskGame.Controls;
using MaskGame.Core;
using MaskGame.Example;
using MaskGame.Gameplay;
using UnityEngine;
using Xunit;

namespace MaskGame.Tests
{
    public class GameTests : SceneTest
    {
        /// <summary>
        /// The tests read the enabled flag of the player's PlayerMovementController as the sign
        /// that the player can move.
        /// </summary>
        private bool ControlsOn => Scene.Player.GetComponent<PlayerMovementController>().enabled;

        /// <summary>
        /// Takes the first three pickups that Find returns and walks onto each, then walks onto the
        /// first Heist and presses e. AHeistNeedsThreeMasksAtTheHeistPointAndEndsTheRound checks
        /// that this order starts the heist.
        /// </summary>
        private void CollectThreeMasksAndStartTheHeist()
        {
            foreach (var pickup in Find<MaskPickup>().Take(3)) MoveTo(pickup.transform.position);
            MoveTo(Find<Heist>()[0].transform.position);
            Press("e");
        }

        [Fact]
        public void StartShowsOnlyTheMainMenuWithControlsOff()
        {
            Assert.Equal("Main menu: MASK HEIST - click play", Scene.Screen());
            Assert.False(ControlsOn);
            Assert.False(Scene.Player.GetComponent<PlayerAnimationController>().enabled);
            // No round has ended, so "next" is not clickable and Click returns false.
            Assert.False(Scene.Click("next"));
        }

        [Fact]
        public void PlayStartsANewGame()
        {
            // Scores a previous round with three masks and a fresh HeistData first, so the zero
            // check below shows that play resets the score.
            var masks = new MaskInventory(3);
            foreach (var mask in Scene.Masks.Take(3)) masks.AddMask(mask);
            ScoreManager.AddScore(10, masks, ScriptableObject.CreateInstance<HeistData>(), 1);
            // Output collects what is written to the console during the click; the sound line is
            // checked below.
            string sounds = Output(() => Assert.True(Scene.Click("play")));
            var spawn = CityGenerator.Instance.GetPlayerSpawnTransform().position;
            Assert.Equal(0, ScoreManager.GetScore());
            // The player must stand within 0.01 of the spawn, and each NPC within 1.51 of it.
            Assert.True(Distance(spawn, Position) < 0.01f);
            Assert.True(Distance(spawn, Scene.Npc1.transform.position) < 1.51f && Distance(spawn, Scene.Npc2.transform.position) < 1.51f);
            Assert.Null(Scene.Player.Inventory.GetMask(0));
            Assert.True(ControlsOn);
            // A new game starts with the full 90 seconds.
            Assert.Equal(90, GameTimer.Instance.GetTimeLeft(), 3);
            Assert.Contains("[sound] Game: SlowTheme", sounds);
            // The menu text is still up right after the click; one frame later Screen returns an
            // empty string.
            Scene.Frame();
            Assert.Equal("", Scene.Screen());
            Assert.Equal(16, Find<Building>().Sum(b => b.BuildingData.BuildingDimensions.x));
        }

        [Fact]
        public void GenerateCityFillsTheGridAndLeavesNothingOfTheLastCity()
        {
            Scene.City.GenerateCity();
            Scene.Frame();
            var buildings = Find<Building>();
            // Each building covers x rows by y columns counted from its cell, which is its z and x
            // position divided by 10 and rounded. A building at x 20, z 10 with dimensions (2, 1)
            // gives rows 0 and 1 plus 1, column 0 plus 2: cells (1, 2) and (2, 2).
            var cells = (from building in buildings
                         from row in Enumerable.Range(0, (int)building.BuildingData.BuildingDimensions.x)
                         from col in Enumerable.Range(0, (int)building.BuildingData.BuildingDimensions.y)
                         select (row + (int)MathF.Round(building.transform.position.z / 10), col + (int)MathF.Round(building.transform.position.x / 10))).ToList();
            Assert.Contains(buildings, b => b.BuildingData.BuildingDimensions.x > 1);
            // Sixteen cells in all and sixteen distinct ones inside rows and columns 0 to 3 mean
            // no overlap, nothing outside the 4 by 4 grid and no gap.
            Assert.Equal(16, cells.Count);
            Assert.Equal(16, cells.Distinct().Count(cell => cell.Item1 >= 0 && cell.Item1 < 4 && cell.Item2 >= 0 && cell.Item2 < 4));

            // There must be one Heist only, a child of a Building, sharing that building's
            // HeistData and standing on its PlayerSpawn.
            var heist = Assert.Single(Find<Heist>());
            var heistBuilding = heist.transform.parent.GetComponent<Building>();
            Assert.Same(heistBuilding.BuildingData.HeistData, heist.HeistData);
            Assert.True(Distance(heistBuilding.PlayerSpawn.position, heist.transform.position) < 0.01f);
            var pickups = Find<MaskPickup>();
            var spawnPoints = buildings.SelectMany(b => b.MaskSpawnPoints).ToList();
            // Each pickup maps to the index of the spawn point it stands on, or -1 if none. Five
            // distinct indices of 0 or more mean five pickups on five different spawn points.
            Assert.Equal(5, pickups.Select(p => spawnPoints.FindIndex(s => Distance(s.position, p.transform.position) < 0.01f)).Distinct().Count(i => i >= 0));
            Assert.Contains(pickups, p => p.Mask == heistBuilding.BuildingData.OptimalMask);

            Scene.City.GenerateCity();
            Scene.Frame();
            // After the second GenerateCity and a frame, every building, pickup and the heist of
            // the first city compare equal to null, so each was destroyed.
            Assert.All(buildings, b => Assert.True(b == null));
            Assert.All(pickups, p => Assert.True(p == null));
            Assert.True(heist == null);

            // Even with _maxLargeBuildingSpawnAttempts set to 1, the city must still hold a
            // building wider than one cell.
            GameScene.Set(Scene.City, "_maxLargeBuildingSpawnAttempts", 1);
            Scene.City.GenerateCity();
            Scene.Frame();
            Assert.Contains(Find<Building>(), b => b.BuildingData.BuildingDimensions.x > 1);
        }

        [Fact]
        public void WithNoHeistBuildingAmongTheSpawnedOnesOneIsPutInAOneCellSlot()
        {
            int heistPrefab = Array.FindIndex(Scene.NormalBuildings, b => b.BuildingData.IsHeistLocation);
            // Finds the first seed from 0 to 99999 whose first 16 draws of Random.Range(0,
            // NormalBuildings.Length) never give the heist prefab's index, then reseeds with it
            // before generating.
            int seed = Enumerable.Range(0, 100000).First(s =>
            {
                UnityEngine.Random.InitState(s);
                return Enumerable.Range(0, 16).All(_ => UnityEngine.Random.Range(0, Scene.NormalBuildings.Length) != heistPrefab);
            });
            UnityEngine.Random.InitState(seed);
            Scene.City.GenerateCity();
            Scene.Frame();
            var heistBuilding = Assert.Single(Find<Building>(), b => b.BuildingData.IsHeistLocation);
            // The heist building put in this way takes a single cell, dimensions (1, 1).
            Assert.Equal(Vector2.one, heistBuilding.BuildingData.BuildingDimensions);
            Assert.Same(heistBuilding.transform, Assert.Single(Find<Heist>()).transform.parent);
        }

        [Fact]
        public void AMaskIsPickedUpIntoAFreeSlot()
        {
            Play();
            var pickup = Find<MaskPickup>()[0];
            var mask = pickup.Mask;
            // With a crate placed at the pickup's position, slot 0 is still empty after a frame;
            // only walking onto the pickup fills it.
            Crate(pickup.transform.position);
            Scene.Frame();
            Assert.Null(Scene.Player.Inventory.GetMask(0));
            MoveTo(pickup.transform.position);
            Assert.Same(mask, Scene.Player.Inventory.GetMask(0));
            // A collected pickup is destroyed.
            Assert.True(pickup == null);
        }

        [Fact]
        public void AFullInventoryTradesWithThePickupByKey()
        {
            Play();
            var pickups = Find<MaskPickup>();
            // Three pickups fill every slot, so walking onto the fourth shows its stats line
            // instead of taking it.
            foreach (var pickup in pickups.Take(3)) MoveTo(pickup.transform.position);
            var offered = pickups[3].Mask;
            var held = Scene.Player.Inventory.GetMask(0);
            MoveTo(pickups[3].transform.position);
            Reappear();
            Assert.Equal($"Stats: {offered.MaskName} | Weight: {offered.Weight} | Conspicuousness: {offered.Conspicuousness} | Durability: {offered.Durability}", Scene.Screen());

            // Pressing 1 swaps slot 0 with the pickup. The inventory gets the offered mask, the
            // pickup gets the held one and the screen shows the held mask's stats.
            Press("1");
            Scene.Frame();
            Assert.Same(offered, Scene.Player.Inventory.GetMask(0));
            Assert.Same(held, pickups[3].Mask);
            Assert.StartsWith($"Stats: {held.MaskName} |", Scene.Screen());
            // The pickup must have exactly one cloned child, named after the held mask: a mask
            // named Fox gives FoxMask(Clone).
            Assert.Equal(held.MaskName + "Mask(Clone)", Assert.Single(Find<Transform>(), t => t.parent == pickups[3].transform && t.name.EndsWith("(Clone)")).name);
        }

        [Fact]
        public void WornMasksFollowTheInventory()
        {
            Play();
            foreach (var pickup in Find<MaskPickup>().Take(3)) MoveTo(pickup.transform.position);
            var inventory = Scene.Player.Inventory;
            var body = Scene.Player.GetComponent<SkinnedMeshRenderer>();
            // The three mask renderers show the meshes of slots 0, 1 and 2 in order, and the body
            // mesh is MaskedPlayerMesh while masks are worn.
            Assert.Equal(new[] { 0, 1, 2 }.Select(i => inventory.GetMask(i).MaskMesh), Scene.MaskRenderers.Select(r => r.sharedMesh));
            Assert.Equal("MaskedPlayerMesh", body.sharedMesh.name);

            var second = inventory.GetMask(1);
            // Removing slot 0 moves the second mask down, so renderer 0 now shows its mesh.
            inventory.RemoveMask(0);
            Assert.Same(second.MaskMesh, Scene.MaskRenderers[0].sharedMesh);
            // Clear empties every mask renderer and puts the body back on PlayerMesh.
            inventory.Clear();
            Assert.All(Scene.MaskRenderers, r => Assert.Null(r.sharedMesh));
            Assert.Equal("PlayerMesh", body.sharedMesh.name);
        }

        [Fact]
        public void AHeistNeedsThreeMasksAtTheHeistPointAndEndsTheRound()
        {
            Play();
            var pickups = Find<MaskPickup>();
            var heistPoint = Find<Heist>()[0].transform.position;
            HeistData started = null;
            int starts = 0;
            float timeLeft = 0;
            // Counts starts and keeps the last data. The handler is removed in finally so that a
            // failed assert leaves nothing on the static event for other tests.
            Action<HeistData> onHeistStarted = data => (started, starts) = (data, starts + 1);
            Heist.OnHeistStarted += onHeistStarted;
            string sounds;
            try
            {
                // With only two masks, pressing e at the heist point starts nothing.
                MoveTo(pickups[0].transform.position);
                MoveTo(pickups[1].transform.position);
                MoveTo(heistPoint);
                Press("e");
                Assert.Null(started);

                // With three masks but standing three units back along -z, pressing e still starts
                // nothing.
                MoveTo(pickups[2].transform.position);
                MoveTo(heistPoint);
                MoveTo(heistPoint + new Vector3(0, 0, -3));
                Press("e");
                Assert.Null(started);

                // Still three units back, with a crate placed at the heist point, pressing e again
                // starts nothing.
                Crate(heistPoint);
                Scene.Frame();
                Press("e");
                Assert.Null(started);

                MoveTo(heistPoint);
                Reappear();
                // The time left at the start is kept so that the score can be recomputed below.
                timeLeft = GameTimer.Instance.GetTimeLeft();
                sounds = Output(() =>
                {
                    Press("e");
                    // The wait runs well past the heist's start, so one start and the round's end
                    // can both be checked.
                    Scene.Wait(31);
                });
            }
            finally
            {
                Heist.OnHeistStarted -= onHeistStarted;
            }
            Assert.Same(CityGenerator.Instance.GetHeistData(), started);
            Assert.Equal(1, starts);
            Assert.True(ScoreManager.GetScore() > 0);
            Assert.False(GameTimer.Instance.IsTimerActive());
            Assert.Equal(0, GameTimer.Instance.GetTimeLeft());
            // No Theme line during the heist or the wait means the music stopped with the round.
            Assert.DoesNotContain("Theme", sounds);
            Assert.False(ControlsOn);
            Assert.Equal($"Heist done: click next | Round points: {ScoreManager.GetLastPointsAdded():0} | Score: {ScoreManager.GetScore():0}", Scene.Screen());
            // The first round's points carry no round factor.
            float points = ScoreManager.GetLastPointsAdded();
            // Repeats the scoring with the kept time left, the same inventory, the started
            // HeistData and round 1.
            ScoreManager.AddScore(timeLeft, Scene.Player.Inventory, started, 1);
            Assert.Equal(points, ScoreManager.GetLastPointsAdded());
        }

        [Fact]
        public void NextRoundBuildsANewCityWithNinetyPercentOfTheTime()
        {
            Play();
            var firstCity = Find<Building>();
            CollectThreeMasksAndStartTheHeist();
            Assert.True(Scene.Click("next"));
            Scene.Frame();
            Assert.All(firstCity, b => Assert.True(b == null));
            Assert.NotEmpty(Find<Building>());
            // 81 is 90 times 0.9, the second round's time.
            Assert.Equal(81, GameTimer.Instance.GetMaxTime(), 3);
            Assert.True(ControlsOn);
            Assert.Equal("", Scene.Screen());
        }

        [Fact]
        public void TimeRunningOutEndsTheGameAndRetryStartsAnew()
        {
            Play();
            // At 89.9 seconds the game is still running; 0.2 seconds more passes 90 and ends it
            // with a final score of 0, since no heist scored.
            Scene.Wait(89.9f);
            Assert.Equal("", Scene.Screen());
            Scene.Wait(0.2f);
            Assert.False(ControlsOn);
            Assert.Equal("Game over: click retry | Final score: 0", Scene.Screen());

            // Retry gives back the controls and a full 90-second timer.
            Assert.True(Scene.Click("retry"));
            Assert.True(ControlsOn);
            Assert.Equal(90, GameTimer.Instance.GetTimeLeft(), 3);
        }

        [Fact]
        public void MusicPlaysClipAfterClipAndTheFastOneNearTheEnd()
        {
            Assert.Contains("SlowTheme", Output(Play));
            // No new Theme line comes in the first 29.9 seconds. SlowTheme starts again by 30.1
            // seconds, and FastTheme follows 30 seconds later, with about 30 seconds left.
            Assert.DoesNotContain("Theme", Output(() => Scene.Wait(29.9f)));
            Assert.Contains("[sound] Game: SlowTheme", Output(() => Scene.Wait(0.2f)));
            Assert.Contains("[sound] Game: FastTheme", Output(() => Scene.Wait(30)));
        }
    }
}
