using UnityEngine;
using GameInput;

namespace AlbeVex
{
    public class InputControl : MonoBehaviour
    {
        private Camera m_cam;
        // Use this for initialization
        void Start()
        {
            // Cached once. It stays null if no camera is tagged MainCamera.
            m_cam = Camera.main;
        }

        // Update is called once per frame
        void Update()
        {
            float h = GameInputManager.GetAxis("MoveX");
            float v = GameInputManager.GetAxis("MoveY");

            Vector3 d = new Vector3(h, 0, v);
        }
    }
}
