/*
 * Drives the first scene. If no object named GameManager exists, it hides and locks the cursor
 * and, after 0.3 s, loads build scene 1 asynchronously while filling a progress bar and a
 * percentage text. Once a GameManager object exists, it caches its component and moves the menu to
 * Authorization with the cursor shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Xsolla.Demo;

namespace CymeRo
{
    [AddComponentMenu("IPO N7 and guild Zalreria/Load Scene")]
    public class LoadScene : MonoBehaviour
    {
        [HideInInspector] public GameManager gameManager;

        #region Объекты
        [Tooltip("Полоска загрузки")]
        public Image progressBar;
        [Tooltip("Текст прогресса")]
        public TMP_Text progressText;
        #endregion

        private bool isStartLoad;

        private void Awake()
        {
            // Only a fresh boot, with no GameManager present yet, starts loading.
            if (!GameObject.Find("GameManager") && !isStartLoad)
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
                Invoke(nameof(StartAsync), 0.3f);
            }
        }

        private void StartAsync()
        {
            // Checked again after the delay, so no load starts if a GameManager appeared
            // meanwhile.
            if (!GameObject.Find("GameManager"))
            {
                StartCoroutine(AsyncLoad());
            }
        }

        private void Update()
        {
            if (GameObject.Find("GameManager"))
            {
                if(gameManager == null)
                {
                    gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
                    return;
                }

                // Repeats every frame for an instance that did not start a load.
                if(!isStartLoad && gameManager.users.Count != -1)
                {
                    gameManager.ChangeMenu(MenuState.Authorization);
                    gameManager.VisibleCursor(true);
                }
            }
        }

        IEnumerator AsyncLoad()
        {
            if(!isStartLoad)
            {
                isStartLoad = true;
                AsyncOperation operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(1);
                while (!operation.isDone)
                {
                    // Unity reports loading progress only up to 0.9 before scene activation, so
                    // dividing maps it to 0 to 1. For example, 0.45 becomes 0.5, shown as "50%".
                    float progress = operation.progress / 0.9f;
                    progressBar.fillAmount = progress;
                    progressText.text = string.Format("{0:0}%", progress * 100f);
                    yield return null;
                }
            }
        }
    }
}
