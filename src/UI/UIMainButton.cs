using UnityEngine;
using Xsolla.Demo;

namespace CymeRo.UI
{
    [AddComponentMenu(itemName: "IPO N7 and guild Zalreria/UI/Main Button")]
    public class UIMainButton : MonoBehaviour
    {
        [HideInInspector()]
        public GameManager gameManager;
        public SimpleButton simpleButton;

        /// <summary>
        /// Looks the GameManager up by object name until it is found; a scene without an object
        /// named "GameManager" throws here.
        /// </summary>
        private void Update()
        {
            if (gameManager == null)
            {
                gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            }
        }

        public void OnNextScene(int nextScene)
        {
            // The GameMenu state starts a battle, so supply is spent before the menu switches.
            if (nextScene == (int)MenuState.GameMenu) //Старт битвы
            {
                gameManager.thisUser.SpendSupply();
            }

            // Progress is saved only for a ready, non-demo user, and before the state changes.
            if (gameManager.isReadyUser && !gameManager.demoUser)
            {
                gameManager.SaveUser(false);
            }
            MenuState curScene = (MenuState)nextScene;
            gameManager.ChangeMenu(curScene);
        }

        public void OnChangeLanguage(int newLanguage)
        {
            gameManager.ChangeLanguage(newLanguage);
        }

        public void OnSaveUser(bool exitGame)
        {
            // Every user is saved and reset for the next sign-in; demo users are never written
            // (SaveUserDB skips them), and their flag is cleared afterwards.
            gameManager.SaveUser(true);
            if(gameManager.demoUser)
            {
                gameManager.ClearDemoUser();
            }

            // When exiting, the simple button's click runs first, then the waiting overlay shows
            // and closeGame is set.
            if (exitGame)
            {
                simpleButton.onClick.Invoke();

                gameManager.waitingProgress.SetActive(true);
                gameManager.closeGame = true;
            }
        }

        /// <summary>
        /// Opens the password-reset page in the browser and returns the menu to authorization.
        /// </summary>
        public void OnResetPasworldWEB()
        {
            Application.OpenURL(url: "https://xl-widget.xsolla.com/reset-password?projectId=YOUR_PROJECT_ID");
            gameManager.menuStateMachine.SetState(MenuState.Authorization);
        }
    }
}
