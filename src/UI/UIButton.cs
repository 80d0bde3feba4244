/*
 * Holds the references one purchase button uses: its label, gold and food price, preparation time,
 * busy indicator, and experience widgets. Other scripts fill these fields directly; the only
 * behaviour here is showing or hiding the level-up icon.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace CymeRo.UI
{
    [AddComponentMenu(itemName: "IPO N7 and guild Zalreria/UI/Button")]
    public class UIButton : MonoBehaviour
    {
        [Tooltip("Текст конпки")]
        public TextMeshProUGUI textButton;
        [Tooltip("Цена")]
        public TextMeshProUGUI textPriceGold;
        [Tooltip("Затрат пищи")]
        public TextMeshProUGUI textPriceFood;
        [Tooltip("Время подготовки")]
        public TextMeshProUGUI textPurchase;
        [Tooltip("Занятость кнопки")]
        public UIButtonBusy buttonBusy;

        [Tooltip("Кол-во опыта")]
        public TMP_Text experienceCountText;
        [Tooltip("Прогресс полученного опыта")]
        public Image experienceProgressBar;
        [Tooltip("Уровень повышен")]
        public Image levelUpIcon;

        /// <summary>
        /// Toggles the whole icon object, not just its image, so anything under it appears and
        /// disappears with it.
        /// </summary>
        public void ActiveIconLevelUp(bool isActive)
        {
            levelUpIcon.gameObject.SetActive(isActive);
        }
    }
}
