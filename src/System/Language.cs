using UnityEngine;
using TMPro;
using CymeRo.DB;

namespace CymeRo.System
{
    [AddComponentMenu("Strategy Kit/System/Language")]
    public class Language : MonoBehaviour
    {
        /// <summary>
        /// Texts are indexed by language number, so the array needs an entry for every language the
        /// user can pick.
        /// </summary>
        GameManager gameManager;
        [SerializeField]
        [Tooltip("Сам текст")]
        private string[] texts = new string[2];
        [SerializeField]
        [Tooltip("Строка с текстом (компанент)")]
        private TMP_Text tmpText;
        private User thisUser;

        /// <summary>
        /// Установить компоненты
        /// </summary>
        private void Start()
        {
            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            // Follows user changes so the text tracks the new user's language.
            gameManager.OnChangeCurrentUserEvent += SetupThisUser;
            SetupThisUser(gameManager.thisUser);
        }

        /// <summary>
        /// Установить пользователя
        /// </summary>
        /// <param name="newUser"></param>
        private void SetupThisUser(User newUser)
        {
            // The previous user's subscription is dropped, so only the current user's language
            // changes the text.
            if (thisUser != null)
                thisUser.OnChangeLanguageEvent -= SetText;
            thisUser = newUser;
            // Each new user gets its own subscription for language changes.
            thisUser.OnChangeLanguageEvent += SetText;
            tmpText.text = texts[thisUser.GetLanguage()];
        }

        /// <summary>
        /// Отписаться от менеджера и пользователя
        /// </summary>
        private void OnDestroy()
        {
            // A text destroyed before its Start has no subscription.
            if (thisUser != null)
            {
                gameManager.OnChangeCurrentUserEvent -= SetupThisUser;
                thisUser.OnChangeLanguageEvent -= SetText;
            }
        }

        /// <summary>
        /// Сменить язык
        /// </summary>
        /// <param name="curLanguage"></param>
        private void SetText(int curLanguage)
        {
            tmpText.text = texts[curLanguage];
        }
    }
}
