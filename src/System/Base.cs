/*
 * Runs one side's base: its gold, a paid queue of unit orders that a fixed-step timer turns into
 * spawned units, and timed base upgrades that swap the base model and raise its stats and unit
 * cap. A computer side also buys units and upgrades on its own. SetUpBase must run first, since it
 * sets the AI behaviour, the enemy base and the level that Update and FixedUpdate read. Each
 * upgrade hands its BaseAttackPoint turrets back to this Base; they fire shells and, through
 * Damage, pay kill rewards into its gold. BaseComponents and BaseHitPoint count the units
 * attacking each hit point, and TargetFinde collects units entering its trigger and picks the
 * nearest enemy, or copies a nearby ally's target.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;
using CymeRo.Ability;
using CymeRo.UI;
using CymeRo.DB;

namespace CymeRo.System
{
    [AddComponentMenu("Strategy Kit/System/Base")]
    public class Base : MonoBehaviour
    {
        /// <summary>
        /// Profile whose per-race, per-unit ability numbers decide which bonuses apply to purchases
        /// and to spawned units; SetupUser replaces this default instance.
        /// </summary>
        [HideInInspector]
        public User thisUser = new User();

        /// <summary>
        /// Sum of the damage dealt by this base's attack points, added only on a non-AI side (see
        /// BaseAttackPoint.Damage).
        /// </summary>
        [HideInInspector]
        public float totalExperienceBase;
        [HideInInspector]
        public float[] totalExperienceUnits = new float[5];
        /// <summary>
        /// Bonuses collected by AddBonusesStats; BuyUnit looks up price and build-time discounts
        /// here through GetCurrentBonus and skips them while the list is empty.
        /// </summary>
        [HideInInspector]
        public List<Ability_BonusStats> bonusStats;

        /// <summary>
        /// Offset on the damage factor of an AI side's attack points; it is doubled each time
        /// bonusTimerAI runs out, so a value of 0 stays 0.
        /// </summary>
        public float bonusAI;
        /// <summary>
        /// Seconds left until the next doubling; it counts down in FixedUpdate on every base, AI or
        /// not, and restarts from bonusTimerAIStart.
        /// </summary>
        private float bonusTimerAI = 150f;
        private float bonusTimerAIStart = 150f;

        [Tooltip("Характеристики базы")]
        public Unit thisBase;

        [Tooltip("Казна")]
        public int gold;

        [Tooltip("Доход")]
        public int incom;

        [Tooltip("Точка появления юнитов")]
        public Transform spawnUnitPoint;

        [HideInInspector]
        public Unit enemyBase;

        [HideInInspector]
        public BaseComponents baseComponents;

        [Tooltip("Точки атаки базы")]
        public List<BaseAttackPoint> attackPoints; 

        [HideInInspector]
        public UnitRace unitRace;

        [Tooltip("Отряд юнитов")]
        public List<Unit> unitGroup = new List<Unit>();

        /// <summary>
        /// Copy of unitGroup.Count taken at the start of Update; FixedUpdate compares it with
        /// unitMaxCount.
        /// </summary>
        [HideInInspector]
        public int unitGroupCount;
        /// <summary>
        /// Paid orders in the order they were bought; only the head is timed and spawned, and the
        /// gold for every entry has already been taken.
        /// </summary>
        private List<QueuePurchase> queuePurchasesList = new List<QueuePurchase>();
        [Tooltip("Префаб юнита")]
        public GameObject unitObject;
        [Tooltip("Маскимальное кол-во юнитов")]
        public int unitMaxCount;

        /// <summary>
        /// Level whose model and stats are built; it changes only when an upgrade finishes.
        /// </summary>
        [Tooltip("Настоящий уровень базы")]
        public int realLvlBase;

        /// <summary>
        /// Target level: LevelUpBase raises it as soon as an upgrade is paid, so during the build
        /// it runs one ahead of realLvlBase, and CancelQueueBase lowers it back.
        /// </summary>
        [Tooltip("Текущий уровень базы")]
        public int curLvlBase;
        /// <summary>
        /// Countdown for the head of the unit queue; -10 marks no entry loaded, so FixedUpdate
        /// reads the head's build time on the next tick.
        /// </summary>
        private float timerQueuePurchase;
        /// <summary>
        /// Countdown for a base upgrade; -1 marks none in progress.
        /// </summary>
        private float timerQueuePurchaseBase = -1f;
        /// <summary>
        /// Model of the current level, destroyed when the next level's model replaces it.
        /// </summary>
        private GameObject curBasePrefab;

        [HideInInspector]
        public UIManager uIManager;
        [HideInInspector]
        public float maxHealth;
        [Space]
        [Tooltip("Компьютер")]
        public bool aI;
        [Tooltip("Сложность ИИ")]
        public AIComplexity aIComplexity;
        [Tooltip("Поведение ИИ")]
        public List<AIBehavior> aIBehaviors;
        [HideInInspector]
        public AIBehavior curAIBehavior;

        /// <summary>
        /// Position in curAIBehavior.procedurePurchasingUnits of the last AI purchase; it starts at
        /// 0, so the first buy uses entry 1 (or entry 0 when the list has one entry).
        /// </summary>
        private int curNumPurchasingUnits = 0;

        /// <summary>
        /// Установить текущего пользователя
        /// </summary>
        /// <param name="curUser"></param>
        public void SetupUser(User curUser)
        {
            thisUser = curUser;
        }

        /// <summary>
        /// Старт базы
        /// </summary>
        public void SetUpBase()
        {
            // Clears the queue timer so the first order loads its own build time.
            timerQueuePurchase = -10f;
            // If no behaviour matches the complexity, curAIBehavior is left unchanged.
            for (int i = 0; i < aIBehaviors.Count; i++)
            {
                if (aIComplexity == aIBehaviors[i].aIComplexity)
                {
                    curAIBehavior = aIBehaviors[i];
                    break;
                }
            }

            // Level 0 means no model is built yet, so the next LevelUpBase call takes its free
            // path and builds the requested level; on an AI side Update's check passes at once,
            // because the price is priceGold times 0.
            curLvlBase = 0;
            enemyBase = thisBase.globalTarget.GetComponent<Unit>();
            thisBase.StartUnit();
        }

        /// <summary>
        /// Добавить базе бонусы
        /// </summary>
        public void AddBonusesStats()
        {
            // For every unit type of the base's race and each bonus of each of its abilities, the
            // bonus is kept when the user's level data for that type returns the bonus's own
            // indexAbility from GetNumberAbility. Matches are appended without clearing, so each
            // call adds them again.
            int numRace = thisBase.numberUnitRace;
            int cntTypes = thisBase.unitRaces[numRace].unitTypes.Count;

            for (int i = 0; i < cntTypes; i++)
            {
                UnitType curType = thisBase.unitRaces[numRace].unitTypes[i];
                for (int j = 0; j < curType.abilities.Count; j++)
                {
                    Abilities curAbility = curType.abilities[j];
                    for (int k = 0; k < curAbility.bonusStats.Count; k++)
                    {
                        Ability_BonusStats curBonus = curAbility.bonusStats[k];
                        if (thisUser.GetLevelRace(thisBase.numberUnitRace).GetLevelCurrentUnit(i).GetNumberAbility(curBonus.indexAbility) == curBonus.indexAbility)
                        {
                            bonusStats.Add(curBonus);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Фиксированное обновление всех значений
        /// </summary>
        private void FixedUpdate()
        {
            // Orders advance only while the group is below its cap; a full group freezes the
            // head's countdown instead of dropping the order.
            if (unitGroupCount < unitMaxCount && queuePurchasesList.Count != 0)
            {
                if (timerQueuePurchase == -10f)
                    timerQueuePurchase = queuePurchasesList[0].timerQueuePurchase;

                if (timerQueuePurchase != -10f)
                {
                    // When the countdown ends, the head spawns and is removed, and the sentinel
                    // makes the next head load its own time on the following tick.
                    if (timerQueuePurchase <= 0)
                    {
                        SpawnUnit(queuePurchasesList[0].numberUnit);
                        queuePurchasesList.Remove(queuePurchasesList[0]);
                        timerQueuePurchase = -10f;
                    }
                    else
                    {
                        timerQueuePurchase -= Time.fixedDeltaTime;
                        if (uIManager != null)
                        {
                            UnitType curUnitType = thisBase.unitRaces[thisBase.numberUnitRace].unitTypes[queuePurchasesList[0].numberUnit];
                            // The busy indicator gets the remaining share of the type's listed
                            // build time, since the 0.01 factors cancel: timePurchase 10 with 4
                            // seconds left gives 0.4.
                            uIManager.buttonUnits[queuePurchasesList[0].numberUnit].buttonBusy.timer = 1f / ((0.01f * curUnitType.timePurchase) / (0.01f * timerQueuePurchase)) ;
                        }
                    }
                }
            }
            // -1 means no upgrade is running; any other value is a countdown set by LevelUpBase.
            if (timerQueuePurchaseBase != -1f)
            {
                if (timerQueuePurchaseBase <= 0)
                {
                    // Builds the target level that LevelUpBase already stored and frees the
                    // building button.
                    UpgradeBase(curLvlBase);
                    timerQueuePurchaseBase = -1f;
                    if (uIManager != null)
                        uIManager.buttonBuilding.buttonBusy.countBusy = 0;
                }
                else
                {
                    timerQueuePurchaseBase -= Time.fixedDeltaTime;
                    if (uIManager != null)
                    {
                        uIManager.buttonBuilding.buttonBusy.countBusy = 1;
                        UnitType curUnitType = thisBase.unitRaces[thisBase.numberUnitRace].raceBace;
                        // curLvlBase - 1 is the level being left, the multiplier LevelUpBase used
                        // for the timer, so this is the remaining share: timePurchase 20, going
                        // from 1 to 2, with 5 seconds left gives 0.25.
                        uIManager.buttonBuilding.buttonBusy.timer = 1f / ((0.01f * curUnitType.timePurchase * (curLvlBase - 1)) / (0.01f * timerQueuePurchaseBase));
                    }
                }
            }
            // Every 150 s the AI bonus doubles (see SetBonusAI).
            if (bonusTimerAI <= 0)
            {
                SetBonusAI();
                bonusTimerAI = bonusTimerAIStart;
            }
            else
            {
                bonusTimerAI -= Time.fixedDeltaTime;
            }
        }

        /// <summary>
        /// Обновление всех значений
        /// </summary>
        private void Update()
        {
            // Refreshed first, so the loop below and the next FixedUpdate use this frame's count.
            unitGroupCount = unitGroup.Count;

            // At most one dead unit is dropped per frame; the break stops the loop before the
            // shortened list is read past its end.
            for (int i = 0; i < unitGroupCount; i++)
            {
                if (unitGroup[i].health <= 0)
                {
                    unitGroup.Remove(unitGroup[i]);
                    break;
                }
            }

            if (uIManager != null)
            {
                // The UI gets ButtonsBusy(true) only while the group is exactly at the cap, and
                // false otherwise.
                if (unitGroup.Count == unitMaxCount)
                {
                    uIManager.ButtonsBusy(true);
                }
                else
                {
                    uIManager.ButtonsBusy(false);
                }
            }

            if (aI)
            {
                // An AI side buys only while its queue is empty, so it holds at most one order at
                // a time.
                if (unitGroup.Count < unitMaxCount && queuePurchasesList.Count == 0 && gold >= thisBase.unitRaces[thisBase.numberUnitRace].unitTypes[curAIBehavior.procedurePurchasingUnits[(curNumPurchasingUnits + 1) % curAIBehavior.procedurePurchasingUnits.Count]].priceGold)
                {
                    // The index advances before buying, so gold is compared with the price of the
                    // next entry, the one bought, and the index returns to 0 when it passes the
                    // last position, so every entry is bought in turn.
                    curNumPurchasingUnits++;
                    if (curNumPurchasingUnits == curAIBehavior.procedurePurchasingUnits.Count)
                    {
                        curNumPurchasingUnits = 0;
                    }
                    BuyUnit(curAIBehavior.procedurePurchasingUnits[curNumPurchasingUnits]);
                }
                // The AI upgrades up to level 3 at the same price LevelUpBase charges, one level
                // at a time, since LevelUpBase waits for an upgrade in progress to finish.
                if (curLvlBase < 3 && gold >= thisBase.unitRaces[thisBase.numberUnitRace].raceBace.priceGold * curLvlBase)
                {
                    LevelUpBase(curLvlBase + 1);
                }
            }
        }

        /// <summary>
        /// Прокачать базу
        /// </summary>
        /// <param name="curLevel"></param>
        public void LevelUpBase(int curLevel)
        {
            // An upgrade starts only when none is in progress (-1), so no level is skipped.
            if (curLvlBase > 0 && timerQueuePurchaseBase == -1f && gold >= thisBase.unitRaces[thisBase.numberUnitRace].raceBace.priceGold * curLvlBase)
            {
                // Build time and price both scale with the level being left: with priceGold 100
                // and timePurchase 20, going from 2 to 3 costs 200 gold and takes 40 seconds.
                timerQueuePurchaseBase = thisBase.unitRaces[thisBase.numberUnitRace].raceBace.timePurchase * curLvlBase;
                gold -= thisBase.unitRaces[thisBase.numberUnitRace].raceBace.priceGold * curLvlBase;
                // The level becomes the argument itself; CancelQueueBase refunds priceGold times
                // the lowered level, which equals the charge when the argument is one above the
                // old level.
                curLvlBase = curLevel;
            }
            else if (curLvlBase == 0)
            {
                // From level 0 the level is free, and a 0.01 s timer lets FixedUpdate finish it on
                // a following tick once that time has run down.
                curLvlBase = curLevel;
                timerQueuePurchaseBase = 0.01f;
            }
        }

        /// <summary>
        /// Улучшить внешний вид базы с характеристикой
        /// </summary>
        /// <param name="newLevel"></param>
        private void UpgradeBase(int newLevel)
        {
            realLvlBase = newLevel;
            if(curBasePrefab != null)
                Destroy(curBasePrefab);

            // Level n uses prefabsBases[n - 1]; the model is parented to this base and turned
            // toward the global target.
            curBasePrefab = Instantiate(thisBase.unitRaces[thisBase.numberUnitRace].raceBace.prefabsBases[newLevel - 1], transform);
            curBasePrefab.transform.LookAt(thisBase.globalTarget);
            baseComponents = curBasePrefab.transform.GetComponent<BaseComponents>();
            // The new model's attack points replace the list and are pointed back at this Base, so
            // their damage, experience and rewards reach it.
            attackPoints = baseComponents.attackPoints;
            for (int i = 0; i < attackPoints.Count; i++)
            {
                attackPoints[i].myBase = this;
            }
            // Example: with raceBace.health 1000, level 2 gives maxHealth 2500. The stats below
            // grow by the race values on every upgrade, so thisBase.health rises by one step per
            // level instead of being set to maxHealth, and attackSpeedFactor falls by one step.
            maxHealth = (thisBase.unitRaces[thisBase.numberUnitRace].raceBace.health * newLevel) + 500;
            thisBase.health += thisBase.unitRaces[thisBase.numberUnitRace].raceBace.health;
            thisBase.armor += thisBase.unitRaces[thisBase.numberUnitRace].raceBace.armor;
            thisBase.attackSpeedFactor -= thisBase.unitRaces[thisBase.numberUnitRace].raceBace.attackSpeedFactor;
            // The cap follows curLvlBase, which equals newLevel when FixedUpdate calls this; any
            // other level leaves unitMaxCount as it was.
            if (curLvlBase == 1)
                unitMaxCount = 10;
            if (curLvlBase == 2)
                unitMaxCount = 15;
            if (curLvlBase == 3)
                unitMaxCount = 30;
        }

        /// <summary>
        /// Купить юнита
        /// </summary>
        /// <param name="buyNumberUnit"></param>
        public void BuyUnit(int buyNumberUnit)
        {
            int curPriceGold = thisBase.unitRaces[thisBase.numberUnitRace].unitTypes[buyNumberUnit].priceGold;
            if (bonusStats.Count != 0)
            {
                // A discount applies only when the first priceGold bonus has a nonzero
                // indexAbility and the user's data for this unit type gives a nonzero number for
                // it; the amount is cut to an int, so price 120 with a bonus amount of 12.5 costs
                // 108.
                if ((thisUser.GetLevelRace(thisBase.numberUnitRace).GetLevelCurrentUnit(buyNumberUnit).GetNumberAbility(GetCurrentBonus(TypeStats.priceGold).indexAbility) != 0) && (GetCurrentBonus(TypeStats.priceGold).indexAbility != 0))
                {
                    curPriceGold -= (int)GetCurrentBonus(TypeStats.priceGold).GetBonusCount(curPriceGold);
                }
            }
            // Gold is taken now, and the price actually paid is stored so CancelQueueUnits refunds
            // exactly that.
            if (gold >= curPriceGold)
            {
                gold -= curPriceGold;
                QueuePurchase newQueue = new QueuePurchase();
                newQueue.numberUnit = buyNumberUnit;
                newQueue.priceGold = curPriceGold;
                float curTimePurchase = thisBase.unitRaces[thisBase.numberUnitRace].unitTypes[buyNumberUnit].timePurchase;
                if (bonusStats.Count != 0)
                {
                    // The build time follows the same rule with the timePurchase bonus, but the
                    // amount is not truncated.
                    if ((thisUser.GetLevelRace(thisBase.numberUnitRace).GetLevelCurrentUnit(buyNumberUnit).GetNumberAbility(GetCurrentBonus(TypeStats.timePurchase).indexAbility) != 0) && (GetCurrentBonus(TypeStats.timePurchase).indexAbility != 0))
                    {
                        curTimePurchase -= GetCurrentBonus(TypeStats.timePurchase).GetBonusCount(curTimePurchase);
                    }
                }
                newQueue.timerQueuePurchase = curTimePurchase;
                queuePurchasesList.Add(newQueue);
                
                // countBusy counts this type's orders in the queue; SpawnUnit and CancelQueueUnits
                // lower it again.
                if (uIManager != null)
                    uIManager.buttonUnits[buyNumberUnit].buttonBusy.countBusy += 1;
            }
        }

        /// <summary>
        /// Узнать текущий бонус
        /// </summary>
        /// <param name="typeStats"></param>
        /// <returns></returns>
        public Ability_BonusStats GetCurrentBonus(TypeStats typeStats)
        {
            // Returns the first bonus whose stat type matches; with none, it returns a fresh
            // Ability_BonusStats instead of null, so callers read indexAbility without a null
            // check.
            Ability_BonusStats newBonus = new Ability_BonusStats();
            for (int i = 0; i < bonusStats.Count; i++)
            {
                Ability_BonusStats curBonus = bonusStats[i];
                if (curBonus.statBonus.GetTypeStat() == typeStats)
                {
                    newBonus = curBonus;
                    break;
                }
            }
            return newBonus;
        }

        /// <summary>
        /// Создать нового юнита
        /// </summary>
        /// <param name="numberNewUnit"></param>
        private void SpawnUnit(int numberNewUnit)
        {
            // The new unit copies team, race data, race index, global target and timeDead from the
            // base's unit, then gets the bought type number and this Base as owner.
            GameObject newUnit = Instantiate(unitObject);
            newUnit.transform.position = spawnUnitPoint.position;
            newUnit.transform.LookAt(thisBase.globalTarget.position);
            Unit unitSet = newUnit.transform.GetComponent<Unit>();
            unitSet.timeDead = thisBase.timeDead;
            unitSet.unitRaces = thisBase.unitRaces;
            unitSet.numberTeam = thisBase.numberTeam;
            unitSet.globalTarget = thisBase.globalTarget;
            unitSet.numberUnitRace = thisBase.numberUnitRace;
            unitSet.numberUnitType = numberNewUnit;
            unitSet.myBase = this;
            // Each nonzero ability number in the user's data for this type is turned into that
            // type's bonus by GetUserBonus and added to the unit.
            if (thisUser.GetLevelRace(thisBase.numberUnitRace).GetLevelCurrentUnit(numberNewUnit) != null)
            {
                int[] bonuses = thisUser.GetLevelRace(thisBase.numberUnitRace).GetLevelCurrentUnit(unitSet.numberUnitType).GetNumbersAbility();
                int cnt = bonuses.Length;
                for (int i = 0; i < cnt; i++)
                {
                    int num = bonuses[i];
                    if (num != 0)
                    {
                        unitSet.bonusStats.Add(GetUserBonus(unitSet.numberUnitType, num));
                    }
                }
            }
            unitGroup.Add(unitSet);
            // The unit is activated only after its fields are set, so a prefab stored inactive
            // wakes with them already in place.
            newUnit.SetActive(true);
            if (uIManager != null)
                uIManager.buttonUnits[numberNewUnit].buttonBusy.countBusy -= 1;
        }

        /// <summary>
        /// Получить характеристику
        /// </summary>
        /// <param name="numberUnit"></param>
        /// <param name="indexBonus"></param>
        /// <returns></returns>
        private Ability_BonusStats GetUserBonus(int numberUnit, int indexBonus)
        {
            // Walks to the unit type at numberUnit and scans all its abilities' bonuses; the last
            // one whose indexAbility equals indexBonus wins, because the inner loops do not stop
            // on a match. With no match, or numberUnit out of range, a fresh Ability_BonusStats is
            // returned.
            Ability_BonusStats newBonus = new Ability_BonusStats();
            int raceNumber = thisBase.numberUnitRace;
            int countUnitTypes = thisBase.unitRaces[raceNumber].unitTypes.Count;

            for (int cntUnitTypes = 0; cntUnitTypes < countUnitTypes; cntUnitTypes++)
            {
                UnitType curUnit = thisBase.unitRaces[raceNumber].unitTypes[cntUnitTypes];
                if (cntUnitTypes == numberUnit)
                {
                    int cntAbilities = curUnit.abilities.Count;
                    for (int i = 0; i < cntAbilities; i++)
                    {
                        Abilities newAbility = curUnit.abilities[i];

                        int cntStats = newAbility.bonusStats.Count;
                        for (int j = 0; j < cntStats; j++)
                        {
                            Ability_BonusStats bonus = newAbility.bonusStats[j];
                            if (bonus.indexAbility == indexBonus)
                            {
                                newBonus = bonus;
                            }
                        }
                    }
                    // Later types are skipped once the requested one has been scanned.
                    break;
                }
            }
            return newBonus;
        }

        /// <summary>
        /// Отменить очередь юнитов
        /// </summary>
        public void CancelQueueUnits()
        {
            // Every queued order is refunded, including the head whose build has already started,
            // and its button's busy count is lowered.
            if (queuePurchasesList.Count > 0)
            {
                for (int i = 0; i < queuePurchasesList.Count; i++)
                {
                    if (uIManager != null)
                    {

                        if (uIManager.buttonUnits[queuePurchasesList[i].numberUnit] != null)
                            uIManager.buttonUnits[queuePurchasesList[i].numberUnit].buttonBusy.countBusy -= 1;
                    }
                    // The price paid comes back, discount included.
                    gold += queuePurchasesList[i].priceGold;
                }
            }
            queuePurchasesList.Clear();
            // The next purchase loads its own build time.
            timerQueuePurchase = -10f;
        }

        /// <summary>
        /// Отменить прокачку базы
        /// </summary>
        public void CancelQueueBase()
        {
            // An upgrade in progress is dropped: the level returns to the one built and the gold
            // LevelUpBase took for it comes back; with none in progress (-1) nothing changes.
            if (timerQueuePurchaseBase != -1f)
            {
                curLvlBase--;
                gold += thisBase.unitRaces[thisBase.numberUnitRace].raceBace.priceGold * curLvlBase;
                timerQueuePurchaseBase = -1f;
                if (uIManager != null)
                    uIManager.buttonBuilding.buttonBusy.countBusy = 0;
            }
        }

        /// <summary>
        /// Активировать точки атаки базы
        /// </summary>
        /// <param name="isActive"></param>
        public void ActiveBase(bool isActive)
        {
            // A disabled component gets no FixedUpdate calls, so its cooldown stops counting down
            // and it does not shoot until it is enabled again.
            for (int i = 0; i < attackPoints.Count; i++)
            {
                attackPoints[i].enabled = isActive;
            }
        }

        /// <summary>
        /// Увеличить коэфициент урона
        /// </summary>
        private void SetBonusAI()
        {
            // Damage() scales AI hits by (1 + bonusAI), so doubling widens the gap: -0.1 (ten
            // percent weaker) becomes -0.2, 0.1 (ten percent stronger) becomes 0.2.
            bonusAI *= 2;
        }
    }

    /// <summary>
    /// One paid order: the unit type index, the build time left after any discount, and the gold
    /// paid, kept for refunds.
    /// </summary>
    [SerializeField]
    class QueuePurchase
    {
        [HideInInspector]
        public int numberUnit;

        [HideInInspector]
        public float timerQueuePurchase;

        [HideInInspector]
        public int priceGold;
    }

    #region Scripts BASE
    #region Points
    #region Attack
    /// <summary>
    /// Turret on a base model: it shoots at its fixed target each time its cooldown has run out,
    /// and Damage applies the hit to that target, paying the kill reward into myBase's gold.
    /// </summary>
    [AddComponentMenu("Strategy Kit/System/Base Attack Point")]
    public class BaseAttackPoint : MonoBehaviour
    {
        [HideInInspector]
        public Base myBase;

        [HideInInspector]
        public Unit target;
        [HideInInspector]
        public Transform targetTransform;

        [Tooltip("Урон")]
        public float damage;

        [Tooltip("Дальность атаки")]
        public float distanceAttack;

        [Tooltip("Перезарядка")]
        public float cooldown;
        /// <summary>
        /// Seconds until the next shot; it counts down only while it is positive, and Shoot resets
        /// it to cooldown.
        /// </summary>
        private float cooldownTimer;

        [Tooltip("Снаряд")]
        public GameObject shell;

        /// <summary>
        /// Фиксированное обновлениие всех значений
        /// </summary>
        private void FixedUpdate()
        {
            // A dead target is replaced and its transform cleared; CheckEnemyTarget gives new
            // targets only to points whose targetTransform is null.
            if (targetTransform != null)
            {
                if (target.health <= 0)
                {
                    target = new Unit();
                    targetTransform = null;
                }
            }
            if (cooldownTimer <= 0)
            {
                if (target != null)
                {
                    Shoot();
                }
            }
            else
            {
                cooldownTimer -= Time.fixedDeltaTime;
            }
        }

        /// <summary>
        /// Зафиксировать цель
        /// </summary>
        /// <param name="newTargetTransform"></param>
        public void FixedTarget(Transform newTargetTransform)
        {
            targetTransform = newTargetTransform;
            // The target must carry a Unit component, which Damage reads for health, armor, dodge
            // and reward.
            target = newTargetTransform.GetComponent<Unit>();
        }

        /// <summary>
        /// Стрелять
        /// </summary>
        private void Shoot()
        {
            // Restarting the cooldown first spaces shots cooldown seconds apart.
            cooldownTimer = cooldown;
            GameObject newShell = Instantiate(shell);
            newShell.transform.position = transform.position;
            // The Shell component sits on the first child of the spawned shell object and gets
            // this point and the current target.
            Shell newShellComponent = newShell.transform.GetChild(0).GetComponent<Shell>();
            newShellComponent.attackPoint = this;
            newShellComponent.target = target;
            // The shell aims 2 units above the target's position.
            Vector3 newPositionShell = targetTransform.position;
            newPositionShell.y += 2f;
            newShellComponent.StartShell(newPositionShell);
        }

        /// <summary>
        /// Нанести урон
        /// </summary>
        public void Damage()
        {
            if (targetTransform != null)
            {
                Vector3 curPosition = transform.position;
                Vector3 targetPosition = targetTransform.position;
                curPosition.y = 0;
                targetPosition.y = 0;
                // The distance is measured flat, with heights zeroed, and shortened by 3 before
                // the range check: points 13 apart on the ground count as 10.
                float curDistance = Vector3.Distance(curPosition, targetPosition) - 3;
                // Armor is subtracted before the AI factor: damage 30 against armor 10 gives 20,
                // and an AI side with bonusAI 0.2 deals 24.
                float curDamage = damage - target.armor;
                // Random.Range with int bounds excludes 100, so rolls run from 0 to 99 and a hit
                // needs a roll above dodgeMelee: with dodgeMelee 25, 74 of the 100 rolls hit.
                int curChance = Random.Range(0, 100);
                // An AI side's damage is scaled by (1 + bonusAI): -0.1 is ten percent weaker,
                // 0.1 ten percent stronger.
                if (myBase.aI)
                    curDamage *= (1 + myBase.bonusAI);
                // Armor equal to or above the damage leaves no positive damage, so nothing is
                // applied.
                if (curDamage > 0 && curDistance <= distanceAttack && curChance > target.dodgeMelee)
                {
                    target.health -= curDamage;
                    if (!myBase.aI)
                        myBase.totalExperienceBase += curDamage;
                    SpawnBloodSFX();
                    // The kill reward is paid when this hit leaves the target at zero health or
                    // below.
                    if (target.health <= 0)
                    {
                        myBase.gold += target.myReward;
                    }
                }
            }
        }

        /// <summary>
        /// Заспавнить эффект крови
        /// </summary>
        private void SpawnBloodSFX()
        {
            if (target.effectBlood != null)
            {
                // The effect is placed 0.75 units against this point's forward direction from the
                // target and raised 1.5 units.
                Vector3 newPosition = targetTransform.position + (-transform.forward * 0.75f);
                newPosition.y += 1.5f;
                GameObject newBlood = Instantiate(target.effectBlood);
                newBlood.transform.position = newPosition;
                newBlood.SetActive(true);
            }
        }
    }
    #endregion
    #region Components
    /// <summary>
    /// Holds a base model's hit points and attack points; UpgradeBase reads attackPoints from the
    /// model's instance.
    /// </summary>
    [AddComponentMenu("Strategy Kit/System/Base Components")]
    public class BaseComponents : MonoBehaviour

    {
        [Tooltip("Список точек попаданий ближнего боя")]
        public List<BaseHitPoint> hitPointsMelee;
        [Tooltip("Список точек попаданий дальнего боя")]
        public List<BaseHitPoint> hitPointsRange;
        [Tooltip("Список точек атак")]
        public List<BaseAttackPoint> attackPoints; 

        /// <summary>
        /// Smallest attacker count among the melee hit points, plus one; averageAttackingR does the
        /// same for the ranged points.
        /// </summary>
        [HideInInspector]
        public int averageAttackingM;
        [HideInInspector]
        public int averageAttackingR;

        private void Awake()
        {
            // Both start at 1, so code reading them before the first Update sees one attacker.
            averageAttackingM = 1;
            averageAttackingR = 1;
        }

        /// <summary>
        /// Следить за кол-вом атакующих
        /// </summary>
        private void Update()
        {
            // Starts at 100, so an empty list leaves 100; attacker counts of 2, 0 and 3 give 1.
            int minAttackedM = 100;
            int countHitPointsMelee = hitPointsMelee.Count;
            for (int i = 0; i < countHitPointsMelee; i++)
            {
                if (hitPointsMelee[i].attackingUnits.Count + 1 < minAttackedM)
                    minAttackedM = hitPointsMelee[i].attackingUnits.Count + 1;
            }
            averageAttackingM = minAttackedM;


            int minAttackedR = 100;
            int countHitPointsRange = hitPointsRange.Count;
            for (int i = 0; i < countHitPointsRange; i++)
            {
                if (hitPointsRange[i].attackingUnits.Count + 1 < minAttackedR)
                    minAttackedR = hitPointsRange[i].attackingUnits.Count + 1;
            }
            averageAttackingR = minAttackedR;
        }
    }
    /// <summary>
    /// Hit point on a base model that keeps the list of units attacking it.
    /// </summary>
    [AddComponentMenu("Strategy Kit/System/Base Hit Point")]
    public class BaseHitPoint : MonoBehaviour
    {
        [Tooltip("Тип точки атаки")]
        public AttackType typeHitPoint;


        [Tooltip("Кол-во атакующих")]
        public List<Unit> attackingUnits;

        /// <summary>
        /// Следить за кол-вом атакующих
        /// </summary>
        private void Update()
        {
            int countUnits = attackingUnits.Count;
            for (int i = 0; i < countUnits; i++)
            {
                // A unit leaves the list when it is dead or its AI target is no longer this point;
                // only one leaves per frame, because the break stops the loop before the shortened
                // list is read past its end.
                if (attackingUnits[i].health <= 0 || attackingUnits[i].aITarget.targetTransform != transform)
                {
                    attackingUnits.Remove(attackingUnits[i]);
                    break;
                }
            }
        }
    }
    #endregion
    #endregion
    /// <summary>
    /// Keeps the units that entered its trigger zone and picks targets for its owner from them.
    /// </summary>
    [AddComponentMenu("Strategy Kit/System/Target Finde")]
    public class TargetFinde : MonoBehaviour
    {
        [Tooltip("Владелец")]
        public Unit unit;
        [Tooltip("Зона поиска цели")]
        public SphereCollider targetFindeZone;

        [Tooltip("Список целей")]
        public List<Unit> enemyTarget;
        [Tooltip("Список союзников")]
        public List<Unit> allyTarget;

        private int enemyTargetCount;
        private int newNumberTargetEnemy;
        private int allyTargetCount;
        private int newNumberTargetAlly;
        private float minDistanceEnemy;
        private float minDistanceAlly;

        private bool endCheckEnemy;
        private bool endCheckAlly;

        /// <summary>
        /// Обнаружить и добавить цель в список целей
        /// </summary>
        /// <param name="other"></param>
        private void OnTriggerEnter(Collider other)
        {
            // Only colliders on layer 8 are taken, and each must carry a Unit.
            if (other.gameObject.layer == 8)
            {
                Unit curUnit = other.transform.GetComponent<Unit>();

                // A living unit of another team goes to enemyTarget; any unit that fails this test
                // goes to allyTarget.
                if (curUnit.health > 0 && curUnit.numberTeam != unit.numberTeam)
                {
                    enemyTarget.Add(curUnit);
                }
                else
                {
                    allyTarget.Add(curUnit);
                }
            }
        }

        /// <summary>
        /// Проверить ближайшую цель, если она есть зафиксировать её
        /// </summary>
        public void CheckEnemyTarget()
        {
            endCheckEnemy = false;
            minDistanceEnemy = 10000;
            // The index is stored plus one, so 0 means no target found.
            newNumberTargetEnemy = 0;
            enemyTargetCount = enemyTarget.Count;
            for (int i = 0; i < enemyTargetCount; i++)
            {
                // Finding a dead entry removes it and ends this check with no target chosen; later
                // calls drop one such entry each until the list is clear.
                if (enemyTarget[i].health <= 0 || enemyTarget[i] == null)
                {
                    enemyTarget.Remove(enemyTarget[i]);
                    endCheckEnemy = true;
                    break;
                }
                else
                {
                    float curDistanceEnemy = Vector3.Distance(unit.transform.position, enemyTarget[i].transform.position);
                    if (curDistanceEnemy < minDistanceEnemy)
                    {
                        minDistanceEnemy = curDistanceEnemy;
                        // Enemies at 12 and 5 at indices 0 and 1 give 2 here, and the unit at
                        // index 1 is chosen; units 10000 or more away are never chosen.
                        newNumberTargetEnemy = i + 1;
                    }
                }
            }
            if (endCheckEnemy == false && newNumberTargetEnemy != 0)
            {
                Transform targetPosition = enemyTarget[newNumberTargetEnemy - 1].transform;
                // A moving unit takes the target itself; a building hands it to its base's attack
                // points.
                if (!unit.iAmBuilding)
                {
                    unit.aITarget.FixedTarget(targetPosition);
                }
                else
                {
                    List<BaseAttackPoint> curAttackPoints = unit.thisBase.attackPoints;
                    for (int i = 0; i < curAttackPoints.Count; i++)
                    {
                        BaseAttackPoint curPoints = curAttackPoints[i];
                        // Only points without a target take it, so a point keeps the target it
                        // already has.
                        if (curPoints.targetTransform == null)
                        {
                            curPoints.FixedTarget(targetPosition);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Проверить ближайшего союзника если он есть зафиксировать его 
        /// </summary>
        public void CheckAllyTarget()
        {
            endCheckAlly = false;
            minDistanceAlly = 10000;
            newNumberTargetAlly = 0;
            allyTargetCount = allyTarget.Count;
            for (int i = 0; i < allyTargetCount; i++)
            {
                if (allyTarget[i].health <= 0 || allyTarget[i] == null)
                {
                    allyTarget.Remove(allyTarget[i]);
                    endCheckAlly = true;
                    break;
                }
                else
                {
                    float curDistanceAlly = Vector3.Distance(unit.transform.position, allyTarget[i].transform.position);
                    if (curDistanceAlly < minDistanceAlly)
                    {
                        minDistanceAlly = curDistanceAlly;
                        // The same plus-one index as in CheckEnemyTarget, so 0 means no ally
                        // found.
                        newNumberTargetAlly = i + 1;
                    }
                }
            }
            if (endCheckAlly == false && newNumberTargetAlly != 0)
            {
                // The unit copies the nearest ally's target, only when that ally has one and its
                // type is unit.
                if (allyTarget[newNumberTargetAlly - 1].aITarget.targetTransform != null)
                {
                    if (allyTarget[newNumberTargetAlly - 1].aITarget.typeTarget == AITarget.TypeTarget.unit)
                    {
                        unit.aITarget.FixedTarget(allyTarget[newNumberTargetAlly - 1].aITarget.targetTransform);
                    }
                }
            }
        }
    }
    #endregion
}
