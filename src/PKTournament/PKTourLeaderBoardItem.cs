/*
 * Shows one leaderboard entry: SetPlayerData fills the avatar, name, outline colour, frame sprite,
 * country flag and star effect from a LeaderBoardPlayerData, and caches its battle ID so that
 * repeating the same entry does nothing. The match room type picks the outline colour and frame
 * name from two inspector arrays, and only the High type turns on the star effect. The stored user
 * ID is what OnIconClick later passes to the window handler.
 */
using UnityEngine;

namespace PKTournament
{
    /// <summary>
    /// LeaderBoard道具
    /// </summary>
    public class PKTourLeaderBoardItem : MonoBehaviour
    {
        /// <summary>
        /// 玩家的头像
        /// </summary>
        public UserFBPic     m_PlayerPic              = null;
        /// <summary>
        /// 国家标识图片
        /// </summary>
        public UISprite      m_PlayerCountryFlag      = null;
        /// <summary>
        /// 用户昵称文本
        /// </summary>
        public UILabel       m_PlayerNameLabel        = null;
        /// <summary>
        /// 头像框
        /// </summary>
        public UISprite      m_PlayerFrameSprite      = null;

        /// <summary>
        /// 明星特效GO  （用于高级排位表现）
        /// </summary>
        public GameObject    m_AllStarsGO             = null;
        /// <summary>
        /// 资频道的房间类型头像框名列表
        /// </summary>
        public string[]      m_FrameRoomTypeNameList  = null;
        /// <summary>
        /// 不同等级的文本描边颜色列表
        /// </summary>
        public Color[]       m_TextOutlineColorList   = null;
        

        // 玩家id
        private string       m_strUserID;
        // 缓存该数据对应的BattleID
        private string       m_BattleID;


        //=========================================================
        public void Start()
        {
            // An empty string means no entry is drawn yet; SetPlayerData compares incoming battle
            // IDs against it.
            m_BattleID = string.Empty;
        }

        /// <summary>
        /// 设置玩家数据
        /// </summary>
        /// <param name="_leaderPlayerData">Leader玩家 Rank榜数据 </param>
        public void SetPlayerData(LeaderBoardPlayerData _leaderPlayerData)
        {
            // The cache check runs before gameObject.SetActive(true), so after Close a call with
            // the same battle ID returns here and leaves the item hidden.
            if (m_BattleID == _leaderPlayerData.m_strBattleID)
            {
                //数据没有变过
                return;
            }

            // The default picture stays visible until SetUserPic shows the player's own one.
            m_PlayerPic.SetDefaultPictureVisible(true);
            m_PlayerPic.SetUserPictureVisible(false);

            this.gameObject.SetActive(true);
            m_PlayerNameLabel.text = _leaderPlayerData.m_strName;
            // The room type enum value is used as a direct index, so m_TextOutlineColorList needs
            // an entry for every room type value.
            m_PlayerNameLabel.effectColor = m_TextOutlineColorList[(int)_leaderPlayerData.m_matchRoomType];

            //头像
            m_PlayerPic.SetUserPic(
                _leaderPlayerData.m_strrThirdPartyID, 
                _leaderPlayerData.m_ThirdPartyType, 
                _leaderPlayerData.m_strThirdPartyPicUrl, 
                true, 
                true,
                null);
            //国家旗图片
            SetCountryFlag(_leaderPlayerData.m_strCountry);

            // Same indexing as the outline colour; m_FrameRoomTypeNameList must also cover every
            // room type value.
            m_PlayerFrameSprite.spriteName = m_FrameRoomTypeNameList[(int)_leaderPlayerData.m_matchRoomType];

            m_strUserID = _leaderPlayerData.m_strUserID;
            //只有最高级显示明星特效
            if(MatchRoomType.High == _leaderPlayerData.m_matchRoomType)
            {
                SetStarEffectEnable(true);
            }
            else
            {
                SetStarEffectEnable(false);
            }
            // The battle ID is cached only after every field is set, so if an earlier step throws,
            // the next call with the same data redraws.
            m_BattleID = _leaderPlayerData.m_strBattleID;
        }
        /// <summary>
        /// 设置旗帜图片
        /// </summary>
        /// <param name="_flagCode"></param>
        private void SetCountryFlag(string _flagCode)
        {
            //画国家图
            if (m_PlayerCountryFlag != null)
            {
                string _flagName = FlagCtrl.Instance.GetFlagFileNameBykey(_flagCode);

                // If the code has no flag name or the atlas lacks that sprite, the fallback
                // "Flag_of_Unknown" is tried; the flag stays hidden unless the atlas holds the
                // fallback too.
                if (string.IsNullOrEmpty(_flagName)
                    || !BaseFunc.GetSpriteNameExist(m_PlayerCountryFlag.atlas, _flagName))
                {
                    _flagName = "Flag_of_Unknown";
                    m_PlayerCountryFlag.gameObject.SetActive(false);
                }
                if (BaseFunc.GetSpriteNameExist(m_PlayerCountryFlag.atlas, _flagName))
                {
                    m_PlayerCountryFlag.spriteName = _flagName;
                    m_PlayerCountryFlag.gameObject.SetActive(true);
                }
                else
                {
                    m_PlayerCountryFlag.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 头像点击
        /// </summary>
        public void OnIconClick()
        {
            // If no handler instance exists, the click does nothing; before any SetPlayerData,
            // m_strUserID is still null.
            if (null != PKTourWindowHandler.Instance)
            {
                PKTourWindowHandler.Instance.ShowPlayerInfo(m_strUserID);
            }
        }
        /// <summary>
        /// 关闭 
        /// </summary>
        public void Close()
        {
            this.gameObject.SetActive(false);
        }
        /// <summary>
        /// 设置星星特效GO是否激活
        /// </summary>
        /// <param name="_isEnable"></param>
        private void SetStarEffectEnable(bool _isEnable)
        {
            // The star object is optional, so an item without one still draws.
            if (m_AllStarsGO != null)
            {
                m_AllStarsGO.SetActive(_isEnable);
            }
            
        }
    }
}
