/*
 * Stand-in for Unity's Input System: input actions bound to one control path each, and, for the
 * host alone (the example and the tests), InputDevices, which presses and releases controls and
 * moves sticks. Only enabled actions bound to that path hear them.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button
    }

    public class InputAction : IDisposable
    {
        internal static readonly List<InputAction> Enabled = new List<InputAction>();
        internal readonly string _binding;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name, InputActionType type, string binding)
        {
            _binding = binding;
        }

        public void Enable()
        {
            if (!Enabled.Contains(this)) Enabled.Add(this);
        }

        public void Disable() => Enabled.Remove(this);

        public void Dispose() => Disable();

        internal void Raise(CallbackContext context)
        {
            (context.started ? started : context.performed ? performed : canceled)?.Invoke(context);
        }

        public readonly struct CallbackContext
        {
            private readonly int _phase;
            private readonly object _value;

            internal CallbackContext(int phase, object value)
            {
                _phase = phase;
                _value = value;
            }

            public bool started => _phase == 0;

            public bool performed => _phase == 1;

            public bool canceled => _phase == 2;

            public TValue ReadValue<TValue>() where TValue : struct => _value is TValue value ? value : default;
        }
    }

    public static class InputDevices
    {
        internal static readonly Dictionary<string, Vector2> _sticks = new Dictionary<string, Vector2>();

        public static void Press(string path)
        {
            Send(path, 0, 1f);
            Send(path, 1, 1f);
        }

        public static void Release(string path) => Send(path, 2, null);

        /// <summary>
        /// Started when the stick leaves zero, performed with each new value, canceled when it
        /// returns to zero.
        /// </summary>
        public static void SetStick(string path, Vector2 value)
        {
            _sticks.TryGetValue(path, out Vector2 last);
            _sticks[path] = value;
            if (value == Vector2.zero)
            {
                if (last != Vector2.zero) Send(path, 2, null);
                return;
            }
            if (last == Vector2.zero) Send(path, 0, value);
            Send(path, 1, value);
        }

        private static void Send(string path, int phase, object value)
        {
            foreach (var action in InputAction.Enabled.ToArray())
            {
                if (action._binding == path) action.Raise(new InputAction.CallbackContext(phase, value));
            }
        }
    }
}
