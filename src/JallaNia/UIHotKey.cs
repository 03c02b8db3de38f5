/*
 * Lets a keyboard key, optionally held together with a second key, press a UI graphic as if it
 * were clicked. Awake takes the root canvas camera and the graphic's starting color, and disables
 * the component if either the camera or the graphic is missing. On key down, Update raycasts the
 * UI at the graphic's screen position. Only if the graphic is the topmost hit does it flash the
 * press color and invoke m_PressEvent. Key up invokes m_KeyUpEvent whether or not the press was
 * accepted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace JallaNia
{
    public class UIHotKey : MonoBehaviour
    {
        [SerializeField]
        private KeyCode m_Key;//按鈕

        [SerializeField]
        private KeyCode m_CombineKey;//組合按鍵

        private Camera m_UICamera;

        [SerializeField]
        private Color m_PressColor = ColorBlock.defaultColorBlock.pressedColor;

        [SerializeField]
        private Graphic m_TargetGraphic;

        /// <summary>
        /// Captured from the graphic in Awake and restored at the end of each flash.
        /// </summary>
        private Color m_NormalColor = Color.white;

        [SerializeField]
        private float m_FadeDuration = 0.1f;

        public UnityEvent m_PressEvent;//按下按鈕發生

        public UnityEvent m_KeyUpEvent;//按鈕放開發生

        private void Awake()
        {
            
            var findCanvas = GetComponentInParent<Canvas>();
            if (findCanvas != null)
                m_UICamera = findCanvas.rootCanvas.worldCamera;        
            
            if (m_UICamera == null)
            {
                Debug.LogError(GetType().Name +" UICamera is null!!");
                // A disabled component gets no Update, so the hotkey stays inert.
                enabled = false;
                return;
            }

            if (m_TargetGraphic == null)
            {
                Debug.LogError(GetType().Name + " Graphic is null!!");
                enabled = false;
                return;
            }

            m_NormalColor = m_TargetGraphic.color;
        }

        // Update is called once per frame
        void Update()
        {
            // KeyCode.None means no modifier key is required.
            var isPressCombine = m_CombineKey == KeyCode.None ? true:Input.GetKey(m_CombineKey);
            if (isPressCombine && Input.GetKeyDown(m_Key))
            {
                RayCastHit();
            }

            if (Input.GetKeyUp(m_Key))
            {
                TriggerPointerEventUp();
            }
        }

        //射線偵測
        private void RayCastHit()
        {
            var g = m_TargetGraphic.gameObject;

            //GameObject是螢幕座標值的世界座標
            var screenPosition = RectTransformUtility.WorldToScreenPoint(m_UICamera,g.transform.position);
            //將螢幕位置轉換成點選位置（推測）
            //提供事件系統的資料，如按下或拖曳等屬性會有動作，但我們這裡沒有使用到實體
            var pointerData = new PointerEventData(null);
            pointerData.position = screenPosition;
            //射線偵測
            List<RaycastResult> list = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerData, list);
            //偵測到目標GameObject時
            if (list.Count > 0)
            {
                // Only the topmost result counts, so anything drawn over the graphic blocks the
                // hotkey.
                if (list[0].gameObject == g)
                    TriggerEvent();
            }
        }

        /// <summary>
        /// Virtual so that subclasses can change a press; a fade of zero or less skips the flash
        /// but still invokes the event.
        /// </summary>
        public virtual void TriggerEvent() {

            //切換按下顏色
            if (m_FadeDuration > 0f)
            {
                StartCoroutine(TriggerPressColor());//切換按下顏色
            }

            //按下按鈕發生
            if (m_PressEvent != null)
            {
                m_PressEvent.Invoke();
            }
        }

        // 切換材質顏色【按下】
        private IEnumerator TriggerPressColor(){

            m_TargetGraphic.color = m_PressColor;

            // A new press during the wait starts a second flash; each flash restores m_NormalColor
            // when it ends.
            yield return new WaitForSeconds(m_FadeDuration);

            m_TargetGraphic.color = m_NormalColor;
        }

        //按鍵放開
        private void TriggerPointerEventUp()
        {
            //放開按鈕發生
            if (m_KeyUpEvent != null)
            {
                m_KeyUpEvent.Invoke();
            }
        }
    }
}
