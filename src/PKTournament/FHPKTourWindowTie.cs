/*
 * Shows a PK tournament tie result from a server JSON payload. SetData uses main_player_position
 * to decide which side shows the user, fills in scores, names, avatars, round and accumulated
 * prize, and puts the tie marker on the user's side. Two click handlers either leave for the lobby
 * or ask FHPKTourCtrl to replay the round with the battle ID stored by SetData.
 */
using UnityEngine;

namespace PKTournament
{
	public class FHPKTourWindowTie : PKTourResultWindow
	{
#region Prefab变量
	#region 上方状态显示
		[Tooltip("自己的得分字")]
		public UILabel m_MyScoreUI = null;
		
		[Tooltip("自己的名子")]
		public UILabel m_MyNameUI = null;
		
		[Tooltip("自己的头像")]
		public UserFBPic m_MyFBPic = null;
		
		[Tooltip("自己平手時放置的Obj")]
		public GameObject m_LeftTie = null;
	#endregion
	#region 下方状态显示
		[Tooltip("对手的得分字")]
		public UILabel m_OppoScoreUI = null;
		
		[Tooltip("对手的名子")]
		public UILabel m_OppoNameUI = null;
		
		[Tooltip("对手的头像")]
		public UserFBPic m_OppoFBPic = null;
		
		[Tooltip("自己平手時放置的Obj")]
		public GameObject m_RightTie = null;
		
		[Tooltip("目前所在关卡")]
		public UILabel m_RoundUI = null;
		
		[Tooltip("累计可领得的奖卷")]
		public UILabel m_AccuPrizeUI = null;
	#endregion
	#region 战斗结果会让Retry Button上会改变呈现的图样
		[Tooltip(" RETRY BUTTON会出现的三种结果中的层的UI元素物件")]
		public PKTourRoundTower m_RoundTower = null;
	#endregion
#endregion

#region 战斗结果资讯	
		// 领取奖金的动作用
		private int m_iMainPlayerPosition = 0;		// 0 : player1   1 : player2
		/// <summary>
		/// Stored by SetData for PlayAgainRound.
		/// </summary>
		private string m_strBattleID;
		// 玩家分数相关
		private double m_MyScore;
		private string m_MyName;
		private string m_strMyThirdPartyID;
		private ThirdPartyType m_MyThirdPartyType;
		private string m_strMyThirdPartyPicUrl;
		
		private double m_OppoScore;
		private string m_OppoName;
		private string m_strOppoThirdPartyID;
		private ThirdPartyType m_OppoThirdPartyType;
		private string m_strOppoThirdPartyPicUrl;
		
		private int m_round;
		private double m_AccuPrize;
		
		private JSON m_data;
		
#endregion
		
		public override void InitData() 
		{
			m_type = "TieResult";
		}
		
		public override void SetData(JSON _data) 
		{
			m_MyFBPic.SetDefaultPictureVisible( true );
			m_MyFBPic.SetUserPictureVisible( false );
			m_OppoFBPic.SetDefaultPictureVisible( true );
			m_OppoFBPic.SetUserPictureVisible( false );
			
			m_data = _data;			
			// Without this field the user is treated as position 0, shown on the left.
			if(m_data.fields.ContainsKey("main_player_position"))
			{
				// 用于判定是左方还是右方获胜
				m_iMainPlayerPosition = m_data.ToInt("main_player_position");
			}
			else // Server less code
			{
				m_iMainPlayerPosition = 0;
			}
			
			m_strBattleID = m_data.ToString("battle_id");
			
			// 左边与右边在W/L时的选取
			if(m_iMainPlayerPosition == 0) //作为左方玩家
			{
				// 得分玩家配置
				m_MyScore = m_data.ToDouble("player_score");
				// At position 0, player_score is the user's and is shown on the left.
				m_OppoScore = m_data.ToDouble("opponent_score");
				
				// 左边是玩家
				SetLeftPlayerData(m_data.ToJSON("user_info"));
				// 右边是对手
				SetRightPlayerData(m_data.ToJSON("opponent_user_info"));
				
				// The tie marker goes on the side that shows the user.
				m_LeftTie.SetActive(true);
				m_RightTie.SetActive(false);
			}
			else//作为右方玩家
			{
				// 得分玩家配置
				m_MyScore = m_data.ToDouble("opponent_score");
				// At position 1 the sides swap, so the m_My* fields hold the left side, which is
				// the opponent here.
				m_OppoScore = m_data.ToDouble("player_score");
				// 左边是对手
				SetLeftPlayerData(m_data.ToJSON("opponent_user_info"));
				// 右边是玩家
				SetRightPlayerData(m_data.ToJSON("user_info"));
				
				m_LeftTie.SetActive(false);
				m_RightTie.SetActive(true);
			}
			
			m_MyScoreUI.text = string.Format("{0:N0}", m_MyScore);
			m_OppoScoreUI.text = string.Format("{0:N0}", m_OppoScore);
			
			m_round= m_data.ToInt("round_no");
			m_AccuPrize = m_data.ToDouble("pre_prize");

			// The round tower layer and the round label both come from round_no.
			m_RoundTower.SetRoundLayer(m_round);			
			m_RoundUI.text = m_round.ToString();
			m_AccuPrizeUI.text = string.Format("{0:N0}", m_AccuPrize);
		}
		
		/// <summary>
		/// Fills the m_My* fields and left labels with whoever is drawn on the left, which may be
		/// the opponent.
		/// </summary>
		private void SetLeftPlayerData(JSON playerInfo)
		{
			JSON thirdPartyInfo = playerInfo.ToJSON("third_party_info");
			// 取得好友的三方平台资料
			BaseFunc.ThirdPartyDataParse( thirdPartyInfo,
				ref m_MyThirdPartyType, ref m_strMyThirdPartyID, ref m_strMyThirdPartyPicUrl);
			
			m_MyFBPic.SetUserPic( m_strMyThirdPartyID, m_MyThirdPartyType, m_strMyThirdPartyPicUrl, true, true );
			m_MyName = playerInfo.ToString( "nickname" );
			m_MyNameUI.text = m_MyName;
		}
		
		private void SetRightPlayerData(JSON playerInfo)
		{
			JSON thirdPartyInfo = playerInfo.ToJSON("third_party_info");
			// 取得好友的三方平台资料
			BaseFunc.ThirdPartyDataParse( thirdPartyInfo,
				ref m_OppoThirdPartyType, ref m_strOppoThirdPartyID, ref m_strOppoThirdPartyPicUrl);
			
			m_OppoFBPic.SetUserPic( m_strOppoThirdPartyID, m_OppoThirdPartyType, m_strOppoThirdPartyPicUrl, true, true );
			m_OppoName = playerInfo.ToString( "nickname" );
			m_OppoNameUI.text = m_OppoName;
		}
		
		/// <summary>
		/// In the PK lobby state this only closes the window; in any other state the controller
		/// returns to the PK lobby.
		/// </summary>
		public void ClickBackToLobbyBtn()
		{
			PlayButtonClickSound();
			
			if(DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY) //是不是从PK活动大厅进来的
			{
				OnClickCloseWindow();
			}
			else
			{
				FHPKTourCtrl.Instance.BackToPKLobby();
			}
			
			Debug.LogWarning("ClickBackToLobbyBtn");
		}
		
		/// <summary>
		/// Needs SetData to have run first, since it sends the stored battle ID.
		/// </summary>
		public void ClickPlayAgainBtn()
		{
			PlayButtonClickSound();
			
			FHPKTourCtrl.Instance.PlayAgainRound(m_strBattleID);
			
			Debug.LogWarning("ClickBackToLobbyBtn");
		}

		private void PlayButtonClickSound()
		{
			FHPKTourCtrl.Instance.PlaySound( PKTourDefine.SOUND.BUTTON_CLICK, false );
		}
	}
}
