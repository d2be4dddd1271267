/*
 * Drives the player's Animator from input and movement events. Jump and leap triggers come from
 * events raised by the movement controller on the same object. The "moving" and "running" flags
 * are read from the input reader every frame.
 */
using UnityEngine;

namespace MaskGame.Controls
{
    [RequireComponent(typeof(PlayerMovementController))]
    public class PlayerAnimationController : MonoBehaviour
    {
        [SerializeField] private Animator _playerAnimator;
        [SerializeField] private PlayerInputsReader _playerInputs;

        /// <summary>
        /// Fetched in Awake because the component is required on this object, so OnEnable can
        /// subscribe safely.
        /// </summary>
        private PlayerMovementController _movementController;

        private void Awake()
        {
            _movementController = GetComponent<PlayerMovementController>();
        }

        private void OnEnable()
        {
            _movementController.OnJump += OnJump;
            _movementController.OnLeap += OnLeap;
        }

        private void OnDisable()
        {
            _movementController.OnJump -= OnJump;
            _movementController.OnLeap -= OnLeap;
            
            // Clears "moving" so a disabled player is not left in a walking pose.
            _playerAnimator.SetBool("moving",false);
        }

        private void OnJump()
        {
            _playerAnimator.SetTrigger("jump");
        }

        private void OnLeap()
        {
            _playerAnimator.SetTrigger("leap");
        }

        private void Update()
        {
            _playerAnimator.SetBool("moving",_playerInputs.MoveInput != Vector2.zero);
            // Follows the sprint key alone, so "running" can be true while standing still.
            _playerAnimator.SetBool("running",_playerInputs.IsSprinting);
        }
    }
}
