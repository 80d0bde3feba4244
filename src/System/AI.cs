using System.Collections.Generic;
using UnityEngine;

namespace CymeRo.System
{
    /// <summary>
    /// Сложность ИИ
    /// </summary>
    public enum AIComplexity
    {
        easy,
        normal,
        hard
    }

    [global::System.Serializable]
    public class AIBehavior
    {
        [Tooltip("Сложность")]
        public AIComplexity aIComplexity;
        [Tooltip("Порядок покупки юнитов (номера юнитов)")]
        public List<int> procedurePurchasingUnits;
    }

    /// <summary>
    /// The unit's current target: an enemy unit, or a hit point of the enemy base (or the enemy
    /// building itself while its base has no hit points).
    /// </summary>
    [global::System.Serializable]
    public class AITarget
    {
        public enum TypeTarget
        {
            unit,
            baseHitPoint
        }

        [Tooltip("Цель")]
        public Transform targetTransform;
        [Tooltip("Тип цели")]
        public TypeTarget typeTarget;
        [HideInInspector]
        public Unit targetUnit;

        /// <summary>
        /// Зафиксировать цель
        /// </summary>
        public void FixedTarget(Transform newTargetTransform)
        {
            targetTransform = newTargetTransform;
            // A hit point's damage goes to the Unit of the base it belongs to.
            BaseHitPoint curHitPoint = newTargetTransform.GetComponent<BaseHitPoint>();
            if (curHitPoint != null)
                targetUnit = curHitPoint.GetComponentInParent<Base>().thisBase;
            else
                targetUnit = newTargetTransform.GetComponent<Unit>();
            typeTarget = targetUnit.iAmBuilding ? TypeTarget.baseHitPoint : TypeTarget.unit;
        }

        /// <summary>
        /// Есть ли живая цель (мёртвая отпускается)
        /// </summary>
        public bool CheckTarget()
        {
            // A destroyed transform (an old base look replaced by an upgrade) counts as no target.
            if (targetTransform != null && targetUnit.health <= 0)
            {
                targetTransform = null;
                targetUnit = null;
            }
            return targetTransform != null;
        }
    }
}
