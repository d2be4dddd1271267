/*
 * The rules that the rounds rest on: the round timer, the score and the mask inventory.
 */
using System.Linq;
using MaskGame.Core;
using MaskGame.Gameplay;
using UnityEngine;
using Xunit;

namespace MaskGame.Tests
{
    /// <summary>
    /// Checks the rules rounds rest on without a scene: a GameTimer driven by Engine.Step, the
    /// static ScoreManager's points for a heist, and a three-slot MaskInventory. Masks are bare
    /// ScriptableObject instances, and Slots reads all three slots in order so whole contents
    /// compare at once.
    /// </summary>
    public class RuleTests
    {
        private static MaskData Mask(MaskType type, int weight, int conspicuousness)
        {
            var mask = ScriptableObject.CreateInstance<MaskData>();
            mask.MaskType = type;
            mask.Weight = weight;
            mask.Conspicuousness = conspicuousness;
            return mask;
        }

        private static MaskInventory Inventory(params MaskData[] masks)
        {
            var inventory = new MaskInventory(3);
            foreach (var mask in masks) inventory.AddMask(mask);
            return inventory;
        }

        private static MaskData[] Slots(MaskInventory inventory) => Enumerable.Range(0, 3).Select(inventory.GetMask).ToArray();

        [Fact]
        public void TimerExpiresOnceAndHonoursPauseAndStop()
        {
            Engine.Reset();
            var timer = new GameObject("Timer").AddComponent<GameTimer>();
            int ended = 0, paused = 0, stopped = 0;
            timer.OnTimerEnded += () => ended++;
            timer.OnTimerPaused += _ => paused++;
            timer.OnTimerStopped += () => stopped++;
            timer.StartTimer(0.1f);
            Engine.Step(0.06f);
            // The second pause raises no event, and the paused step leaves 0.1 - 0.06 = 0.04
            // seconds.
            timer.PauseTimer(true);
            timer.PauseTimer(true);
            Engine.Step(0.06f);
            Assert.Equal(0.04f, timer.GetTimeLeft(), 3);
            Assert.Equal(1, paused);
            // Resuming also fires OnTimerPaused, making 2, and the next 0.06 step passes 0.04 and
            // ends the timer, which the step after does not end again.
            timer.PauseTimer(false);
            Engine.Step(0.06f);
            Engine.Step(0.06f);
            Assert.Equal(2, paused);
            Assert.Equal(1, ended);
            Assert.False(timer.IsTimerActive());

            timer.StartTimer(1);
            // Stopping fires OnTimerStopped, not OnTimerEnded, and leaves zero time.
            timer.StopTimer();
            Engine.Step(2);
            Assert.Equal(1, stopped);
            Assert.Equal(1, ended);
            Assert.Equal(0, timer.GetTimeLeft());
        }

        [Fact]
        public void ScoreFollowsTheExampleInItsCommentAndCapsThePenalty()
        {
            var bank = ScriptableObject.CreateInstance<HeistData>();
            bank.HeistType = HeistType.Bank;
            // ScoreManager is static, so its total must be reset first.
            ScoreManager.ResetScore();
            ScoreManager.AddScore(20, Inventory(Mask(MaskType.Balaclava, 2, 2), Mask(MaskType.Balaclava, 2, 2), Mask(MaskType.Melon, 2, 1)), bank, 2);
            Assert.Equal(2558, ScoreManager.GetLastPointsAdded(), 1);
            ScoreManager.AddScore(0, Inventory(Mask(MaskType.Balaclava, 900, 900), Mask(MaskType.Golden, 0, 0), Mask(MaskType.Melon, 0, 0)), bank, 1);
            Assert.Equal(500, ScoreManager.GetLastPointsAdded(), 1);
            // The total is the sum of both heists, 2558 + 500 = 3058.
            Assert.Equal(3058, ScoreManager.GetScore(), 1);
        }

        [Fact]
        public void InventoryAddsRemovesSwapsAndClears()
        {
            MaskData a = Mask(MaskType.Axolotl, 1, 1), b = Mask(MaskType.Golden, 1, 1), c = Mask(MaskType.Melon, 1, 1), d = Mask(MaskType.Samurai, 1, 1);
            var inventory = new MaskInventory(3);
            int changes = 0;
            inventory.OnInventoryContentChanged += () => changes++;
            // The fourth mask finds no free slot and is dropped without a change event.
            foreach (var mask in new[] { a, b, c, d }) inventory.AddMask(mask);
            Assert.True(inventory.IsFull());
            Assert.Equal(new[] { a, b, c }, Slots(inventory));
            Assert.Equal(3, changes);

            // Removing a moves b and c up a slot, and removing d, which is not held, returns false
            // with no event.
            Assert.True(inventory.RemoveMask(a));
            Assert.False(inventory.RemoveMask(d));
            Assert.Equal(new[] { b, c, null }, Slots(inventory));
            Assert.Equal(4, changes);

            // SwapMask returns what the slot held, null for an empty slot, and each swap is one
            // change.
            Assert.Same(b, inventory.SwapMask(0, d));
            Assert.Null(inventory.SwapMask(2, a));
            Assert.Equal(new[] { d, c, a }, Slots(inventory));
            Assert.Equal(6, changes);

            inventory.Clear();
            Assert.Equal(new MaskData[3], Slots(inventory));
            Assert.False(inventory.IsFull());
            Assert.Equal(7, changes);
        }
    }
}
