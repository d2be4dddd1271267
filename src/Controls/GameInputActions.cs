/*
 * The game's input actions, written by hand in the shape of the class that Unity generates from
 * the input actions asset: the Player action map, with the move stick and the action keys, and
 * the IPlayerActions callbacks that receive each action's started, performed and canceled phases.
 */
using System;
using UnityEngine.InputSystem;

namespace MaskGame.Controls
{
    public class GameInputActions : IDisposable
    {
        /// <summary>
        /// In the order of the IPlayerActions methods that AddCallbacks routes them to.
        /// </summary>
        private readonly InputAction[] _playerActions =
        {
            new InputAction("Move", InputActionType.Value, "<Gamepad>/leftStick"),
            new InputAction("Sprint", InputActionType.Button, "<Keyboard>/leftShift"),
            new InputAction("Jump", InputActionType.Button, "<Keyboard>/space"),
            new InputAction("Interact", InputActionType.Button, "<Keyboard>/e"),
            new InputAction("Mask1", InputActionType.Button, "<Keyboard>/1"),
            new InputAction("Mask2", InputActionType.Button, "<Keyboard>/2"),
            new InputAction("Mask3", InputActionType.Button, "<Keyboard>/3"),
            new InputAction("Menu", InputActionType.Button, "<Keyboard>/escape"),
        };

        public PlayerActions Player => new PlayerActions(this);

        public void Dispose()
        {
            foreach (var action in _playerActions) action.Dispose();
        }

        public struct PlayerActions
        {
            private readonly GameInputActions _wrapper;

            public PlayerActions(GameInputActions wrapper)
            {
                _wrapper = wrapper;
            }

            public void Enable()
            {
                foreach (var action in _wrapper._playerActions) action.Enable();
            }

            public void Disable()
            {
                foreach (var action in _wrapper._playerActions) action.Disable();
            }

            public void AddCallbacks(IPlayerActions instance)
            {
                Action<InputAction.CallbackContext>[] callbacks =
                {
                    instance.OnMove, instance.OnSprint, instance.OnJump, instance.OnInteract,
                    instance.OnMask1, instance.OnMask2, instance.OnMask3, instance.OnMenu
                };
                for (int i = 0; i < callbacks.Length; i++)
                {
                    _wrapper._playerActions[i].started += callbacks[i];
                    _wrapper._playerActions[i].performed += callbacks[i];
                    _wrapper._playerActions[i].canceled += callbacks[i];
                }
            }
        }

        public interface IPlayerActions
        {
            void OnMove(InputAction.CallbackContext context);
            void OnSprint(InputAction.CallbackContext context);
            void OnJump(InputAction.CallbackContext context);
            void OnInteract(InputAction.CallbackContext context);
            void OnMask1(InputAction.CallbackContext context);
            void OnMask2(InputAction.CallbackContext context);
            void OnMask3(InputAction.CallbackContext context);
            void OnMenu(InputAction.CallbackContext context);
        }
    }
}
