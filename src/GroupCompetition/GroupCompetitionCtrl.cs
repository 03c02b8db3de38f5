/*
 * Singleton controller that requests group competition data from the server and routes each reply
 * to UI or listeners. The announcement request either opens the announcement popup or, when there
 * is nothing active, lets the lobby continue through LobbyStateFinish. The competition-data
 * request records the latest announcement serial and passes the data to OnGetGroupCompetitionData.
 * The rank request is sent only once CurrentEventID has been set, and its result goes to
 * OnGetRankListData.
 */
using UnityEngine;
using Ark;

namespace GroupCompetition
{
	public class GroupCompetitionCtrl
	{
		private NetCnct m_NetCtrl = NetCnct.Instance;
		/// <summary>
		/// Created lazily on first access to Instance and then reused for every later call.
		/// </summary>
		private static GroupCompetitionCtrl s_instance = null;
		private string m_sEventID = string.Empty;
		/// <summary>
		/// Latest announcement serial, sent with both GET_GROUP_COMPETITION_RANK requests; empty
		/// until GetGroupCompetitionCallBack stores one.
		/// </summary>
		private string m_sAnnounceSerial = string.Empty;
		private bool m_bIsOpenAnnouncementWindow;

		public static GroupCompetitionCtrl Instance
		{
			get
			{
				if ( s_instance == null )
				{
					s_instance = new GroupCompetitionCtrl();
				}

				return s_instance;
			}
		}

		public string CurrentEventID
		{
			get{ return m_sEventID; }
			set{ m_sEventID = value; }
		}


		#region 取得團體競賽公告資料

		/// <summary>
		/// Uses the same command as SendGetGroupCompetitionData; only the callback differs, so this
		/// reply opens a popup instead of reaching a listener.
		/// </summary>
		public void SendGetCompetitionAnnouncement()
		{
			JSON re_data = new JSON();
			re_data[ "serial" ] = m_sAnnounceSerial;

			m_NetCtrl.SendCmd( CMD.GET_GROUP_COMPETITION_RANK, re_data, GetCompetitionAnnouncementCallback, CmdData.LEVEL.NOMRAL );
		}

		public void GetCompetitionAnnouncementCallback( string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData )
		{
			// A failed request is only logged; LobbyStateFinish is not called on this path.
			if( status != ArkClient.ResultStatus.Success )
			{
				ArkDebug.LogError( "GetGroupCompetitionCallBack callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error );
				return;
			}

			JSON subJson = cmdData.ToJSON( "data" );
			// No data block means there is nothing to announce, so the lobby flow is allowed to
			// continue.
			if( subJson == null )
			{
				LobbyStateFinish();
				return;
			}
			var strID = subJson.ToString("event_id");
			if( subJson != null )
			{
				// is_activity_start值為False時，此次競賽尚未開始
				var _bIsActivityStart = subJson.ToBoolean( "is_activity_start" );

				// An inactive competition also hands control back to the lobby.
				if( _bIsActivityStart == false )
				{
					LobbyStateFinish();
					return;                 
				}
                // The popup is reset to unit scale at the origin, then receives the whole data
                // object.
                GameObject ano  = PopUpMessageCtrl.ShowPopupMessageFromBundle( PopUpMessageCtrl.ToolPanelType.XMAS_SLEIGH_RACE_POPUP, null, true );
                ano.transform.localScale = Vector3.one;
                ano.transform.localPosition = Vector3.zero;
                var anoUI = ano.GetComponent<GroupCompetitionAnnouncement>();
                anoUI.SetData(subJson);
			}
			else
			{
				//if no data goTo lobby
				LobbyStateFinish();
				return;
			}
		}
		#endregion

		#region 取得團體競賽總資料

		public delegate void GetGroupCompetitionData( JSON _DataJS );
		public GetGroupCompetitionData OnGetGroupCompetitionData;

		public void SendGetGroupCompetitionData()
		{
			JSON re_data = new JSON();
			re_data[ "serial" ] = m_sAnnounceSerial;

			m_NetCtrl.SendCmd( CMD.GET_GROUP_COMPETITION_RANK, re_data, GetGroupCompetitionCallBack, CmdData.LEVEL.NOMRAL );
		}

		public void GetGroupCompetitionCallBack( string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData )
		{
			if( status != ArkClient.ResultStatus.Success )
			{
				ArkDebug.LogError( "GetGroupCompetitionCallBack callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error );
				return;
			}

			JSON subJson = cmdData.ToJSON( "data" );
			if( subJson != null )
			{
				var _bIsActivityStart = subJson.ToBoolean( "is_activity_start" );
				// For an inactive competition the listener is not called and the stored serial
				// stays unchanged.
				if( _bIsActivityStart == false )
					return;

				// The serial is only updated when a listener is registered.
				if( OnGetGroupCompetitionData != null )
				{
					JSON[] js_arrAnnounces = subJson.ToArray< JSON >( "announce" );
					if ( js_arrAnnounces.Length > 0 )
					{
						// The last array entry counts as the latest; with three announcements, the
						// serial at index 2 is kept.
						JSON js_latestAnnounce = js_arrAnnounces[ js_arrAnnounces.Length - 1 ];
						if ( js_latestAnnounce.fields.ContainsKey( "serial" ) )
						{
							m_sAnnounceSerial = js_arrAnnounces[ js_arrAnnounces.Length - 1 ].ToString( "serial" ); 
						}	
					}
					
					OnGetGroupCompetitionData( subJson );
				}
			}
			else
				return;
		}
		#endregion

		#region 取得排行榜資料

		public delegate void GetRankListData( JSON _DataJS );
		public GetRankListData OnGetRankListData;

		private double m_dUpdateTime = 0;

		public void SendGetRankList()
		{
			JSON re_data = new JSON();

			// Without an event ID nothing is sent, so OnGetRankListData is never raised.
			if ( m_sEventID != string.Empty )
			{
				re_data[ "event_id" ] = m_sEventID;
				re_data[ "updated_time" ] = m_dUpdateTime;

				m_NetCtrl.SendCmd( CMD.GROUP_COMPETITION_GET_CONTRIBUTION_RANK, re_data, GetRankListCallBack, CmdData.LEVEL.NOMRAL );
			}
		}

		public void GetRankListCallBack( string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData )
		{
			if( status != ArkClient.ResultStatus.Success )
			{
				ArkDebug.LogError( "SendGetRankListCallBack callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error );
				return;
			}

			JSON subJson = cmdData.ToJSON( "data" );
			if( subJson != null )
			{
				// With no listener registered, the reply is dropped.
				if( OnGetRankListData != null )
				{
					OnGetRankListData( subJson );
				}
			}
			else
				return;
		}
		#endregion

		#region 將狀態設為結束

		/// <summary>
		/// 內部娛樂場
		/// </summary>
		public void LobbyStateFinish()
		{
			// Asks whichever lobby hosts currently exist to rerun their checks; either one may be
			// absent.
			if ( LobbyHost.MonoRef != null )
			{
				LobbyHost.MonoRef.RemoteCheckWork();
			}
			if ( RichLobbyHost.MonoRef != null )
			{
				RichLobbyHost.MonoRef.RemoteCheckWork();
			}
		}
		#endregion
	}
}
