/*
 * Asset describing a building type: its grid footprint and, for heist locations, the mask placed
 * first on the map and the heist data passed to the spawned Heist.
 */
using UnityEngine;

namespace MaskGame.Core
{
    [CreateAssetMenu(fileName = "BuildingData", menuName = "Mask Game/BuildingData")]
    public class BuildingData : ScriptableObject
    {
        [SerializeField] public string BuildingName;
        /// <summary>
        /// x counts grid rows and y counts columns covered from the origin cell; (1, 1) marks a
        /// one-cell building.
        /// </summary>
        [SerializeField] public Vector2 BuildingDimensions = Vector2.one;
        [SerializeField] public bool IsHeistLocation = false;

        [Header("Heist Location Settings")]
        [SerializeField] public HeistType HeistType;
        [SerializeField] public MaskData OptimalMask = null;
        [SerializeField] public HeistData HeistData;
    }
}
