/*
 * Tracks slot-achievement progress on the client and syncs it with the server. Each spin's win,
 * bet and big, mega or super win flags go to CalculatorBySpinInfo, which lowers each goal's
 * remainder and raises its delta count. When a goal that is not maxed reaches zero, the list is
 * saved and, unless a sync is pending, sent. Saves write a signed, AES-encrypted snapshot to local
 * storage: the main key normally, or the backup key while m_isFileLock marks a pending sync. The
 * server reply sets remainders to its values minus the delta gathered since the send, clears the
 * lock and raises m_OnSyncFin.
 */
using System;
using System.Collections.Generic;
using System.Text;


/// <summary>
/// Win and bet default to -1 and CalculatorBySpinInfo uses them as given, so callers fill both for
/// every spin.
/// </summary>
public class SpinInfoForSlotAchievement
{
	public double m_dWin		= -1;
	public double m_dBet		= -1;
	public bool m_isBigWin 		= false;
	public bool m_isMegaWin 	= false;
	public bool m_isSuperWin 	= false;
}

/// <summary>
/// One tracked goal. m_dRemainder counts down to completion, and m_dTotalDeltaScore counts progress
/// since the last sync send. m_isMaxLevel freezes the remainder but not the delta.
/// </summary>
public class SlotAchievementData
{
	public SlotAchievementRule m_Rule;
	public string m_sAchievementID;
	public double m_dRemainder;
	public double m_dTotalDeltaScore;
	public bool m_isMaxLevel;

	public SlotAchievementData()
	{
		m_sAchievementID	= string.Empty;
		m_dRemainder 		= -1;
		m_dTotalDeltaScore	= -1;
	}
}

/// <summary>
/// A flat snapshot of one goal, written into the saved file and the sync request under the keys in
/// ToJSON.
/// </summary>
public class SlotAchievementDataForServer
{
	public string m_sAchievementID;
	public double m_dRemainder;
	public bool m_isMaxLevel;
	public double m_dDeltaScore;

	public SlotAchievementDataForServer()
	{
		m_sAchievementID	= string.Empty;
		m_dRemainder		= -1;
		m_dDeltaScore		= -1;
	}

	public JSON ToJSON()
	{
		return new JSON()
		{
			["sub_achievement_id"] 	= m_sAchievementID,
			["remainder"] 			= m_dRemainder,
			["is_max_level"]		= m_isMaxLevel,
			["delta_score"] 		= m_dDeltaScore,
		};
	}
}

public class SlotAchievementCalculator
{
	//////////////////////////
	// actively register area
	public event VoidEmptyCallBack m_OnSyncFin;


	/// //////////////////////
	//// member properties
	private static SlotAchievementCalculator _Instance	= new SlotAchievementCalculator();
	/// <summary>
	/// Set from a sync send until a successful reply or a clean. While set, saves go to the backup
	/// key and spin-triggered syncs are skipped.
	/// </summary>
	private bool m_isFileLock							= false;

	private List<SlotAchievementData> m_SlotAchievementDataList	= new List<SlotAchievementData>();

	/// <summary>
	/// Countdowns in ticks, which the timer component runs once per second. Each sync or save
	/// resets its own timer to its rate.
	/// </summary>
	private int m_iSyncRate 					= 120;
	private int m_iSyncTimer 					= 120;
	private int m_iSaveRate						= 5;
	private int m_iSaveTimer 					= 5;
	
	private NetCnct m_NetCnct					= NetCnct.Instance;

	public static SlotAchievementCalculator Instance
	{
		get { return _Instance; }
	}


	public List<SlotAchievementData> SlotAchievementDataList
	{
		get
		{
			return m_SlotAchievementDataList;
		}
	}
	public int SyneRate
	{
		get
		{
			return m_iSyncRate;
		}
		set
		{
			m_iSyncRate 				= value;
		}
	}
	public int SyneTimer
	{
		get
		{
			return m_iSyncTimer;
		}
		set
		{
			m_iSyncTimer				= value;
		}
	}
	public int SaveRate
	{
		get
		{
			return m_iSaveRate;
		}
		set
		{
			m_iSaveRate					= value;
		}
	}
	public int SaveTimer
	{
		get
		{
			return m_iSaveTimer;
		}
		set
		{
			m_iSaveTimer				= value;
		}
	}

	////////////////////////////////////
	/// <summary>
	/// Adds the data to list.
	/// 將新的成就目標，加入推算佇列
	/// </summary>
	/// <param name="_Data">Achievement data.</param>
	public void AddDataToList(SlotAchievementData _Data)
	{
		// Null data and NONE-rule goals are dropped. Duplicate IDs are not checked.
		if( _Data != null && _Data.m_Rule != SlotAchievementRule.NONE )
		{
			m_SlotAchievementDataList.Add(_Data);
		}
	}



	/// <summary>
	/// Calculators the by spin info.
	/// 依據SpinInfo資訊，更新目標進度
	/// </summary>
	/// <param name="_SpinInfo">S spin info.</param>
	public void CalculatorBySpinInfo( SpinInfoForSlotAchievement _SpinInfo )
	{
		if( m_SlotAchievementDataList == null || m_SlotAchievementDataList.Count <= 0 )
		{
			return;
		}

		bool isNeedSaveAChievemnetFile	= false;

		for( int i=0; i<m_SlotAchievementDataList.Count; i++ )
		{
			SlotAchievementData tdata	= m_SlotAchievementDataList[i];

			// WIN and BET subtract the spin amount, and the other rules count 1 per qualifying
			// spin. For example, a BET goal with remainder 500 and a bet of 200 goes to 300, and
			// its delta rises by 200.
			switch(tdata.m_Rule)
			{
			case SlotAchievementRule.WIN:
			{
				// 只計算未達成過的
				if( false == tdata.m_isMaxLevel ) 
				{	
					tdata.m_dRemainder -= _SpinInfo.m_dWin;	
				}
				
				// The delta grows even at max level, so maxed goals still report progress to the
				// server.
				tdata.m_dTotalDeltaScore += _SpinInfo.m_dWin;
			} break;
				
			case SlotAchievementRule.BET:
			{
				// decrease remainder
				if( false == tdata.m_isMaxLevel ) 
				{	
					tdata.m_dRemainder -= _SpinInfo.m_dBet;	
				}
				
				tdata.m_dTotalDeltaScore += _SpinInfo.m_dBet;
			} break;
				
			case SlotAchievementRule.SPIN:
			{
				// decrease remainder
				if( false == tdata.m_isMaxLevel ) 
				{	
					tdata.m_dRemainder --;	
				}
				
				tdata.m_dTotalDeltaScore ++;
			} break;
				
			case SlotAchievementRule.HIT:
			{
				if( _SpinInfo.m_dWin > 0 )
				{	
					// decrease remainder
					if( false == tdata.m_isMaxLevel ) 
					{	
						tdata.m_dRemainder --;	
					}
					
					tdata.m_dTotalDeltaScore ++;
				}
			} break;
				
			case SlotAchievementRule.HIT_100W:
			{
				// A hit counts here only at a win of 1,000,000 or more; the next rule needs
				// 10,000,000.
				if( _SpinInfo.m_dWin >= 1000000 )
				{	
					// decrease remainder
					if( false == tdata.m_isMaxLevel ) 
					{	
						tdata.m_dRemainder --;	
					}
					
					tdata.m_dTotalDeltaScore ++;
				}
			} break;
				
			case SlotAchievementRule.HIT_1000W:
			{
				if( _SpinInfo.m_dWin >= 10000000 )
				{	
					// decrease remainder
					if( false == tdata.m_isMaxLevel ) 
					{	
						tdata.m_dRemainder --;	
					}
					
					tdata.m_dTotalDeltaScore ++;
				}
			} break;
				
			case SlotAchievementRule.BIG_WIN:
			{
				if( _SpinInfo.m_isBigWin )
				{
					// decrease remainder
					if( false == tdata.m_isMaxLevel ) 
					{	
						tdata.m_dRemainder --;	
					}
					
					tdata.m_dTotalDeltaScore ++;
				}
			} break;
				
			case SlotAchievementRule.MEGA_WIN:
			{
				if( _SpinInfo.m_isMegaWin )
				{
					// decrease remainder
					if( false == tdata.m_isMaxLevel ) 
					{	
						tdata.m_dRemainder --;	
					}
					
					tdata.m_dTotalDeltaScore ++;
				}
			} break;
				
			case SlotAchievementRule.SUPER_WIN:
			{
				if( _SpinInfo.m_isSuperWin )
				{
					// decrease remainder
					if( false == tdata.m_isMaxLevel ) 
					{	
						tdata.m_dRemainder --;	
					}
					
					tdata.m_dTotalDeltaScore ++;
				}
			} break;
			}

			// A goal that is not maxed with remainder at or below zero triggers a save on every
			// spin until a sync reply changes it.
			if( tdata.m_dRemainder <= 0 && false == tdata.m_isMaxLevel )
			{
				isNeedSaveAChievemnetFile	= true;
			}
		}

		if( isNeedSaveAChievemnetFile )
		{
			SaveSlotAchievementDataToDevice();
			
			// While a sync is pending, the save lands in the backup key and no second request is
			// sent.
			if( m_isFileLock == false )
			{
				SendSyncAllAchievementData();
			}
		}
	}

	private void CleanSlotAchievementData()
	{
		m_SlotAchievementDataList.Clear();
		// Replacing the list after clearing it also unlocks the file and restarts the sync
		// countdown, so the next sync starts a full interval later.
		m_SlotAchievementDataList	= new List<SlotAchievementData>();
		m_isFileLock= false;
		m_iSyncTimer= m_iSyncRate;
	}

	/// <summary>
	/// Saves the slot achievement data to device.
	/// 將佇列寫入檔案中
	/// </summary>
	/// <param name="_isCleanMemory">If set to <c>true</c> _is clean memory.</param>
	public void SaveSlotAchievementDataToDevice(bool _isCleanMemory = false )
	{
		// The save countdown restarts even when there is nothing to save.
		m_iSaveTimer = m_iSaveRate;

		if( m_SlotAchievementDataList == null || m_SlotAchievementDataList.Count <= 0 )
		{
			return;
		}

		// transform info for server 
		List<SlotAchievementDataForServer> listForServer 	= new List<SlotAchievementDataForServer>();
		// The signature text joins each goal's ID, remainder, max flag and delta, then the user ID
		// and the whole-second timestamp, in that order. Changing this order or the number
		// formatting changes the signature.
		StringBuilder signatureSB							= new StringBuilder(string.Empty);
		for( int i=0; i<m_SlotAchievementDataList.Count; i++)
		{
			SlotAchievementDataForServer tdata	= new SlotAchievementDataForServer();
			tdata.m_sAchievementID				= m_SlotAchievementDataList[i].m_sAchievementID;
			signatureSB.Append( tdata.m_sAchievementID );
			tdata.m_dRemainder					= m_SlotAchievementDataList[i].m_dRemainder;
			signatureSB.Append( tdata.m_dRemainder.ToString() );
			tdata.m_isMaxLevel					= m_SlotAchievementDataList[i].m_isMaxLevel;
			signatureSB.Append( tdata.m_isMaxLevel.ToString() );
			tdata.m_dDeltaScore					= m_SlotAchievementDataList[i].m_dTotalDeltaScore;
			signatureSB.Append( tdata.m_dDeltaScore.ToString() );
			listForServer.Add( tdata );
		}

		List<JSON> ajsonlist 	= new List<JSON>();
		for( int i=0; i<m_SlotAchievementDataList.Count; i++ )
		{
			ajsonlist.Add(listForServer[i].ToJSON());
		}

		JSON djsonData 	= new JSON();

		JSON jsonData 	= new JSON();
		jsonData["all_achievement_data"] 	= ajsonlist;
		jsonData["user_id"]					= UserData.Instance.m_sArkID;
		signatureSB.Append(UserData.Instance.m_sArkID);
		// Seconds since the Unix epoch in UTC. The JSON keeps the fraction, but the signature uses
		// the truncated int, so 12.75 would be signed as 12.
		double ts							= System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1)).TotalSeconds;
		jsonData["ts"]  					= ts;
		signatureSB.Append( ((int)ts).ToString() );
		djsonData["achi_data"]				= jsonData;
		djsonData["signature"] 				= BaseFunc_Crypt.encodeRequest(signatureSB.ToString(),null);
		
		string sJSON = djsonData.serialized;

		// write file
		if( m_isFileLock == false )
		{
			Local.SetString(SaveType.SLOT_ACHIEVEMENT_DATA_FILE, BaseFunc.encryptAES(sJSON) );
			if( Local.HasKey(SaveType.SLOT_ACHIEVEMENT_DATA_BACKUP) )
			{
				DelSlotAchievementDataFromDevice(SaveType.SLOT_ACHIEVEMENT_DATA_BACKUP);
			}
		}
		else
		{
			Local.SetString(SaveType.SLOT_ACHIEVEMENT_DATA_BACKUP, BaseFunc.encryptAES(sJSON) );
		}

		if( _isCleanMemory == true )
		{
			CleanSlotAchievementData();
		}
	}

	/// <summary>
	/// Dels the slot achievement data from device.
	/// 移除檔案
	/// </summary>
	/// <param name="_Type">Type.</param>
	public void DelSlotAchievementDataFromDevice( SaveType _Type)
	{
		if( Local.HasKey( _Type ) )
		{
			Local.DeleteKey( _Type );
		}
	}

	/// <summary>
	/// Gets the slot achievement data in device.
	/// 讀取檔案
	/// </summary>
	/// <returns>The slot achievement data in device.</returns>
	/// <param name="_Type">Type.</param>
	private JSON GetSlotAchievementDataInDevice( SaveType _Type )
	{
		if( Local.HasKey( _Type ) )
		{
			// Decrypts the stored text and parses it, returning null when the key is absent.
			JSON jsondata = new JSON() { serialized = BaseFunc.decodeAES(Local.GetString( _Type ) ) };
			return jsondata;
		}

		return null;
	}


	/// <summary>
	/// Resolves the slot achievement data.
	/// 將更新的成就表重建
	/// </summary>
	/// <param name="_JSONData">JSO n data.</param>
	public void ResolveSlotAchievementData( JSON _JSONData )
	{
		// A missing or empty achievement_info array leaves the current list and files untouched.
		if( _JSONData == null )
			return;

		JSON[] ajson = _JSONData.ToArray<JSON>("achievement_info");
		if( ajson == null || ajson.Length <= 0 )
			return;

		// keep buffer 
		CleanSlotAchievementData();
		BackUpSyncAchievementData(true);

		for( int i=0; i<ajson.Length; i++ )
		{
			JSON json 			= ajson[i];

			SlotAchievementData tdata
								= new SlotAchievementData();
			tdata.m_sAchievementID		= json.ToString("sub_achievement_id");
			// Banned IDs are skipped entirely. Enum.Parse throws on a rule name that does not
			// match SlotAchievementRule.
			if( false == AchievementDataCenter.Instance.IsBanAchievementID( tdata.m_sAchievementID ) )
			{
				tdata.m_Rule		= (SlotAchievementRule) System.Enum.Parse( typeof(SlotAchievementRule), json.ToString("rule"));
				tdata.m_dRemainder	= json.ToDouble("remainder");
				tdata.m_dTotalDeltaScore = 0; // 必須歸0 因為這是抓server最新的進度值
				// add data to list
				AddDataToList( tdata );
			}
		}

		// save to local file
		SaveSlotAchievementDataToDevice();
	}

	/// <summary>
	/// Sends the sync all achievement data.
	/// 同步本地端的計數進度，與server溝通取得更新
	/// </summary>
	public void SendSyncAllAchievementData(bool _isClean = false)
	{
		// Saves first so the main key holds the current list, then locks so later saves go to the
		// backup key.
		SaveSlotAchievementDataToDevice();
		m_isFileLock			= true;
		m_iSyncTimer			= m_iSyncRate;

		// get data in local file
		JSON jasonData 			= GetSlotAchievementDataInDevice(SaveType.SLOT_ACHIEVEMENT_DATA_FILE);
		if( jasonData != null )
		{
			// prepare data to svr
			List<JSON> list 			= new List<JSON>();
			list.Add(jasonData);

			// all data tran to server
			JSON _dataPack 						= new JSON();
			_dataPack["achi_data_pack"] 		= list;
			// Deltas restart at the moment of sending, so they count only progress made after this
			// snapshot. The callback subtracts them from the server's remainder.
			ResetAllDataTotalDeltaScoreToZero();

			m_NetCnct.SendCmd(	CMD.UPDATE_ACHIEVEMENT_SCORE,
								_dataPack,
		                     	SyncAllAchievementDataCallBack,
								CmdData.LEVEL.IGNORE_BUT_RETRY);
		}
		else
		{
			// no data to sync , unlock file
			m_isFileLock			= false;
		}

		// 清除暫存資料以便下次寫入
		if( _isClean )
		{
			CleanSlotAchievementData();
		}
	}
	
	public void SyncAllAchievementDataCallBack(	string sArkType, 
		                                          	Ark.ArkClient.ResultStatus status, 
		                                          	JSON cmdData, 
		                                          	string sSN,
		                                          	Ark.ArkConnModule www,
													JSON extraLocalData)
	{
		// On failure the lock stays set and the main file is kept, so later saves keep going to
		// the backup key.
		if( status != Ark.ArkClient.ResultStatus.SUCCESS )
		{
			Ark.ArkDebug.LogError("GetAchievementSummeryDataCallback callback: sArkType="+sArkType +
			                      " arkStatus="+status.ToString()+
			                      " error=" + www.error);
			return;
		}
		// move file
		DelSlotAchievementDataFromDevice(SaveType.SLOT_ACHIEVEMENT_DATA_FILE);
		try
		{
			// file unlock
			m_isFileLock	= false;

			JSON data = (JSON) cmdData["data"];
			if( data != null )
			{

				// feedback to hud 
				JSON[] fbAchievementIDAry = data.ToArray<JSON>("all_achievement_data") ;
				if( m_SlotAchievementDataList != null )
				{
					// rebuild achievement list 
					for( int i=0; i<fbAchievementIDAry.Length; i++)
					{
						JSON jfbAchievement 	= fbAchievementIDAry[i];
						string fbAchievementID 	= jfbAchievement.ToString("sub_achievement_id");
						string afterAchievementID	= string.Empty;

						// 當無法偵測成就ID時，1.無成就
						if( fbAchievementID == string.Empty )
						{
							// 無進度的清單，成就完成路線
							string[] completeAchievementIDAry	= jfbAchievement.ToArray<string>("complete_sub_achievement_id");
							if( completeAchievementIDAry != null && completeAchievementIDAry.Length > 0 )
							{
								// 加入hud 顯示
								for( int j=0; j<completeAchievementIDAry.Length; j++)
								{
									// raise hud inform
									JSON json 					= new JSON();
									json["sub_achievement_id_complete"] 			= completeAchievementIDAry[j];
									HUDManager.HUDMsgInfo info 	= new HUDManager.HUDMsgInfo( HUDManager.HUD_MSG_GOBJ_NAME.LOBBY_ACHIEVEMENT_HUD, json, HUDManager.HUD_MSG_PRIORITY_SEQUENCE.ACHIEVEMENT, false );
									HUDManager.Instance.AddHUDMsg( info );
								}

								// 這邊將最後一個 complete 的 achievement id 帶回; achievement trigger 只會記錄最後一個 achievement id
								fbAchievementID	= completeAchievementIDAry[0];
							}
							// 接軌成就ID
							afterAchievementID	= jfbAchievement.ToString("after_sub_achievement_id");
						}

						// check list
						for( int j=0; j<m_SlotAchievementDataList.Count; j++ )
						{
							// Every local goal with a matching ID is updated, not just the first.
							if( m_SlotAchievementDataList[j].m_sAchievementID == fbAchievementID )
							{
								// change id
								if( afterAchievementID != string.Empty)
								{
									m_SlotAchievementDataList[j].m_sAchievementID = afterAchievementID;
								}
								// For example, the server sends back remainder 1000 while 150 more
								// bet was counted after the send, so the local remainder becomes
								// 850.
								m_SlotAchievementDataList[j].m_dRemainder		= jfbAchievement.ToDouble("remainder") - m_SlotAchievementDataList[j].m_dTotalDeltaScore;
								m_SlotAchievementDataList[j].m_isMaxLevel		= jfbAchievement.ToBoolean("is_max_level");
							}
						}
					}
				}
				// Raised only when the reply succeeded and carried data.
				if( m_OnSyncFin != null )
				{
					m_OnSyncFin();
				}
			}
			else
			{
				// ERROR _ NO DATA
				Debug.Log("Achievement Calculator Error _ Data null" , Debug.PrintLevel.all );
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e.ToString());
		}
	}

	/// <summary>
	/// 將備份檔同步試並刪除主檔
	/// </summary>
	public void BackUpSyncAchievementData(bool _isDelAllData)
	{
		try
		{
			// get data in local file
			JSON _json 			= new JSON();
			List<JSON> list 		= new List<JSON>();
			JSON jasonData 			= GetSlotAchievementDataInDevice(SaveType.SLOT_ACHIEVEMENT_DATA_FILE);
			JSON jasonBackup 		= GetSlotAchievementDataInDevice(SaveType.SLOT_ACHIEVEMENT_DATA_BACKUP);

			if( jasonData != null && jasonBackup != null)
			{
				list.Add(jasonData);
				list.Add(jasonBackup);
				_json["achi_data_pack"] 	= list;
				Local.SetString(SaveType.SLOT_ACHIEVEMENT_DATA_FILE, _json.serialized );
			}
			else if(jasonData == null && jasonBackup == null )
			{
				return;
			}
			else
			{
				if( jasonData != null )
				{
					list.Add(jasonData);
				}
				if( jasonBackup != null)
				{
					list.Add(jasonBackup);
				}
				_json["achi_data_pack"] 	= list;
			}

			// prepare data to svr
			if( _json != null )
			{
				// all data tran to server
				m_NetCnct.SendCmd(	CMD.UPDATE_ACHIEVEMENT_SCORE,
				                  	_json,
				                  	SyncAllAchievementDataCallBack,
				                  	CmdData.LEVEL.IGNORE_BUT_RETRY);
			}

			if( _isDelAllData )
			{
				if( Local.HasKey(SaveType.SLOT_ACHIEVEMENT_DATA_BACKUP) )
				{
					Local.DeleteKey( SaveType.SLOT_ACHIEVEMENT_DATA_BACKUP );
				}
				if( Local.HasKey(SaveType.SLOT_ACHIEVEMENT_DATA_FILE) )
				{
					Local.DeleteKey( SaveType.SLOT_ACHIEVEMENT_DATA_FILE );
				}
			}
		}
		catch (System.Exception)
		{
			if( Local.HasKey(SaveType.SLOT_ACHIEVEMENT_DATA_BACKUP) )
			{
				Local.DeleteKey( SaveType.SLOT_ACHIEVEMENT_DATA_BACKUP );
			}
			if( Local.HasKey(SaveType.SLOT_ACHIEVEMENT_DATA_FILE) )
			{
				Local.DeleteKey( SaveType.SLOT_ACHIEVEMENT_DATA_FILE );
			}
		}
	}                                          


	/// <summary>
	/// Remotes the achievement.
	/// 單一成就勾選
	/// </summary>
	/// <param name="_sAcID">S ac I.</param>
	public void RemoteAchievement(string _sAcID)
	{
		// set data
		SlotAchievementDataForServer tdata 	= new SlotAchievementDataForServer();
		tdata.m_sAchievementID				= _sAcID;
		tdata.m_dRemainder					= 0;
		tdata.m_isMaxLevel					= false;
		tdata.m_dDeltaScore					= 1;

		// general json
		List<JSON> alist 	= new List<JSON>();
		alist.Add( tdata.ToJSON() );

		// send
		JSON json 	= new JSON();
		json["all_achievement_data"] 	= alist;
		
		m_NetCnct.SendCmd(	CMD.UPDATE_ACHIEVEMENT_SCORE_ON_GENERAL,
		                  	json,
		                  	SyncAllAchievementDataCallBack,
		                  	CmdData.LEVEL.IGNORE_BUT_RETRY);
	}


	/// <summary>
	/// Resets all data total delta score to zero.
	/// 將所有進度計數歸0
	/// </summary>
	private void ResetAllDataTotalDeltaScoreToZero()
	{
		for( int i=0; i<m_SlotAchievementDataList.Count; i++)
		{
			m_SlotAchievementDataList[i].m_dTotalDeltaScore	= 0;
		}
	}



	/// <summary>
	/// Moves the buffer to file. 將暫放區存至主檔
	/// 將暫放區存至主檔
	/// </summary>
	public void MoveBufferToFile()
	{
		// Copies the backup text into the main key, then deletes the backup.
		string sData	= Local.GetString( SaveType.SLOT_ACHIEVEMENT_DATA_BACKUP );
		Local.SetString( SaveType.SLOT_ACHIEVEMENT_DATA_FILE, sData );

		DelSlotAchievementDataFromDevice( SaveType.SLOT_ACHIEVEMENT_DATA_BACKUP );
	}


}
