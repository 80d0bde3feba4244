/*
 * Shows the stats panel for the unit on the menu's render object once the player has picked one by
 * hand. Update subscribes SetUnit to the render object's dummy change when that object exists, and
 * redraws when the menu language changes. Each stat starts from a unit-type, weapon or unit value
 * and is adjusted by MainMenu.GetBonusStat. Health, attack, armor, dodge, attack speed and move
 * speed add the bonus, while gold price and purchase time subtract it. OnCloseStatWindow returns
 * the menu to random cycling.
 */
using UnityEngine;
using CymeRo.System;
using TMPro;

namespace CymeRo.Menu
{
    [AddComponentMenu("SYVATOR and guild Zalreria/Menu/Window Stats")]
    public class WindowStats : MonoBehaviour
    {
        [Tooltip("Панель характеристик")]
        public GameObject panelStats;
        [Tooltip("Главное меню")]
        public MainMenu mainMenu;

        [Tooltip("Панель выбора юнитов")]
        public GameObject barUnitSelect;
        [Tooltip("Нижняя паенль с кнопками")]
        public GameObject lowButtons;

        bool isSubscribed;
        /// <summary>
        /// -1 matches no menu language, so the first subscribed frame triggers a redraw.
        /// </summary>
        int language = -1;
        public Unit unit { get; private set; }

        [Header("Поля")]
        [Tooltip("Имя")]
        [SerializeField]
        TMP_Text nameWindow;
        [Tooltip("Здоровье")]
        [SerializeField]
        TMP_Text healthCount;
        [Tooltip("Атака")]
        [SerializeField]
        TMP_Text attackCount;
        [Tooltip("Защита")]
        [SerializeField]
        TMP_Text armorCount;
        [Tooltip("Уворот")]
        [SerializeField]
        TMP_Text dodgeMeleeCount;
        [Tooltip("Золото")]
        [SerializeField]
        TMP_Text goldCount;
        [Tooltip("Время")]
        [SerializeField]
        TMP_Text timeCount;
        [Tooltip("Скорость атаки")]
        [SerializeField]
        TMP_Text attackSpeedCount;
        [Tooltip("Скорость бега")]
        [SerializeField]
        TMP_Text attackMoveCount;

        #region Инициализация:
        private void Awake()
        {
            // Registers with the menu, which calls OnCloseStatWindow after an ability is learned.
            mainMenu.windowStats = this;
        }
        #endregion

        #region Update

        private void Update()
        {
            // The render object can appear after this window wakes, so the subscription waits for
            // it and is made once.
            if (mainMenu.rotateRenderObject != null && !isSubscribed)
            {
                isSubscribed = true;
                mainMenu.rotateRenderObject.ChangeDummyEvent += SetUnit;
            }

            if (isSubscribed && language != mainMenu.language)
            {
                language = mainMenu.language;
                SetUnit(unit);
            }
        }
        #endregion
        #region Методы:

        /// <summary>
        /// Выбор юнита из панели характеристик
        /// </summary>
        /// <param name="curUnit"></param>
        public void SetUnit(Unit curUnit)
        {
            // Ignored in random mode, so automatic cycling never opens the panel.
            if (!mainMenu.isRandomDummy)
            {
                unit = curUnit;
                // Opening hides the unit bar and lower buttons; later calls only refresh the
                // figures.
                if (!panelStats.activeSelf)
                {
                    lowButtons.SetActive(false);
                    barUnitSelect.SetActive(false);
                    panelStats.SetActive(true);
                }

                int currentRace = curUnit.numberUnitRace;
                int currentUnit = curUnit.numberUnitType;

                UnitRace unitRace = curUnit.unitRaces[currentRace];


                // The level comes from MainMenu's cached race data, as of the last SetupLevelRace.
                nameWindow.text = unitRace.unitTypes[currentUnit].GetUnitName(mainMenu.language) + " (lvl: " + mainMenu.GetLevelDummy(currentRace, currentUnit) + ")";

                float health = unitRace.unitTypes[currentUnit].health;
                health += mainMenu.GetBonusStat(TypeStats.health, currentRace, currentUnit);
                healthCount.text = Mathf.FloorToInt(health).ToString();

                float attack = curUnit.curWeapon.weaponCharacteristics.attack;
                attack += mainMenu.GetBonusStat(TypeStats.attack, currentRace, currentUnit);
                attackCount.text = Mathf.FloorToInt(attack).ToString();

                float armor = curUnit.armor;
                armor += mainMenu.GetBonusStat(TypeStats.armor, currentRace, currentUnit);
                armorCount.text = Mathf.FloorToInt(armor).ToString();

                float dodgeMelee = unitRace.unitTypes[currentUnit].dodgeMelee;
                dodgeMelee += mainMenu.GetBonusStat(TypeStats.dodgeMelee, currentRace, currentUnit);
                // N2 formats with two decimals in the current culture, so 12.5 prints as 12.50
                // before the percent sign.
                dodgeMeleeCount.text = string.Format("{0:N2}", dodgeMelee) + "%";

                float priceGold = unitRace.unitTypes[currentUnit].priceGold;
                priceGold -= mainMenu.GetBonusStat(TypeStats.priceGold, currentRace, currentUnit);
                goldCount.text = Mathf.FloorToInt(priceGold).ToString();

                float timePurchase = unitRace.unitTypes[currentUnit].timePurchase;
                timePurchase -= mainMenu.GetBonusStat(TypeStats.timePurchase, currentRace, currentUnit);
                timeCount.text = string.Format("{0:N2}", timePurchase);

                float attackSpeedFactor = unitRace.unitTypes[currentUnit].attackSpeedFactor;
                attackSpeedFactor += mainMenu.GetBonusStat(TypeStats.speedAttack, currentRace, currentUnit);
                attackSpeedCount.text = string.Format("{0:N2}", attackSpeedFactor);

                // The weapon's attackSpeed times the unit type's speedMove, plus the bonus, then
                // floored: 1.5 × 4 + 2.7 shows 8.
                float speedMove = curUnit.curWeapon.weaponCharacteristics.attackSpeed * (unitRace.unitTypes[currentUnit].speedMove);
                speedMove += mainMenu.GetBonusStat(TypeStats.speedMove, currentRace, currentUnit);
                attackMoveCount.text = Mathf.FloorToInt(speedMove).ToString();
            }
        }

        /// <summary>
        /// Закрытие окна характеристик
        /// </summary>
        public void OnCloseStatWindow()
        {
            // Random mode is restored first, so later SetUnit calls from the cycling render object
            // are ignored.
            mainMenu.isRandomDummy = true;
            barUnitSelect.SetActive(true);
            panelStats.SetActive(false);
            lowButtons.SetActive(true);
        }
        #endregion
    }
}
