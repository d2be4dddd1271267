/*
 * Marks the interaction point where a player carrying a full set of masks can start the heist;
 * entering its trigger arms the interact key and leaving it disarms the key.
 * Starting it disables the player's controls and raises a static event carrying this heist's data.
 */
using System;
using MaskGame.Controls;
using MaskGame.Core;
using UnityEngine;

namespace MaskGame.Gameplay
{
    public class Heist : MonoBehaviour
    {
        [field: SerializeField] public HeistData HeistData { get; set; }
        private bool _registered;

        public static event Action<HeistData> OnHeistStarted;

        public void StartHeist()
        {
            // Unsubscribing first means further interact presses cannot start the same heist
            // again.
            DeregisterHeist();
            Player.Instance.ToggleControlls(false);
            OnHeistStarted?.Invoke(HeistData);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponentInParent<Player>() != null) RegisterHeist();
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.GetComponentInParent<Player>() != null) DeregisterHeist();
        }

        public void RegisterHeist()
        {
            // Interaction is armed only while the inventory is full, and only once. _registered
            // lets DeregisterHeist skip the unsubscribe when nothing was added.
            if (!_registered && Player.Instance.Inventory.IsFull())
            {
                PlayerInputsReader.Instance.OnPlayerInteract += StartHeist;
                _registered = true;
            }
        }

        public void DeregisterHeist()
        {
            if (_registered)
            {
                PlayerInputsReader.Instance.OnPlayerInteract -= StartHeist;
                _registered = false;
            }
        }
    }
}
