/*
 * Asset defining a mask: the prefab shown on pickups, the mesh worn on the player, its stats and
 * its UI sprite. An extension method decides which heist type each mask type suits.
 */
using UnityEngine;

namespace MaskGame.Core
{
    [CreateAssetMenu(fileName = "MaskData", menuName = "Mask Game/MaskData")]
    public class MaskData : ScriptableObject
    {
        [SerializeField] public MaskType MaskType;
        [SerializeField] public GameObject MaskPrefab;
        [SerializeField] public Mesh MaskMesh;
        [SerializeField] public string MaskName;

        [Header("Mask Stats")]
        [SerializeField] public int Weight;
        [SerializeField] public int Conspicuousness;
        [SerializeField] public int Durability;
        [Header("UI")]
        [SerializeField] public Sprite MaskSprite;
    }

    public static class MaskTypeExtension
    {
        public static bool IsOptimalForHeist(this MaskType maskType, HeistType heistType)
        {
            // Each suitable mask type matches exactly one heist type; Medical, Melon and any
            // unlisted type never earn the suited-mask bonus.
            return maskType switch
            {
                MaskType.Axolotl => heistType == HeistType.Aquarium,
                MaskType.Balaclava => heistType == HeistType.Bank,
                MaskType.Golden => heistType == HeistType.Juwelier,
                MaskType.Medical => false,
                MaskType.Melon => false,
                MaskType.Samurai => heistType == HeistType.Mueseum,
                MaskType.Theatre => heistType == HeistType.Theatre,
                _ => false,
            };
        }
    }

}
