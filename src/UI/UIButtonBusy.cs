/*
 * Draws the queue state of a purchase button each frame from public fields that other code writes.
 * isBusy picks the colour scheme, countBusy picks what is shown, and timer drives the radial timer
 * fill. Nothing here changes those fields, so the display only mirrors them.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace CymeRo.UI
{
    [AddComponentMenu(itemName: "IPO N7 and guild Zalreria/UI/Button Busy")]
    public class UIButtonBusy : MonoBehaviour
    {
        /// <summary>
        /// Number of queued orders. 0 or less hides every indicator, 1 shows the icon, and 2 or
        /// more shows the number as text instead.
        /// </summary>
        [HideInInspector()]
        public int countBusy = 0;
        [Tooltip("Иконка занятости")]
        public Image icon;
        [Tooltip("Тест кол-ва очереди")]
        public TextMeshProUGUI text;
        [Tooltip("Цвета")]
        public Color busy;
        [Tooltip("Цвета")]
        public Color free;
        [Tooltip("Цвета")]
        public Color textFree;
        [Tooltip("Цвета")]
        public Color textBusy;

        [HideInInspector()]
        public bool isBusy;

        [Tooltip("Иконка таймера")]
        public Image iconTimer;
        [HideInInspector()]
        public float timer;

        private void Update()
        {
            // The colours are set on every frame, even when countBusy hides the images, so they
            // are already correct once an indicator reappears.
            if (isBusy)
            {
                text.color = textBusy;
                icon.color = busy;
                iconTimer.color = busy;
            }
            else
            {
                text.color = textFree;
                // In the free state the icon is always black rather than the free colour.
                icon.color = Color.black;
                iconTimer.color = free;
            }

            if (countBusy > 0)
            {
                if (countBusy == 1)
                {
                    icon.enabled = true;
                    text.enabled = false;
                }
                else if (countBusy > 1)
                {
                    icon.enabled = false;
                    text.enabled = true;
                    text.SetText(countBusy.ToString());
                }
                iconTimer.enabled = true;
                // Unity clamps fillAmount to 0..1, so timer is read as a fraction of the
                // preparation time.
                iconTimer.fillAmount = timer;
            }
            else
            {
                icon.enabled = false;
                text.enabled = false;
                iconTimer.enabled = false;
            }
        }
    }
}
