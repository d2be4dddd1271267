/*
 * Asset describing a heist; its HeistType is matched against each carried mask's type when the
 * round is scored.
 */
using UnityEngine;

namespace MaskGame.Core
{
    [CreateAssetMenu(fileName = "HeistData", menuName = "Mask Game/HeistData")]
    public class HeistData : ScriptableObject
    {
        [SerializeField] public string HeistName;
        /// <summary>
        /// Base Duration of the heist in seconds
        /// </summary>
        [SerializeField] public float HeistBaseDuration;
        [SerializeField] public HeistType HeistType;
    }
}
