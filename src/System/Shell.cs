using UnityEngine;

namespace CymeRo.System
{
    /// <summary>
    /// A tower's shell. It sits on the first child of the shell prefab and moves the prefab's root.
    /// </summary>
    [AddComponentMenu("Strategy Kit/System/Shell")]
    public class Shell : MonoBehaviour
    {
        [HideInInspector]
        public BaseAttackPoint attackPoint;
        [HideInInspector]
        public Unit target;

        [Tooltip("Скорость полёта")]
        public float speed = 30f;

        private Vector3 pointFlight;
        private bool isFlight;

        /// <summary>
        /// Запустить снаряд в точку
        /// </summary>
        public void StartShell(Vector3 newPointFlight)
        {
            pointFlight = newPointFlight;
            isFlight = true;
            transform.parent.LookAt(pointFlight);
        }

        /// <summary>
        /// Полёт снаряда
        /// </summary>
        private void FixedUpdate()
        {
            if (!isFlight)
                return;
            Transform curRoot = transform.parent;
            Vector3 curOffset = pointFlight - curRoot.position;
            float curStep = speed * Time.fixedDeltaTime;
            if (curOffset.magnitude > curStep)
            {
                curRoot.position += curOffset.normalized * curStep;
                return;
            }
            // On arrival the attack point rolls its hit; it may have been destroyed by an upgrade.
            isFlight = false;
            if (attackPoint != null)
                attackPoint.Damage();
            Destroy(curRoot.gameObject);
        }
    }
}
