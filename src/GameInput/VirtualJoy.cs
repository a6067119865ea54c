/*
 * On-screen joystick that turns a held pointer's offset from the board center into axis values
 * written to GameInputManager.gameInput. A press records the pointer id and, outside Absolute
 * mode, moves the board under the press. Each FixedUpdate then reads that finger, or the mouse,
 * clamps the offset to the board radius, moves the knob and writes the axes. Release puts both
 * graphics back and writes zeros. Start skips all setup in KeyMouse mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameInput
{
    public class VirtualJoy : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
    {
        //axes use type
        public enum AxesType
        {
            Both,
            Horizontal,
            Vertical,
        }

        public AxesType axesUse;
        //joy type
        public enum ControlType
        {
            Absolute,
            Relative,
            Swipe
        }

        public ControlType controlType = ControlType.Swipe;

        //every axe's name
        public string axesNameX = "MoveX";
        public string axesNameY = "MoveY";

        //joy's max value, normal 1.0
        public float axesValueMax = 1.0f;

        public GameObject joyboard, joy;

        //joyboard drag at in screen pos
        bool m_isPress = false;
        //joyboard pos
        Vector3 m_center;
        //joyboard round range
        float m_joyBoardRound;
        bool m_useX;
        bool m_useY;
        /// <summary>
        /// -1 means no pointer holds the joystick; OnPointerUp only releases for the id stored
        /// here.
        /// </summary>
        int m_touchid = -1;


        void Start()
        {
            if (GameInputManager.gameInputType == GameInputManager.GameInputType.KeyMouse)
            {
                return;
            }

            m_center = joyboard.transform.position;
            // Raycasts are turned off on both images so they do not take pointer events
            // themselves.
            joyboard.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
            joy.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
            // The radius is half the board's width; a 200-wide board gives 100, and a 50-unit
            // offset then maps to 0.5 times axesValueMax.
            m_joyBoardRound = joyboard.GetComponent<RectTransform>().rect.width / 2;

            m_useX = true;
            m_useY = true;
            if (axesUse == AxesType.Horizontal)
            {
                m_useY = false;
            }
            if (axesUse == AxesType.Vertical)
            {
                m_useX = false;
            }
        }

        void FixedUpdate()
        {
            //滑动时执行
            if (m_isPress == true)
            {
                // 滑动时屏幕坐标转移到UGUI坐标下
                Vector3 currentTouch = m_center;
                // With touches and a tracked id, only the finger matching m_touchid is read; if
                // none matches, currentTouch stays at m_center and the offset is zero. Otherwise
                // the mouse position is used.
                if (Input.touchCount > 0 && m_touchid >= 0)
                {
                    for (int i = 0; i < Input.touchCount; i++)
                    {
                        if (Input.touches[i].fingerId == m_touchid)
                        {
                            Vector2 p = Input.touches[i].position;
                            currentTouch = new Vector3(p.x, p.y, 0);
                        }
                    }
                }
                else
                {
                    currentTouch = Input.mousePosition;
                }
                // 相对距离
                Vector3 valuePos = currentTouch - m_center;
                // 超出范围设置位置、设置中心点，以及把超出的补偿
                if (valuePos.magnitude > m_joyBoardRound)
                {
                    if (controlType == ControlType.Swipe)
                    {
                        // Swipe drags the board along: for an offset of 130 on radius 100, the
                        // 30-unit overshoot is added to the board's position to form the new
                        // center, and the offset is clamped to 100.
                        Vector3 po = valuePos - valuePos.normalized * m_joyBoardRound;
                        valuePos = valuePos.normalized * m_joyBoardRound;
                        m_center = joyboard.transform.position + po;
                        joyboard.transform.localPosition = transform.InverseTransformPoint(m_center);
                    }
                    else
                    {
                        // Absolute and Relative only clamp the offset, leaving the board where it
                        // is.
                        valuePos = valuePos.normalized * m_joyBoardRound;
                    }
                }
                // joy按钮的真实位置在anchor的位置上加偏移量(相对距离)
                joy.GetComponent<RectTransform>().anchoredPosition = new Vector2();
                // The knob's anchoredPosition is reset first, so adding the offset places it
                // relative to its anchor instead of adding up frame after frame.
                joy.transform.position = joy.transform.position + valuePos;

                UpdateValueToInputManager(valuePos);
            }
        }

        void UpdateValueToInputManager(Vector3 vp)
        {
            if (m_useX)
            {
                // Each axis is offset divided by radius times axesValueMax, so after clamping it
                // stays within plus or minus axesValueMax; a disabled axis is forced to 0.
                GameInputManager.gameInput.SetValue(axesNameX, axesValueMax * vp.x / m_joyBoardRound);
            }
            else
            {
                GameInputManager.gameInput.SetValue(axesNameX, 0);
            }

            if (m_useY)
            {
                GameInputManager.gameInput.SetValue(axesNameY, axesValueMax * vp.y / m_joyBoardRound);
            }
            else
            {
                GameInputManager.gameInput.SetValue(axesNameY, 0);
            }
        }

        //接口函数
        public void OnPointerClick(PointerEventData eventData)
        {

        }

        /// <summary>
        /// A second pointer is ignored while one already holds the joystick. Outside Absolute mode
        /// the center becomes the press position and the board is moved there in this transform's
        /// local space.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            // 获取摇杆背景坐标
            if (m_isPress)
                return;

            Debug.Log("press pos :" + eventData.pressPosition);

            if (controlType != ControlType.Absolute)
            {
                m_center = eventData.pressPosition;
                joyboard.transform.localPosition = transform.InverseTransformPoint(eventData.pressPosition);
            }
            m_isPress = true;
            m_touchid = eventData.pointerId;
            Debug.Log("press pos :" + eventData.pressPosition + "press id :" + m_touchid);

            Debug.Log("isdraging :" + eventData.dragging);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {

        }

        public void OnPointerExit(PointerEventData eventData)
        {

        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Only the pointer that started the press can end it; the board and knob return to
            // their anchors and both axes are set to zero.
            if (eventData.pointerId == m_touchid)
            {
                m_isPress = false;
                m_touchid = -1;

                // 回归初始位置
                RectTransform joyTra = joyboard.GetComponent<RectTransform>();
                joyTra.anchoredPosition = new Vector2();
                joy.GetComponent<RectTransform>().anchoredPosition = new Vector2();

                UpdateValueToInputManager(new Vector3());
            }
        }
    }
}
