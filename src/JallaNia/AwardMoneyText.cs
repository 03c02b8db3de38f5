/*
 * Shows an award amount as pooled text that an Animator fades out and SourceManager despawns. init
 * resets the text and the Animator's FadeOut flag, then picks the font and draw order. It sets
 * FadeOut after m_StayTime and asks for a despawn one second after that. SetFeatureKill and
 * SetStayTime only change fields that init reads, so they take effect when called before it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace JallaNia {
    /// <summary>
    /// 金錢飛行顯示文字 主要動畫
    /// </summary>
    public class AwardMoneyText : ShowAwardModel {
        [SerializeField]
        private Font m_myFont;
        [SerializeField]
        private Font m_otherFont;
        [SerializeField]
        private Font m_featureFont;
        private float m_StayTime = 0.5f;
        private bool m_IsFeatureKill = false;
        private Animator m_Animator;
        /// <summary>
        /// 初始化參數
        /// </summary>
        /// <param name="_TargetCoin">目標鈔數</param>
        /// <param name="pos">位置</param>
        /// <param name="isother">是否為其他玩家</param>
        /// <param name="obj">特效</param>
        public override void init(double _TargetCoin, Vector3 pos, bool isother, GameObject obj = null) {
            base.init(_TargetCoin, pos, isother);
            //顏色改為白色
            GetComponent<Text>().color = new Color(1f, 1f, 1f, 1f);
            // No "+" prefix here; "##,###" rounds away decimals and gives an empty string for 0.
            GetComponent<Text>().text = _TargetCoin.ToString("##,###");
            if (m_Animator == null) {
                m_Animator = GetComponent<Animator>();
            }
            m_Animator.SetBool("FadeOut", false);
            // Other players' text goes to index 1, behind later siblings; the local player's text
            // ends up as the last sibling, drawn on top.
            if (isother) {
                GetComponent<Text>().font = m_otherFont;
                transform.SetSiblingIndex(1);
            }
            else {
                GetComponent<Text>().font = (m_IsFeatureKill) ? m_featureFont : m_myFont;
                transform.SetSiblingIndex(2);
                transform.SetAsLastSibling();
            }
            if (m_Animator != null) {
                // The last argument makes the delay ignore Unity's time scale; with the default
                // 0.5s stay, FadeOut is set at 0.5s and the despawn is requested with a 1.5s
                // delay.
                DG.Tweening.DOVirtual.DelayedCall(m_StayTime, () => {
                    m_Animator.SetBool("FadeOut", true);
                }, true);
            }
            SourceManager.Instance.EffectDespawn(this.gameObject, m_StayTime + 1f);
        }

        public void SetFeatureKill(bool isFeatureKill) {
            m_IsFeatureKill = isFeatureKill;
        }

        public void SetStayTime(float stayTime) {
            m_StayTime = stayTime;
        }

        public void SetFlyUp() {
            // Moves 250 units up over 2.5s, easing out.
            Vector3 move = transform.position + new Vector3(0, 250, 0);
            transform.DOMove(move, 2.5f).SetEase(Ease.OutCubic);
        }
    }
}
