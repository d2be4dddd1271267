/*
 * Moves a Rigidbody player from polled input in FixedUpdate. It also handles jump, a single
 * mid-air leap and a menu-key unstuck nudge, all through input reader events. Ground checks use a
 * downward raycast that gates both walking and jumping. OnJump and OnLeap tell listeners such as
 * the animation controller when each impulse is applied.
 */
using System;
using UnityEngine;

namespace MaskGame.Controls
{
    [RequireComponent(typeof(Rigidbody))]
    public class PlayerMovementController : MonoBehaviour
    {
        [Header("Movement settings")]
        [SerializeField] private float _walkSpeed = 1f;
        [SerializeField] private float _sprintSpeed = 1f;
        [SerializeField] private float _jumpImpulse = 1f;
        [SerializeField] private float _leapImpulse = 1f;
        
        [Header("Grounded Settings")]
        [SerializeField] private float _maxGroundDistance = 0.6f;

        [SerializeField] private PlayerInputsReader _inputReader;
        
        private Rigidbody _rigidbody;
        /// <summary>
        /// Armed by a grounded jump and spent by the leap, which allows only one leap per jump.
        /// </summary>
        private bool _leapPossible;
        
        public event Action OnJump;
        public event Action OnLeap;
        
        private void Awake()
        {
            _rigidbody = GetComponent<Rigidbody>();
        }

        private void OnEnable()
        {
            _inputReader.OnPlayerJump += Jump;
            _inputReader.OnPlayerMenu += Unstuck;
        }
        
        private void OnDisable()
        {
            _inputReader.OnPlayerJump -= Jump;
            _inputReader.OnPlayerMenu -= Unstuck;
        }

        private void FixedUpdate()
        {
            Move();
        }

        private void Move()
        {
            // While airborne, velocity is not touched, so jump and leap momentum carries through
            // the air.
            if (!IsGrounded())
            {
                return;
            }
            
            Vector2 moveInput = _inputReader.MoveInput;

            if (moveInput == Vector2.zero)
            {
                // Only vertical velocity is kept, so a jump still within ground-ray reach carries on.
                _rigidbody.linearVelocity = _rigidbody.linearVelocity.y * Vector3.up;
            }
            else
            {
                
                // Turns the body to face the input direction, with input y mapped to world z.
                _rigidbody.MoveRotation(Quaternion.LookRotation(new Vector3(moveInput.x, 0, moveInput.y)));

                // Speed is scaled by the fixed timestep. For example, a timestep of 0.02 and
                // _walkSpeed of 1 give 0.02 units per second along forward. Vertical velocity is kept.
                _rigidbody.linearVelocity = Time.fixedDeltaTime * (_inputReader.IsSprinting ? _sprintSpeed : _walkSpeed) * transform.forward
                    + _rigidbody.linearVelocity.y * Vector3.up;
            }
        }

        private void Jump()
        {
            if (IsGrounded())
            {
                _rigidbody.AddForce(transform.up * _jumpImpulse,ForceMode.Impulse);
                OnJump?.Invoke();
                _leapPossible = true;
            }
            else if (_leapPossible)
            {
                OnLeap?.Invoke();
                // With no move input the leap goes straight up. Otherwise it goes along the facing
                // direction.
                Vector3 leapForce = (_inputReader.MoveInput == Vector2.zero) ? Vector3.up : transform.forward;
                _rigidbody.AddForce(leapForce * _leapImpulse, ForceMode.Impulse);
                _leapPossible = false;
            }
        }

        private void Unstuck()
        {
            // When something lies within 2.5 units ahead, the transform is moved one unit
            // backwards.
            if (Physics.Raycast(transform.position, transform.forward, 2.5f))
            {
                transform.position -= transform.forward;
            }
        }

        private bool IsGrounded()
        {
            // A ray from the pivot straight down, of length _maxGroundDistance. It is drawn by
            // OnDrawGizmos below.
            if (Physics.Raycast(transform.position,-1*transform.up,_maxGroundDistance))
            {
                return true;
            }

            return false;
        }

        private void OnDrawGizmos()
        {
            Gizmos.DrawLine(transform.position,transform.position - _maxGroundDistance*transform.up);
        }
    }
}
