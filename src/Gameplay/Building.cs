/*
 * Component on every building prefab: its BuildingData asset, the points where mask pickups may
 * appear, and the spawn point of the player, the NPCs and, on a heist building, the heist.
 */
using MaskGame.Core;
using UnityEngine;

namespace MaskGame.Gameplay
{
    public class Building : MonoBehaviour
    {
        [field: SerializeField] public BuildingData BuildingData { get; private set; }
        [field: SerializeField] public Transform[] MaskSpawnPoints { get; private set; }
        [field: SerializeField] public Transform PlayerSpawn { get; private set; }
    }
}
