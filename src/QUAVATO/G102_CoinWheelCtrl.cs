/*
 * Moves a coin wheel object in a straight line, one fixed-update step at a time, while coin
 * symbols on it are shown. It pulls the object back to its starting place on request.
 * OpenCoinSymbol shows a symbol and starts the movement coroutine once. Other code sets
 * m_bBreakAndBound to make the coroutine tween the object home, after which the coroutine ends
 * itself.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    public class G102_CoinWheelCtrl : MonoBehaviour
    {
        [NonSerialized]
        public bool m_bCoinWheelRotating;
        [NonSerialized]
        public bool m_bBreakAndBound;
        [NonSerialized]
        public bool m_bCoinWheelStopp;

        [SerializeField]
        private Vector3 m_CoinDirectVector;
        [SerializeField]
        private G102_CoinFlyCtrl[] m_CoinTform;

        [SerializeField]
        private float m_fCoinPosY = 792;

        private Vector3 m_ThisLocalPosition;
        private Vector3 m_CoinOriginWheelPos;

        private float m_CoinRotationSpeed;
        private WaitForFixedUpdate m_WaitForFixedUpdate = new WaitForFixedUpdate();

        /// <summary>
        /// The starting local position is the place the m_bBreakAndBound tween returns to.
        /// </summary>
        private void Start()
        {
            m_CoinOriginWheelPos = transform.localPosition;
        }

        public void OpenCoinSymbol(UGUI_WheelBlockControllerEx _info, int _coinSymbolIndex)
        {
            m_ThisLocalPosition = transform.localPosition;
            m_ThisLocalPosition.y = m_fCoinPosY;
            // Speed per second times the fixed step gives distance per step; e.g. 600 × 0.02 = 12
            // units along m_CoinDirectVector.
            m_CoinRotationSpeed = _info.WheelRotateInfoList[0].WheelRotateSpeed * Time.fixedDeltaTime;
            m_CoinTform[_coinSymbolIndex].gameObject.SetActive(true);
            if (!m_bCoinWheelRotating)
            {
                m_bCoinWheelRotating = true;
                StartCoroutine(CoinWheelRotation());
            }
        }

        private IEnumerator CoinWheelRotation()
        {
            while (m_bCoinWheelRotating)
            {
                if (m_bCoinWheelStopp)
                {
                    m_bCoinWheelStopp = false;
                    break;
                }

                // The return tween lasts 0.12 s. The loop keeps running meanwhile and ends on the
                // step after the tween's completion sets m_bCoinWheelStopp.
                if (m_bBreakAndBound)
                {
                    m_bBreakAndBound = false;
                    Vector3 _Distance = m_ThisLocalPosition - m_CoinOriginWheelPos;
                    DOVirtual.Float(1f, 0f, 0.12f, (value) =>
                    {
                        m_ThisLocalPosition.x = m_CoinOriginWheelPos.x + (_Distance.x * value);
                        m_ThisLocalPosition.y = m_CoinOriginWheelPos.y + (_Distance.y * value);
                        transform.localPosition = m_ThisLocalPosition;
                    }).OnComplete(() =>
                    {
                        m_bCoinWheelStopp = true;
                    });
                }
                else
                {
                    RotationMove();
                }
                yield return m_WaitForFixedUpdate;
            }
        }

        private void RotationMove()
        {
            m_ThisLocalPosition.x = m_ThisLocalPosition.x + (m_CoinDirectVector.x * m_CoinRotationSpeed);
            m_ThisLocalPosition.y = m_ThisLocalPosition.y + (m_CoinDirectVector.y * m_CoinRotationSpeed);
            transform.localPosition = m_ThisLocalPosition;
        }

        public void CloseCoinSymbol(int _animaIndex)
        {
            m_CoinTform[_animaIndex].gameObject.SetActive(false);
        }
    }
}
