/*
 * Flies a pooled coin along a curve to the bottom coin counter, then spawns a burst there and
 * hands itself back to the pool. Enabling the object starts the flight: OnEnable picks the path
 * from m_sMonsterType, so that field must be set before enabling, and any value other than
 * "Monster" or "Tegun" leaves the coin still. A "Monster" coin curves from where it sits, while a
 * "Tegun" coin first moves to a random spot near the attack controller's coin position, waits,
 * then curves.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G114_CoinFlyCtrl : MonoBehaviour
    {
        #region Variable
        [SerializeField] private Ease m_StartTweenType;
        [SerializeField] private Ease m_EndTweenType;
        [SerializeField] private LoopType m_LoopType;
        [SerializeField] private float m_FlySwingRange = 0.3f;
        [SerializeField] private float m_FlyDelay = 0.5f;
        [SerializeField] private float m_FlyMoveTime = 0.6f;

        /// <summary>
        /// Only a coin with this set raises the attack controller's finish flag on landing; the end
        /// handlers clear it so a reused pooled coin does not report again.
        /// </summary>
        [NonSerialized] public bool m_endCoin;
        [NonSerialized] public string m_sMonsterType = string.Empty;

        private const string c_MonsterTweenKey = "MonsterFlyEffect";
        private const string c_TegunTweenKey = "TegunFlyEffect";

        /// <summary>
        /// Refreshed on every enable and read only by the Tegun path.
        /// </summary>
        private Transform m_StartTargetPos;
        private Vector3 m_OriginPos;
        private Vector3 m_MidPoint;
        private Vector3 m_TargetPos;
        #endregion

        #region MonoBehaviour Callback
        private void Awake()
        {
            // Read once per instance, so the flight end point is fixed from the first Awake
            // onward.
            m_TargetPos = SlotGameEx.SlotGameDataEx.s_BottomCoinNumberPosV3;
        }

        private void OnEnable()
        {
            m_StartTargetPos = G114_GameManager.Instance.AttackActionCtrl.m_CoinPos;

            if (m_sMonsterType == "Monster")
            {
                ShowMonsterFlyStart();
            }
            else if (m_sMonsterType == "Tegun")
            {
                ShowTegunFlyStart();
            }
        }

        private void OnDestroy()
        {
            // The ids are shared string constants, so each kill reaches any tween tagged with that
            // id.
            DOTween.Kill(c_MonsterTweenKey);
            DOTween.Kill(c_TegunTweenKey);
        }
        #endregion

        #region Method
        // 怪獸金幣飛行開始
        private void ShowMonsterFlyStart()
        {
            m_OriginPos = transform.position;
            // With origin (100,200), target (0,0) and range 0.3, the offset is (30,60) and the
            // midpoint comes out at (160,200): the x offset is added twice and the y offset
            // cancels, so the curve bows sideways at the start height.
            Vector3 offsetPos = (m_OriginPos - m_TargetPos) * m_FlySwingRange;
            m_MidPoint = offsetPos + m_OriginPos + new Vector3(offsetPos.x, -offsetPos.y, 0);

            // The float runs 0 to 1 over m_FlyMoveTime and feeds each value to MonsterFlyEffect as
            // the curve parameter; the id lets OnDestroy kill it.
            DOVirtual.Float(0, 1, m_FlyMoveTime, MonsterFlyEffect)
                .OnComplete(ShowMonsterFlyEnd)
                .SetId(c_MonsterTweenKey);
        }

        // 怪獸金幣飛行移動
        private void MonsterFlyEffect(float t)
        {
            Vector3 curVecPos = SlotBaseFunc.SquareBezier(t, m_OriginPos, m_MidPoint, m_TargetPos);
            // z is forced to 0 whatever z the origin had.
            transform.position = new Vector3(curVecPos.x, curVecPos.y, 0);
        }

        // 怪獸金幣飛行結束
        private void ShowMonsterFlyEnd()
        {
            if (m_endCoin)
            {
                m_endCoin = false;
                G114_GameManager.Instance.AttackActionCtrl.m_bMonsterCoinShowFinish = true;
            }
            SlotAudioManager.Instance.PlayOnce("FG_WinScore");

            Transform bangClone = G114_GameManager.Instance.SymbolSpawnPool.Spawn(G114_GameManager.Instance.AttackActionCtrl.m_CoinBang,
                                                                G114_GameManager.Instance.AttackActionCtrl.m_SymbolAnimaRoot);
            bangClone.position = SlotGameEx.SlotGameDataEx.s_BottomCoinNumberPosV3;
            enabled = false;
            G114_GameManager.Instance.SymbolSpawnPool.Despawn(transform);
        }

        private void ShowTegunFlyStart()
        {
            // The integer Random.Range excludes its upper bound, so the x offset is -50 to 49 and
            // the y offset -20 to 19.
            int randomPosX = UnityEngine.Random.Range(-50, 50);
            int randomPosY = UnityEngine.Random.Range(-20, 20);
            Vector3 randomPos = new Vector3(m_StartTargetPos.position.x + randomPosX, m_StartTargetPos.position.y + randomPosY, transform.position.z);
            m_OriginPos = randomPos;
            Vector3 offsetPos = (m_OriginPos - m_TargetPos) * m_FlySwingRange;
            m_MidPoint = offsetPos + m_OriginPos + new Vector3(offsetPos.x, -offsetPos.y, 0);

            Sequence seq = DOTween.Sequence();
            seq.Append(transform.DOMove(randomPos, m_FlyMoveTime).SetEase(m_StartTweenType));
            // OnComplete is attached to the whole sequence, so the curved flight starts only after
            // both the move and the m_FlyDelay wait.
            seq.AppendInterval(m_FlyDelay).OnComplete(() =>
            {
                SlotAudioManager.Instance.PlayOnce("FG_Move");

                // The ease shapes the 0 to 1 value itself, so m_EndTweenType sets the speed
                // profile along the curve.
                DOVirtual.Float(0, 1, m_FlyMoveTime, TegunFlyEffect)
                .OnComplete(ShowTegunFlyEnd)
                .SetEase(m_EndTweenType)
                .SetId(c_TegunTweenKey);
            });
        }

        private void TegunFlyEffect(float t)
        {
            Vector3 curVecPos = SlotBaseFunc.SquareBezier(t, m_OriginPos, m_MidPoint, m_TargetPos);
            transform.position = new Vector3(curVecPos.x, curVecPos.y, 0);
        }

        private void ShowTegunFlyEnd()
        {
            if (m_endCoin)
            {
                m_endCoin = false;
                // This path sets the Tengu finish flag rather than the monster one.
                G114_GameManager.Instance.AttackActionCtrl.m_bTenguCoinShowFinish = true;
            }
            SlotAudioManager.Instance.PlayOnce("FG_WinScore");

            Transform bangClone = G114_GameManager.Instance.SymbolSpawnPool.Spawn(G114_GameManager.Instance.AttackActionCtrl.m_CoinBang,
                                                                G114_GameManager.Instance.AttackActionCtrl.m_SymbolAnimaRoot);
            bangClone.position = SlotGameEx.SlotGameDataEx.s_BottomCoinNumberPosV3;
            enabled = false;
            G114_GameManager.Instance.SymbolSpawnPool.Despawn(transform);
        }
        #endregion
    }
}
