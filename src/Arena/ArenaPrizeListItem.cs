/*
 * One row of the arena prize list: shows a rank and a prize coin amount, marks the player's own
 * prize with a highlight sprite, and lets the list read and set the x position of the coin icon so
 * all rows line up. SetUI is virtual so a subclass can replace the rank display.
 */
using UnityEngine;

namespace Arena
{
    public class ArenaPrizeListItem : MonoBehaviour
    {
        [SerializeField] protected UILabel m_RankLabel;
        [SerializeField] protected UILabel m_PrizeLabel;
        [SerializeField] protected UISprite m_MyPrizeTipSprite;
        [SerializeField] protected UISprite m_CoinSprite;

        public virtual void SetUI(PrizeData _Data)
        {
            m_RankLabel.text = _Data.m_iRank.ToString();
            // N0 adds group separators and rounds off decimals: 1234567.8 shows as 1,234,568.
            m_PrizeLabel.text = _Data.m_dPrizeData.m_dCoin.ToString("N0");
		}

        public Vector3 GetCoinPosition()
        {
            return m_CoinSprite.transform.localPosition;
        }

        public void SetCoinPositionX(float _xPos)
        {
            // Clears the sprite's anchor first so the anchor layout does not move the icon away
            // from the x set below.
            m_CoinSprite.SetAnchor((Transform)null);
            Vector3 _localPos = m_CoinSprite.transform.localPosition;
            _localPos.x = _xPos;
            m_CoinSprite.transform.localPosition = _localPos;
        }

        // 設置 我的獎勵 背景圖 
        public void SetLight(bool _isActive)
        {
            m_MyPrizeTipSprite.gameObject.SetActive(_isActive);
        }

        /// <summary>
        /// Hides the highlight by disabling its sprite component, while SetLight toggles the whole
        /// GameObject.
        /// </summary>
        public void Reset()
        {
            m_MyPrizeTipSprite.enabled = false;
            m_RankLabel.text = string.Empty;
            m_PrizeLabel.text = string.Empty;
        }
    }
}
