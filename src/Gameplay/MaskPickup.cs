/*
 * Represents a mask lying in the city, collected when the player walks into its trigger. With free
 * inventory space the mask is added and the pickup removed. With a full inventory, the pickup
 * shows the mask's stats and listens for the three mask keys. Each key trades this mask for the
 * one in that inventory slot and leaves the traded-out mask on the ground. The Mask property keeps
 * the stats view and the OnMaskChanged event in step with the held data.
 */
using MaskGame.Controls;
using MaskGame.Core;
using MaskGame.UI;
using UnityEngine;

namespace MaskGame.Gameplay
{
    public class MaskPickup : MonoBehaviour
    {
        [SerializeField] private MaskData _mask;
        [SerializeField] private MaskView _maskStatsUI;

        public event System.Action<MaskData> OnMaskChanged;
        /// <summary>
        /// Assigned by the city generator right after instantiation, before Start runs.
        /// </summary>
        public MaskData Mask
        {
            get { return _mask; }
            set
            {
                _mask = value;
                _maskStatsUI.ChangeMask(Mask);
                OnMaskChanged?.Invoke(_mask);
            }
        }

        private bool _maskSwapRegistered = false;
        private GameObject _maskObject;

        private void Start()
        {
            // Stats stay hidden until the player stands in the trigger with a full inventory.
            _maskStatsUI.gameObject.SetActive(false);
            if (_mask != null)
            {
                SpawnMaskObject();
                _maskStatsUI.ChangeMask(_mask);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponentInParent<Player>() == null) return;
            var inventory = Player.Instance.Inventory;
            if (inventory.IsFull())
            {
                // Swapping is offered only with a full inventory, so with a capacity of three
                // every slot index 0-2 is occupied and SwapMask returns a real mask.
                if (!_maskSwapRegistered) RegisterMaskSwapInteractions();
                _maskStatsUI.gameObject.SetActive(true);
            }
            else
            {
                inventory.AddMask(Mask);
                Destroy(gameObject);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            // Leaving the trigger disarms the keys, so swaps happen only while the player is
            // inside it.
            if (_maskSwapRegistered && other.GetComponentInParent<Player>() != null)
            {
                DeregisterMaskSwapInteractions();
                _maskStatsUI.gameObject.SetActive(false);
            }
        }

        private void RegisterMaskSwapInteractions()
        {
            PlayerInputsReader.Instance.OnPlayerMask1 += PlayerInputsReader_OnPlayerMask1;
            PlayerInputsReader.Instance.OnPlayerMask2 += PlayerInputsReader_OnPlayerMask2;
            PlayerInputsReader.Instance.OnPlayerMask3 += PlayerInputsReader_OnPlayerMask3;
            _maskSwapRegistered = true;
        }

        private void DeregisterMaskSwapInteractions()
        {
            PlayerInputsReader.Instance.OnPlayerMask1 -= PlayerInputsReader_OnPlayerMask1;
            PlayerInputsReader.Instance.OnPlayerMask2 -= PlayerInputsReader_OnPlayerMask2;
            PlayerInputsReader.Instance.OnPlayerMask3 -= PlayerInputsReader_OnPlayerMask3;
            _maskSwapRegistered = false;
        }

        private void PlayerInputsReader_OnPlayerMask1()
        {
            // The mask from slot 0 replaces this pickup's mask and the model is rebuilt to match;
            // the Mask2 and Mask3 handlers do the same for slots 1 and 2.
            Mask = Player.Instance.Inventory.SwapMask(0, Mask);
            _maskStatsUI.ChangeMask(Mask);
            SpawnMaskObject();
        }

        private void PlayerInputsReader_OnPlayerMask2()
        {
            Mask = Player.Instance.Inventory.SwapMask(1, Mask);
            _maskStatsUI.ChangeMask(Mask);
            SpawnMaskObject();
        }

        private void PlayerInputsReader_OnPlayerMask3()
        {
            Mask = Player.Instance.Inventory.SwapMask(2, Mask);
            _maskStatsUI.ChangeMask(Mask);
            SpawnMaskObject();
        }

        private void SpawnMaskObject()
        {
            // Destroys the previous model first, so only one mask object is shown at a time.
            if (_maskObject != null) Destroy(_maskObject);
            _maskObject = Instantiate(_mask.MaskPrefab, transform);
            _maskObject.transform.localPosition = Vector3.zero;
            // The model is centred on the pickup, then rotated 90 degrees about world Z.
            _maskObject.transform.Rotate(0, 0, 90, Space.World);
        }
    }
}
