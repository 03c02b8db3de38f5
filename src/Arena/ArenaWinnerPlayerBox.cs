/*
 * Shows one leaderboard winner in the arena: a nickname whose outline color depends on the
 * background type, the avatar, the country flag, the background sprite, an optional star effect, a
 * gem symbol for gem-cost rooms, and a flash tween on each update. UpdateUI stores the player data
 * and then calls the private setters, which read it. It skips all work when the same player in the
 * same room arrives again. Reset clears the stored data so the next UpdateUI always redraws, and
 * ClickBtn opens the stored player's info through the arena controller.
 */
using UnityEngine;

namespace Arena
{
    public class ArenaWinnerPlayerBox : MonoBehaviour
    {
        #region 宣告
        // ---------------------------------------------
        [SerializeField]
        private UILabel m_NickNameLabel;

        [SerializeField]
        private UserFBPic m_UserFBPic;

        [SerializeField]
        private UITweener m_FlashEffect;
        // flag
        [SerializeField]
        private UISprite m_Flag;

        // 五彩星特效
        [SerializeField]
        private GameObject m_StarEffect;
        // 對應的bg type
        [SerializeField]
        private NGUISpriteChange m_bgType;

        // outline 對應
        [SerializeField]
        private Color[] m_TextOutlineColorList;

        // gem 標題符號
        [SerializeField]
        private UISprite m_GemSymbol;
        // 玩家資料
        private LeaderBoardPlayerData m_Data;

        // 玩家第三方平台ID
        private string m_strMyThirdPartyID;
        // 玩家第三方平台類型
        private ThirdPartyType m_MyThirdPartyType;
        // 玩家頭像圖片連結
        private string m_strMyThirdPartyPicUrl;

        // bgType 會等於該數的時候　要透過setActive來顯示該物件的星星特效
        private int m_iDefineSpecialType;

        #endregion

        #region public
        // ---------------------------------------------
        // 清資料
        public void Reset()
        {
            // Clearing m_Data first makes SetNickName skip the outline color change. It also
            // ensures the next UpdateUI is never treated as a repeat.
            m_Data = null;
            SetNickName( " - " );
            SetFbPic( null );
        }

        // 更新畫面　如果是同一人與同一個房間　就不會更新　避免每個房間輪詢的更新而重複更新
        public void UpdateUI( LeaderBoardPlayerData _Data )
        {
            // Sameness is judged by friend code and room ID only. A change to any other field for
            // the same player in the same room is not redrawn.
            bool isSameData = ( m_Data != null ) && ( m_Data.m_sFriendCode == _Data.m_sFriendCode )
                && ( m_Data.m_sRoomID == _Data.m_sRoomID );

            if ( isSameData )
                return;

            // This is stored before the setters run, because SetBg, SetNickName and
            // SetCostTypeSymbol read m_Data rather than an argument.
            m_Data = _Data;
            SetBg();
            SetNickName( _Data.m_sNickName );
            SetFbPic( _Data );
            SetFlag( _Data );
            SetCostTypeSymbol();
            PlayFlashEffect();
        }

        // 點選玩家看他的資料
        public void ClickBtn()
        {
            if ( m_Data == null || string.IsNullOrEmpty( m_Data.m_sFriendCode ) )
                return;

            ArenaCtrl.s_monoRef.ShowPlayerInfo( m_Data.m_sFriendCode );
        }

        #endregion


        #region Private
        private void SetCostTypeSymbol()
        {
            // Only the exact string "gem" shows the symbol. Any other cost type, including null,
            // hides it.
            if ( m_Data.m_sCostType == "gem" )
                m_GemSymbol.enabled = true;
            else
                m_GemSymbol.enabled = false;
        }
        private void SetBg()
        {
            // 設定背景資料
            m_bgType.ChangeSprite( m_Data.m_iBgType );

            // 該控制星星特效是否啟用
            if ( m_Data.m_iBgType == m_iDefineSpecialType )
            {
                SetStarEffectEnable( true );
            }
            else
            {
                SetStarEffectEnable( false );
            }
        }
        /// <summary>
        /// The outline color comes from m_TextOutlineColorList indexed by background type, so that
        /// array needs an entry for every type in use. After Reset, m_Data is null, so only the
        /// text changes and the outline keeps its last color.
        /// </summary>
        private void SetNickName( string _sText )
        {
            // 設定暱稱顏色與文字
            if ( m_Data != null )
                m_NickNameLabel.effectColor = m_TextOutlineColorList[ m_Data.m_iBgType ];
            m_NickNameLabel.text = _sText;
        }

        private void SetFbPic( LeaderBoardPlayerData _Data )
        {
            m_UserFBPic.SetDefaultPictureVisible( true );
            m_UserFBPic.SetUserPictureVisible( false );

            // Without data, only the default picture remains visible.
            if ( _Data != null )
            {
                m_UserFBPic.SetUserPic( _Data.m_ThirdParty.m_sID, _Data.m_ThirdParty.m_Type, 
                    _Data.m_ThirdParty.m_sPicUrl, true, true );
            }
        }

        private void PlayFlashEffect()
        {
            if ( m_FlashEffect != null )
            {
                // Rewinding before enabling restarts the tween from its beginning on every update,
                // even if the previous run had not finished.
                m_FlashEffect.ResetToBeginning( true );
                m_FlashEffect.enabled = true;
            }
        }

        private void SetFlag( LeaderBoardPlayerData _Data )
        {
            // Null data leaves the previous flag sprite in place.
            if ( _Data != null )
            {
                m_Flag.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey( _Data.m_sCountryCode );
            }
        }
        private void SetStarEffectEnable( bool _isEnable )
        {
            if ( m_StarEffect != null )
            {
                m_StarEffect.SetActive( _isEnable );
            }
        }

        #endregion
    }
}
