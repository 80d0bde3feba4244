/*
 * Spins a display object around its vertical axis and swaps the unit model it shows. Free rotation
 * turns on in Start. SetDummy reconfigures the one dummy unit in place and then notifies
 * subscribers with it.
 */
using CymeRo.System;
using UnityEngine;

namespace CymeRo.UI
{
    [AddComponentMenu(itemName: "IPO N7 and guild Zalreria/UI/Rotate Render Object")]
    public class UIRotateRenderObject : MonoBehaviour
    {
        [Tooltip("Скорость свободного вращения")]
        public float freeSpeedRotation;
        [Tooltip("Юнит маникет")]
        public Unit unitDummy;

        public bool freeRotation;

        public delegate void ChangeDummy(Unit newUnit);
        public event ChangeDummy ChangeDummyEvent;

        private void Start()
        {
            // This overrides the inspector value, so rotation always starts enabled.
            freeRotation = true;
        }

        private void Update()
        {
            if (freeRotation)
            {
                Vector3 rotate = transform.rotation.eulerAngles;
                // freeSpeedRotation is in degrees per second. At 30, a 0.5 s frame adds 15
                // degrees.
                rotate.y = rotate.y + freeSpeedRotation * Time.deltaTime;
                transform.rotation = Quaternion.Euler(rotate);
            }
        }

        public void SetDummy (int numberRace, int numberUnitType)
        {
            unitDummy.numberUnitRace= numberRace;
            unitDummy.numberUnitType = numberUnitType;

            unitDummy.transform.gameObject.SetActive(true);
            unitDummy.SetupUnit();

            // Listeners are called only after SetupUnit, so they receive the dummy already
            // configured for the new race and type.
            ChangeDummyEvent?.Invoke(unitDummy);
        }
    }
}
