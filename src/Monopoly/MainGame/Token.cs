/*
 * Moves a board token between the space transforms handed to InitToken, which must be called
 * before any move. SetTokenPos snaps the token instantly. GoForward and GoBackward update the
 * index at once, then animate one step in MoveOneStep while a child object hops along an animation
 * curve. Only one step coroutine runs at a time, because each new move or snap stops the previous
 * one. Indices wrap around the board through GetIndexNormalized.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Monopoly.MainGame
{
    public class Token : MonoBehaviour
    {
        [Header("要做跳躍的棋子本身")]
        public GameObject m_JumpGO;
        [Header("棋子移動的時間間隔")]
        public float m_fMoveTime = 0.25f;
        [Header("棋子往上跳動的高度")]
        public float m_JumpHeight = 30f;
        [Header("棋子移動的 Animation Curve")]
        public AnimationCurve m_AnimationCurve;
        [Header("棋子發光動畫")]
        public Animator m_GlowAnimator;

        /// <summary>
        /// Elapsed time of the running step; reset at the start of every MoveOneStep.
        /// </summary>
        float m_fAccTime;
        /// <summary>
        /// Stays -1 until InitToken or SetTokenPos sets it.
        /// </summary>
        int m_iCurrentIdx = -1;
        /// <summary>棋子所在的位置Index</summary>
        public int currentIdx { get { return m_iCurrentIdx; } }

        /// <summary>
        /// The jump child's rest position, captured in Awake; every step starts and ends the hop
        /// here.
        /// </summary>
        Vector3 m_oriJumpPos = Vector3.zero;

        /// <summary>地圖上的棋子位置</summary>
        List<Transform> m_SpaceLocationList;    // 棋子跳躍的位置

        /// <summary>
        /// Kept so a new move or a snap can stop a step that is still running.
        /// </summary>
        Coroutine m_MovingCoroutine;

        #region Base LifeCycle functions
        void Awake()
        {
            m_fAccTime = 0;
            m_oriJumpPos = m_JumpGO.transform.localPosition;
        }
        #endregion Base LifeCycle functions

        #region Pos handling
        public Vector3 GetTokenPosition()
        {
            return transform.localPosition;
        }

        /// <summary>
        /// 初始化方塊，並設定初始Index
        /// </summary>
        /// <param name="_SpaceLocationList">地圖上的棋子位置</param>
        /// <param name="_posIdx">棋子所在的位置Index</param>
        public void InitToken(List<Transform> _SpaceLocationList, int _posIdx)
        {
            // The list is stored by reference, so later changes to it affect moves.
            m_SpaceLocationList = _SpaceLocationList;

            SetTokenPos(_posIdx);
        }

        /// <summary>
        /// 一次性改變Index
        /// </summary>
        /// <param name="_posIdx">棋子所在的位置Index</param>
        public void SetTokenPos(int _posIdx)
        {
            // Stops a running step so it cannot overwrite the snapped position on its next frame.
            if (m_MovingCoroutine != null)
                StopCoroutine(m_MovingCoroutine);

            m_iCurrentIdx = _posIdx;

            Vector3 _toLocation = m_SpaceLocationList[_posIdx].localPosition;
            transform.localPosition = _toLocation;
            m_JumpGO.transform.localPosition = m_oriJumpPos;

            // Indices above 10 mirror the token on X; index 11 is flipped, index 10 is not.
            if (m_iCurrentIdx > 10)
                transform.localScale = new Vector3(-1, 1, 1);
            else
                transform.localScale = new Vector3(1, 1, 1);
        }

        public void SetGlowActive(bool _isActive)
        {
            if (m_GlowAnimator != null)
            {
                m_GlowAnimator.SetBool("isFlash", _isActive);
            }
        }

        /// <summary>
        /// 前進一格
        /// </summary>
        public void GoForward()
        {
            if (m_SpaceLocationList == null || m_SpaceLocationList.Count == 0)
            {
                Debug.LogError("[Monopoly] You can not move token before initialling it.");
                return;
            }

            // --- Set Idx Position ---
            int _fromIdx = m_iCurrentIdx;
            // Wraps past the end; with 20 spaces, index 19 goes to 0.
            int _toIdx = GetIndexNormalized(m_iCurrentIdx + 1);

            m_iCurrentIdx = _toIdx;
            if (m_iCurrentIdx > 10)
                transform.localScale = new Vector3(-1, 1, 1);
            else
                transform.localScale = new Vector3(1, 1, 1);

            // --- Set Physical Position ---
            Vector3 _from = m_SpaceLocationList[_fromIdx].localPosition;
            Vector3 _to = m_SpaceLocationList[_toIdx].localPosition;

            // A step cut short here does not continue from where it stopped; the new step starts
            // at the stored location of _fromIdx.
            if (m_MovingCoroutine != null)
                StopCoroutine(m_MovingCoroutine);

            m_MovingCoroutine = StartCoroutine(MoveOneStep(_from, _to));
        }

        /// <summary>
        /// 後退一格
        /// </summary>
        public void GoBackward()
        {
            if (m_SpaceLocationList == null || m_SpaceLocationList.Count == 0)
            {
                Debug.LogError("[Monopoly] You can not move token before initialling it.");
                return;
            }

            // --- Set Idx Position ---
            int _from = m_iCurrentIdx;
            int _to = GetIndexNormalized(m_iCurrentIdx - 1);

            m_iCurrentIdx = _to;
            if (m_iCurrentIdx > 10)
                transform.localScale = new Vector3(-1, 1, 1);
            else
                transform.localScale = new Vector3(1, 1, 1);

            // --- Set Physical Position ---
            Vector3 _fromLocation = m_SpaceLocationList[_from].localPosition;
            Vector3 _toLocation = m_SpaceLocationList[_to].localPosition;

            if (m_MovingCoroutine != null)
                StopCoroutine(m_MovingCoroutine);

            m_MovingCoroutine = StartCoroutine(MoveOneStep(_fromLocation, _toLocation));
        }

        /// <summary>
        /// 把Index正規化為可以正確連接兩個方塊的Index
        /// </summary>
        public int GetIndexNormalized(int _idx)
        {
            // With 20 spaces: -1 gives (20 - 1) % 20 = 19, -20 gives 20 % 20 = 0, and -21 gives
            // 19.
            if (_idx >= 0)
                return _idx % m_SpaceLocationList.Count;

            // 如果是負數的話
            return (m_SpaceLocationList.Count - Mathf.Abs(_idx) % m_SpaceLocationList.Count) % m_SpaceLocationList.Count;
        }
        #endregion Pos handling

        #region Getter function
        /// <summary>
        /// Returns the highest depth among active child UISprites, or -1 if there are none.
        /// </summary>
        public int GetUpperLayer()
        {
            int _layer = -1;
            UISprite[] _spriteList = GetComponentsInChildren<UISprite>();
            for (int _i = 0; _i < _spriteList.Length; _i++)
            {
                if(_spriteList[_i].depth > _layer)               
                    _layer = _spriteList[_i].depth;
            }

            return _layer;
        }
        #endregion Getter function

        #region IEnuerator (Movement handling)
        /// <summary>
        /// 讓棋子移動一個格子的方法
        /// </summary>
        /// <param name="_from">移動的起點格子位置</param>
        /// <param name="_to">移動的終點格子位置</param>
        private IEnumerator MoveOneStep(Vector3 _from, Vector3 _to)
        {
            m_fAccTime = 0;

            // 跳的位置point
            Vector3 _JumpGoPosFrom = m_oriJumpPos;
            // A curve value of 1 lifts the child m_JumpHeight above rest; with the default 30, a
            // value of 0.5 lifts it 15.
            Vector3 _JumpGoPosTo = _JumpGoPosFrom + new Vector3(0, m_JumpHeight, 0);

            // 依照時間累計的變化率，对觀察起點和目標終點进行局部插值，以显示前进一格的动画
            while (m_fAccTime < m_fMoveTime)
            {
                // Waits before the first update, so the token first moves one frame after the step
                // starts.
                yield return new WaitForEndOfFrame();

                m_fAccTime += Time.deltaTime;

                // 整體位置移動
                Vector3 _targetMovePos = Vector3.Lerp(_from, _to, m_fAccTime / m_fMoveTime);

                // 跳躍往上
                float _curveT = m_AnimationCurve.Evaluate(m_fAccTime / m_fMoveTime);
                Vector3 _targetJumpPos = Vector3.Lerp(_JumpGoPosFrom, _JumpGoPosTo, _curveT);

                transform.localPosition = _targetMovePos;
                m_JumpGO.transform.localPosition = _targetJumpPos;
            }

            // 最後手動設立位置
            transform.localPosition = _to;
            m_JumpGO.transform.localPosition = _JumpGoPosFrom;
        }
        #endregion IEnuerator (Movement handling)
    }
}
