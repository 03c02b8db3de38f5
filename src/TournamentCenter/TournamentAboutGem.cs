/*
 * Keeps a tournament screen's gem label in step with UserData: UpdateGemAmount is attached to the
 * gem-update callback in Start and detached in OnDestroy. Spending gems subtracts the cost from
 * the stored count and spawns a coloured "-cost" copy of the label that moves upward.
 */
using UnityEngine;

namespace TournamentCenter {
    public class TournamentAboutGem : MonoBehaviour {
        [Header("【Object Reference】")]
        public UILabel m_GemNumLabel;

        void Start() {
            UserData.Instance.OnUpdateGemCallBack += UpdateGemAmount;
        }

        void OnDestroy() {
            UserData.Instance.OnUpdateGemCallBack -= UpdateGemAmount;
        }

        #region [FN] 更新寶石數(與Cost)
        public void UpdateGemAndCost(double dCost) {
            UserData.Instance.m_dGemNum = UserData.Instance.m_dGemNum - dCost;
            // The copy shares the original label's parent and tweens over one second to 20 units
            // above the original's position; e.g. a cost of 5 shows "-5" in red-orange.
            var LRGemNumSubLabel = Instantiate(m_GemNumLabel);
            LRGemNumSubLabel.transform.SetParent(m_GemNumLabel.transform.parent, false);
            LRGemNumSubLabel.text = "-"+ dCost;
            LRGemNumSubLabel.color = new Color(1f,0.3f,0f);
            TweenPosition.Begin(LRGemNumSubLabel.gameObject,1, new Vector3(m_GemNumLabel.transform.localPosition.x, m_GemNumLabel.transform.localPosition.y + 20f, m_GemNumLabel.transform.localPosition.z));
        }
#endregion

        #region [FN] Update寶石數量
        public void UpdateGemAmount() {
            // "N0" rounds to a whole number with the current culture's group separators, e.g.
            // 12345.6 shows as 12,346 under en-US.
            m_GemNumLabel.text = UserData.Instance.m_dGemNum.ToString("N0");
        }
#endregion
    }
}
