/*
 * Drives one slot symbol's vertical motion under its parent by changing localPosition inside
 * fixed-update coroutines. HideDown speeds the symbol down to a point 800 units below the seat
 * that Reset captured, then marks it hidden. ResultDown drops it at a constant speed from where it
 * is back onto the seat. PrepareKillAndResultDown must run before DoKillAndResultDown: the first
 * moves the seat to a new position, and the second speeds the symbol down onto it. Each drop ends
 * with smoke, a small rebound, a snap onto the seat and, if the fall began at y 300 or above, a
 * shine effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;//for UnityEvent
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO {
    /// <summary> 水果拉霸遊戲Symbol比倍遊戲碰撞用 </summary>
    public class G57_CollisionSymbol : MonoBehaviour {
        /// <summary> 水果拉霸遊戲的特效 </summary>
        [SerializeField]
        private G57_SymbolEffects m_SymbolEffect;

        /// <summary> 本次是從上方掉落 </summary>
        private bool m_IsDonwOnTop = false;
        /// <summary> 是否是被隱藏起來的 </summary>
        private bool m_IsHidden = false;
        /// <summary> 是否已經掉落在格子中央 </summary>
        private bool m_IsOnSeat = false;

        /// <summary> 一般掉落速度 </summary>
        private const float c_DownSpeed = 10;
        /// <summary> 加速掉落速度 坐標少於一格的掉落速度 </summary>
        private const float c_MaxDownOneGridSpeed = -12;
        /// <summary> 加速掉落速度 坐標多於一格的掉落速度 </summary>
        private const float c_MaxDownTwoGridSpeed = -16;
        /// <summary> 加速掉落速度 結果掉落速度 </summary>
        private const float c_MaxResultSpeed = -24;
        /// <summary> 加速掉落速度 隱藏掉落速度 </summary>
        private const float c_MaxHideSpeed = -36;
        /// <summary> 反彈最大速度 </summary>
        private const float c_ReboundMax = 4.5f;
        /// <summary> 反彈係數 得到反彈高度的比值 h2 = CoR^2 * h1 </summary>
        private const float c_CoR = 0.18f;
        /// <summary>
        /// Extra vertical speed added each step on top of the fixed downward 10, so the value -24
        /// moves the symbol 34 units per fixed update.
        /// </summary>
        private float m_NormalSpeed = -c_DownSpeed;
        /// <summary>
        /// Height above the seat when the fall began; DoResultDown scales it by c_CoR squared to
        /// get the rebound height.
        /// </summary>
        private float m_DownHeight = 0;
        /// <summary>
        /// Time built up during an accelerating fall; each step adds speed in proportion to it, so
        /// the speed grows faster over time.
        /// </summary>
        private float m_TotalDeltaTime = 0;
        /// <summary> 初始的掉落位置 </summary>
        private Vector3 m_OriginPos = new Vector3();
        /// <summary> 隱藏時掉落至這位置(腳本生成位置) </summary>
        private Vector3 m_HidePos = new Vector3();
        /// <summary> SymbolGroup的底線位置(下落到這位置後結束下落動作) </summary>
        private Vector3 m_DeadLinePos = new Vector3();

        /// <summary>
        /// Handle that DontMove uses to stop the running fall.
        /// </summary>
        private Coroutine m_DownCoroutine;
        /// <summary>
        /// A single cached yield instruction, reused on every step so the loops do not allocate one
        /// per frame.
        /// </summary>
        private WaitForFixedUpdate m_WaitForFixedUpdate = new WaitForFixedUpdate();



        /// <summary> 是否已被隱藏 </summary>
        public bool IsHidden { get { return m_IsHidden; } }
        /// <summary>
        /// Becomes true only after DoResultDown snaps the symbol onto m_OriginPos, and
        /// DoKillAndResultDown reads it to skip symbols that have already landed.
        /// </summary>
        public bool IsOnSeat { get { return m_IsOnSeat; } }

        private void Awake() {
            Reset();
        }



        /// <summary>
        /// Takes the current local position as the seat, so the symbol must already be in its seat
        /// when this runs from Awake or from outside.
        /// </summary>
        public void Reset() {
            m_IsHidden = false;
            m_IsOnSeat = false;
            m_NormalSpeed = c_MaxResultSpeed;
            m_OriginPos = transform.localPosition;
            // Example: a seat at y 100 gives a hide point at y -700.
            m_HidePos = m_OriginPos - new Vector3(0, 800, 0);
            m_SymbolEffect.Reset();
        }

        /// <summary> 游戏开始时，将symbol隐藏 </summary>
        public void HideDown() {
            // Cleared here and set to true again only when DoHideDown reaches m_HidePos.
            m_IsHidden = false;
            // The hide fall starts from rest, and DoHideDown then speeds it up until it reaches
            // c_MaxHideSpeed.
            m_NormalSpeed = 0;
            m_DownCoroutine = StartCoroutine(DoHideDown());
        }
        /// <summary> 先把Symbol放到格子上方，开表后做的下落动作 </summary>
        public void ResultDown() {
            // Recorded before the fall so that DoResultDown plays the shine only for symbols that
            // started at or above y 300, such as those placed by ChangeSymbolToTop.
            m_IsDonwOnTop = transform.localPosition.y >= 300f;
            m_IsOnSeat = false;
            m_NormalSpeed = c_MaxResultSpeed;
            m_DownCoroutine = null;
            m_DownCoroutine = StartCoroutine(DoResultDown(c_MaxResultSpeed));
        }
        /// <summary> 被Kill前的准备 切换QUEX2出现的Symbol为被kill symbol </summary>
        public void PrepareKillAndResultDown(Vector3 NewPos) {
            m_IsDonwOnTop = transform.localPosition.y >= 300f;
            m_IsOnSeat = false;
            m_OriginPos = NewPos;
            m_NormalSpeed = 0;
            m_DownCoroutine = null;
        }
        /// <summary> 这个Symbol被Kill了，现在Redown出来,需要先叫用PrepareKillAndResultDown() </summary>
        /// <returns> 是否是需要Redown </returns>
        public bool DoKillAndResultDown() {
            if (m_IsOnSeat == false) {
                // Distance from the current position down to the new seat set by
                // PrepareKillAndResultDown.
                m_DownHeight = transform.localPosition.y - m_OriginPos.y;
                float SpeedA = c_MaxDownTwoGridSpeed;
                //高度少於1格
                if (m_DownHeight <= 400f) {
                    SpeedA = c_MaxDownOneGridSpeed;
                }
                //上方有其他轉輪的Symbol目前到這邊
                else if (m_DownHeight >= 440) {
                    // Heights from 400 to 440 keep the two-grid speed of -16. For example, 420
                    // gives -16, 300 gives -12 and 600 gives -24.
                    SpeedA = c_MaxResultSpeed;
                }
                m_DownCoroutine = StartCoroutine(DoResultDown(SpeedA, true));
                return true;
            }
            else {
                return false;
            }
        }



        /// <summary> 強制中止下落動畫 </summary>
        public void DontMove() {
            // Only the coroutine held in m_DownCoroutine is stopped, and the flags and position
            // stay as they were at that moment.
            if (m_DownCoroutine != null) {
                StopCoroutine(m_DownCoroutine);
            }
        }

        /// <summary> 在遊戲開始掉落 </summary>
        private IEnumerator DoHideDown() {
            m_TotalDeltaTime = 0;
            // Each step adds -36 times the time so far. With a 0.02 s step the speed goes 0,
            // -0.72, -2.16, -4.32 and so on, and it passes -36 within a few steps.
            while (m_NormalSpeed > c_MaxHideSpeed) {
                ChangeSymbolPos();
                m_TotalDeltaTime += Time.fixedDeltaTime;
                m_NormalSpeed += c_MaxHideSpeed * m_TotalDeltaTime;
                yield return m_WaitForFixedUpdate;
            }

            m_NormalSpeed = c_MaxHideSpeed;
            while (transform.localPosition.y > m_HidePos.y) {
                ChangeSymbolPos();
                yield return m_WaitForFixedUpdate;
            }
            // Snaps to the exact hide point because the last step can overshoot it.
            transform.localPosition = m_HidePos;
            m_IsHidden = true;
        }

        /// <summary> 得出結果 需要有額外加速掉落 其中maxSpeed是高度5時速度(設計者需求) </summary>
        private IEnumerator DoResultDown(float MaxSpeed, bool IsAcceleration = false) {
            if (IsAcceleration) {
                m_TotalDeltaTime = 0;
                m_NormalSpeed = 0;
                while (transform.localPosition.y > m_OriginPos.y) {
                    m_TotalDeltaTime += Time.fixedDeltaTime;
                    // Once the speed reaches MaxSpeed it stays there. Until then it grows by
                    // MaxSpeed times the elapsed time.
                    if (m_NormalSpeed <= MaxSpeed) { m_NormalSpeed = MaxSpeed; }
                    else {
                        m_NormalSpeed = m_NormalSpeed + MaxSpeed * m_TotalDeltaTime;
                    }
                    ChangeSymbolPos();
                    yield return m_WaitForFixedUpdate;
                }
            }
            else {
                m_DownHeight = transform.localPosition.y - m_OriginPos.y;
                m_NormalSpeed = MaxSpeed;
                while (transform.localPosition.y > m_OriginPos.y) {
                    ChangeSymbolPos();
                    yield return m_WaitForFixedUpdate;
                }
            }

            m_SymbolEffect.PlayCollisionSmoke();

            // c_CoR squared is 0.0324, so a fall of 600 gives a rebound of about 19.4 units. Falls
            // of about 31 units or less give a rebound of 1 or less, and the rebound is skipped.
            float ReboundHeight = Mathf.Pow(c_CoR, 2) * m_DownHeight;
            float ReboundSpeed = c_ReboundMax;

            if (ReboundHeight > 1) {
                float NewReboundY = transform.localPosition.y + ReboundHeight;

                while (transform.localPosition.y < NewReboundY) {
                    transform.localPosition += Vector3.up * ReboundSpeed;
                    // The rise slows by 0.4 each step, from 4.5 down to a floor of 0.9.
                    if (ReboundSpeed > 1) { ReboundSpeed -= 0.4f; }
                    yield return m_WaitForFixedUpdate;
                }

                m_NormalSpeed = MaxSpeed;
                while (transform.localPosition.y > m_OriginPos.y) {
                    transform.localPosition += Vector3.down * ReboundSpeed;
                    // On the way back down the speed grows by 0.6 each step until it reaches the
                    // 4.5 cap.
                    if (ReboundSpeed < c_ReboundMax) { ReboundSpeed += 0.6f; }
                    yield return m_WaitForFixedUpdate;
                }
            }

            // Snaps onto the seat to remove any overshoot left by the last step.
            transform.localPosition = m_OriginPos;
            m_IsOnSeat = true;

            if (m_IsDonwOnTop) {
                m_SymbolEffect.PlayShiny();
            }
        }

        /// <summary> 移动symbol位置 </summary>
        private void ChangeSymbolPos() {
            transform.localPosition += Vector3.down * c_DownSpeed
            + new Vector3(0, m_NormalSpeed, 0);
        }

        /// <summary> 把位置移动到上方 </summary>
        /// <param name="Index"> symbol列 </param>
        public void ChangeSymbolToTop(int Index) {
            // Index 0, 1 and 2 give y 700, 500 and 300, so the higher the index, the lower the
            // position. x and z are set to 0.
            transform.localPosition = new Vector3(0, 300 + 200 * (2 - Index));
        }

        /// <summary> 把位置移动到上方 </summary>
        /// <param name="Index"> symbol列 </param>
        public void ChangeSymbolToLowerTop(int Index) {
            // Index 0, 1 and 2 give y 300, 520 and 740, the reverse order of ChangeSymbolToTop.
            transform.localPosition = new Vector3(0, 300 + 220 * Index);
        }
    }
}
