using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using CymeRo.Ability;

namespace CymeRo.System
{
    /// <summary>
    /// A spawned unit, or a base's own building (iAmBuilding). A unit fights the nearest enemy its
    /// TargetFinde knows, otherwise a hit point of the enemy base; a building only hands targets
    /// to its base's attack points through its TargetFinde.
    /// </summary>
    [AddComponentMenu("Strategy Kit/System/Unit")]
    public class Unit : MonoBehaviour
    {
        #region Settings
        [Tooltip("Расы (данные юнитов)")]
        public List<UnitRace> unitRaces;
        [Tooltip("Номер расы")]
        public int numberUnitRace;
        [Tooltip("Номер типа юнита")]
        public int numberUnitType;
        [Tooltip("Номер команды")]
        public int numberTeam;
        [Tooltip("Это здание базы")]
        public bool iAmBuilding;
        [Tooltip("Случайная раса")]
        public bool randonRace;
        [Tooltip("База этого здания")]
        public Base thisBase;
        [Tooltip("Своя база")]
        public Base myBase;
        [Tooltip("Глобальная цель (база противника)")]
        public Transform globalTarget;
        [Tooltip("Время до исчезновения после смерти")]
        public float timeDead;
        [Tooltip("Эффект крови")]
        public GameObject effectBlood;
        #endregion

        #region Stats
        [Tooltip("Здоровье")]
        public float health;
        [Tooltip("Защита")]
        public float armor;
        [Tooltip("Уворот в ближнем бою (%)")]
        public float dodgeMelee;
        [Tooltip("Множитель скорости атаки")]
        public float attackSpeedFactor;
        [Tooltip("Скорость бега")]
        public float speedMove;
        [Tooltip("Текущее оружие")]
        public Weapon curWeapon;
        [HideInInspector]
        public List<Ability_BonusStats> bonusStats;
        [HideInInspector]
        public AITarget aITarget;
        [HideInInspector]
        public int myReward;
        #endregion

        private NavMeshAgent agent;
        private TargetFinde targetFinde;
        private Base targetBase;
        private float checkTimer;
        private float strikeTimer;
        private bool isDead;
        private bool isStopped;

        private void Awake()
        {
            agent = GetComponent<NavMeshAgent>();
            targetFinde = GetComponentInChildren<TargetFinde>();
        }

        private void Start()
        {
            // Base.SpawnUnit sets the fields before activating the unit; a building is started by
            // its Base.
            if (!iAmBuilding)
                StartUnit();
        }

        /// <summary>
        /// Установить характеристики типа юнита
        /// </summary>
        public void SetupUnit()
        {
            UnitType curType = unitRaces[numberUnitRace].unitTypes[numberUnitType];
            health = curType.health;
            armor = curType.armor;
            dodgeMelee = curType.dodgeMelee;
            attackSpeedFactor = curType.attackSpeedFactor;
            speedMove = curType.speedMove;
            // A copy: the race data is shared by every unit, and bonuses change this unit's weapon.
            curWeapon = JsonUtility.FromJson<Weapon>(JsonUtility.ToJson(curType.weapon));
        }

        /// <summary>
        /// Подготовить к бою
        /// </summary>
        public void StartUnit()
        {
            if (iAmBuilding)
            {
                if (randonRace)
                    numberUnitRace = Random.Range(0, unitRaces.Count);
                // Health is kept (Base manages it); armor is rebuilt by each upgrade of this battle.
                armor = 0;
                return;
            }

            SetupUnit();
            for (int i = 0; i < bonusStats.Count; i++)
            {
                Unit_Stats curStat = bonusStats[i].statBonus;
                float curCount = curStat.GetCountStat();
                // Gold and time bonuses are taken at purchase by Base.
                switch (curStat.GetTypeStat())
                {
                    case TypeStats.health: health += curCount; break;
                    case TypeStats.attack: curWeapon.weaponCharacteristics.attack += curCount; break;
                    case TypeStats.armor: armor += curCount; break;
                    case TypeStats.dodgeMelee: dodgeMelee += curCount; break;
                    case TypeStats.speedAttack: attackSpeedFactor += curCount; break;
                    case TypeStats.speedMove: speedMove += curCount; break;
                }
            }
            // A kill pays half the unit's price.
            myReward = unitRaces[numberUnitRace].unitTypes[numberUnitType].priceGold / 2;
            targetBase = globalTarget.GetComponent<Base>();
            agent.speed = speedMove;
            // Stops a little inside weapon range, so the distance check below holds.
            agent.stoppingDistance = curWeapon.weaponCharacteristics.attackRange * 0.8f;
            agent.isStopped = false;
        }

        /// <summary>
        /// Остановить юнита (конец боя)
        /// </summary>
        public void Stop()
        {
            // It stays enabled: a unit spawned after the end and disabled before its Start would
            // run StartUnit, and its full health, when ClearScene enables it to die.
            agent.isStopped = true;
            isStopped = true;
        }

        /// <summary>
        /// Смерть, поиск целей, движение и удары
        /// </summary>
        private void FixedUpdate()
        {
            if (health <= 0)
            {
                // A building's fall ends the battle; it stays for the next one.
                if (!iAmBuilding && !isDead)
                {
                    isDead = true;
                    agent.isStopped = true;
                    Destroy(gameObject, timeDead);
                }
                return;
            }

            checkTimer -= Time.fixedDeltaTime;
            if (checkTimer <= 0)
            {
                checkTimer = 0.5f;
                targetFinde.CheckEnemyTarget();
                // Its own collider lies in its own search zone; without this it is always the
                // nearest ally.
                targetFinde.allyTarget.Remove(this);
                targetFinde.CheckAllyTarget();
            }
            if (iAmBuilding || isStopped)
                return;

            if (!aITarget.CheckTarget())
                FindHitPoint();
            Fight();
        }

        /// <summary>
        /// Идти к цели и бить её в радиусе оружия
        /// </summary>
        private void Fight()
        {
            Vector3 curPosition = transform.position;
            Vector3 targetPosition = aITarget.targetTransform.position;
            // Distance on the ground plane, as BaseAttackPoint measures it.
            targetPosition.y = curPosition.y;
            strikeTimer -= Time.fixedDeltaTime;
            if (Vector3.Distance(curPosition, targetPosition) > curWeapon.weaponCharacteristics.attackRange)
            {
                agent.isStopped = false;
                agent.SetDestination(targetPosition);
                return;
            }
            agent.isStopped = true;
            transform.LookAt(targetPosition);
            if (strikeTimer <= 0)
            {
                // attackSpeed is the time between strikes; a factor of 2 halves it.
                strikeTimer = curWeapon.weaponCharacteristics.attackSpeed / attackSpeedFactor;
                Strike();
            }
        }

        /// <summary>
        /// Найти точку попадания базы противника
        /// </summary>
        private void FindHitPoint()
        {
            // Until the enemy base has hit points of this weapon's type (not built yet), the
            // building itself is struck.
            Transform newTarget = globalTarget;
            BaseComponents curComponents = targetBase.baseComponents;
            if (curComponents != null)
            {
                bool isMelee = curWeapon.weaponCharacteristics.attackType == AttackType.melee;
                List<BaseHitPoint> curPoints = isMelee ? curComponents.hitPointsMelee : curComponents.hitPointsRange;
                // The average holds the fewest attackers plus one; the first point with that many
                // is taken, or the first point while the average is not yet updated.
                int curFewest = isMelee ? curComponents.averageAttackingM : curComponents.averageAttackingR;
                BaseHitPoint newPoint = null;
                for (int i = 0; i < curPoints.Count && newPoint == null; i++)
                {
                    if (curPoints[i].attackingUnits.Count + 1 <= curFewest)
                        newPoint = curPoints[i];
                }
                if (newPoint == null && curPoints.Count > 0)
                    newPoint = curPoints[0];
                if (newPoint != null)
                {
                    newPoint.attackingUnits.Add(this);
                    newTarget = newPoint.transform;
                }
            }
            aITarget.FixedTarget(newTarget);
        }

        /// <summary>
        /// Нанести удар (как BaseAttackPoint.Damage)
        /// </summary>
        private void Strike()
        {
            Unit curTarget = aITarget.targetUnit;
            float curDamage = curWeapon.weaponCharacteristics.attack - curTarget.armor;
            // A value from 0 to 99 must exceed dodgeMelee: dodge 30 lets 69 of 100 strikes land.
            int curChance = Random.Range(0, 100);
            // An AI side is scaled as its towers are: bonusAI -0.1 is ten percent weaker.
            if (myBase.aI)
                curDamage *= (1 + myBase.bonusAI);
            if (curDamage > 0 && curChance > curTarget.dodgeMelee)
            {
                curTarget.health -= curDamage;
                // The player's unit types learn from the damage they deal.
                if (!myBase.aI)
                    myBase.totalExperienceUnits[numberUnitType] += curDamage;
                if (curTarget.effectBlood != null)
                {
                    Vector3 newPosition = aITarget.targetTransform.position + (-transform.forward * 0.75f);
                    newPosition.y += 1.5f;
                    GameObject newBlood = Instantiate(curTarget.effectBlood);
                    newBlood.transform.position = newPosition;
                    newBlood.SetActive(true);
                    Destroy(newBlood, 1f);
                }
                if (curTarget.health <= 0)
                    myBase.gold += curTarget.myReward;
            }
        }
    }
}
