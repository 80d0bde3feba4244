/*
 * Holds the serializable data that describes races and their unit types. A race pairs one base
 * entry with a list of unit entries, and the base is a UnitType itself. Each UnitType carries gold
 * and food prices, an order time, combat values, a weapon, ability levels and per-level base
 * prefabs. The weapon's characteristics hold its damage, its time between hits, its range and a
 * melee or ranged attack type. Display names are looked up by indexing per-language string arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using CymeRo.Ability;

namespace CymeRo.System
{
    #region Enums
    /// <summary>
    /// Характеристики юнита, которые меняют бонусы
    /// </summary>
    public enum TypeStats
    {
        health,
        attack,
        armor,
        dodgeMelee,
        priceGold,
        timePurchase,
        speedAttack,
        speedMove
    }

    /// <summary>
    /// Тип атаки: ближний или дальний бой (точки попаданий базы делятся так же)
    /// </summary>
    public enum AttackType
    {
        melee,
        range
    }
    #endregion

    #region Race data
    /// <summary>
    /// The global:: prefix is needed because inside namespace CymeRo.System the bare name System
    /// resolves to this namespace, not to the .NET one, so System.Serializable would not be found.
    /// </summary>
    [global::System.Serializable]
    public class UnitRace
    {
        [Tooltip("База расы")]
        public UnitType raceBace;
        [Tooltip("Типы юнитов расы")]
        public List<UnitType> unitTypes;
    }

    [global::System.Serializable]
    public class UnitType
    {
        [Tooltip("Имя юнита (0 - английский, 1 - русский)")]
        public string[] unitName;
        [Tooltip("Имя расы (0 - английский, 1 - русский)")]
        public string[] raceName;

        [Tooltip("Цена в золоте")]
        public int priceGold;
        [Tooltip("Цена в провианте")]
        public int priceFood;
        [Tooltip("Время заказа")]
        public float timePurchase;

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

        [Tooltip("Оружие")]
        public Weapon weapon;
        [Tooltip("Уровни способностей")]
        public List<Abilities> abilities;

        // Not in the data file: the scene sets one prefab per base level (1 to 3).
        [Tooltip("Префабы базы по уровням")]
        public List<GameObject> prefabsBases = new List<GameObject>();

        /// <summary>
        /// Получить имя юнита
        /// </summary>
        public string GetUnitName(int language)
        {
            // The language number is used directly as an array index, with no fallback. For
            // example, 2 on a two-name array throws IndexOutOfRangeException, as does any index on
            // an empty array.
            return unitName[language];
        }

        /// <summary>
        /// Получить имя расы
        /// </summary>
        public string GetRaceName(int language)
        {
            return raceName[language];
        }
    }

    [global::System.Serializable]
    public class Weapon
    {
        [Tooltip("Характеристики оружия")]
        public WeaponCharacteristics weaponCharacteristics;
    }

    [global::System.Serializable]
    public class WeaponCharacteristics
    {
        [Tooltip("Урон")]
        public float attack;
        [Tooltip("Время между ударами")]
        public float attackSpeed;
        [Tooltip("Дальность атаки")]
        public float attackRange;
        [Tooltip("Тип атаки")]
        public AttackType attackType;
    }
    #endregion
}
