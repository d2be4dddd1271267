/*
 * Holds the player's masks in a fixed-size array packed from index 0, with _maskCount marking how
 * many front slots are filled. Every change raises OnInventoryContentChanged so views can redraw.
 */
using System;
using MaskGame.Core;

namespace MaskGame.Gameplay
{
    public class MaskInventory
    {
        public event Action OnInventoryContentChanged;

        private int _capacity;
        /// <summary>
        /// Slots 0 to _maskCount-1 are filled and the rest are null; every method keeps this
        /// layout.
        /// </summary>
        private MaskData[] _inventory;
        private int _maskCount;

        public MaskInventory(int maskCapacity)
        {
            _capacity = maskCapacity;
            _inventory = new MaskData[maskCapacity];
            _maskCount = 0;
        }

        public bool IsFull()
        {
            return _maskCount == _capacity;
        }

        public void AddMask(MaskData data)
        {
            // A full inventory ignores the add without raising the event.
            if (IsFull()) return;

            _inventory[_maskCount++] = data;
            OnInventoryContentChanged?.Invoke();
        }

        /// <summary>
        /// Removes the first matching mask by reference and shifts later masks down one slot.
        /// Example: removing A from [A, B, C] gives [B, C, null] with a count of 2. Returns false,
        /// with no event, if the mask is absent.
        /// </summary>
        public bool RemoveMask(MaskData data)
        {
            for (int i = 0; i < _maskCount; i++)
            {
                if (_inventory[i] == data)
                {
                    for (int j = i; j < _maskCount - 1; j++)
                    {
                        _inventory[j] = _inventory[j + 1];
                    }
                    _maskCount--;
                    _inventory[_maskCount] = null;
                    OnInventoryContentChanged?.Invoke();
                    return true;
                }
            }
            return false;
        }

        public bool RemoveMask(int maskIndex)
        {
            return RemoveMask(_inventory[maskIndex]);
        }

        public MaskData GetMask(int maskIndex)
        {
            if (maskIndex < _maskCount) return _inventory[maskIndex];
            return null;
        }

        /// <summary>
        /// Replaces the old mask in the given index with a new mask
        /// </summary>
        /// <param name="oldMaskIndex">Index of the mask that will be replaced by the new mask</param>
        /// <param name="newMask">The mask that will replace the old mask</param>
        /// <returns>The old mask data that was replaced by new mask</returns>
        public MaskData SwapMask(int oldMaskIndex, MaskData newMask)
        {
            if (oldMaskIndex >= _maskCount) //If we didn't have a mask in the given index add the mask to the inventory
            {
                // The mask goes to the next free slot, not necessarily to oldMaskIndex. With one
                // mask held, SwapMask(2, m) stores m at index 1.
                AddMask(newMask);
                return null;
            }

            MaskData oldMask = _inventory[oldMaskIndex];
            _inventory[oldMaskIndex] = newMask;
            // Replacing a mask leaves the count unchanged.
            OnInventoryContentChanged?.Invoke();
            return oldMask;
        }

        public void Clear()
        {
            _maskCount = 0;
            for (int i = 0; i < _capacity; i++) _inventory[i] = null;
            OnInventoryContentChanged?.Invoke();
        }
    }
}
