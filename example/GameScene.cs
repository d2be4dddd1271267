/*
 * Does Unity's part for the game: builds the scene that the scripts expect, with blank placeholder
 * assets, and sets the serialized fields by reflection before the objects wake, as Unity's loader
 * does. Then runs frames with the animation events of the player's clips, clicks the open menu's
 * buttons and tells what is on screen.
 */
using System.Linq;
using System.Reflection;
using MaskGame.Audio;
using MaskGame.Controls;
using MaskGame.Core;
using MaskGame.Gameplay;
using MaskGame.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MaskGame.Example
{
    /// <summary>
    /// Holds references to the objects that Build makes, so the host can run frames, click menus
    /// and read the scene without searching for them.
    /// </summary>
    public class GameScene
    {
        public GameController Game;
        public CityGenerator City;
        public Player Player;
        public PlayerInputsReader Input;
        public Animator Animator;
        public GameObject Npc1, Npc2, MainMenu, NextRoundMenu, GameOverMenu;
        /// <summary>
        /// Entry i holds the mask whose MaskType is i + 1, so a mask is looked up by type minus
        /// one, as the bank's Balaclava is.
        /// </summary>
        public MaskData[] Masks = new MaskData[7];
        public Building[] NormalBuildings;
        /// <summary>
        /// One renderer for each of the three inventory slots, in slot order.
        /// </summary>
        public SkinnedMeshRenderer[] MaskRenderers = new SkinnedMeshRenderer[3];
        /// <summary>
        /// Seconds the player has been moving since the last footstep sound; reset to zero whenever
        /// the moving flag is off.
        /// </summary>
        private float _stepTime;

        /// <summary>
        /// Anything that draws from UnityEngine.Random after InitState gets the same sequence for
        /// the same seed, so a seed replays the same game.
        /// </summary>
        public static GameScene Build(int seed)
        {
            Random.InitState(seed);
            var scene = new GameScene();
            var root = new GameObject("Scene");
            // While the root is inactive, nothing added beneath it wakes, so every Set call can
            // fill fields before activation at the end.
            root.SetActive(false);
            // Prefabs and mask models stay under an inactive parent, out of the scene.
            var prefabs = Make("Prefabs", root.transform);
            // This branch stays inactive after the root is activated, so the templates here never
            // wake; only their clones do.
            prefabs.SetActive(false);

            // One row per mask in MaskType order, holding weight, conspicuousness and durability;
            // the third row { 4, 5, 4 } gives MaskType 3 weight 4, conspicuousness 4… no:
            // conspicuousness 5, durability 4.
            int[,] stats = { { 2, 3, 2 }, { 1, 1, 3 }, { 4, 5, 4 }, { 1, 2, 1 }, { 3, 4, 1 }, { 5, 3, 5 }, { 2, 4, 2 } };
            for (int i = 0; i < scene.Masks.Length; i++)
            {
                var mask = scene.Masks[i] = ScriptableObject.CreateInstance<MaskData>();
                mask.MaskType = (MaskType)(i + 1);
                mask.name = mask.MaskName = mask.MaskType.ToString();
                mask.Weight = stats[i, 0];
                mask.Conspicuousness = stats[i, 1];
                mask.Durability = stats[i, 2];
                // The prefab, mesh and sprite are empty placeholders that only carry a name.
                mask.MaskPrefab = Make(mask.MaskName + "Mask", prefabs.transform);
                mask.MaskMesh = new Mesh { name = mask.MaskName + "Mesh" };
                mask.MaskSprite = new Sprite { name = mask.MaskName + "Sprite" };
            }
            var bank = ScriptableObject.CreateInstance<HeistData>();
            bank.HeistName = "Bank";
            bank.HeistType = HeistType.Bank;
            bank.HeistBaseDuration = 60;
            // Only the bank is a heist location, and it names the Balaclava as its optimal mask;
            // the house and shop have neither.
            scene.NormalBuildings = new[]
            {
                MakeBuilding(prefabs.transform, "House", 1, null, null),
                MakeBuilding(prefabs.transform, "Shop", 1, null, null),
                MakeBuilding(prefabs.transform, "Bank", 1, bank, scene.Masks[(int)MaskType.Balaclava - 1]),
            };

            // The pickup is a trigger 1.5 by 2 by 1.5, so the player overlaps it instead of
            // colliding; its stats view floats 2 units above.
            var pickup = Make("MaskPickup", prefabs.transform);
            Box(pickup, Vector3.zero, new Vector3(1.5f, 2, 1.5f), true);
            var view = Make("Stats", pickup.transform, 0, 2, 0);
            // The inner Set returns the MaskView, which becomes the value of _maskStatsUI. All
            // four texts start empty.
            Set(pickup.AddComponent<MaskPickup>(), "_maskStatsUI", Set(view.AddComponent<MaskView>(), "_nameText", Text(view, ""), "_weightText", Text(view, ""),
                "_conspicuousnessText", Text(view, ""), "_durabilityText", Text(view, ""), "_maskImage", view.AddComponent<Image>()));
            // The heist point is a 2-unit trigger cube with no fields set.
            var heist = Make("Heist", prefabs.transform);
            Box(heist, Vector3.zero, new Vector3(2, 2, 2), true);
            heist.AddComponent<Heist>();

            // A slab 60 by 1 by 60 centred 0.5 below the object, so its top lies at y 0. Centred
            // at (15, 0, 15), it spans -15 to 45 on x and z.
            Box(Make("Ground", root.transform, 15, 0, 15), new Vector3(0, -0.5f, 0), new Vector3(60, 1, 60), false);
            // The box is 1 high and centred on the object at y 0.5, so its bottom rests on the
            // ground's top at y 0.
            var player = Make("Player", root.transform, 15, 0.5f, 15);
            Box(player, Vector3.zero, new Vector3(0.6f, 1, 0.6f), false);
            scene.Animator = player.AddComponent<Animator>();
            Set(player.AddComponent<RandomAudioTrigger>(), "_footstepClips", new[] { Clip("Footstep1", 0.3f), Clip("Footstep2", 0.3f) }, "_jumpClips", new[] { Clip("Jump", 0.5f) });
            scene.Input = player.AddComponent<PlayerInputsReader>();
            // The movement and animation controllers are read with GetComponent only after Player
            // is added, so adding Player must bring them. Otherwise Set would get null and throw.
            scene.Player = player.AddComponent<Player>();
            // About 5 units a second walking and 9 sprinting; jump and leap leave the 0.6 ground ray.
            Set(player.GetComponent<PlayerMovementController>(), "_walkSpeed", 250f, "_sprintSpeed", 450f, "_jumpImpulse", 6f, "_leapImpulse", 5f, "_inputReader", scene.Input);
            Set(player.GetComponent<PlayerAnimationController>(), "_playerAnimator", scene.Animator, "_playerInputs", scene.Input);
            var body = player.AddComponent<SkinnedMeshRenderer>();
            body.sharedMesh = new Mesh { name = "PlayerMesh" };
            var maskedMesh = new Mesh { name = "MaskedPlayerMesh" };
            // Each slot's MaskEquipManager gets its index 0 to 2 and its own mask renderer. All
            // three share the body renderer, the default mesh and the one masked mesh.
            for (int i = 0; i < 3; i++)
            {
                var slot = Make("MaskSlot" + i, player.transform);
                scene.MaskRenderers[i] = slot.AddComponent<SkinnedMeshRenderer>();
                Set(slot.AddComponent<MaskEquipManager>(), "_inventoryIndex", i, "_defaultMesh", body.sharedMesh, "_equippedMesh", maskedMesh,
                    "_playerRenderer", body, "_maskRenderer", scene.MaskRenderers[i]);
            }
            // The NPCs are bare objects with no components; they are only handed to
            // GameController.
            scene.Npc1 = Make("NPC1", root.transform);
            scene.Npc2 = Make("NPC2", root.transform);

            var game = Make("Game", root.transform);
            // A 4 by 4 grid of 10-unit cells from the Game object, which sits at the root's
            // origin. It places 2 large two-row LongHouses among the normal buildings and spawns 5
            // masks.
            scene.City = Set(game.AddComponent<CityGenerator>(), "_buildingRows", 4, "_buildingColumns", 4, "_gridBaseUnit", 10f, "_gridStartPosition", game.transform,
                "_largeBuildingsCount", 2, "_normalBuildingPrefabs", scene.NormalBuildings, "_largeBuildingPrefabs", new[] { MakeBuilding(prefabs.transform, "LongHouse", 2, null, null) },
                "_spawnedMasksCount", 5, "_masks", scene.Masks, "_maskPickupPrefab", pickup.GetComponent<MaskPickup>(), "_heistPrefab", heist.GetComponent<Heist>());
            game.AddComponent<GameTimer>();
            // Clip lengths are 30 s for the slow theme and 20 s for the fast theme.
            Set(game.AddComponent<MusicController>(), "_slowMusic", Clip("SlowTheme", 30), "_fastMusic", Clip("FastTheme", 20));
            scene.Game = Set(game.AddComponent<GameController>(), "_player", scene.Player, "_npc1", scene.Npc1, "_npc2", scene.Npc2);

            var menus = Make("Menus", root.transform);
            // Each panel's first text is its title.
            scene.MainMenu = Panel(menus, "Main menu", "MASK HEIST - click play");
            scene.NextRoundMenu = Panel(menus, "Heist done", "click next");
            scene.GameOverMenu = Panel(menus, "Game over", "click retry");
            // The score texts are extra labels in the same panels, so Screen prints them on the
            // panel's line after the title.
            Set(menus.AddComponent<MenuController>(), "_mainMenu", scene.MainMenu, "_nextRoundMenu", scene.NextRoundMenu, "_gameOverMenu", scene.GameOverMenu,
                "_roundPointsText", Text(scene.NextRoundMenu, ""), "_nextRoundScoreText", Text(scene.NextRoundMenu, ""), "_gameOverScoreText", Text(scene.GameOverMenu, ""));

            // Activating the root wakes every component under it except the Prefabs branch.
            root.SetActive(true);
            return scene;
        }

        /// <summary>
        /// One frame of 0.02 s, then the animation events of the player's clips: a footstep at each
        /// step while moving, a jump sound for each jump or leap trigger.
        /// </summary>
        public void Frame()
        {
            // Stepping by exactly the fixed time gives each frame one fixed step.
            Engine.Step(Time.fixedDeltaTime);
            // With 0.02 s frames, 17 moving frames add up to 0.34, below 0.35. The footstep comes
            // on about the 18th frame, and any frame without movement restarts the count.
            if (!Animator.GetBool("moving")) _stepTime = 0;
            else if ((_stepTime += Time.fixedDeltaTime) >= 0.35f)
            {
                _stepTime = 0;
                // SendMessage reaches the method on whichever of the player's components defines
                // it.
                Player.gameObject.SendMessage("PlayRandomFootstepAudioClip");
            }
            // Triggers are read with GetBool because the Animator here reports a set trigger as
            // true. Resetting it right away gives one jump sound per trigger.
            foreach (var trigger in new[] { "jump", "leap" })
            {
                if (!Animator.GetBool(trigger)) continue;
                Animator.ResetTrigger(trigger);
                Player.gameObject.SendMessage("PlayRandomJumpAudioClip");
            }
        }

        public void Wait(float seconds)
        {
            // The frame count is rounded to nearest. With 0.02 s frames, 1 s gives 50 frames, 0.03
            // s gives round(1.5) = 2, 0.01 s gives round(0.5) = 0, and a negative time runs
            // nothing.
            for (int frames = (int)System.MathF.Round(seconds / Time.fixedDeltaTime); frames > 0; frames--) Frame();
        }

        /// <summary>
        /// Clicks play, next or retry; false when that button's menu isn't open.
        /// </summary>
        public bool Click(string button)
        {
            // An unknown button name maps to no menu and returns false, just as a closed menu
            // does.
            var menu = button == "play" ? MainMenu : button == "next" ? NextRoundMenu : button == "retry" ? GameOverMenu : null;
            if (menu == null || !menu.activeSelf) return false;
            // Next starts the following round; play and retry both start a new game.
            if (menu == NextRoundMenu) Game.StartRound();
            else Game.StartNewGame();
            return true;
        }

        /// <summary>
        /// The texts on screen, a line for each panel or stats view shown.
        /// </summary>
        public string Screen()
        {
            // Each label sits on its own Text child, so its parent is the panel or stats view that
            // names the line. For example, "Heist done: click next | Round points: 120 | Score:
            // 300".
            return string.Join("\n", Object.FindObjectsByType<TMP_Text>(FindObjectsSortMode.None).GroupBy(t => t.transform.parent)
                .Select(texts => $"{texts.Key.name}: {string.Join(" | ", texts.Select(t => t.text))}"));
        }

        /// <summary>
        /// Rows run along z, ten units a cell; the spawn points stand in the streets beside it.
        /// </summary>
        private static Building MakeBuilding(Transform parent, string name, int rows, HeistData heist, MaskData optimalMask)
        {
            // The dimensions are (rows, 1), so a building spans rows cells along z and one cell
            // across.
            var data = ScriptableObject.CreateInstance<BuildingData>();
            data.BuildingName = name;
            data.BuildingDimensions = new Vector2(rows, 1);
            data.IsHeistLocation = heist != null;
            data.OptimalMask = optimalMask;
            data.HeistData = heist;
            var building = Make(name, parent);
            // The box is 6 wide, 4 high from y 0, and 10 × rows − 4 long. One row spans z −3 to 3;
            // two rows are centred at z 5 with length 16, spanning −3 to 13.
            Box(building, new Vector3(0, 2, 5 * (rows - 1)), new Vector3(6, 4, 10 * rows - 4), false);
            var spawnPoints = new Transform[2 * rows];
            // Points alternate x = 4 and x = −4, outside the box's ±3 sides, one pair every 10
            // units along z. Two rows give (4, 0), (−4, 0), (4, 10) and (−4, 10).
            for (int i = 0; i < spawnPoints.Length; i++) spawnPoints[i] = Make("MaskSpawn", building.transform, i % 2 == 0 ? 4 : -4, 0.5f, 10 * (i / 2)).transform;
            // These are property names, so Set writes their backing fields. The player spawn at z
            // −4.5 lies just beyond the box's front face at −3.
            return Set(building.AddComponent<Building>(), "BuildingData", data, "MaskSpawnPoints", spawnPoints, "PlayerSpawn", Make("PlayerSpawn", building.transform, 0, 0.5f, -4.5f).transform);
        }

        private static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float z = 0)
        {
            var gameObject = new GameObject(name);
            // The position is set after parenting, so x, y and z are local to the parent.
            gameObject.transform.SetParent(parent);
            gameObject.transform.localPosition = new Vector3(x, y, z);
            return gameObject;
        }

        private static GameObject Panel(GameObject menus, string name, string title)
        {
            var panel = Make(name, menus.transform);
            Text(panel, title);
            return panel;
        }

        private static TMP_Text Text(GameObject parent, string text)
        {
            var label = Make("Text", parent.transform).AddComponent<TMP_Text>();
            label.text = text;
            return label;
        }

        private static void Box(GameObject gameObject, Vector3 center, Vector3 size, bool isTrigger)
        {
            var box = gameObject.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            box.isTrigger = isTrigger;
        }

        /// <summary>
        /// The sample count is truncated, and the clip is mono at 44100 Hz, so its length matches
        /// the seconds asked for to within one sample. For example, 0.3 s gives 13230 samples.
        /// </summary>
        private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

        /// <summary>
        /// Sets serialized fields by name; a property's name stands for its backing field.
        /// </summary>
        public static T Set<T>(T target, params object[] namesAndValues)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            // Arguments come in name and value pairs. An odd count throws IndexOutOfRangeException
            // when the last value is read.
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                var name = (string)namesAndValues[i];
                // GetType gives the runtime type, so private fields declared in a base class are
                // not found. An unknown name leaves field null, and SetValue then throws.
                var field = target.GetType().GetField(name, flags) ?? target.GetType().GetField($"<{name}>k__BackingField", flags);
                field.SetValue(target, namesAndValues[i + 1]);
            }
            // Returning the target lets a Set call be passed as a value inside another Set.
            return target;
        }
    }
}
