/*
 * Turns Input System callbacks for the player action map into C# events and polled state. Discrete
 * actions (interact, jump, three mask slots, menu) raise an event once, on the performed phase.
 * Move and sprint are stored as properties that other components read every frame. The generated
 * action asset is created and wired in Awake, enabled and disabled with the component, and
 * disposed on destroy.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace MaskGame.Controls
{
    public class PlayerInputsReader : MonoBehaviour, GameInputActions.IPlayerActions
    {
        /// <summary>
        /// Only the first instance to wake becomes Instance. Later instances still build and enable
        /// their own actions.
        /// </summary>
        public static PlayerInputsReader Instance { get; private set; }
        
        public event Action OnPlayerInteract;
        public event Action OnPlayerJump;
        public event Action OnPlayerMask1;
        public event Action OnPlayerMask2;
        public event Action OnPlayerMask3;
        public event Action OnPlayerMenu;
        
        private GameInputActions _inputActions;
        private GameInputActions.PlayerActions _playerActions;
        
        public Vector2 MoveInput { get; private set; }
        
        public bool IsSprinting { get; private set; }


        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            
            _inputActions = new GameInputActions();
            _playerActions = _inputActions.Player;
            // Routes each action in the map to the matching On* method below, which is why this
            // class implements IPlayerActions.
            _playerActions.AddCallbacks(this);
        }

        private void OnDestroy()
        {
            _inputActions.Dispose();
        }

        private void OnEnable()
        {
            _playerActions.Enable();
        }

        private void OnDisable()
        {
            _playerActions.Disable();
        }

        /// <summary>
        /// The performed filter makes each press raise the event once, not also on started and
        /// canceled.
        /// </summary>
        public void OnInteract(InputAction.CallbackContext context)
        {
            if (context.performed)
            {
                Debug.Log("Interact");
                OnPlayerInteract?.Invoke();
            }
        }

        public void OnJump(InputAction.CallbackContext context)
        {
            if (context.performed)
            {
                OnPlayerJump?.Invoke();
            }
        }

        public void OnMask1(InputAction.CallbackContext context)
        {
            if (context.performed)
            {
                OnPlayerMask1?.Invoke();
            }
        }

        public void OnMask2(InputAction.CallbackContext context)
        {
            if (context.performed)
            {
                OnPlayerMask2?.Invoke();
            }
        }

        public void OnMask3(InputAction.CallbackContext context)
        {
            if (context.performed)
            {
                OnPlayerMask3?.Invoke();
            }
        }

        public void OnMenu(InputAction.CallbackContext context)
        {
            if (context.performed)
            {
                OnPlayerMenu?.Invoke();
            }
        }

        public void OnMove(InputAction.CallbackContext context)
        {
            // Runs on every phase. The canceled phase reads a zero vector, so releasing the stick
            // or keys resets MoveInput.
            MoveInput = context.ReadValue<Vector2>();
        }

        public void OnSprint(InputAction.CallbackContext context)
        {
            // Holding sprint sets the flag on performed, and releasing it clears the flag on
            // canceled. Other phases leave it unchanged.
            if (context.performed)
            {
                IsSprinting = true;
            }
            else if (context.canceled)
            {
                IsSprinting = false;
            }
        }
    }
}
