/*
 * Flies an effect from a banknote to a target along a curve driven by a DOTween float from 0 to 1,
 * then applies the reward. The add-pick path flies to the spin button position and adds
 * m_iAddPickValue. The double-win path flies above the coin number position and updates the pick
 * bonus. Both finish in BanknoteEnd, which shows the born effect at the target and, after half a
 * second, hides both effects and removes the banknote.
 */
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    public class G102_BanknoteFlyCtrl : MonoBehaviour
    {
        [SerializeField] private G102_BanknoteCtrl m_BanknoteCtrl;
        [SerializeField] private Transform m_MoveEffect;
        [SerializeField] private Transform m_BornEffect;
        [SerializeField] private float m_FlySwingRange = 0.8f;
        [SerializeField] private float m_FlyMoveTime = 0.5f;

        /// <summary>
        /// Set by G102_BanknoteCtrl.ShowAddPickAnima before the add-pick flight starts.
        /// </summary>
        [System.NonSerialized] public int m_iAddPickValue;

        private int m_iTipsHight;

        /// <summary>
        /// All fly tweens share this id; each tween also targets its own banknote, so destroying
        /// a banknote kills only that banknote's tweens.
        /// </summary>
        private const string c_TweenKey = "FlyEffect";

        private Vector3 m_OriginPos;
        private Vector3 m_MidPoint;
        private Vector3 m_TargetPos;

        private void OnDestroy()
        {
            // Kills tweens targeting this component, including any flight still running.
            DOTween.Kill(this);
        }

        public void ShowFlyStart_AddPick()
        {
            PlayEffectFlyAudio();

            m_OriginPos = transform.position;

            m_TargetPos = SlotGameEx.SlotGameDataEx.s_BottomSpinBtnPosV3;

            m_MoveEffect.position = m_OriginPos;

            m_MoveEffect.gameObject.SetActive(true);

            var _move = (m_TargetPos - m_OriginPos) * m_FlySwingRange;

            // The sum works out to origin plus (2 × move.x, 0, move.z), keeping the control point
            // at the origin's height. For example, origin (0,0,0), target (10,-5,0) and range 0.8
            // give move (8,-4,0) and midpoint (16,0,0).
            m_MidPoint = (_move + m_OriginPos) + new Vector3(_move.x, -_move.y, 0);

            DOVirtual.Float(0, 1, m_FlyMoveTime, FlyEffect)
               .SetEase(Ease.Linear)
               .SetId(c_TweenKey)
               .SetTarget(this)
               .OnComplete(OnFlyPickEffectComplete);
        }

        private void OnFlyPickEffectComplete()
        {
            G102_GameManager.Instance.PickGameCtrl.AddPickValue(m_iAddPickValue);
            BanknoteEnd();
        }

        public void ShowFlyStart_DoubleWin()
        {
            PlayEffectFlyAudio();

            m_iTipsHight = G102_GameManager.Instance.PickGameCtrl.m_TipsHight;

            m_OriginPos = transform.position;

            // The two-argument Vector3 leaves z at 0; the pick controller's tips height raises the
            // target.
            m_TargetPos = new Vector3(SlotGameEx.SlotGameDataEx.s_BottomCoinNumberPosV3.x, SlotGameEx.SlotGameDataEx.s_BottomCoinNumberPosV3.y + m_iTipsHight);

            m_MoveEffect.position = m_OriginPos;

            m_MoveEffect.gameObject.SetActive(true);

            // The direction is reversed from the add-pick path, so the control point shifts away
            // from the target. For example, origin (0,10), target (5,0) and range 0.8 give move
            // (-4,8) and midpoint (-8,10).
            var _move = (m_OriginPos - m_TargetPos) * m_FlySwingRange;

            m_MidPoint = (_move + m_OriginPos) + new Vector3(_move.x, -_move.y, 0);

            DOVirtual.Float(0, 1, m_FlyMoveTime, FlyEffect)
               .SetEase(Ease.Linear)
               .SetId(c_TweenKey)
               .SetTarget(this)
               .OnComplete( () => 
               {
                   G102_GameManager.Instance.PickGameCtrl.UpdatePickBonusValue();
                   BanknoteEnd();
               });
        }

        private void FlyEffect(float t)
        {
            // t comes from the linear tween, running 0 to 1 over m_FlyMoveTime.
            var newPos = SlotBaseFunc.SquareBezier(t, m_OriginPos, m_MidPoint, m_TargetPos);
            m_MoveEffect.position = newPos;
        }

        private void BanknoteEnd()
        {
            SlotAudioManager.Instance.PlayOnce("cg_count", null, true);

            m_BornEffect.position = m_TargetPos;
            m_BornEffect.gameObject.SetActive(true);

            // With ignoreTimeScale false, the half-second delay follows Time.timeScale.
            DOVirtual.DelayedCall(0.5f, () => 
            {
                m_MoveEffect.gameObject.SetActive(false);
                m_BornEffect.gameObject.SetActive(false);

                G102_GameManager.Instance.PickGameCtrl.RemoveTargetBanknote(m_BanknoteCtrl);
            }, false);
        }

        private void PlayEffectFlyAudio()
        {
            SlotAudioManager.Instance.PlayOnce("cg_fly", null, true);
        }
    }
}
