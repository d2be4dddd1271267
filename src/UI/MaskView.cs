/*
 * Shows a mask's stats: its name, weight, conspicuousness, durability and sprite.
 */
using MaskGame.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MaskGame.UI
{
    public class MaskView : MonoBehaviour
    {
        [SerializeField] private TMP_Text _nameText;
        [SerializeField] private TMP_Text _weightText;
        [SerializeField] private TMP_Text _conspicuousnessText;
        [SerializeField] private TMP_Text _durabilityText;
        [SerializeField] private Image _maskImage;

        /// <summary>
        /// All five views are overwritten on each call, so a reused view shows only the latest
        /// mask. The mask and every serialized field must be non-null, since each is dereferenced.
        /// </summary>
        public void ChangeMask(MaskData mask)
        {
            _nameText.text = mask.MaskName;
            _weightText.text = $"Weight: {mask.Weight}";
            _conspicuousnessText.text = $"Conspicuousness: {mask.Conspicuousness}";
            _durabilityText.text = $"Durability: {mask.Durability}";
            _maskImage.sprite = mask.MaskSprite;
        }
    }
}
