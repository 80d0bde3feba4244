/*
 * Drives the main menu. Update waits until the game manager reports the user ready, then enables
 * the buttons and loads the saved settings into the panels. Once the render object is found, it
 * sets up the selected race. After that, each frame refreshes the experience bars, supply count
 * and play buttons. While random mode is on, it also steps the shown unit type on a timer. The
 * levelUnitRaces cache filled by SetupLevelRace feeds the level and bonus lookups that WindowStats
 * uses to show a unit's stats.
 */
using System.Collections.Generic;
using UnityEngine;
using CymeRo.UI;
using CymeRo.DB;
using CymeRo.Ability;
using CymeRo.System;
using Xsolla.Demo;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace CymeRo.Menu
{
    [AddComponentMenu("SYVATOR and guild Zalreria/Menu/Main Menu")]
    public class MainMenu : MonoBehaviour
    {
        #region Перечисление:

        #region Печать для теста
        /// <summary>
        /// CheckText runs every edit of the nickname field through this filter.
        /// </summary>
        TextFilter textFilter = new TextFilter();
        #endregion
        //Игровой менеджер:
        private GameManager gameManager;

        //Пользователь, за языком которого следит меню:
        private User languageUser;

        //Приставка версии по языкам:
        string[] textAccess = new string[] { "alpha - ", "альфа - " };

        //Уровни расс пользователя:
        User_LevelUnitRace[] levelUnitRaces = new User_LevelUnitRace[4];

        //Внешний вид юнита(фантома):
        public UIRotateRenderObject rotateRenderObject { get; private set; }

        /// <summary>
        /// While this window is active, Update skips race setup, button refresh and the automatic
        /// unit timer.
        /// </summary>
        [Tooltip("Окно ввода имени нового пользователя")]
        public GameObject enteringNewUserNickName;

        [Tooltip("Поле ввода имени пользователя")]
        public TMP_InputField inputFieldNickName;

        /// <summary>
        /// Hidden in Awake and shown once the user is ready; EnabledButtonsUI toggles them all
        /// together.
        /// </summary>
        [Tooltip("Список кнопок для включения и отключения")]
        public List<GameObject> buttonsUI;

        /// <summary>
        /// Only the first editor receives the new name in OnEnteringNickName.
        /// </summary>
        [Tooltip("Редактирование имени пользователя")]
        public List<UserProfileEntryInputFieldEditor> nameEditors;

        [Tooltip("Кнопка рекламы")]
        public GameObject buttonAds;
        [Tooltip("Окно выхода из игры")]
        public GameObject exitGameWindow;
        [Tooltip("Окно выхода из аккаунта")]
        public GameObject logoutWindow;
        [Tooltip("Кнопка выхода из аккаунта")]
        public UIMainButton logoutButton;
        [Tooltip("Версия игры")]
        public TMP_Text versionGame;
        
        [Space]
        [Header("Данные пользователя")]
        [Tooltip("Имя пользователя")]
        public TMP_Text usernameText;
        [Tooltip("Кол-во провианта")]
        public TMP_Text supplyCountText;

        /// <summary>
        /// UpdateButtons shows index 1 when supply is exactly 0 and index 0 otherwise.
        /// </summary>
        [Tooltip("Кнопки старта игры (0 - активна, 1 - не активна)")]
        public GameObject[] palyButtons = new GameObject[2];

        /// <summary>
        /// Shown and wired to OnWipe once, and only for admin users.
        /// </summary>
        [Tooltip("Кнопка вайпа")]
        [SerializeField]
        private Button wipeButton;

        [Space]
        [Header("Настройки игры")]
        [Tooltip("Окно настроек")]
        public GameObject settingsWindow;

        [Tooltip("Графика")]
        public SettingsPanel graphicsSetting;
        [Tooltip("Громкость игры")]
        public SettingsPanel volumeGameSetting;
        [Tooltip("Чувствительность камеры по оси X")]
        public SettingsPanel cameraSensitivityAxisX;
        [Tooltip("Чувствительность камеры по оси Y")]
        public SettingsPanel cameraSensitivityAxisY;
        [Tooltip("Scroll камеры")]
        public SettingsPanel cameraScroll;

        [Space]
        [Header("Меню рас")]
        [Tooltip("Список кнопок выбора расы")]
        public List<UIButton> buttonsRace;
        [Tooltip("Список кнопок выбора юнитов")]
        public List<UIButton> buttonsUnit;

        /// <summary>
        /// Index into levelUnitRaces and into the unit's race list; taken from the user's stored
        /// race on first setup and changed by OnChangeUnitRace.
        /// </summary>
        [Tooltip("Номер выбранной расы")]
        public int numberSelectRace;
        [Tooltip("Панель прокачки способностей")]
        public GameObject abilityLearningPanel;
        [Tooltip("Имена изучение способностей")]
        public TMP_Text[] abilityLearningName;
        [Tooltip("Кнопки изучение способностей")]
        public UIButton[] abilityLearningButtons;

        /// <summary>
        /// Index into textAccess and the name lookups, so it is 0 or 1; WindowStats redraws when it
        /// changes.
        /// </summary>
        public int language { get; private set; }
        [HideInInspector]
        public WindowStats windowStats;

        /// <summary>
        /// Ability indices offered by the two learning buttons, filled by SetAbilityLearning and
        /// read by OnLearningAbility with the button number.
        /// </summary>
        int[] currentNumberAbility = new int[2];

        //Выбранный тип юнита:
        User_LevelUnitType curLevelUnit;
        /// <summary>
        /// Unit type on the render object, kept in 0 to 4 by SetNumberDummy.
        /// </summary>
        public int curNumberDummyType;

        /// <summary>
        /// True while the menu cycles unit types by itself. Picking a unit clears it, and closing
        /// the stats window sets it again. WindowStats shows stats only while it is false.
        /// </summary>
        [HideInInspector]
        public bool isRandomDummy;
        /// <summary>
        /// Seconds between automatic unit changes; the countdown restarts after each change and
        /// each AddBonusesStats call.
        /// </summary>
        float timerNextUnitTypeStart = 5;
        private float timerNextUnitType;

        /// <summary>
        /// Until set, Update runs the first race setup instead of refreshing buttons.
        /// </summary>
        private bool isSetupLevelRace;
        private bool accessAbility;
        /// <summary>
        /// Keeps the one-time activation block in Update from running twice.
        /// </summary>
        private bool readyMenu;
        private bool wipeButtonReady;
        /// <summary>
        /// Once set, Update stops all menu work while the delayed logout runs.
        /// </summary>
        private bool logoutDemo;
        #endregion

        #region Инициализация:

        private void Awake()
        {
            isRandomDummy = true;
            // The manager is found by object name, so an object named "GameManager" must exist
            // when this menu wakes.
            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            gameManager.OnChangeUserNameEvent += ChangeUserName;
            inputFieldNickName.onValueChanged.AddListener(CheckText);
            inputFieldNickName.onEndEdit.AddListener(CheckNickName);
            gameManager.OnChangeCurrentUserEvent += ChangeUser;
            // Subscribes to the current user; ChangeUser moves the subscription when the user
            // object changes.
            languageUser = gameManager.thisUser;
            gameManager.thisUser.OnChangeLanguageEvent += OnChangeLanguage;
            // Buttons stay hidden until Update sees the user ready.
            EnabledButtonsUI(false);
            logoutButton.gameManager = gameManager;
        }

        private void OnWipe()
        {
            gameManager.OnWipe();
        }

        private void ChangeUser(User curUser)
        {
            languageUser.OnChangeLanguageEvent -= OnChangeLanguage;
            languageUser = curUser;
            gameManager.thisUser.OnChangeLanguageEvent += OnChangeLanguage;
        }

        /// <summary>
        /// Отписка закрытого меню от менеджера и пользователя
        /// </summary>
        private void OnDestroy()
        {
            // Removes the handlers so the manager and user no longer call into this destroyed
            // menu.
            gameManager.OnChangeUserNameEvent -= ChangeUserName;
            gameManager.OnChangeCurrentUserEvent -= ChangeUser;
            languageUser.OnChangeLanguageEvent -= OnChangeLanguage;
        }

        private void OnChangeLanguage(int newLanguage)
        {
            language = newLanguage;
            // The stored version is cut at its last '-' and prefixed by language. For example,
            // with language 0 and "0.5-12", the text becomes "alpha - 0.5". A version with no '-'
            // makes LastIndexOf return -1, and Substring then throws.
            string str = gameManager.gameSettings.versionGame;
            int lastIndex = str.LastIndexOf('-');
            versionGame.text = textAccess[language] + str.Substring(0, lastIndex);
        }

        /// <summary>
        /// Caches the user's four race level records, then redisplays the current unit type so its
        /// bonuses are rebuilt from the fresh levels. It needs rotateRenderObject already found.
        /// </summary>
        void SetupLevelRace()
        {
            for (int a = 0; a < 4; a++)
            {
                levelUnitRaces[a] = gameManager.thisUser.GetLevelRace(a);
            }

            SetNumberDummy(curNumberDummyType);
            AddBonusesStats();
        }

        private void ChangeUserName(string newUsername)
        {
            usernameText.text = newUsername;
        }

        private void CheckText(string txt)
        {
            inputFieldNickName.text = textFilter.CheckFilter(txt);
        }

        /// <summary>
        /// Runs when editing ends. It clears the field if the name exactly matches (case-sensitive)
        /// any user loaded so far, so a taken name is dropped.
        /// </summary>
        private void CheckNickName(string name)
        {
            int countUser = gameManager.users.Count;
            for (int a = 0; a < countUser; a++)
            {
                if(name == gameManager.users[a].GetUserName() )
                {
                    inputFieldNickName.text = "";
                    return;
                }
            }
        }

        /// <summary>
        /// Fires one second after Update spots the fixed name. It runs the logout button's save
        /// step with false, then triggers its click as if pressed.
        /// </summary>
        void OnLogoutDemo()
        {
            logoutButton.OnSaveUser(false);
            logoutButton.simpleButton.onClick.Invoke();
        }

        #endregion

        #region Update
        void Update()
        {
            // Nothing runs until the manager reports the user ready, and nothing runs after the
            // delayed logout starts.
            if (gameManager != null && gameManager.isReadyUser && !logoutDemo)
            {
                if (!readyMenu)
                {
                    EnabledButtonsUI(true);
                    readyMenu = true;
                    gameManager.waitingProgress.SetActive(false);
                    // Loads saved values into the panels and keeps the settings window closed.
                    InstallSetting(false);

                    // A user with this fixed name has the buttons hidden again and is logged out
                    // after a second.
                    if (usernameText.text == "testeGamer")
                    {
                        EnabledButtonsUI(false);
                        gameManager.waitingProgress.SetActive(true);
                        logoutDemo = true;
                        // Invoke finds the method by its name string, so renaming OnLogoutDemo
                        // breaks this call without a compile error.
                        Invoke("OnLogoutDemo", 1.0f);
                    }

                    if (gameManager.UserAdmin() && !wipeButtonReady)
                    {
                        wipeButtonReady = true;
                        wipeButton.gameObject.SetActive(true);
                        wipeButton.onClick.AddListener(OnWipe);
                    }

                }

                // Opens the nickname window while the user has no name, unless it is already open
                // or a popup of that name already sits under the canvas.
                if (!enteringNewUserNickName.activeSelf
                    && string.IsNullOrEmpty(gameManager.thisUser.GetUserName())
                    && !gameManager.canvasTransform.Find("pref_PopupEnterNickname"))
                {

                    OnRenameUser();
                }

                if (rotateRenderObject == null)
                {
                    // Searched every frame until an object named RenderObject exists.
                    rotateRenderObject = GameObject.Find("RenderObject")?.GetComponent<UIRotateRenderObject>();
                }

                if (!enteringNewUserNickName.activeSelf && rotateRenderObject != null)
                {
                    if (!isSetupLevelRace)
                    {
                        isSetupLevelRace = true;
                        // The first setup reads race and language from the user. OnChangeUnitRace
                        // then loads the race levels and the unit, but only if the user already
                        // has a name.
                        numberSelectRace = gameManager.thisUser.GetSelectRace();
                        rotateRenderObject.enabled = true;
                        OnChangeLanguage(gameManager.thisUser.GetLanguage());
                        OnChangeUnitRace(gameManager.thisUser.GetSelectRace());
                    }
                    else
                    {
                        UpdateButtons();
                    }
                }

                if (!enteringNewUserNickName.activeSelf && isRandomDummy)
                {
                    // Counts down by frame time. At zero it shows the next type, with 4 wrapping
                    // to 0, and restarts the period.
                    if (timerNextUnitType <= 0)
                    {
                        SetNumberDummy(curNumberDummyType + 1);
                        timerNextUnitType = timerNextUnitTypeStart;
                    }
                    else
                    {
                        timerNextUnitType -= Time.deltaTime;
                    }
                }
            }
        }

        public int GetLevelDummy(int numberRace, int numberUnitType)
        {
            // Reads the cache, so it shows the levels as of the last SetupLevelRace.
            return levelUnitRaces[numberRace].GetLevelCurrentUnit(numberUnitType).currentLevel;
        }

        /// <summary>
        /// Добавление бонусов статов 
        /// </summary>
        public void AddBonusesStats()
        {
            // Rebuilds the shown unit's bonus list from scratch. It takes the ability indices the
            // user has learned for that race and type, skips index 0 as an empty slot, and
            // resolves each other index to its definition through GetUserBonus.
            Unit curDummy = rotateRenderObject.unitDummy;
            curDummy.bonusStats.Clear();

            int[] numbers = levelUnitRaces[curDummy.numberUnitRace].GetLevelCurrentUnit(curDummy.numberUnitType).GetNumbersAbility();
            int countType = numbers.Length;
            for(int a = 0; a < countType; a++)
            {
                int indexAbility = numbers[a];
                if (indexAbility != 0)
                {
                    curDummy.bonusStats.Add(GetUserBonus(curDummy.numberUnitRace, curDummy.numberUnitType, indexAbility));
                }
            }

            // A manual change or a learned ability therefore delays the next automatic step by a
            // full period.
            timerNextUnitType = timerNextUnitTypeStart;
        }

        /// <summary>
        /// Redraws every race button's experience, then the unit buttons for the shown unit's race,
        /// then supply and play buttons.
        /// </summary>
        private void UpdateButtons()
        {
            int countButtonsRace = buttonsRace.Count;
            for (int t = 0; t < countButtonsRace; t++)
            {
                User_LevelUnitRace curUnitRace = levelUnitRaces[t];
                User_LevelUnitType baseLevel = curUnitRace.GetBaseLevel();
                int currentExperience = baseLevel.GetExperience();
                int countLvl = baseLevel.currentLevel;
                // Level 10 is looked up as 9, so the top level shows the last step's requirement.
                if(countLvl == 10)
                {
                    countLvl = 9;
                }
                int levelTotalExp = baseLevel.GetRequiredToNextLevelBase( countLvl );

                buttonsRace[t].experienceCountText.text = currentExperience.ToString() + "/" + levelTotalExp.ToString()
                    + " (Lvl: " + curUnitRace.GetBaseLevel().currentLevel + ")";
                // Reduces to current over required: 150 of 300 gives 1/(3/1.5) = 0.5. With zero
                // experience, 3/0 is infinity and the fill is 0.
                buttonsRace[t].experienceProgressBar.fillAmount = 1.0f / ((levelTotalExp * 0.01f) / (currentExperience * 0.01f));


                int countButtonsUnit = buttonsUnit.Count;
                // Unit buttons are shared across races, so they are filled only for the race of
                // the shown unit.
                if (t == rotateRenderObject.unitDummy.numberUnitRace)
                {
                    for (int u = 0; u < countButtonsUnit; u++)
                    {
                        User_LevelUnitType lvlUnit = curUnitRace.GetLevelCurrentUnit(u);
                        int currentExperienceUnit = lvlUnit.GetExperience();
                        int countLvlUnit = lvlUnit.currentLevel;
                        if(countLvlUnit == 10)
                        {
                            countLvlUnit = 9;
                        }
                        int levelTotalExpUnit = lvlUnit.GetRequiredToNextLevelUnit(countLvlUnit);

                        buttonsUnit[u].experienceCountText.text = currentExperienceUnit.ToString() + "/" + levelTotalExpUnit.ToString() + " (Lvl: " + lvlUnit.currentLevel + ")";
                        buttonsUnit[u].experienceProgressBar.fillAmount = 1.0f / ((levelTotalExpUnit * 0.01f) / (currentExperienceUnit * 0.01f));

                        accessAbility = lvlUnit.accessAbility;
                        // Shows the level-up icon when this unit type has an ability waiting to be
                        // learned.
                        buttonsUnit[u].ActiveIconLevelUp(accessAbility);

                        // The learning panel follows only the unit picked by hand in the selected
                        // race; in random mode an open panel is closed.
                        if(!isRandomDummy && t == numberSelectRace && u == curNumberDummyType)
                        {
                            curLevelUnit = lvlUnit;
                            if (curLevelUnit.accessAbility)
                            {
                                SetAbilityLearning(true);
                            }
                            else
                            {
                                SetAbilityLearning(false);
                            }
                        }
                        else if(isRandomDummy && abilityLearningPanel.activeSelf)
                        {
                            SetAbilityLearning(false);
                        }
                    }
                }
            }

            supplyCountText.text = gameManager.thisUser.GetSupply().ToString();
            if(gameManager.thisUser.GetSupply() == 0)
            {
                palyButtons[0].SetActive(false);
                palyButtons[1].SetActive(true);
            }
            else
            {
                palyButtons[0].SetActive(true);
                palyButtons[1].SetActive(false);
            }
        }

        /// <summary>
        /// Offers the next ability tier. The user's explored count indexes the unit type's ability
        /// list, so with 2 explored, the third tier's one or two bonuses fill the buttons. A
        /// one-bonus tier hides the second button's parent.
        /// </summary>
        void SetAbilityLearning(bool isActive)
        {
            abilityLearningPanel.SetActive(isActive);

            if (abilityLearningPanel.activeSelf)
            {
                Unit curDummy = rotateRenderObject.unitDummy;
                Abilities abilities = curDummy.unitRaces[numberSelectRace].unitTypes[curNumberDummyType].
                    abilities[curLevelUnit.exploredAbilityCount];


                abilityLearningName[0].text = abilities.bonusStats[0].GetAbilityName(this.language);
                currentNumberAbility[0] = abilities.bonusStats[0].indexAbility;

                if (abilities.bonusStats.Count == 2)
                {
                    abilityLearningName[1].transform.parent.gameObject.SetActive(true);
                    abilityLearningName[1].text = abilities.bonusStats[1].GetAbilityName(this.language);
                    currentNumberAbility[1] = abilities.bonusStats[1].indexAbility;
                }
                else
                {
                    abilityLearningName[1].transform.parent.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Adds the chosen ability and reloads the cache so bonuses include it. It then closes the
        /// stats window, which turns random mode back on. If another ability is still open, it
        /// reselects the same unit by hand, leaving random mode again.
        /// </summary>
        public void OnLearningAbility(int numberButton)
        {
            curLevelUnit.AddNewAbility(currentNumberAbility[numberButton]);
            SetupLevelRace();

            windowStats.OnCloseStatWindow();

            if (curLevelUnit.accessAbility)
            {
                OnSelectDummy(curNumberDummyType);
            }
        }

        /// <summary>
        /// Получить % бонусов
        /// </summary>
        /// <param name="typeStats"> Тип статы </param>
        /// <param name="numberRace"> Номер расы </param>
        /// <param name="numberUnit"> Номер юнита </param>
        /// <returns></returns>
        public float GetBonusStat(TypeStats typeStats, int numberRace, int numberUnit)
        {
            // Scans every tier and bonus of the unit type for one the user has learned with a
            // matching stat type. It returns the value of the last such match, or 0 when none
            // matches.
            float currentBonus = 0;

            User_LevelUnitType user_LevelUnitType = levelUnitRaces[numberRace].GetLevelCurrentUnit(numberUnit);

            int countAbility = rotateRenderObject.unitDummy.unitRaces[numberRace].unitTypes[numberUnit].abilities.Count;
            for (int h = 0; h < countAbility; h++)
            {
                List<Ability.Ability_BonusStats> ability_BonusStats = rotateRenderObject.unitDummy.unitRaces[numberRace].unitTypes[numberUnit].abilities[h].bonusStats;
                int[] bonusesAll = user_LevelUnitType.GetNumbersAbility();

                int countBonuse = ability_BonusStats.Count;
                for (int a = 0; a < countBonuse; a++)
                {
                    Unit_Stats unit_Stats = ability_BonusStats[a].statBonus;

                    for (int p = 0; p < bonusesAll.Length; p++)
                    {
                        int indexBonusUser = bonusesAll[p];

                        if (ability_BonusStats[a].indexAbility == indexBonusUser && unit_Stats.GetTypeStat() == typeStats)
                        {
                            currentBonus = unit_Stats.GetCountStat();
                        }
                    }
                }
            }

            return currentBonus;
        }

        /// <summary>
        /// Returns the definition with the matching index (the last one if several match), or a
        /// fresh empty bonus when none does.
        /// </summary>
        private Ability.Ability_BonusStats GetUserBonus(int unitRace, int numberUnit, int indexBonus)
        {
            Ability.Ability_BonusStats ability_BonusStats = new Ability.Ability_BonusStats();

            UnitType unitType = rotateRenderObject.unitDummy.unitRaces[unitRace].unitTypes[numberUnit];
            int count = unitType.abilities.Count; 
            for(int i = 0; i < count; i++)
            {
                Abilities curAbility = unitType.abilities[i];
                int countSecond = curAbility.bonusStats.Count;
                for(int s = 0; s < countSecond; s++)
                {
                    Ability.Ability_BonusStats curBonusStats = curAbility.bonusStats[s];
                    if(curBonusStats.indexAbility == indexBonus)
                    {
                        ability_BonusStats = curBonusStats;
                    }
                }
            }

            return ability_BonusStats;
        }

        #endregion

        #region Методы:
        public void OnRenameUser()
        {
            enteringNewUserNickName.SetActive(true);
            EnabledButtonsUI(false);
        }

        public void OnEnteringNickName()
        {
            // Clears the manager's new-user and auth flags before the name is stored on the user
            // and passed to the first name editor.
            gameManager.newUser = false;
            gameManager.isAuth = false;

            var nickName = inputFieldNickName.text;
            //Добавление имени пользователя:
            gameManager.thisUser.NewUserName(nickName);
            nameEditors[0].OnEndEdit(nickName);
            enteringNewUserNickName.SetActive(false);
            EnabledButtonsUI(true);
        }

        /// <summary>
        /// Активация или дезактивация кнопок на главном меню
        /// </summary>
        /// <param name="isEnabled"></param>
        void EnabledButtonsUI(bool isEnabled)
        {
            int countButton = buttonsUI.Count;
            for (int b = 0; b < countButton; b++)
            {
                buttonsUI[b].SetActive(isEnabled);
            }
        }

        /// <summary>
        /// Выбор юнита
        /// </summary>
        /// <param name="newNumberDummy"></param>
        public void SetNumberDummy(int newNumberDummy)
        {
            // Only values above 4 wrap, to 0: 5 becomes 0, so the cycle runs 0 to 4.
            if(newNumberDummy > 4)
            {
                newNumberDummy = 0;
            }

            curNumberDummyType = newNumberDummy;

            rotateRenderObject.SetDummy(numberSelectRace, curNumberDummyType);
            AddBonusesStats();
        }

        /// <summary>
        /// Выбор расы
        /// </summary>
        /// <param name="numberRace"></param>
        public void OnChangeUnitRace(int numberRace)
        {
            // Ignored while the user has no name, so race choice waits for the nickname.
            if (!string.IsNullOrEmpty(gameManager.thisUser.GetUserName() ) )
            {
                numberSelectRace = numberRace;
                gameManager.SetupSelectRace(numberSelectRace);
                SetupLevelRace();
            }
        }

        public void OnSelectDummy(int numberDummyType)
        {
            // Picking a unit by hand stops the automatic cycle, which lets WindowStats show its
            // stats.
            isRandomDummy = false;
            SetNumberDummy(numberDummyType);
        }

        public void OnShowAds(string nameVideo)
        {
            gameManager.sceneManager.StartAds(nameVideo);
            // The ad button is hidden as soon as the ad is requested.
            buttonAds.SetActive(false);
        }

        public void OnExitWindow(bool isActive)
        {
            exitGameWindow.SetActive(isActive);
        }

        public void OnLogoutWindow(bool isActive)
        {
            logoutWindow.SetActive(isActive);
        }

        public void OnOpenSettingWindow()
        {
            settingsWindow.SetActive(true);
            InstallSetting(true);
        }

        public void ChangeSettings()
        {
            float graphics = graphicsSetting.valueSetting;
            // The slider value times 5, truncated, is stored: 0.5 gives level 2 and 1 gives 5;
            // InstallSetting divides by 5 to show it.
            gameManager.thisUser.SetGraphicsValue((int)(graphics * 5));
            gameManager.thisUser.SetVolumeGameValue(volumeGameSetting.valueSetting);
            Vector2 v2;
            v2.x = cameraSensitivityAxisX.valueSetting;
            v2.y = cameraSensitivityAxisY.valueSetting;
            gameManager.thisUser.SetCameraSensitivity(v2);
            gameManager.thisUser.SetCameraScroll(cameraScroll.valueSetting);
            settingsWindow.SetActive(false);

        }

        /// <summary>
        /// Pushes the user's saved values into the panels. With openWindow false, as on first
        /// activation, it also hides the window. Level 3 shows as 0.6 on the graphics slider.
        /// </summary>
        public void InstallSetting(bool openWindow)
        {
            float graphicsValue = gameManager.thisUser.GetGraphicsValue();
            graphicsSetting.SetValueSetting(graphicsValue / 5);
            volumeGameSetting.SetValueSetting(gameManager.thisUser.GetVolumeGameValue());
            cameraSensitivityAxisX.SetValueSetting(gameManager.thisUser.GetCameraSensitivity().x);
            cameraSensitivityAxisY.SetValueSetting(gameManager.thisUser.GetCameraSensitivity().y);
            cameraScroll.SetValueSetting(gameManager.thisUser.GetCameraScroll());
            if (!openWindow)
            {
                settingsWindow.SetActive(false);
            }
        }
        #endregion
    }
}
