/*
 * Runs a match in the game scene. Once the GameMenu UI clone is found and no ad is playing,
 * StartGame gives one random base to the player and makes the rest AI with a difficulty bonus
 * drawn from the user's record. FixedUpdate then pays income and shows the Xsolla login and demo
 * objects only outside GameMenu. EndGame turns the match's experience into user experience using
 * win, loss and ad multipliers. ClearScene returns the bases and cameras to the menu state when
 * GameManager sees the menu left during a match. It also receives Unity Ads callbacks.
 */
using FIMSpace.FOptimizing;
using CymeRo.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using TMPro;
using Xsolla;
using Xsolla.Login;
using CymeRo.DB;
using AmbientSounds;
using CymeRo.System;

namespace CymeRo
{
    [AddComponentMenu("IPO N7 and guild Zalreria/Scene Manager")]
    public class SceneManager : MonoBehaviour, IUnityAdsListener
    {
        private XsollaLogin xsollaLogin;

        private GameObject demoController;

        [Tooltip("Камеры баз")]
        public GameObject[] cameraObjects;
        [Tooltip("Номер игрока")]
        public int playerNumber;
        [Tooltip("Список баз")]
        public List<Base> bases;

        /// <summary>
        /// Set only by a finished "RewardedVideo". It eases the AI and multiplies rewards until
        /// ClearScene resets it.
        /// </summary>
        public bool rewardAds
        {
            get; private set;
        }
        [HideInInspector] public bool startGame;
        /// <summary>
        /// Taken from bases.Count in StartGame. The income, cleanup and stop loops use it, so they
        /// do nothing before the first match.
        /// </summary>
        private int baseCount;

        [Tooltip("Стартовое золото")]
        public int startGold;

        /// <summary>
        /// Seconds between income payouts.
        /// </summary>
        [Tooltip("Время дохода")]
        public float incom;
        [HideInInspector] public float incomTimer;

        [HideInInspector] public bool endGame;

        #region Множители
        [Tooltip("Множитель вознагрождения за победу")]
        [SerializeField] float factorWin;
        [Tooltip("Множитель вознагрождения за проигрыш")]
        [SerializeField] float factorDef;
        [Tooltip("Множитель вознагрождения за просмотр рекламы")]
        [SerializeField] float factorRewAds;
        #endregion

        #region Менеджеры
        [Space()]

        [Header("Менеджеры")]

        [Tooltip("Меннеджер оптимизации")]
        public OptimizersManager optimizersManager;

        [Tooltip("Игровой менеджер")]
        public GameManager gameManager;

        [Tooltip("Менеджер атмосферного звука (ищется сам)")]
        public AmbienceManager ambienceManager;

        [Tooltip("Менеджер теней")]
        public NGSS_Directional directionalShadow;

        [Tooltip("Глобальное освещение")]
        public Light directionalLight;
        #endregion

        private UIManager uIManager;
        private bool showAds;
        private int selectRace;
        
        private void Start()
        {
            gameManager.OnChangeCurrentUserEvent += ChangeUser;
            // Applies the settings of the user who is already current when this starts.
            ChangeUser(gameManager.thisUser);
        }

        /// <summary>
        /// Следить за настройками текущего пользователя
        /// </summary>
        private void ChangeUser(User curUser)
        {
            // Each user signed in after a logout is followed too, as MainMenu and UIManager do.
            curUser.SelectRaceEvent += SetupSelectRace;
            curUser.OnChangeGraphicsEvent += ChangeGraphicsSetting;
            // Applies the stored quality level right away instead of waiting for a change.
            ChangeGraphicsSetting(curUser.GetGraphicsValue());
        }

        private void SetupSelectRace(int numberRace)
        {
            selectRace = numberRace;
        }

        public void SetupAds()
        {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
            // Registers this object for the OnUnityAds callbacks below.
            Advertisement.AddListener(this);
        }

        public void StartAds(string nameVideo)
        {
            // The match start waits in FixedUpdate until OnUnityAdsDidFinish clears the flag.
            showAds = true;
            Advertisement.Show(nameVideo);
        }

        public void OnUnityAdsReady(string placementId)
        {
        }

        public void OnUnityAdsDidStart(string placementId)
        {
        }

        public void OnUnityAdsDidError(string message)
        {
            Debug.LogError(message);
        }

        public void OnUnityAdsDidFinish(string placementId, ShowResult showResult)
        {
            // The "Video" placement started by GameManager never grants the reward. Any finish
            // result releases the match start.
            if(placementId == "RewardedVideo" && showResult == ShowResult.Finished)
            {
                rewardAds = true;
            }

            showAds = false;
        }

        private void FixedUpdate()
        {
            #region Канвас
            // The else branch means the match cannot start in the same tick that uIManager is
            // first found.
            if(GameObject.Find("GameMenu(Clone)") && uIManager == null)
            {
                uIManager = GameObject.Find("GameMenu(Clone)").GetComponent<UIManager>();
            }
            else
            {
                if (uIManager != null && !startGame && !showAds)
                {
                    StartGame();
                }
            }
            #endregion

            #region Вход в Xsolla
            if (xsollaLogin == null && GameObject.Find("XsollaLogin"))
            {
                xsollaLogin = GameObject.Find("XsollaLogin").GetComponent<XsollaLogin>();
            }
            if(xsollaLogin != null)
            {
                // The login object is visible only while the menu is outside GameMenu.
                if(gameManager.menuStateMachine._state == Xsolla.Demo.MenuState.GameMenu)
                {
                    xsollaLogin.gameObject.SetActive(false);
                }
                else
                {
                    xsollaLogin.gameObject.SetActive(true);
                }
            }
            #endregion

            #region Вход демо пользователя
            if (demoController == null && GameObject.Find("DemoController"))
            {
                demoController = GameObject.Find("DemoController");
            }
            if (demoController != null)
            {
                if (gameManager.menuStateMachine._state == Xsolla.Demo.MenuState.GameMenu)
                {
                    demoController.SetActive(false);
                }
                else
                {
                    demoController.SetActive(true);
                }
            }
            #endregion

            if (startGame)
            {
                // Counts down in fixed steps. At zero, each base gains its incom times
                // realLvlBase, so incom 5 at level 3 pays 15 gold each interval.
                if(incomTimer > 0f)
                {
                    incomTimer -= Time.fixedDeltaTime;
                }
                else
                {
                    incomTimer = incom;
                    for (int i = 0; i < baseCount; i++)
                    {
                        bases[i].gold += (bases[i].incom * bases[i].realLvlBase);
                    }
                }
            }
        }

        #region Запуск и конец игры
        private void StartGame()
        {
            // The first payout comes after one full interval.
            incomTimer = incom;

            gameManager.cameraMenu.SetActive(false);

            playerNumber = RandomPlayerNumber();
            startGame = true;

            baseCount = bases.Count;
            for (int i = 0; i < baseCount; i++)
            {
                Base curBase = bases[i];
                curBase.gold = startGold;
                curBase.SetUpBase();
                // Every base starts with a random race, and only the player's base turns that off
                // below.
                curBase.thisBase.randonRace = true;
                curBase.ActiveBase(true);
                curBase.SetupUser(gameManager.thisUser);
                curBase.totalExperienceBase = 0f;
                for(int q = 0; q < curBase.totalExperienceUnits.Length; q++)
                {
                    curBase.totalExperienceUnits[q] = 0f;
                }
                if (playerNumber == i)
                {
                    curBase.aI = false;
                    curBase.thisBase.randonRace = false;
                    // The player's race comes from the user's saved choice, not a random draw.
                    selectRace = gameManager.thisUser.GetSelectRace();
                    curBase.thisBase.numberUnitRace = selectRace;
                    uIManager.playerBase = curBase;
                }
                else
                {
                    curBase.aI = true;
                    // The integer Random.Range excludes its maximum, so this draws -1, 0 or 1, and
                    // 0 becomes -1. The bonus is therefore -0.1 two times in three and +0.1 one
                    // time in three.
                    int randomBonus = Random.Range(-1, 2);
                    if(randomBonus == 0)
                    {
                        randomBonus = -1;
                    }

                    // A watched rewarded ad, or fewer than three battles played, always gives a
                    // weaker AI.
                    if(rewardAds ||  gameManager.thisUser.GetBattleCount() < 3)
                    {
                        curBase.bonusAI = -0.1f;
                    }
                    else
                    {
                        float winRate = 0f;
                        if(gameManager.thisUser.GetBattleCount() != 0)
                        {
                            // Float division, so 2 wins in 10 battles gives 0.2, which is below
                            // 0.25 and keeps the bonus at -0.1.
                            winRate = (float)gameManager.thisUser.GetBattleWinCount() / gameManager.thisUser.GetBattleCount();
                        }

                        if (winRate < 0.25f)
                        {
                            curBase.bonusAI = -0.1f;
                        }
                        else
                        {
                            curBase.bonusAI = 0.1f * randomBonus ;
                        }
                    }
                }
                curBase.enabled = true;
                curBase.thisBase.enabled = true;
                // Set up a second time now that the AI flag and race are decided.
                curBase.SetUpBase();
                // The learned bonuses of the base's race, now that the race is drawn; ClearScene
                // clears them.
                curBase.AddBonusesStats();
            }

            uIManager.sceneManager = this;
            uIManager.enabled = true;
            uIManager.StartManager();
            // Cameras are indexed by the player's base number, so there must be a camera for each
            // base.
            cameraObjects[playerNumber].SetActive(true);
            optimizersManager.TargetCamera = cameraObjects[playerNumber].transform.GetComponent<Camera>();
            ambienceManager = cameraObjects[playerNumber].GetComponent<AmbienceManager>();
            // The sound manager of the player's camera is taken and given the user's game volume.
            ambienceManager.m_volume = gameManager.thisUser.GetVolumeGameValue();
        }

        /// <summary>
        /// Метод, завержающий игру
        /// </summary>
        public void EndGame(bool isVictory)
        {
            // The multiplier is the win or loss factor, times the ad factor if a rewarded ad was
            // watched. For example, 120 base experience with factorWin 1.5 and factorRewAds 2
            // gives floor(360) = 360.
            endGame = true;

            Base curBase = bases[playerNumber];
            User_LevelUnitRace curUserBase = gameManager.thisUser.GetLevelRace(curBase.thisBase.numberUnitRace);
            float value;
            if(isVictory)
            {
                value = factorWin;
            }
            else
            {
                value = factorDef;
            }
            if (rewardAds)
                value *= factorRewAds;

            int countExpBase = Mathf.FloorToInt(curBase.totalExperienceBase * value);
            curUserBase.GetBaseLevel().AddExperienceUnit(countExpBase, false);

            // Five unit slots are assumed, so totalExperienceUnits needs at least five entries.
            int[] countExpUnits = new int[5];
            for (int i = 0; i < countExpUnits.Length; i++)
            {
                countExpUnits[i] = Mathf.FloorToInt(curBase.totalExperienceUnits[i] * value);
                curUserBase.GetLevelCurrentUnit(i).AddExperienceUnit(countExpUnits[i], true);
            }

            uIManager.VisibledReward(countExpBase, countExpUnits, rewardAds);
        }

        /// <summary>
        /// Метод, чтобы очистить сцену
        /// </summary>
        public void ClearScene()
        {
            // Undoes what StartGame set up, so the next StartGame begins from a blank match.
            rewardAds = false;

            startGame = false;
            endGame = false;

            cameraObjects[0].SetActive(false);
            cameraObjects[1].SetActive(false);
            gameManager.cameraMenu.SetActive(true);
            optimizersManager.TargetCamera = gameManager.cameraMenu.transform.GetComponent<Camera>();
            for (int i = 0; i < baseCount; i++)
            {
                Base curBase = bases[i];
                curBase.aI = false;
                // Every base returns to 500 health and loses its bonus stats and queued builds.
                curBase.thisBase.health = 500f;
                curBase.bonusStats.Clear();
                curBase.CancelQueueBase();
                curBase.CancelQueueUnits();
                curBase.ActiveBase(false);
                curBase.enabled = false;
            }

            for (int i = 0; i < baseCount; i++)
            {
                if (bases[i].unitGroup.Count > 0)
                {
                    // Remaining units are set to health -1 with timeDead 0.1 and enabled rather
                    // than destroyed here.
                    for (int q = 0; q < bases[i].unitGroup.Count; q++)
                    {
                        bases[i].unitGroup[q].timeDead = 0.1f;
                        bases[i].unitGroup[q].health = -1f;
                        bases[i].unitGroup[q].enabled = true;
                    }
                }
            }

            // After the loop disables every base, bases 0 and 1 are enabled again.
            bases[0].enabled = true;
            bases[1].enabled = true;
        }
        #endregion

        /// <summary>
        /// Stops every unit of every base counted at the last StartGame.
        /// </summary>
        public void EndGameUnits()
        {
            for (int i = 0; i < baseCount; i++)
            {
                for (int x = 0; x < bases[i].unitGroup.Count; x++)
                {
                    bases[i].unitGroup[x].Stop();
                }
            }
        }

        /// <summary>
        /// Метод, рандомно выбирающий номер игрока
        /// </summary>
        /// <returns>Номер игрока</returns>
        public int RandomPlayerNumber()
        {
            // The integer maximum is exclusive, so the result is a valid base index from 0 to
            // Count-1.
            return Random.Range(0, bases.Count);
        }

        private void ChangeGraphicsSetting(int value)
        {
            // The value is used directly as a Unity quality level index.
            QualitySettings.SetQualityLevel(value);
        }
    }
}
