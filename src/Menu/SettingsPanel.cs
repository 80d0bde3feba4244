/*
 * Keeps a slider, a number text field and a stored value in step, and raises OnChangeValueEvent
 * whenever the value is set. The slider and stored value hold the raw figure. The text shows it
 * times factorValue, floored: 0.756 with a factor of 100 shows "75".
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace CymeRo.Menu
{
    [AddComponentMenu("SYVATOR and guild Zalreria/Menu/Settings Panel")]
    public class SettingsPanel : MonoBehaviour
    {
        [Tooltip("Ползуток")]
        public Slider slider;
        [Tooltip("Текст ввода/Значение")]
        public TMP_InputField valueText;
        
        [Tooltip("Максимальное значение")]
        public float maxValue;
        [Tooltip("Множитель значения")]
        public float factorValue;

        /// <summary>
        /// Raw value in slider units; MainMenu reads it when saving settings.
        /// </summary>
        public float valueSetting { get; private set; }
        public delegate void ChangeValue(float changeValue);
        public event ChangeValue OnChangeValueEvent;

        private void OnChangeValueSetting(float changeValue)
        {
            valueSetting = changeValue;
            OnChangeValueEvent?.Invoke(valueSetting);
        }

        private void Awake()
        {
            valueText.onEndEdit.AddListener(CheckMaxValue);
            // Moving the slider rewrites the text and stores the slider's value.
            slider.onValueChanged.AddListener((float a) =>
            {
                ChangeValueText(slider.value);
                OnChangeValueSetting(slider.value);
            });

            // Typed text is divided by factorValue, as the text is written, e.g. "75" sets 0.75
            // with a factor of 100; text that does not parse is ignored.
            valueText.onValueChanged.AddListener((string a) =>
            {
                float parsedValue;
                if (!float.TryParse(valueText.text, out parsedValue))
                {
                    return;
                }
                ChangeValueSlider(parsedValue / factorValue);
                OnChangeValueSetting(parsedValue / factorValue);
            });

        }

        /// <summary>
        /// Used by MainMenu and CheckMaxValue; the value and event come before the text and slider
        /// are updated.
        /// </summary>
        public void SetValueSetting(float newValue)
        {
            OnChangeValueSetting(newValue);
            ChangeValueText(newValue);
            ChangeValueSlider(newValue);
        }

        void ChangeValueText(float newValue)
        {
            if (newValue != 0)
            {
                valueText.text = Mathf.FloorToInt(factorValue * newValue).ToString();
            }
            else
            {
                valueText.text = 0.ToString();
            }
        }

        void ChangeValueSlider(float newValue)
        {
            if (newValue != 0)
            {
                slider.value = newValue;
            }
            else
            {
                slider.value = 0;
            }
        }

        /// <summary>
        /// Runs when editing ends. maxValue is in typed units: with maxValue 100 and factor 100,
        /// typing "150" is cut to 100 and stored as 1.
        /// </summary>
        void CheckMaxValue(string curValue)
        {
            float curNumber;
            if (!float.TryParse(curValue, out curNumber))
            {
                return;
            }

            // Only the upper bound is enforced; a typed value above maxValue is cut down to it,
            // and the value, text and slider are set through factorValue.
            if(curNumber > maxValue)
            {
                curNumber = maxValue;
            }

            SetValueSetting(curNumber / factorValue);

        }
    }
}
