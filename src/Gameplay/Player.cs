/*
 * Singleton player component that owns the mask inventory and switches player control on or off.
 */
using MaskGame.Controls;
using UnityEngine;

namespace MaskGame.Gameplay
{
    [RequireComponent(typeof(PlayerMovementController))]
    [RequireComponent(typeof(PlayerAnimationController))]
    public class Player : MonoBehaviour
    {
        public static Player Instance { get; private set; }

        public MaskInventory Inventory { get; private set; }

        PlayerMovementController _movementController;
        PlayerAnimationController _animationController;

        void Awake()
        {
            if (Instance == null) Instance = this;
            // A capacity of three matches the three swap keys in MaskPickup and the three slots
            // ScoreManager reads.
            Inventory = new MaskInventory(3);
            _movementController = GetComponent<PlayerMovementController>();
            _animationController = GetComponent<PlayerAnimationController>();
        }

        public void ToggleControlls(bool controlsActive)
        {
            // Disabling the movement and animation components stops input-driven motion;
            // RequireComponent guarantees both exist.
            _movementController.enabled = controlsActive;
            _animationController.enabled = controlsActive;
        }
    }
}
