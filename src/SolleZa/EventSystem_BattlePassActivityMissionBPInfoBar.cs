/*
 * Shows the battle-pass purchase bar in a mission view: language-specific reward banners, the
 * price and VP labels, and a purchase button that can be greyed out, swapped for a purchased
 * marker, or pulsed to draw attention. The banners are chosen once in Start, and the other methods
 * are called by the owning view as the pass state changes.
 */
using UnityEngine;
using System.Text;

namespace SolleZa
{
    public class EventSystem_BattlePassActivityMissionBPInfoBar : MonoBehaviour
    {
        [SerializeField] private UISprite m_BasicRewardSp;
        [SerializeField] private UISprite m_BattlePassRewardSp;
        [SerializeField] private MultLangBehaviour m_UnlockLabel;
        [SerializeField] private UILabel m_PriceLabel;
        [SerializeField] private UILabel m_VPLabel;


        [SerializeField] private TweenScale m_BtnTS;

        [SerializeField] private Transform m_PurchaseBtnTf;
        [SerializeField] private Transform m_PurchasedTf;

        [SerializeField] private UIButton m_PurchaseBtn;
        private void Start()
        {
            // Picks the pair of sprite names matching the current UI language; any language
            // without its own sprites uses the English pair.
            var language = LanguageCtrl.Instance._LanguageType;
            string _BasicRewardSpName = string.Empty;
            string _BattlePassRewardSpName = string.Empty;
            switch (language)
            {
                case LanguageCtrl.LanguageType.ENGLISH:
                    _BasicRewardSpName = "BasicRewards_EN";
                    _BattlePassRewardSpName = "GoldenRewards_EN";
                    break;

                case LanguageCtrl.LanguageType.CHINESE_T:
                    _BasicRewardSpName = "BasicRewards_CHT";
                    _BattlePassRewardSpName = "GoldenRewards_CHT";
                    break;

                case LanguageCtrl.LanguageType.CHINESE_S:
                    _BasicRewardSpName = "BasicRewards_CHS";
                    _BattlePassRewardSpName = "GoldenRewards_CHS";
                    break;

                case LanguageCtrl.LanguageType.JP:
                    _BasicRewardSpName = "BasicRewards_JA";
                    _BattlePassRewardSpName = "GoldenRewards_JA";
                    break;


                default:
                    _BasicRewardSpName = "BasicRewards_EN";
                    _BattlePassRewardSpName = "GoldenRewards_EN";
                    break;
            }

            m_BasicRewardSp.spriteName = _BasicRewardSpName;
            m_BattlePassRewardSp.spriteName = _BattlePassRewardSpName;

        }
        /// <summary>
        /// Reuses one builder for both labels by setting its length back to 0; with 4.99 and 120
        /// the labels read "4.99 USD" and "VP120". The price uses float.ToString, so the decimal
        /// separator follows the current culture.
        /// </summary>
        public void SetPriceAndVp(float _fPrice, int _iVp)
        {
            StringBuilder _sb = new StringBuilder();
            m_PriceLabel.text = _sb.Append(_fPrice.ToString()).Append(" USD").ToString();
            _sb.Length = 0;
            m_VPLabel.text = _sb.Append("VP").Append(_iVp.ToString()).ToString();
        }

        /// <summary>
        /// Disabling greys the unlock text, the price and the VP labels along with the button;
        /// enabling puts them back to white.
        /// </summary>
        public void SetPurchaseBtnEnable(bool _isEnabled)
        {
            m_PurchaseBtn.isEnabled = _isEnabled;
            Color _Color = _isEnabled ? Color.white : Color.gray;
            m_UnlockLabel.FindLabel("text").color = _Color;
            m_PriceLabel.color = _Color;
            m_VPLabel.color = _Color;
        }

        /// <summary>
        /// The purchase button and the purchased marker are always set to opposite states, so
        /// exactly one of them is active.
        /// </summary>
        public void SetPurchaseBtnActive(bool _isActive)
        {
            m_PurchaseBtnTf.gameObject.SetActive(_isActive);
            m_PurchasedTf.gameObject.SetActive(!_isActive);

        }

        /// <summary>
        /// Resetting first makes the scale tween start again from its beginning on each call, even
        /// if it already played.
        /// </summary>
        public void PlayBtnForcusAnimation()
        {
            m_BtnTS.Reset();
            m_BtnTS.PlayForward();
        }



    }
}
