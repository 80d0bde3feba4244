using UnityEngine;
using UnityEngine.InputSystem;

namespace CymeRo.Controller
{
    /// <summary>
    /// The battle camera: the mouse turns it and the scroll moves it along its view, at the user's
    /// settings, except while the pointer is over a panel.
    /// </summary>
    [AddComponentMenu("Strategy Kit/Controller/Camera Controller")]
    public class CameraController : MonoBehaviour
    {
        [HideInInspector]
        public bool enteringUI;

        private GameManager gameManager;

        private void Awake()
        {
            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        }

        /// <summary>
        /// Поворот и приближение камеры мышью
        /// </summary>
        private void Update()
        {
            if (enteringUI)
                return;

            Vector2 curDelta = Mouse.current.delta.ReadValue();
            Vector2 curScroll = Mouse.current.scroll.ReadValue();
            Vector2 curSensitivity = gameManager.thisUser.GetCameraSensitivity();

            // Moving the mouse right turns the view right, moving it up tilts the view up.
            Vector3 newRotation = transform.eulerAngles;
            newRotation.y += curDelta.x * curSensitivity.x;
            newRotation.x -= curDelta.y * curSensitivity.y;
            transform.rotation = Quaternion.Euler(newRotation);

            transform.position += transform.forward * (curScroll.y * gameManager.thisUser.GetCameraScroll());
        }
    }
}
