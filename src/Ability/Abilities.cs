using System.Collections.Generic;
using UnityEngine;
using CymeRo.System;

namespace CymeRo.Ability
{
    /// <summary>
    /// One tier of a unit type's abilities: the player learns one of its one or two bonuses.
    /// </summary>
    [global::System.Serializable]
    public class Abilities
    {
        [Tooltip("Бонусы уровня (1 или 2 на выбор)")]
        public List<Ability_BonusStats> bonusStats;
    }

    [global::System.Serializable]
    public class Ability_BonusStats
    {
        // 0 means no ability; the user's ability slots store this index.
        [Tooltip("Номер способности (0 - нет)")]
        public int indexAbility;
        [Tooltip("Имя способности (0 - английский, 1 - русский)")]
        public string[] abilityName;
        [Tooltip("Бонус характеристики")]
        public Unit_Stats statBonus = new Unit_Stats();

        /// <summary>
        /// Получить имя способности
        /// </summary>
        public string GetAbilityName(int language)
        {
            return abilityName[language];
        }

        /// <summary>
        /// Получить размер бонуса, не больше значения
        /// </summary>
        public float GetBonusCount(float value)
        {
            // A bonus of 30 off a price of 20 takes 20, so price and time never go below 0.
            return Mathf.Min(statBonus.GetCountStat(), value);
        }
    }

    [global::System.Serializable]
    public class Unit_Stats
    {
        [Tooltip("Тип характеристики")]
        public TypeStats typeStat;
        [Tooltip("Значение")]
        public float countStat;

        /// <summary>
        /// Получить тип характеристики
        /// </summary>
        public TypeStats GetTypeStat()
        {
            return typeStat;
        }

        /// <summary>
        /// Получить значение характеристики
        /// </summary>
        public float GetCountStat()
        {
            return countStat;
        }
    }
}
