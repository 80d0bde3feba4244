/*
 * Tells camera controllers whether the pointer is over this UI element, so they can tell UI clicks
 * from camera input. Each entry or exit writes the same flag to every controller in the list; an
 * empty list does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using CymeRo.Controller;
using UnityEngine.EventSystems;

namespace CymeRo.UI
{
    [AddComponentMenu(itemName: "IPO N7 and guild Zalreria/UI/Enter")]
    public class UIEnter : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// UIManager.StartManager fills this list at runtime, appending the first two scene
        /// cameras.
        /// </summary>
        [Tooltip("Контроллер камеры")]
        public List<CameraController> cameraControllers;

        public void OnPointerEnter(PointerEventData eventData)
        {
            for (int a = 0; a < cameraControllers.Count; a++)
            {
                cameraControllers[a].enteringUI = true;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            for (int a = 0; a < cameraControllers.Count; a++)
            {
                cameraControllers[a].enteringUI = false;
            }
        }

        /// <summary>
        /// Same reset as pointer exit, for callers that hide the element and have no pointer event
        /// to pass.
        /// </summary>
        public void OnExit()
        {
            for (int a = 0; a < cameraControllers.Count; a++)
            {
                cameraControllers[a].enteringUI = false;
            }
        }
    }
}
