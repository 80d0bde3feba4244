using System.Linq;
using UnityEngine;
using Proyecto26;

namespace CymeRo.DB
{
    /// <summary>
    /// One player's record, stored in the database at Users/<id>.
    /// </summary>
    [global::System.Serializable]
    public class User
    {
        // Supply a fresh or wiped record starts with.
        const int startSupply = 10;

        #region Данные пользователя
        [Tooltip("Идентификатор (место в Users)")]
        [SerializeField] string userID = "";

        [Tooltip("Идентификатор Xsolla")]
        [SerializeField] string xsollaId = "";

        [Tooltip("Имя пользователя")]
        [SerializeField] string userName = "";

        [Tooltip("Номер языка")]
        [SerializeField] int language;

        [Tooltip("Выбранная раса")]
        [SerializeField] int selectRace;

        [Tooltip("Кол-во битв")]
        [SerializeField] int battleCount;

        [Tooltip("Кол-во побед")]
        [SerializeField] int battleWinCount;

        [Tooltip("Запас (битв)")]
        [SerializeField] int supply = startSupply;

        [Tooltip("Уровень графики (0-5)")]
        [SerializeField] int graphicsValue = 3;

        [Tooltip("Громкость игры")]
        [SerializeField] float volumeGameValue = 0.5f;

        [Tooltip("Чувствительность камеры")]
        [SerializeField] Vector2 cameraSensitivity = new Vector2(0.5f, 0.5f);

        [Tooltip("Прокрутка камеры")]
        [SerializeField] float cameraScroll = 0.5f;

        [Tooltip("Уровни рас")]
        [SerializeField] User_LevelUnitRace[] levelRaces = NewLevelRaces();
        #endregion

        #region События
        public delegate void ChangeLanguage(int newLanguage);
        public event ChangeLanguage OnChangeLanguageEvent;

        public delegate void SelectRace(int numberRace);
        public event SelectRace SelectRaceEvent;

        public delegate void ChangeGraphics(int newGraphics);
        public event ChangeGraphics OnChangeGraphicsEvent;
        #endregion

        #region База данных
        /// <summary>
        /// Регистрация нового пользователя в БД
        /// </summary>
        public void RegistrationUser(string url, User newUser, string newID, string newXsollaId, string newName)
        {
            // A new User already holds the starting values; only the ids and the name are set.
            newUser.userID = newID;
            newUser.xsollaId = newXsollaId;
            newUser.userName = newName;
            RestClient.Put(url + "Users/" + newID + ".json", newUser);
        }

        /// <summary>
        /// Загрузка данных пользователя из БД в этот объект
        /// </summary>
        public void SetupUser(User user, string url)
        {
            RestClient.Get<User>(url + "Users/" + user.userID + ".json").Then(response =>
            {
                // Fields are copied one by one so this object keeps its event subscribers.
                userID = response.userID;
                xsollaId = response.xsollaId;
                userName = response.userName;
                selectRace = response.selectRace;
                battleCount = response.battleCount;
                battleWinCount = response.battleWinCount;
                supply = response.supply;
                volumeGameValue = response.volumeGameValue;
                cameraSensitivity = response.cameraSensitivity;
                cameraScroll = response.cameraScroll;
                levelRaces = response.levelRaces;

                // The setters raise the events, so listeners follow the loaded values.
                SetLanguage(response.language);
                SetGraphicsValue(response.graphicsValue);
                OnSelectRace(selectRace);
            });
        }

        /// <summary>
        /// Сохранение пользователя в БД
        /// </summary>
        public void SaveUserDB(string url, bool isDemo)
        {
            if (!isDemo)
            {
                RestClient.Put(url + "Users/" + userID + ".json", this);
            }
        }

        /// <summary>
        /// Сброс прогресса (ид, имя и настройки остаются) с записью в БД
        /// </summary>
        public void Wipe(string url)
        {
            levelRaces = NewLevelRaces();
            battleCount = 0;
            battleWinCount = 0;
            supply = startSupply;
            SaveUserDB(url, false);
        }

        /// <summary>
        /// Проверка, что запись принадлежит пользователю Xsolla
        /// </summary>
        public bool CheckUser(string curXsollaId)
        {
            return xsollaId == curXsollaId;
        }
        #endregion

        #region Данные
        /// <summary>
        /// Получить идентификатор пользователя
        /// </summary>
        public string GetUserID()
        {
            return userID;
        }

        /// <summary>
        /// Получить идентификатор Xsolla
        /// </summary>
        public string GetXsollaId()
        {
            return xsollaId;
        }

        /// <summary>
        /// Получить имя пользователя
        /// </summary>
        public string GetUserName()
        {
            return userName;
        }

        /// <summary>
        /// Задать новое имя пользователя
        /// </summary>
        public void NewUserName(string newName)
        {
            userName = newName;
        }

        /// <summary>
        /// Получить номер языка
        /// </summary>
        public int GetLanguage()
        {
            return language;
        }

        /// <summary>
        /// Задать язык
        /// </summary>
        public void SetLanguage(int newLanguage)
        {
            language = newLanguage;
            OnChangeLanguageEvent?.Invoke(language);
        }

        /// <summary>
        /// Получить выбранную расу
        /// </summary>
        public int GetSelectRace()
        {
            return selectRace;
        }

        /// <summary>
        /// Выбор расы
        /// </summary>
        public void OnSelectRace(int numberRace)
        {
            selectRace = numberRace;
            SelectRaceEvent?.Invoke(selectRace);
        }

        /// <summary>
        /// Получить кол-во битв
        /// </summary>
        public int GetBattleCount()
        {
            return battleCount;
        }

        /// <summary>
        /// Получить кол-во побед
        /// </summary>
        public int GetBattleWinCount()
        {
            return battleWinCount;
        }

        /// <summary>
        /// Засчитать битву
        /// </summary>
        public void AddBattleCount(bool victory)
        {
            battleCount++;
            if (victory)
                battleWinCount++;
        }

        /// <summary>
        /// Получить запас
        /// </summary>
        public int GetSupply()
        {
            return supply;
        }

        /// <summary>
        /// Потратить единицу запаса (не ниже 0)
        /// </summary>
        public void SpendSupply()
        {
            if (supply > 0)
                supply--;
        }
        #endregion

        #region Настройки
        /// <summary>
        /// Получить уровень графики
        /// </summary>
        public int GetGraphicsValue()
        {
            return graphicsValue;
        }

        /// <summary>
        /// Задать уровень графики
        /// </summary>
        public void SetGraphicsValue(int newGraphics)
        {
            graphicsValue = newGraphics;
            OnChangeGraphicsEvent?.Invoke(graphicsValue);
        }

        /// <summary>
        /// Получить громкость игры
        /// </summary>
        public float GetVolumeGameValue()
        {
            return volumeGameValue;
        }

        /// <summary>
        /// Задать громкость игры
        /// </summary>
        public void SetVolumeGameValue(float newVolume)
        {
            volumeGameValue = newVolume;
        }

        /// <summary>
        /// Получить чувствительность камеры
        /// </summary>
        public Vector2 GetCameraSensitivity()
        {
            return cameraSensitivity;
        }

        /// <summary>
        /// Задать чувствительность камеры
        /// </summary>
        public void SetCameraSensitivity(Vector2 newSensitivity)
        {
            cameraSensitivity = newSensitivity;
        }

        /// <summary>
        /// Получить прокрутку камеры
        /// </summary>
        public float GetCameraScroll()
        {
            return cameraScroll;
        }

        /// <summary>
        /// Задать прокрутку камеры
        /// </summary>
        public void SetCameraScroll(float newScroll)
        {
            cameraScroll = newScroll;
        }
        #endregion

        #region Уровни
        /// <summary>
        /// Получить уровни расы
        /// </summary>
        public User_LevelUnitRace GetLevelRace(int numberRace)
        {
            return levelRaces[numberRace];
        }

        /// <summary>
        /// Новые уровни четырёх рас
        /// </summary>
        static User_LevelUnitRace[] NewLevelRaces()
        {
            User_LevelUnitRace[] newRaces = new User_LevelUnitRace[4];
            for (int i = 0; i < newRaces.Length; i++)
                newRaces[i] = new User_LevelUnitRace();
            return newRaces;
        }
        #endregion
    }

    /// <summary>
    /// Levels of one race: its base and its five unit types.
    /// </summary>
    [global::System.Serializable]
    public class User_LevelUnitRace
    {
        [Tooltip("Уровень базы")]
        [SerializeField] User_LevelUnitType baseLevel = new User_LevelUnitType();

        [Tooltip("Уровни типов юнитов")]
        [SerializeField] User_LevelUnitType[] unitLevels = new User_LevelUnitType[5];

        public User_LevelUnitRace()
        {
            for (int i = 0; i < unitLevels.Length; i++)
                unitLevels[i] = new User_LevelUnitType();
        }

        /// <summary>
        /// Получить уровень базы
        /// </summary>
        public User_LevelUnitType GetBaseLevel()
        {
            return baseLevel;
        }

        /// <summary>
        /// Получить уровень типа юнита
        /// </summary>
        public User_LevelUnitType GetLevelCurrentUnit(int numberUnitType)
        {
            return unitLevels[numberUnitType];
        }
    }

    /// <summary>
    /// Level, experience and learned abilities of one unit type (or of a race's base).
    /// </summary>
    [global::System.Serializable]
    public class User_LevelUnitType
    {
        const int maxLevel = 10;
        // A slot opens when the unit reaches its level; one slot per ability tier.
        static readonly int[] levelsOpenSlot = { 2, 5, 8 };

        [Tooltip("Уровень (1-10)")]
        [SerializeField] int level = 1;

        [Tooltip("Опыт на текущем уровне")]
        [SerializeField] int experience;

        [Tooltip("Изученные способности (0 - пустой слот)")]
        [SerializeField] int[] abilities = new int[3];

        public int currentLevel => level;

        public int exploredAbilityCount => abilities.Count(curAbility => curAbility != 0);

        // True while an opened slot is empty.
        public bool accessAbility => exploredAbilityCount < levelsOpenSlot.Count(curLevel => level >= curLevel);

        /// <summary>
        /// Получить опыт на текущем уровне
        /// </summary>
        public int GetExperience()
        {
            return experience;
        }

        /// <summary>
        /// Добавить опыт (юниту или базе)
        /// </summary>
        public void AddExperienceUnit(int exp, bool isUnit)
        {
            experience += exp;
            // Each level takes its requirement and the rest carries over to the next one.
            while (level < maxLevel && experience >= Required(level, isUnit))
            {
                experience -= Required(level, isUnit);
                level++;
            }

            // At the top level experience is capped at the last requirement (a full bar).
            if (level == maxLevel)
                experience = Mathf.Min(experience, Required(maxLevel - 1, isUnit));
        }

        /// <summary>
        /// Опыт до следующего уровня
        /// </summary>
        int Required(int curLevel, bool isUnit)
        {
            return isUnit ? GetRequiredToNextLevelUnit(curLevel) : GetRequiredToNextLevelBase(curLevel);
        }

        /// <summary>
        /// Опыт юнита до следующего уровня
        /// </summary>
        public int GetRequiredToNextLevelUnit(int curLevel)
        {
            return 250 * curLevel;
        }

        /// <summary>
        /// Опыт базы до следующего уровня
        /// </summary>
        public int GetRequiredToNextLevelBase(int curLevel)
        {
            return 1000 * curLevel;
        }

        /// <summary>
        /// Изучить способность в следующий открытый слот
        /// </summary>
        public void AddNewAbility(int index)
        {
            if (accessAbility)
                abilities[exploredAbilityCount] = index;
        }

        /// <summary>
        /// Получить слоты способностей (0 - пустой)
        /// </summary>
        public int[] GetNumbersAbility()
        {
            return abilities;
        }

        /// <summary>
        /// Получить номер способности, если она изучена, иначе 0
        /// </summary>
        public int GetNumberAbility(int index)
        {
            return abilities.Contains(index) ? index : 0;
        }
    }
}
