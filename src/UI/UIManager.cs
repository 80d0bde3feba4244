/*
 * Runs the in-battle interface for the player's base. GameManager is looked up by name in Awake,
 * while playerBase and sceneManager must be assigned before StartManager fills the unit buttons
 * and links the camera flags. Update then redraws the resources, the upgrade button and the enemy
 * health bar every frame. It also detects the end of the battle exactly once. The language used
 * for names follows the current user through GameManager events, and the settings window reads and
 * writes the user's stored settings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CymeRo.System;
using CymeRo.Menu;
using CymeRo.DB;
using CymeRo.Controller;

namespace CymeRo.UI
{
    [AddComponentMenu(itemName: "IPO N7 and guild Zalreria/UI/Manager")]
    public class UIManager : MonoBehaviour
    {
        [HideInInspector()]
        public Base playerBase;
        [HideInInspector()]
        public SceneManager sceneManager;
        [HideInInspector()]
        public GameManager gameManager;

        [Tooltip("Панели UI")]
        public List<GameObject> panelsUI;
        [Tooltip("Кнопка выхода в главное меню")]
        public GameObject mainMenuButton;
        [Tooltip("Панелт меню")]
        public UIEnter[] uIEnter;

        [Header(text: "Верхняя панель")]
        [Space()]
        [Tooltip("Текст золото")]
        public TextMeshProUGUI textGold;
        [Tooltip("Текст кол-во юнитов")]
        public TextMeshProUGUI textUnitCount;
        [Tooltip("Текст кол-во прочности замка")]
        public TextMeshProUGUI textBaseHealth;
        [Tooltip("Иконка дохода")]
        public Image iconIncom;
        [Tooltip("Кнопка паузы")]
        public Button pausedButton;
        /// <summary>
        /// Local pause flag; it is the only source for toggling Time.timeScale between 0 and 1.
        /// </summary>
        private bool paused = false;
        [Tooltip("Окно паузы")]
        public GameObject pausedWindow;

        private User languageUser;
        /// <summary>
        /// Index used for unit and race names. Change events update it, so it may differ from the
        /// user's language during the frame a change arrives.
        /// </summary>
        public int language { get; private set; }

        [Header(text: "Нижняя панель")]
        [Space()]
        [Tooltip("Имя панели")]
        public TMP_Text barName;
        [Tooltip("Тест зддоровья базы противника")]
        public TMP_Text HP_text;
        [Tooltip("Шкала здоровья базы противника")]
        public Image HP_bar;

        [Space()]
        [Tooltip("Лист копок заказа юнитов")]
        public List<UIButton> buttonUnits;
        [Tooltip("Кнопка улучщения базы")]
        public UIButton buttonBuilding;

        [Header(text: "Панель награды")]
        [Space()]
        [Tooltip("Панель")]
        public GameObject rewardPanel;
        [Tooltip("Победа")]
        public GameObject victory;
        [Tooltip("Поражение")]
        public GameObject defeat;
        [Tooltip("Имя панели")]
        public TMP_Text rewardName;
        [Tooltip("Имя быза")]
        public TMP_Text rewardBaseName;
        [Tooltip("Опыт бызы")]
        public TMP_Text rewardBaseExp;
        [Tooltip("Имена юнитов")]
        public TMP_Text[] rewardUnitsName = new TMP_Text[5];
        [Tooltip("Опыт юнитов")]
        public TMP_Text[] rewardUnitsExp = new TMP_Text[5];
        private string[] rewardNameText = new string[] { "Reward", "Награда" };

        [Header(text: "Настройки игры")]
        [Space()]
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
        [Tooltip("Вход на UI элемент окна настроек игры")]
        public UIEnter uIEnterSettingsWindow;

        private void Awake()
        {
            // The object must be named exactly "GameManager" and carry that component, or Find or
            // GetComponent fails here.
            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            // The language handler is subscribed on the current user and moved on every user
            // change, so the label follows whoever is logged in.
            gameManager.OnChangeCurrentUserEvent += ChangeUser;
            languageUser = gameManager.thisUser;
            gameManager.thisUser.OnChangeLanguageEvent += OnChangeLanguage;
            language = gameManager.thisUser.GetLanguage();

            // Update still runs while timeScale is 0, so the HUD keeps refreshing during a pause.
            pausedButton.onClick.AddListener(OnPaused);
        }

        private void OnPaused()
        {
            if (paused)
            {
                Time.timeScale = 1f;

                paused = false;
            }
            else
            {
                Time.timeScale = 0f;

                paused = true;
            }
            pausedWindow.SetActive(paused);
        }

        /// <summary>
        /// Moves the language handler away from the previous user before updating the cached
        /// language, so one user's events do not keep driving this label.
        /// </summary>
        private void ChangeUser(User curUser)
        {
            languageUser.OnChangeLanguageEvent -= OnChangeLanguage;
            languageUser = curUser;
            gameManager.thisUser.OnChangeLanguageEvent += OnChangeLanguage;
            language = curUser.GetLanguage();
        }

        /// <summary>
        /// Отписка закрытого меню от менеджера и пользователя
        /// </summary>
        private void OnDestroy()
        {
            // Both subscriptions are removed, so a destroyed manager does not receive events from
            // the long-lived GameManager.
            gameManager.OnChangeCurrentUserEvent -= ChangeUser;
            languageUser.OnChangeLanguageEvent -= OnChangeLanguage;
        }

        private void OnChangeLanguage(int newLanguage)
        {
            language = newLanguage;
        }

        public void StartManager()
        {
            // Shows all battle panels. Update hides them again once the battle ends.
            for (int a = 0; a < panelsUI.Count; a++)
            {
                panelsUI[a].SetActive(true);
            }

            // Button a shows unit type a of the base's current race, so that race needs at least
            // as many unit types as there are buttons.
            for(int a = 0; a < buttonUnits.Count; a++)
            {
                buttonUnits[a].textButton.SetText(playerBase.thisBase.unitRaces[playerBase.thisBase.numberUnitRace].unitTypes[a].GetUnitName(language));
                buttonUnits[a].textPriceFood.SetText(playerBase.thisBase.unitRaces[playerBase.thisBase.numberUnitRace].unitTypes[a].priceFood.ToString());

                float priceGold = playerBase.thisBase.unitRaces[playerBase.thisBase.numberUnitRace].unitTypes[a].priceGold;
                // The gold discount applies only when bonuses exist, the unit has a nonzero level
                // in the bonus ability, and that ability index is nonzero. The displayed price is
                // then the base price minus GetBonusCount of it.
                if (playerBase.bonusStats.Count != 0)
                {
                    if (playerBase.thisUser.GetLevelRace(playerBase.thisBase.numberUnitRace).GetLevelCurrentUnit(a).GetNumberAbility(playerBase.GetCurrentBonus(TypeStats.priceGold).indexAbility) != 0)
                    {
                        if (playerBase.GetCurrentBonus(TypeStats.priceGold).indexAbility != 0)
                        {
                            priceGold = priceGold - playerBase.GetCurrentBonus(TypeStats.priceGold).GetBonusCount(priceGold);
                        }
                    }
                }
                buttonUnits[a].textPriceGold.SetText(priceGold.ToString());

                // Preparation time follows the same three conditions as the gold discount, using
                // the time-purchase bonus.
                float timePurchase = playerBase.thisBase.unitRaces[playerBase.thisBase.numberUnitRace].unitTypes[a].timePurchase;
                if (playerBase.bonusStats.Count != 0)
                {
                    if (playerBase.thisUser.GetLevelRace(playerBase.thisBase.numberUnitRace).GetLevelCurrentUnit(a).GetNumberAbility(playerBase.GetCurrentBonus(TypeStats.timePurchase).indexAbility) != 0)
                    {
                        if (playerBase.GetCurrentBonus(TypeStats.timePurchase).indexAbility != 0)
                        {
                            timePurchase = timePurchase - playerBase.GetCurrentBonus(TypeStats.timePurchase).GetBonusCount(timePurchase);
                        }
                    }
                }
                buttonUnits[a].textPurchase.SetText(timePurchase.ToString() + " s.");
            }

            // Registers this manager on the base so the base can call back into the UI, for
            // example ButtonsBusy.
            playerBase.uIManager = this;

            int countEnter = uIEnter.Length;
            // Every call appends the two scene cameras to each UIEnter again, so this should run
            // once per battle.
            for (int a = 0; a < countEnter; a++)
            {
                uIEnter[a].cameraControllers.Add(sceneManager.cameraObjects[0].GetComponent<CameraController>());
                uIEnter[a].cameraControllers.Add(sceneManager.cameraObjects[1].GetComponent<CameraController>());
            }
        }

        private void Update()
        {
            // The GameManager reference can be lost at runtime. After it is found again, the
            // settings widgets are reloaded with the window kept closed.
            if(gameManager == null)
            {
                gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
                InstallSetting(false);
            }

            textGold.SetText(playerBase.gold.ToString());

            string unit = playerBase.unitGroup.Count.ToString() + "/" + playerBase.unitMaxCount.ToString();
            textUnitCount.SetText(unit);

            textBaseHealth.SetText(Mathf.FloorToInt(playerBase.thisBase.health).ToString());

            // Reduces to incomTimer / incom. For example, timer 5 and income interval 10 give a
            // fill of 0.5.
            iconIncom.fillAmount = 1f / (0.01f * (sceneManager.incom) / (0.01f * (sceneManager.incomTimer)));

            // While an upgrade is queued, the button shows the price and time for one level lower.
            // For example, level 2 with base price 100 shows 100 gold instead of 200.
            int upLvlBase = playerBase.curLvlBase;
            if(buttonBuilding.buttonBusy.countBusy != 0)
            {
                upLvlBase--;
            }

            buttonBuilding.textButton.SetText(playerBase.thisBase.unitRaces[playerBase.thisBase.numberUnitRace].raceBace.GetUnitName(language));
            buttonBuilding.textPriceGold.SetText((playerBase.thisBase.unitRaces[playerBase.thisBase.numberUnitRace].raceBace.priceGold * upLvlBase).ToString());
            buttonBuilding.textPurchase.SetText((playerBase.thisBase.unitRaces[playerBase.thisBase.numberUnitRace].raceBace.timePurchase * upLvlBase).ToString() + " s.");
            // The food cost is fixed per level. At level 3 the button is hidden because no further
            // upgrade is offered.
            if (upLvlBase == 1)
            {
                buttonBuilding.textPriceFood.SetText("5");
            }
            if (upLvlBase == 2)
            {
                buttonBuilding.textPriceFood.SetText("15");
            }
            if (upLvlBase == 3)
            {
                buttonBuilding.gameObject.SetActive(false);
            }
            else
            {
                buttonBuilding.gameObject.SetActive(true);
            }


            int healthBar = (int)global::System.Math.Floor(playerBase.enemyBase.health);
            barName.text = "Enemy base (" + playerBase.enemyBase.myBase.realLvlBase.ToString() + " lvl):";
            HP_text.text = healthBar.ToString();

            // Reduces to health / maxHealth. For example, 250 of 1000 gives a fill of 0.25.
            HP_bar.fillAmount = 1f / (0.01f * playerBase.enemyBase.thisBase.maxHealth / (0.01f * healthBar));


            // The endGame guard makes EndGame and AddBattleCount run once. Own health is checked
            // first, so if both bases fall in the same frame the result is a defeat.
            if (!sceneManager.endGame)
            {
                if (playerBase.thisBase.health <= 0f)
                {
                    sceneManager.EndGame(false);

                    defeat.SetActive(true);
                    mainMenuButton.SetActive(true);

                    gameManager.AddBattleCount(false);
                }
                else if (playerBase.enemyBase.health <= 0f)
                {
                    sceneManager.EndGame(true);

                    victory.SetActive(true);
                    mainMenuButton.SetActive(true);

                    gameManager.AddBattleCount(true);
                }
            }

            // After the battle ends, this runs on every following frame: the panels stay hidden
            // and EndGameUnits is called again each time.
            if (sceneManager.endGame)
            {
                for (int a = 0; a < panelsUI.Count; a++)
                {
                    panelsUI[a].SetActive(false);
                }
                sceneManager.EndGameUnits();
            }
        }

        /// <summary>
        /// expUnit needs at least as many entries as rewardUnitsName, which is five by default, or
        /// the loop throws.
        /// </summary>
        public void VisibledReward(int expBase, int[] expUnit, bool rewardAds)
        {
            rewardPanel.SetActive(true);

            int userLanguage = gameManager.thisUser.GetLanguage();

            // The header comes from the stored language: 0 gives "Reward", 1 the Russian text, and
            // any other index throws. Unit names use the cached language instead.
            string rewardText = rewardNameText[userLanguage];
            if (rewardAds)
            {
                // Marks an ad-boosted reward with a "(x5)" suffix.
                rewardText = rewardText + " (x5)";
            }

            rewardName.text = rewardText + ":";

            Base plBase = sceneManager.bases[sceneManager.playerNumber];

            int numberRace = plBase.thisBase.numberUnitRace;

            rewardBaseName.text = plBase.thisBase.unitRaces[numberRace].raceBace.GetRaceName(language);
            rewardBaseExp.text = "+" + expBase;

            for (int a = 0; a < rewardUnitsName.Length; a++)
            {
                UnitType curUnitType = plBase.thisBase.unitRaces[numberRace].unitTypes[a];

                rewardUnitsName[a].text = curUnitType.GetUnitName(language);
                rewardUnitsExp[a].text = "+" + expUnit[a];
            }
        }

        public void OnBuyUnit(int numberUnit)
        {
            playerBase.BuyUnit(numberUnit);
        }

        public void OnUpdateBase(int nextLevel)
        {
            // nextLevel is an offset from the current level, so 1 requests the next level.
            playerBase.LevelUpBase(playerBase.curLvlBase + nextLevel);
        }

        public void OnCancelQueueUnits()
        {
            playerBase.CancelQueueUnits();
        }

        /// <summary>
        /// Only the unit buttons change colour here; the base-upgrade button is left as it is.
        /// </summary>
        public void ButtonsBusy(bool busy)
        {
            for (int a = 0; a < buttonUnits.Count; a++)
            {
                buttonUnits[a].buttonBusy.isBusy = busy;
            }
        }

        public void OnOpenSettingWindow()
        {
            settingsWindow.SetActive(true);
            InstallSetting(true);
        }

        /// <summary>
        /// The graphics slider is read as 0..1 and scaled to 0..5 with truncation. For example, 0.5
        /// becomes 2.
        /// </summary>
        public void ChangeSettings()
        {
            float graphicsValue = graphicsSetting.valueSetting;
            gameManager.thisUser.SetGraphicsValue((int)(graphicsValue * 5f));

            gameManager.thisUser.SetVolumeGameValue(volumeGameSetting.valueSetting);
            Vector2 camSens = Vector2.zero;
            camSens.x = cameraSensitivityAxisX.valueSetting;
            camSens.y = cameraSensitivityAxisY.valueSetting;
            gameManager.thisUser.SetCameraSensitivity(camSens);
            gameManager.thisUser.SetCameraScroll(cameraScroll.valueSetting);

            settingsWindow.SetActive(false);
            // Closing the window also clears the camera flags the window set, so the cameras do
            // not stay in the UI state.
            uIEnterSettingsWindow.OnExit();
        }

        /// <summary>
        /// Performs the reverse of ChangeSettings: stored graphics level 2 becomes slider value
        /// 0.4. The window is hidden unless openWindow is true, and the camera flags are cleared in
        /// both cases.
        /// </summary>
        public void InstallSetting(bool openWindow)
        {
            float graphicsValue = gameManager.thisUser.GetGraphicsValue();
            graphicsSetting.SetValueSetting(graphicsValue / 5f);
            volumeGameSetting.SetValueSetting(gameManager.thisUser.GetVolumeGameValue());
            cameraSensitivityAxisX.SetValueSetting(gameManager.thisUser.GetCameraSensitivity().x);
            cameraSensitivityAxisY.SetValueSetting(gameManager.thisUser.GetCameraSensitivity().y);
            cameraScroll.SetValueSetting(gameManager.thisUser.GetCameraScroll());

            if (!openWindow)
            {
                settingsWindow.SetActive(false);
            }
            uIEnterSettingsWindow.OnExit();
        }
    }
}
