/*
 * Makes a moving overlay follow the special symbols of one wheel while it spins. Symbol changes
 * place the overlay on the first special symbol, with symbol 5 using the free-game object and any
 * other the main-game object. Each rotation step moves the visible overlays down by the wheel
 * speed, and below m_DeadLineY a coroutine hides the overlay 0.1 s later. A break-and-bound tween
 * makes it track the symbol, and the stop places it and schedules the hide. One m_HideCoroutine
 * handle and the moving flag are shared by both overlays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QUAVATO.SlotGameEx;
using System;
using DG.Tweening;

namespace QUAVATO
{
    public class G95_TraceCtrl : MonoBehaviour
    {
        #region reference

        [SerializeField]
        private G95_WheelEx m_TargetWheel;

        /// <summary>
        /// Local y under which a falling overlay is scheduled for hiding.
        /// </summary>
        [SerializeField]
        private float m_DeadLineY = 500f;

        [SerializeField]
        private GameObject m_MGFeatureMovingObj;

        [SerializeField]
        private GameObject m_FGFeatureMovingObj;

        #endregion

        #region data

        private readonly Vector3 m_OneScale = Vector3.one;
        private readonly WaitForSeconds m_WaitForEffectStopped = new WaitForSeconds(0.1f);

        /// <summary>
        /// True from the moment a special symbol appears until a hide coroutine completes; exposed
        /// through CheckFeatureSymMoving.
        /// </summary>
        private bool m_HaveFeatureSymMoving = false;
        private Coroutine m_HideCoroutine;

        #endregion

        #region property

        public bool CheckFeatureSymMoving
        {
            get
            {
                return m_HaveFeatureSymMoving;
            }
        }

        #endregion

        #region const

        private const string c_TraceTweenKey = "G95TraceTweenKey";

        #endregion

        #region mono function

        private void Awake()
        {
            m_TargetWheel.Event_SymbolChanged += OnWheelChangeSymbol;
            m_TargetWheel.Event_WheelStopped += OnWheelStopped;
            m_TargetWheel.Event_RotationMove += OnRotateMove;
            m_TargetWheel.Event_WheelBreakAndBound += OnBreakAndBound;
        }

        private void OnDestroy()
        {
            StopAllCoroutines();

            m_HideCoroutine = null;

            m_TargetWheel.Event_SymbolChanged -= OnWheelChangeSymbol;
            m_TargetWheel.Event_WheelStopped -= OnWheelStopped;
            m_TargetWheel.Event_RotationMove -= OnRotateMove;
            m_TargetWheel.Event_WheelBreakAndBound -= OnBreakAndBound;
        }

        #endregion

        #region private function

        private GameObject CheckFeatureObj(int SymID)
        {
            // Symbol 5 uses the free-game overlay; every other special symbol ID uses the
            // main-game overlay.
            if (SymID == 5)
            {
                return m_FGFeatureMovingObj;
            }
            else
            {
                return m_MGFeatureMovingObj;
            }
        }

        private IEnumerator DoWaitForStoppedAndHide(GameObject Obj)
        {
            yield return m_WaitForEffectStopped;
            Obj.gameObject.SetActive(false);

            // 重複使用到此功能，須將這個字條設為false，讓下次使用可以進來。
            m_HaveFeatureSymMoving = false;
            m_HideCoroutine = null;
        }

        #endregion

        #region private event

        private void OnWheelChangeSymbol(int WheelIndex, UGUI_SymbolEx[] SymbolAry)
        {
            for (int i = 0; i < SymbolAry.Length; i++)
            {
                if (SymbolAry[i].m_SymbolInfo.Type == SymbolType.Special)
                {
                    // 特殊圖示出現時
                    if (m_HideCoroutine != null)
                    {
                        StopCoroutine(m_HideCoroutine);
                        m_HideCoroutine = null;
                    }

                    GameObject FeatureMovingObj = CheckFeatureObj(SymbolAry[i].m_SymbolInfo.SymbolID);
                    // An overlay already shown more than 200 units from the new symbol is switched
                    // off before being switched on again, so its components are disabled and
                    // re-enabled; within 200 units it is only moved.
                    if (FeatureMovingObj.activeSelf &&
                        Vector3.Distance(FeatureMovingObj.transform.position, SymbolAry[i].transform.position) > 200)
                    {
                        FeatureMovingObj.gameObject.SetActive(false);
                    }

                    FeatureMovingObj.gameObject.SetActive(true);
                    FeatureMovingObj.transform.position = SymbolAry[i].transform.position;

                    // 標記特殊圖示移動中
                    m_HaveFeatureSymMoving = true;

                    break;
                }
            }
        }

        private void OnRotateMove(float Speed)
        {
            if (m_FGFeatureMovingObj.gameObject.activeSelf)
            {
                // Moves down by the reported speed each rotation step: at local y 520 with speed
                // 30 it reaches 490, under the default 500 dead line, so hiding starts.
                m_FGFeatureMovingObj.transform.localPosition += new Vector3(0, -Speed);

                // 當圖示物件死線小於一定程度時，不重現
                if (m_FGFeatureMovingObj.transform.localPosition.y < m_DeadLineY && m_HideCoroutine == null)
                {
                    // After crossing the dead line, this starts a hide coroutine only when none
                    // is already pending, so every running one stays tracked by the handle.
                    m_HideCoroutine = StartCoroutine(DoWaitForStoppedAndHide(m_FGFeatureMovingObj));
                }
            }

            if (m_MGFeatureMovingObj.gameObject.activeSelf)
            {
                m_MGFeatureMovingObj.transform.localPosition += new Vector3(0, -Speed);

                // 當圖示物件死線小於一定程度時，不重現
                if (m_MGFeatureMovingObj.transform.localPosition.y < m_DeadLineY && m_HideCoroutine == null)
                {
                    // Because both overlays share one handle, a hide already pending for one
                    // overlay keeps this one from scheduling its own until that coroutine
                    // finishes.
                    m_HideCoroutine = StartCoroutine(DoWaitForStoppedAndHide(m_MGFeatureMovingObj));
                }
            }
        }

        private void OnBreakAndBound(int WheelIndex, UGUI_SymbolEx[] SymbolAry)
        {
            for (int i = 0; i < SymbolAry.Length; i++)
            {
                if (SymbolAry[i].m_SymbolInfo.Type == SymbolType.Special)
                {
                    GameObject target = CheckFeatureObj(SymbolAry[i].m_SymbolInfo.SymbolID);
                    // The tween value is ignored; each update copies the symbol's position during
                    // the bounce. The loop breaks right after, so the captured i keeps the found
                    // index for the tween's life.
                    DOVirtual.Float(0, 1, m_TargetWheel.NowRotateInfo.BreakAndBoundTime, (value) =>
                    {
                        target.transform.position = SymbolAry[i].transform.position;
                    })
                    .SetEase(Ease.OutCubic)
                    .SetId(c_TraceTweenKey);

                    break;
                }
            }
        }

        private void OnWheelStopped(int WheelIndex, UGUI_SymbolEx[] SymbolAry)
        {
            for (int i = 0; i < SymbolAry.Length; i++)
            {
                if (SymbolAry[i].m_SymbolInfo.Type == SymbolType.Special)
                {
                    // The trace tween is killed before placing the overlay so a late update cannot
                    // move it off the stopped symbol.
                    if (DOTween.IsTweening(c_TraceTweenKey))
                    {
                        DOTween.Kill(c_TraceTweenKey);
                    }
                    GameObject featureObj = CheckFeatureObj(SymbolAry[i].m_SymbolInfo.SymbolID);
                    featureObj.transform.position = SymbolAry[i].transform.position;
                    // A pending hide is restarted so the 0.1 s wait counts from the stop.
                    if (m_HideCoroutine != null)
                    {
                        StopCoroutine(m_HideCoroutine);
                    }
                    m_HideCoroutine = StartCoroutine(DoWaitForStoppedAndHide(featureObj));

                    break;
                }
            }
        }

        #endregion
    }
}
