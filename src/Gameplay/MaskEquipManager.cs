/*
 * Shows one inventory slot on the player model by swapping meshes whenever the inventory changes.
 * Each instance watches the slot at _inventoryIndex. A mask there switches the body to the
 * equipped mesh and draws the mask's mesh; an empty slot restores the default body and clears the
 * mask renderer.
 */
using UnityEngine;

namespace MaskGame.Gameplay
{
    public class MaskEquipManager : MonoBehaviour
    {
        [SerializeField] private int _inventoryIndex;

        [Header("Meshes")]
        [SerializeField] private Mesh _defaultMesh;
        [SerializeField] private Mesh _equippedMesh;

        [Header("Renderer")]
        [SerializeField] private SkinnedMeshRenderer _playerRenderer;
        [SerializeField] private SkinnedMeshRenderer _maskRenderer;

        private bool _initialized;

        private void OnEnable()
        {
            // If the player's Awake has not run yet, subscription is deferred to Start, by which
            // point every Awake in the scene has run.
            _initialized = false;
            if (Player.Instance != null)
            {
                Player.Instance.Inventory.OnInventoryContentChanged += PlayerInventory_OnInventoryContentChanged;
                _initialized = true;
            }
        }

        private void Start()
        {
            if (!_initialized)
            {
                Player.Instance.Inventory.OnInventoryContentChanged += PlayerInventory_OnInventoryContentChanged;
                _initialized = true;
            }
            
        }

        private void OnDisable()
        {
            Player.Instance.Inventory.OnInventoryContentChanged -= PlayerInventory_OnInventoryContentChanged;
        }

        private void PlayerInventory_OnInventoryContentChanged()
        {
            EquipMask();
        }

        private void EquipMask()
        {
            // GetMask returns null for any slot at or beyond the current mask count, so after a
            // removal shifts masks down, the trailing slot's view reverts to the default.
            var maskData = Player.Instance.Inventory.GetMask(_inventoryIndex);
            if (maskData != null)
            {
                // sharedMesh swaps the asset reference directly; no mesh instance is created.
                _playerRenderer.sharedMesh = _equippedMesh;
                _maskRenderer.sharedMesh = maskData.MaskMesh;
            }
            else
            {
                _playerRenderer.sharedMesh = _defaultMesh;
                _maskRenderer.sharedMesh = null;
            }
        }
        
    }
}
