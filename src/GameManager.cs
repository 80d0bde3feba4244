/*
 * Coordinates the menu side of the game around one current user. An Xsolla auth payload goes
 * through SortDataXsollaAuth, which cuts out a 36-character id and stores it. Update then waits
 * for the database, marks loaded users ready, and looks the id up in the user list, or asks
 * GameSettings to add a new user. Once the current user has both ids, it enables the scene manager
 * and checks the game version. Registration, saving and logout reset the flags that let this
 * lookup run again. Events tell subscribers when the current user or its name changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using TMPro;
using Xsolla;
using Xsolla.Demo;
using UnityEngine.InputSystem;
using CymeRo.UI;
using UnityEngine.Advertisements;
using System.Text.RegularExpressions;
using CymeRo.DB;
using CymeRo.System;

namespace CymeRo
{
    [AddComponentMenu("IPO N7 and guild Zalreria/Game Manager")]
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Read by Update, which clears it and schedules OnCloseGame.
        /// </summary>
        [HideInInspector] public bool closeGame;

        /// <summary>
        /// Compared once with gameSettings.versionGame after the user is ready. A mismatch sends
        /// the menu to UpdateGame.
        /// </summary>
        [Tooltip("Версия игры")]
        [SerializeField] string versionGame;

        #region Объекты 
        [Tooltip("Трансформ канваса")]
        public Transform canvasTransform;

        [Tooltip("Префаб прогресса ожидания")]
        public GameObject waitingProgress;
        #endregion

        #region Пользователи
        /// <summary>
        /// Update and OnSetupUser compare it with the empty string, and logout resets it to empty,
        /// so empty means no id is known yet.
        /// </summary>
        [HideInInspector] public string userXsollaId;
        public string xsollaUsername {
            get;
            private set;
        }
        /// <summary>
        /// Makes OnCheckThisUser run once per database load. ReInstallationDB and logout clear it.
        /// </summary>
        private bool isCheckUser;

        public delegate void ChangeUserName(string username);
        public event ChangeUserName OnChangeUserNameEvent;
        /// <summary>
        /// Метод задающий данные пользователя Xsolla
        /// </summary>
        /// <param name="newData">новые данные</param>
        public void SortDataXsollaAuth(string newData)
        {
            // While isAuth is set, further payloads are ignored. Logout in SaveUser clears it.
            if(!isAuth)
            {
                string nameID = "id";
                if(newData.Contains(nameID) && newData != null && newData != "")
                {
                    // With whitespace removed, a payload laid out as "id":"value" puts the value
                    // exactly five characters after the i of the first "id" found anywhere in the
                    // text.
                    string data = Regex.Replace(newData, @"[ \r\n\t]", "");
                    int indexStart = data.IndexOf(nameID) + 5, length = data.Length;
                    // If fewer than 36 characters follow indexStart, indexEnd is negative and
                    // Remove throws ArgumentOutOfRangeException.
                    int lengthXsollaId = 36;
                    // Example: length 100 with "id" at 10 gives indexStart 15 and indexEnd 49. The
                    // first Remove cuts characters 51 to 99 and the second drops the first 15.
                    // That leaves the 36-character id that begins at indexStart.
                    int indexEnd = length - (indexStart + lengthXsollaId);
                    data = data.Remove(indexStart + lengthXsollaId, indexEnd);
                    data = data.Remove(0, indexStart);
                    // Only stores the id. The lookup against the user list happens later in
                    // Update.
                    CheckThisUser(data);
                }
            }
        }

        /// <summary>
        /// Метод обновляющий имя пользователя
        /// </summary>
        /// <param name="newUsername">новые имя</param>
        public void SetUserName(string newUsername)
        {
            xsollaUsername = newUsername;
            // Awake subscribes NewUserName, so the new name also reaches thisUser.
            if (OnChangeUserNameEvent != null)
                OnChangeUserNameEvent(xsollaUsername);
        }

        public bool isReadyUser {
            get; private set;
        }

        public delegate void CurrentUser(User thisUser);
        public event CurrentUser OnChangeCurrentUserEvent;
        public User thisUser {
            get; private set;
        }
        /// <summary>
        /// Метод обновляющий текущего пользователя
        /// </summary>
        /// <param name="newUser">новый пользователь</param>
        public void SetCurrentUser(User newUser)
        {
            // Assigned before the event is raised, so OnSetupUser calls SetupUser on the same
            // object it receives.
            thisUser = newUser;
            if(OnChangeCurrentUserEvent != null)
                OnChangeCurrentUserEvent(thisUser);
        }

        public bool demoUser {
            get; private set;
        }

        /// <summary>
        /// Метод сбрасывающий пользователя на демо пользователя
        /// </summary>
        public void ClearDemoUser()
        {
            // OnSetupDemoUser sets it and this clears it. SaveUser passes it on to SaveUserDB.
            demoUser = false;
        }

        /// <summary>
        /// Only Update sets it, and only to true, so the free video is shown at most once for the
        /// life of this component.
        /// </summary>
        public bool freeVideoShow
        {
            get; private set;
        }
        #endregion



        #region База данных
        [Header("База данных")]
        [Tooltip("Адрес базы данных")]
        [SerializeField] string URL_DB;
        #endregion

        #region Для разработчика
        /// <summary>
        /// Метод проверяющий является ли текущий пользователь админом
        /// </summary>
        public bool UserAdmin()
        {
            bool adminUsername = false;

            // Exact name match against the serialized adminName. OnWipe depends on it.
            if (thisUser.GetUserName() == adminName)
                adminUsername = true;

            return adminUsername;
        }

        [Tooltip("Имя админа")]
        [SerializeField] string adminName;


        [Tooltip("Имя демо пользователя")]
        [SerializeField] string demoUserName;

        [Tooltip("Пароль демо пользователя")]
        [SerializeField] string demoUserPassword;
        #endregion

        private void Start()
        {
            // Shown at start and hidden by Update once the menu leaves Main.
            waitingProgress.SetActive(true);
        }

        private void Awake()
        {
            // Created before the handlers are subscribed, so SetupUser, NewUserName and the other
            // forwarding methods always have an object to act on.
            thisUser = new User();
            // The back reference is set before InstallationDB so GameSettings can reach this
            // manager while it loads.
            gameSettings.gameManager = this;

            OnChangeUserNameEvent += NewUserName;
            OnChangeCurrentUserEvent += OnSetupUser;

            gameSettings.InstallationDB(URL_DB);

            sceneManager.SetupAds();
        }

        private void OnSetupUser(User curUser)
        {
            // Skips setup when no id is known, as with the blank user created on logout.
            if(userXsollaId != "")
            {
                thisUser.SetupUser(curUser, URL_DB);
            }
        }

        [Tooltip("Настройки игры")]
        public GameSettings gameSettings;

        [Tooltip("Машина меню")]
        public MenuStateMachine menuStateMachine;
        [Tooltip("Менеджер игровой сцены")]
        public SceneManager sceneManager;

        [Tooltip("Камера меню")]
        public GameObject cameraMenu;

        [Space()]
        [Tooltip("Список пользователей")]
        public List<User> users;
        /// <summary>
        /// Parallel to users index by index. Update only runs its checks while both lists have the
        /// same count.
        /// </summary>
        [HideInInspector] public List<bool> usersReady;

        public bool newUser;

        [HideInInspector] public bool isAuth;

        private bool checkVersionGame;

        void Update()
        {
            // The overlay is hidden outside Main, and in Main it is shown until the user is ready.
            if (menuStateMachine._state != MenuState.Main)
            {
                waitingProgress.SetActive(false);
            }
            else
            {
                if(!isReadyUser)
                {
                    waitingProgress.SetActive(true);
                }
            }

            // On the first entry to GameMenu before a match, with no rewarded ad watched, the
            // "Video" placement plays once. StartAds holds back the match start until the ad
            // finishes.
            if (!sceneManager.startGame && menuStateMachine._state == MenuState.GameMenu && !sceneManager.rewardAds && !freeVideoShow)
            {
                freeVideoShow = true;
                sceneManager.StartAds("Video");
            }

            // Leaving GameMenu during a match resets the bases and cameras.
            if (menuStateMachine._state != MenuState.GameMenu && sceneManager.startGame)
            {
                sceneManager.ClearScene();
            }

            // Runs only once an id is known, the database reports ready, and the two lists line
            // up.
            if (userXsollaId != "" && gameSettings.ReadyDB() && users.Count == usersReady.Count)
            {
                int count = users.Count;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if(users[i].GetXsollaId() != "")
                        {
                            usersReady[i] = true;
                        }
                    }
                }

                // Needs both the Xsolla id and the database id. Enabling SceneManager lets its
                // FixedUpdate start the match.
                if (!isReadyUser && thisUser.GetXsollaId() != "" && !string.IsNullOrEmpty(thisUser.GetUserID()))
                {
                    isReadyUser = true;
                    sceneManager.enabled = true;
                }

                if(!isCheckUser)
                {
                    isCheckUser = true;
                    OnCheckThisUser();
                }

            }

            if(isReadyUser && !checkVersionGame)
            {
                checkVersionGame = true;

                // Any difference in the version strings, not only an older version, blocks play
                // with the update screen.
                if (gameSettings.versionGame != versionGame)
                {
                    menuStateMachine.SetState(MenuState.UpdateGame);
                    waitingProgress.SetActive(false);
                }
            }

            // Quits only in the Authorization menu state, and only after a 0.3 s
            // delay.
            if(closeGame && menuStateMachine._state == MenuState.Authorization)
            {
                closeGame = false;
                Invoke(nameof(OnCloseGame), 0.3f);
            }
        }

        /// <summary>
        /// After saving the new user, the database is reloaded 0.3 s later so the next lookup can
        /// find them in users.
        /// </summary>
        public void RegistrationUser(User newUser, string newID, string userIdXsolla)
        {
            thisUser.RegistrationUser(URL_DB, newUser, newID, userIdXsolla,xsollaUsername);
            Invoke(nameof(ReInstallationDB), 0.3f);
        }

        /// <summary>
        /// Clears the lists and the GameSettings load state and lowers isCheckUser, so the lookup
        /// in Update repeats once the database is ready again.
        /// </summary>
        private void ReInstallationDB()
        {
            isCheckUser = false;
            gameSettings.isGetAllUsers = false;
            gameSettings.userCount = -1;
            users.Clear();
            usersReady.Clear();
            gameSettings.InstallationDB(URL_DB);
        }

        /// <summary>
        /// Метод смены меню
        /// </summary>
        public void ChangeMenu(MenuState menu)
        {
            menuStateMachine.SetState(menu);
        }

        /// <summary>
        /// Метод проверки текущего пользователя
        /// </summary>
        /// <param name="thisUserIdXsolla">Идентификатор Xsolla</param>
        public void CheckThisUser(string thisUserIdXsolla)
        {
            userXsollaId = thisUserIdXsolla;
        }

        /// <summary>
        /// Метод проверки пользователя
        /// </summary>
        void OnCheckThisUser()
        {
            // The first user whose CheckUser accepts the id becomes current. If none does, a new
            // record is requested, and isCheckUser stays set until ReInstallationDB clears it.
            bool val = false;
            int count = users.Count;
            for (int i = 0; i < count; i++)
            {
                User curUser = users[i];
                if (curUser.CheckUser(userXsollaId))
                {
                    val = true;
                    SetCurrentUser(curUser);
                    break;
                }
            }

            if (!val)
            {
                gameSettings.AddNewUser(URL_DB, userXsollaId);
            }
        }

        /// <summary>
        /// Метод задающий имя нового пользователя
        /// </summary>
        private void NewUserName(string newUserName)
        {
            thisUser.NewUserName(newUserName);
        }

        public void AddBattleCount(bool victory)
        {
            thisUser.AddBattleCount(victory);
        }

        public void SetupSelectRace(int numberRace)
        {
            thisUser.OnSelectRace(numberRace);
        }

        public void SaveUser(bool logout)
        {
            // The save happens before any reset, so it writes the user who is logging out.
            thisUser.SaveUserDB(URL_DB, demoUser);
            if(logout)
            {
                // Logout clears every flag the Update lookup depends on, so a later sign-in goes
                // through the whole path again.
                isAuth = false;
                isCheckUser = false;
                isReadyUser = false;
                userXsollaId = "";
                // The blank replacement keeps only the language. Because userXsollaId is already
                // empty, OnSetupUser skips setup for it.
                User newUser = new User();
                newUser.SetLanguage(thisUser.GetLanguage());
                SetCurrentUser(newUser);
            }
        }

        /// <summary>
        /// Активирует/деактивирует курсор
        /// </summary>
        /// <param name="isVisible">True = активный</param>
        public void VisibleCursor(bool isVisible)
        {
            // A visible cursor is unlocked, and a hidden one is locked.
            Cursor.visible = isVisible;
            if (isVisible)
                Cursor.lockState = CursorLockMode.None;
            else
                Cursor.lockState = CursorLockMode.Locked;
        }

        public void ChangeLanguage(int newLanguage)
        {
            thisUser.SetLanguage(newLanguage);
        }

        #region Debug
        public void OnWipe()
        {
            // Only the admin name can wipe, and it wipes every user in the list.
            if (UserAdmin())
            {
                int count = users.Count;
                for (int i = 0; i < count; i++)
                {
                    users[i].Wipe(URL_DB);
                }
            }
        }

        public void OnSetupDemoUser()
        {
            demoUser = true;
        }

        /// <summary>
        /// True returns the serialized demo password, and false returns the demo name.
        /// </summary>
        public string GetDataDemoUser(bool isPassword)
        {
            string data;
            if (isPassword)
                data = demoUserPassword;
            else
                data = demoUserName;

            return data;
        }
        #endregion

        /// <summary>
        /// Called through Invoke from Update after the delay.
        /// </summary>
        private void OnCloseGame()
        {
            Application.Quit();
        }
    }
}
