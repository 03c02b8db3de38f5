/*
 * Tracks every running special-fish feature by its server feature ID. SpecialFishDead instantiates
 * the matching prefab and records its object, trigger seat and bet in three parallel dictionaries
 * under that ID. Later messages look the object up by ID and drive its FeatureFish component.
 * Release and DestroyAndRemoveData tear that state down. A coroutine polls timed jobs and calls
 * End on any feature that outlives its wait time. The class also builds per-seat win-score widgets
 * and relays weapon requests through static events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnitySteer2D.Behaviors;

namespace OceanKing
{
	public class OceanKingFeatureHandler : MonoBehaviour{

		/// <summary>
		/// FeatureHitFishRequest raises this with the fish's SubType number turned into a string as
		/// feature_type, not an OceanKing_FeatureKind value.
		/// </summary>
		public delegate void FeatureHitFishesAction(string feature_id, string feature_type, int stage, List<int> veciFishID);
		/// <summary>
		/// The kind travels as an int. SpecialFishDead raises it with zero coordinates, gun and
		/// bullet type. FeatureShootRequest forwards the weapon system's values, moving the kind
		/// and ID to the front.
		/// </summary>
		public delegate void FeatureShootAction(int _iFeatureType, string _sFeatureID, int _mouseX, int _mouseY, int _gunType, int _bulletType);
		public delegate void FinishedFeature();
		public delegate void HitFishesAction(int _bulletID, int _bulletType, List<int> _fishID, int _seatID);

		public static event FeatureHitFishesAction OnFeatureHitFishesEvent;
		public static event HitFishesAction OnHitFishesEvent;
		public static event FeatureShootAction OnFeatureShootEvent;
		public static FinishedFeature Finished;

		public GameObject LightningChainPrefabObj;
		public GameObject VortexFishPrefabObj;
		public GameObject BombCrabPrefabObj;
		public GameObject ElecCrabPrefabObj;
		public GameObject DrillCrabPrefabObj;
		public LightningChain m_LightningChain;
		public VortexFish m_VortexFish;
		public BombCrab m_BombCrab;
		public ElecCrab m_ElecCrab;
		public DrillCrab m_DrillCrab;
		/// <summary>
		/// Anchors indexed by NGUI seat slot. SetupWinScore reads slots 0 to 3, so it needs at
		/// least four entries.
		/// </summary>
		public Transform[] m_NGUI_Player_pos;
		public GameObject WinScorePrefabObj;
		public GameObject WinScoreOtherPrefabObj;
		/// <summary>
		/// Four widgets indexed by NGUI seat slot, not by seat ID.
		/// </summary>
		private GameObject[] m_WinScore;
		/// <summary>
		/// Start overwrites this with 85, so any inspector value is replaced. Slots 0 and 1 sit
		/// this far above their anchor, and slots 2 and 3 sit the same distance below.
		/// </summary>
		public float WIN_SCORE_POS_Y;

		//紀錄出現特效的魚，這個將出現特效的魚，放在自己的list中
		public System.Collections.Generic.Dictionary<string,GameObject> m_feature_fishes = new Dictionary<string, GameObject>();
		/// <summary>
		/// Trigger seat per feature ID. It is filled together with m_feature_fishes and
		/// m_feature_bet and emptied together with them in DestroyAndRemoveData. Release scans its
		/// values to see whether a seat still has a feature.
		/// </summary>
		public System.Collections.Generic.Dictionary<string,int> m_feature_seat = new Dictionary<string, int>();
		/// <summary>
		/// Play indexes this directly, so the ID must still be present when the server result
		/// arrives.
		/// </summary>
		public System.Collections.Generic.Dictionary<string,int> m_feature_bet = new Dictionary<string, int>();
		/// <summary>
		/// Created on the first AddToCheckFeatureTimeOut. The timeout coroutine is started and
		/// stopped as this list fills and empties.
		/// </summary>
		private List<FeatureJobData> m_FeatureJobList;
		private bool isDrillCrabWaitingForExplosionCallback = false;

		private static OceanKingFeatureHandler _instance = null;
		/// <summary>
		/// Falls back to finding the scene object at this path when Start has not yet set the
		/// instance or OnDestroy has cleared it.
		/// </summary>
		public static OceanKingFeatureHandler Instance
		{
			get{
				if (_instance == null)
				{
					_instance = GameObject.Find("/Managers/OceanKingFeatureHandler").GetComponent<OceanKingFeatureHandler>();
				}
				
				return _instance;
			}
		}
		
		// Use this for initialization
		void Start () 
		{
			// Each subscription here has a matching unsubscribe in OnDestroy, and the two lists
			// must stay in step.
			_instance = this;
			VortexFish.OnRelease += Release;
			BombCrab.OnRelease += Release;
			ElecCrab.OnRelease += Release;
			DrillCrab.OnRelease += Release;
			LightningChain.OnRelease += Release;
			
			// Weapon-system explosions and shoot requests both route into this handler.
			OceanKing_WeaponSystem.OnFeatureExplosionEvent += FeatureHitFishRequest;
			OceanKing_WeaponSystem.OnFeatureShootEvent += FeatureShootRequest;
			
			WIN_SCORE_POS_Y = 85;
		}

		/// <summary>
		/// Creates one widget per slot. The own-player prefab goes to the slot that
		/// UnitySeatIDtoNGUISeatID gives for iSeatID, and the other slots get the other prefab. For
		/// example, with seats reversed, seat 0 maps to slot 3.
		/// </summary>
		public void SetupWinScore(int iSeatID)
		{
			m_WinScore = new GameObject[4];
			bool isReverse = PlayerInfoManager.Instance.IsReverseSeat;
			int seatID = UnitySeatIDtoNGUISeatID(iSeatID);
			for(int i=0 ; i<m_WinScore.Length ; i++)
			{
				if(i == seatID)
					m_WinScore[i] = (GameObject)Instantiate(WinScorePrefabObj);
				else
					m_WinScore[i] = (GameObject)Instantiate(WinScoreOtherPrefabObj);
				
				m_WinScore[i].transform.parent = m_NGUI_Player_pos[i];
				// With the default height, slot 2 lands at (0, -85, 0) and slot 1 at (0, 85, 0).
				if(i > 1)
					m_WinScore[i].transform.localPosition = new Vector3(0, -WIN_SCORE_POS_Y, 0);
				else
					m_WinScore[i].transform.localPosition = new Vector3(0, WIN_SCORE_POS_Y, 0);
				m_WinScore[i].transform.localScale = Vector3.one;
				m_WinScore[i].SetActive(false);
			}
		}

		void OnDestroy()
		{
			if(m_WinScore != null)
			{
				for(int i=0 ; i<m_WinScore.Length ; i++)
					m_WinScore[i] = null;
			}

			if(m_feature_fishes!=null)
			{
				m_feature_fishes.Clear();
				// Setting this to null is why DestroyAndRemoveData null-checks each dictionary.
				m_feature_fishes=null;
			}

			VortexFish.OnRelease -= Release;
			BombCrab.OnRelease -= Release;
			ElecCrab.OnRelease -= Release;
			DrillCrab.OnRelease -= Release;
			LightningChain.OnRelease -= Release;
			
			OceanKing_WeaponSystem.OnFeatureExplosionEvent -= FeatureHitFishRequest;
			OceanKing_WeaponSystem.OnFeatureShootEvent -= FeatureShootRequest;
			if(m_FeatureJobList != null)
				m_FeatureJobList.Clear();

			_instance = null;
		}
		
		/// <summary>
		/// Maps the fish subtype to a feature kind: Wind to VortexFish, Flash to LightningChain,
		/// Laser to ElecCrab, Drill to DrillCrab and Bomb to BombCrab. Any other subtype logs an
		/// error and stops before the overload runs.
		/// </summary>
		public void SpecialFishDead(int _fishSubtype, string _featureID, DieFishData _fishInfo, Fish2D.enumFishKind _kind , int _iSeat , int _iBet)
		{
			//SpecialFishDead Message format
			OceanKing_FeatureKind feature_kind=OceanKing_FeatureKind.NON;
			switch((Fish2D.enumFishSubType)_fishSubtype)
			{
			case Fish2D.enumFishSubType.SpecialFish_Wind:
				feature_kind = OceanKing_FeatureKind.VortexFish;
				break;
			case Fish2D.enumFishSubType.SpecialFish_Flash:
				feature_kind = OceanKing_FeatureKind.LightningChain;
				break;
			case Fish2D.enumFishSubType.SpecialFish_Laser:
				feature_kind = OceanKing_FeatureKind.ElecCrab;
				break;
			case Fish2D.enumFishSubType.SpecialFish_Drill:
				feature_kind = OceanKing_FeatureKind.DrillCrab;
				break;
			case Fish2D.enumFishSubType.SpecialFish_Bomb:
				feature_kind = OceanKing_FeatureKind.BombCrab;
				break;
			default:
				Debug.LogError("feature type wrong");
				break;
			}
			
			if(feature_kind == OceanKing_FeatureKind.NON)
				return;
			
			SpecialFishDead(feature_kind,_featureID,_fishInfo,_kind,_iSeat,_iBet);
		}
		
		/// <summary>
		/// Fishs the dead.
		/// </summary>
		/// <param name='_feature_kind'>
		/// 0 is bomb
		/// 1 is drill
		/// 2 is elect
		/// 3 is vortex
		/// 4 is lightning chain
		/// </param>
		/// <param name='_fishInfo'>
		/// _fish location and type
		/// </param>
		/// <param name='_kind'>
		/// _fish kind (GOLD,SILVER,SPECIAL,NORMAL)
		/// </param>
		public void SpecialFishDead(OceanKing_FeatureKind _feature_kind , string _featureID , DieFishData _fishInfo , Fish2D.enumFishKind _kind , int _iSeat , int _iBet)
		{
			//判斷席位是否已被釋放，這可能是非常之久以前發出的訊息
			if(PlayerInfoManager.Instance.IsSeatClosed(_iSeat))
				return ;

			//有重複ID，這是不該有的，可能server送錯，或是client解說錯誤
			if(m_feature_fishes.ContainsKey(_featureID))
			{
				// The duplicate is rejected before anything is created, so the running feature's
				// object and data are left untouched.
				Debug.LogError("[OC_FeatureHandler].SpecialFishDead have the same feature id["+_featureID+"] is runing");
				return ;
			}

			Debug.Log("[OC_FeatureHandler].SpecialFishDead, _fishInfo.sid:"+_fishInfo.Sid+",feature id:"+_featureID+", [start runing]",Debug.PrintLevel.all);

			// Declared outside the try so the catch can destroy a half-built object.
			GameObject _feature = null;
			try{
				//generate feature
				if(_feature_kind == OceanKing_FeatureKind.BombCrab)
				{
					_feature = (GameObject)GameObject.Instantiate(BombCrabPrefabObj);
				}
				else if(_feature_kind == OceanKing_FeatureKind.DrillCrab)
				{
					_feature = (GameObject)GameObject.Instantiate(DrillCrabPrefabObj);
				}
				else if(_feature_kind == OceanKing_FeatureKind.ElecCrab)
				{
					_feature = (GameObject)GameObject.Instantiate(ElecCrabPrefabObj);
				}
				else if(_feature_kind == OceanKing_FeatureKind.LightningChain)
				{
					_feature = (GameObject)GameObject.Instantiate(LightningChainPrefabObj);
				}
				else if(_feature_kind == OceanKing_FeatureKind.VortexFish)
				{
					_feature = (GameObject)GameObject.Instantiate(VortexFishPrefabObj);
				}

				// Nothing is recorded unless a prefab matched the kind. All three dictionaries get
				// the same key, so later lookups by feature ID find the seat and bet.
				if( _feature != null)
				{
					//存入進來
					m_feature_fishes.Add(_featureID,_feature);
					m_feature_seat.Add(_featureID,_iSeat);
					m_feature_bet.Add(_featureID,_iBet);

					//特效魚也要存入同一個資料庫，使得魚的狀態可以同步
					FishMaintainer.Instance.FishIDtoFeatureFishID.Add(_fishInfo.Sid,_featureID);

					_feature.GetComponent<FeatureFish>().Create(_iSeat,_fishInfo , _featureID);

					//發射訊息(SERVER要求client發送請求)
					if(PlayerInfoManager.Instance.m_iSeatID == _iSeat)
					{
						// Only the local player's seat sets these flags. Release clears them once
						// that seat has no feature left.
						PlayerInfoManager.Instance.IsFeaturePlaying = true;
						PlayerInfoManager.Instance.FeaturePlayType = (int)_feature_kind;
						
						// DrillCrab and ElecCrab raise no shoot event here and only switch auto
						// play off. BombCrab, LightningChain and VortexFish raise
						// OnFeatureShootEvent at once with zero coordinates, gun and bullet type.
						if(	_feature_kind == OceanKing_FeatureKind.DrillCrab || 
							_feature_kind == OceanKing_FeatureKind.ElecCrab )
						{
							// when DrillCrab or ElecCrab is coming, turn off the auto play
							OceanKing_UIPlayerControl.Instance.SetOffAutoPlay();	
						}
						else
						{
							OnFeatureShootEvent((int)_feature_kind , _featureID , 0 , 0 , 0 , 0);
						}
					}
				}
			}catch(System.Exception exception)
			{
				// Failures are logged and not rethrown.
				if(_feature!=null)
					Destroy(_feature);
				Debug.LogError(exception.ToString());
			}
		}

		//client得到可以開始射擊的訊息，client發射，要求server開始發放子彈
		public void FeatureShootRequest(int _mouseX , int _mouseY , int _gunType , int _bulletType , string _featureID , int _iFeatureType)
		{
			// Reorders the weapon system's arguments into FeatureShootAction order and forwards
			// them only when someone is subscribed.
			if(OnFeatureShootEvent!=null)
				OnFeatureShootEvent(_iFeatureType,_featureID,_mouseX , _mouseY , _gunType , _bulletType);
		}

		//client發送請求開始射擊
		public void TriggerSign(OceanKing_FeatureKind _feature_kind,string strFeatureID)
		{
			// An unknown ID does nothing. If the trigger seat has since closed, the feature is not
			// started.
			GameObject feature = GetFeatureFishOjbect(strFeatureID);
			if( feature != null)
			{
				Debug.Log("[OC_FeatureHandler].TriggerSign, _feature_kind:"+_feature_kind+", feature id:"+strFeatureID,Debug.PrintLevel.all);
				if(PlayerInfoManager.Instance.IsSeatClosed(feature.GetComponent<FeatureFish>().iTriggerSeatID))
				{
					Debug.LogWarning("[OC_FeatureHandler].TriggerSign, seat player is leave,"+_feature_kind+", feature id:"+strFeatureID);
					return;
				}
				//開始射擊
				feature.GetComponent<FeatureFish>().TriggerSign();
			}
		}
		
		//當client請求可以發射子彈，server回覆可射擊訊息，client射擊
		public void FeatureShootRequestCallback(int iFeatureType , string strFeatureID , int iOdds , int _mouseX = 0 , int _mouseY = 0)
		{
			if(string.IsNullOrEmpty(strFeatureID))
			{
				Debug.LogError("strFeatureID IsNullOrEmpty, iFeatureType:"+iFeatureType);
				return ;
			}
			
			GameObject feature = GetFeatureFishOjbect(strFeatureID);
			if(feature==null)
			{
				Debug.LogError("[OceanKingFeatureHandler] FeatureShootRequestCallback feature fish is null");
				// End on a missing object removes the leftover dictionary entries and the timeout
				// job for this ID.
				End(strFeatureID);
				return ;
			}
			
			Debug.Log("[OC_FeatureHandler].FeatureShootRequestCallback, iFeatureType:"+iFeatureType+", feature id:"+strFeatureID,Debug.PrintLevel.all);

			//不同模式不同射擊
			//總結果
			feature.GetComponent<FeatureFish>().iOdds=iOdds;
			// Odds are stored before Trigger.
			feature.GetComponent<FeatureFish>().Trigger();

			//client發射
			if(iFeatureType == (int)OceanKing_FeatureKind.LightningChain)
			{
				// Only LightningChain and VortexFish fire a bullet here, from the trigger seat at
				// the given position, with the feature ID passed in two argument positions. Other
				// kinds are only triggered.
				OceanKing_WeaponSystem.Instance.ShootBullet(new Vector3(_mouseX,_mouseY,0) , feature.GetComponent<FeatureFish>().iTriggerSeatID , strFeatureID ,(int)OceanKing_FeatureKind.LightningChain,-1,strFeatureID);
			}
			else if( iFeatureType == (int)OceanKing_FeatureKind.VortexFish)
			{
				OceanKing_WeaponSystem.Instance.ShootBullet(new Vector3(_mouseX,_mouseY,0) , feature.GetComponent<FeatureFish>().iTriggerSeatID , strFeatureID , (int)OceanKing_FeatureKind.VortexFish,-1,strFeatureID);
			}
		}

		//client打特效魚，打中後，發出訊息，告知server
		public void FeatureHitFishRequest(string strFeatureID , List<int> veciFishID , int stage = 0)
		{
			if(string.IsNullOrEmpty(strFeatureID))
			{
				Debug.LogError("strFeatureID IsNullOrEmpty");
				return ;
			}
			
			GameObject feature = GetFeatureFishOjbect(strFeatureID);
			if(feature==null)
			{
				Debug.LogError("FeatureHitFishRequest feature FISH is null or empty");
				return ;
			}
			
			// This is the Fish2D subtype number, not OceanKing_FeatureKind.
			int iFeatureType = feature.GetComponent<FeatureFish>().dFishInfo.SubType;
			Debug.Log("[OC_FeatureHandler].FeatureHitFishRequest, iFeatureType:"+iFeatureType+", feature id:"+strFeatureID,Debug.PrintLevel.all);
			//過server確認後，繼續執行
			OnFeatureHitFishesEvent(strFeatureID,iFeatureType.ToString() , stage , veciFishID);
		}
		
		//client 使用Server的訊號，consume請求的範圍，以及射出server指定的魚ID
		public void Play(string strFeatureID, DieFishData[] fishInfoList = null , double dCredit = 0 , int stage = 0)
		{
			if(string.IsNullOrEmpty(strFeatureID))
			{
				Debug.LogError("strFeatureID IsNullOrEmpty");
				return ;
			}
			
			GameObject feature = GetFeatureFishOjbect(strFeatureID);
			if(feature == null)
			{
				Debug.LogError("[OceanKingFeatureHandler] Play feature fish is null, strFeatureID:"+strFeatureID);
				return ;
			}
			
			FeatureFish featurefish = feature.GetComponent<FeatureFish>();
			int iTriggerSeat = featurefish.iTriggerSeatID;
			int iFeatureType = featurefish.dFishInfo.SubType;
			Debug.Log("[OC_FeatureHandler].Play, feature_subtype:"+iFeatureType+", feature id:"+strFeatureID,Debug.PrintLevel.all);

			//發射
			featurefish.Play(fishInfoList,m_feature_bet[strFeatureID]);

			//執行射魚
			switch((Fish2D.enumFishSubType)iFeatureType)
			{
			// Only Bomb, Laser and Drill features kill fish here, using the stored bet. Wind and
			// Flash features only receive FeatureFish.Play. A Drill message with stage 1 also
			// starts score counting.
			case Fish2D.enumFishSubType.SpecialFish_Bomb:
				//execute fish killed by fish id and credit
				FishMaintainer.Instance.FishKilledByServerIDs(iTriggerSeat , m_feature_bet[strFeatureID] , fishInfoList , OceanKing_FeatureKind.BombCrab , null);
				break;
			case Fish2D.enumFishSubType.SpecialFish_Laser:
				FishMaintainer.Instance.FishKilledByServerIDs(iTriggerSeat , m_feature_bet[strFeatureID] , fishInfoList , OceanKing_FeatureKind.ElecCrab , null);
				break;
			case Fish2D.enumFishSubType.SpecialFish_Drill:
				FishMaintainer.Instance.FishKilledByServerIDs(iTriggerSeat , m_feature_bet[strFeatureID] , fishInfoList , OceanKing_FeatureKind.DrillCrab , null);
				if(stage == 1)
					TriggerCountingScore(strFeatureID);
				break;
			}
			
		}

		//client累積分數
		public void TriggerCountingScore(string strFeatureID)
		{
			// An unknown ID is ignored.
			GameObject feature = GetFeatureFishOjbect(strFeatureID);
			if(feature!=null)
				feature.GetComponent<FeatureFish>().TriggerCountingScore();

		}

		//server發送訊息，金額贏分歸0(不善的情況下，client派獎一定比server晚)
		public void End(string strFeatureID)
		{
			if(string.IsNullOrEmpty(strFeatureID))
			{
				Debug.LogError("strFeatureID IsNullOrEmpty");
				return ;
			}
			
			Debug.Log("[OC_FeatureHandler].End, feature id:"+strFeatureID,Debug.PrintLevel.all);
			GameObject feature = GetFeatureFishOjbect(strFeatureID);
			// When the object exists, only FeatureEnd runs and the dictionary entries stay until
			// Release. When it is missing, the data is removed at once.
			if(feature!=null)
			{
				FeatureFish featurefish = feature.GetComponent<FeatureFish>();
				featurefish.FeatureEnd();
			}
			else
			{
				//有可能遊戲執行錯誤，沒有正確的資訊，必須刪除不存在的FEATURE ID
				DestroyAndRemoveData(strFeatureID);
				
				Debug.LogError("[OceanKingFeatureHandler].End feature fish is null id:"+strFeatureID);
			}
		}
		
		//來自SERVER的訊息，client執行
		public void Release(int iSeat , string strFeatureID)
		{
			// Subscribed to every feature class's OnRelease in Start. The local flags are cleared
			// only when no remaining entry in m_feature_seat holds this seat. For example, with
			// two features on the local seat, the first Release keeps IsFeaturePlaying true and
			// the second clears it.
			if(string.IsNullOrEmpty(strFeatureID))
			{
				Debug.LogError("strFeatureID IsNullOrEmpty iSeat:"+iSeat);
				return ;
			}
			
			Debug.Log("[OC_FeatureHandler].Release, feature id:"+strFeatureID,Debug.PrintLevel.all);
			//釋放物件，消除物件特效
			DestroyAndRemoveData(strFeatureID);
			
			//是否正在玩特效魚遊戲
			if(PlayerInfoManager.Instance.m_iSeatID == iSeat && !m_feature_seat.ContainsValue(iSeat))
			{
				PlayerInfoManager.Instance.IsFeaturePlaying = false;
				PlayerInfoManager.Instance.FeaturePlayType = 0;
			}
		}
		
		/// <summary>
		/// Calling this repeatedly only logs. The dictionary removals are no-ops when the key is
		/// absent. Removing the timeout job may also stop the coroutine.
		/// </summary>
		public void DestroyAndRemoveData(string strFeatureID)
		{
			GameObject feature = GetFeatureFishOjbect(strFeatureID);
			//目標存在時
			if(feature!=null)
			{
				Destroy(feature);
			}
			else
			{
				//可能重複執行，無礙
				Debug.Log("[OceanKingFeatureHandler].DestroyAndRelease feature fish is null id:"+strFeatureID, Debug.PrintLevel.all);
			}
			
			if(m_feature_fishes!=null)
			{
				m_feature_fishes.Remove(strFeatureID);
			}
			if(m_feature_seat!=null)
			{
				m_feature_seat.Remove(strFeatureID);
			}
			if(m_feature_bet!=null)
			{
				m_feature_bet.Remove(strFeatureID);
			}
			//移除時間偵查工作
			RemoveCheckFeatureTimeOut(strFeatureID);
		}

		public GameObject GetFeatureFishOjbect(string strFeatureID)
		{
			// Returns null for an empty ID or an unknown key. Unity's overloaded equality also
			// makes a destroyed object still in the map compare equal to null, so callers treat it
			// as missing.
			if(string.IsNullOrEmpty(strFeatureID))
			{
				Debug.LogError("[OceanKingFeatureHandler].GetFeatureFishOjbect feature id IsNullOrEmpty");
				return null;
			}
			
			GameObject feature = null;
			m_feature_fishes.TryGetValue(strFeatureID,out feature);
			return feature;
		}

		//client 取得特效魚物件，從sid 當key
		public GameObject GetFeatureFishOjbectBySID(int iSid)
		{
			// Resolves the feature ID through FishMaintainer. A null result is logged and returns
			// null.
			string strFeatureID = null;

			//從fishmaintainer透過sid來查到fid，類型為特效魚，這裡有記錄特效魚和一般魚的對應表，存sid和true
			strFeatureID = FishMaintainer.Instance.GetFeatureIdBySID(iSid);
			if(strFeatureID != null)
				return GetFeatureFishOjbect(strFeatureID);

			Debug.LogError("[OceanKingFeatureHandler].GetFeatureFishOjbectBySID is null iSid:"+iSid);
			return null;
		}

		/// <summary>
		/// Builds a reversed copy. With four anchors, new index 0 holds old index 3 and new index 1
		/// holds old index 2. Calling it twice restores the original order.
		/// </summary>
		public void ReversePlayerPos()
		{
			if(m_NGUI_Player_pos != null)
			{
				Transform[] _NGUI_Player_pos = new Transform[m_NGUI_Player_pos.Length];
				for(int i=0 ; i<_NGUI_Player_pos.Length ; i++)
				{
					int newIndex = _NGUI_Player_pos.Length-1-i;
					_NGUI_Player_pos[i] = m_NGUI_Player_pos[newIndex];
					
				}
				m_NGUI_Player_pos = _NGUI_Player_pos;
			}
		}

		public Transform GetPlayerNGUIPos(int iSeat)
		{
			// Returns null when the array is unset or the seat is past its end.
			if(m_NGUI_Player_pos != null && iSeat < m_NGUI_Player_pos.Length)
			{
				return m_NGUI_Player_pos[iSeat];
			}
			return null;
		}

		//若玩家離開，則釋放此席位正在播放的特效動畫
		public void ReleaseFeatureBySeatID(int iSeat)
		{
			// End never removes entries synchronously when the object exists, so the enumeration
			// stays valid. For a missing object, End removes the entry during the foreach, which is
			// why the loop walks a copy of the map.
			foreach(KeyValuePair<string,int> seat_pair in new List<KeyValuePair<string,int>>(m_feature_seat))
			{
				if(seat_pair.Value == iSeat)
				{
					string featureID = seat_pair.Key;
					End(featureID);
				}
			}
		}

		//加入時間偵查工作
		public void AddToCheckFeatureTimeOut(float fWaitTime , OceanKing_FeatureKind kind , string strFeatureID , int iTriggerSeat)
		{
			if(m_FeatureJobList == null)
			{
				m_FeatureJobList = new List<FeatureJobData>();
			}
			
			FeatureJobData data = new FeatureJobData(fWaitTime,kind,strFeatureID,iTriggerSeat);
			// Starts the job's timer. CheckFeatureTimeOut later compares it with m_WaitTime.
			data.m_StartTime.Reset();
			m_FeatureJobList.Add(data);
			//當沒有工作時執行
			if(m_FeatureJobList.Count==1)
			{
				StartCoroutine("CheckFeatureTimeOut");
			}
		}
		
		//移除時間偵查工作
		public void RemoveCheckFeatureTimeOut(string strFeatureID)
		{
			if(m_FeatureJobList == null)
				return ;
			
			// Removes only the first job with a matching ID.
			for(int i=0;i<m_FeatureJobList.Count;i++)
			{
				if(m_FeatureJobList[i].m_FeatureID == strFeatureID)
				{
					m_FeatureJobList.RemoveAt(i);
					break;
				}
			}
			//如果沒有可偵測時，停止掉偵測器
			if(m_FeatureJobList.Count == 0)
			{
				StopCoroutine("CheckFeatureTimeOut");
			}
		}
		
		/// <summary>
		/// Removes by reference, for the coroutine, which already holds the expired job.
		/// </summary>
		private void RemoveCheckFeatureTimeOut(FeatureJobData data)
		{
			if(m_FeatureJobList == null)
				return ;
			
			m_FeatureJobList.Remove(data);
			//如果沒有可偵測時，停止掉偵測器
			if(m_FeatureJobList.Count == 0)
			{
				StopCoroutine("CheckFeatureTimeOut");
			}
		}

		/// <summary>
		/// When reversed, seats map 0↔3 and 1↔2, so seat 1 becomes slot 2. A reversed seat outside
		/// 0 to 3 gives -1. Unreversed seats pass through unchanged.
		/// </summary>
		private int UnitySeatIDtoNGUISeatID(int _unitySeatID)
		{
			int NGUI_SeatID = -1;
			if (PlayerInfoManager.Instance.IsReverseSeat)
			{
				//is reverse
				if(_unitySeatID == 0)
					NGUI_SeatID = 3;
				else if(_unitySeatID == 1)
					NGUI_SeatID = 2;
				else if(_unitySeatID == 2)
					NGUI_SeatID = 1;
				else if(_unitySeatID == 3)
					NGUI_SeatID = 0;
			}
			else
			{
				//not reverse
				NGUI_SeatID = _unitySeatID;
			}
			return NGUI_SeatID;
		}
		
		/// <summary>
		/// Waits 0.1 s, then checks jobs one by one with another 0.1 s wait after each unexpired
		/// job. A full pass over three jobs therefore takes about 0.4 s.
		/// </summary>
		IEnumerator CheckFeatureTimeOut()
		{
			while(true)
			{
				yield return new WaitForSeconds(0.1f);
				if(m_FeatureJobList.Count>0)
				{
					// The count captured here bounds the pass, and the second test guards against
					// the list shrinking during the waits.
					int checkTime = m_FeatureJobList.Count;
					for(int i=0;i<checkTime && i<m_FeatureJobList.Count;i++)
					{
						FeatureJobData data = m_FeatureJobList[i];
						if(data.m_StartTime.IsAbove(data.m_WaitTime,false))
						{
							//已經過了我們預設的時間了
							//釋放資料
							End(data.m_FeatureID);
							//移除工作
							RemoveCheckFeatureTimeOut(data);
							// Only one job expires per pass. The loop restarts from the first job
							// after the next wait.
							break;
						}
						yield return new WaitForSeconds(0.1f);
					}
				}
				else
				{
					StopCoroutine("CheckFeatureTimeOut");
				}
			}
		}

		/// <summary>
		/// Ends and force-releases every feature, destroys its object and clears all three
		/// dictionaries.
		/// </summary>
		public void ResetFeatureData()
		{
			try
			{
				if(m_feature_fishes != null)
				{
					//get all feature key
					var key_list = new List<string>(m_feature_fishes.Keys);
					for(int i=0;i<key_list.Count;i++)
					{
						GameObject _gameObject;
						if(m_feature_fishes.TryGetValue(key_list[i],out _gameObject))
						{
							_gameObject.GetComponent<FeatureFish>().FeatureEnd();
							_gameObject.GetComponent<FeatureFish>().EnforceRelease();
						}
						if(_gameObject!=null)
							Destroy(_gameObject);
					}
					
					m_feature_fishes.Clear();
				}
			}catch(System.Exception e)
			{
				// The fish map is emptied even when the loop throws. Seat and bet are cleared
				// below in every case.
				m_feature_fishes.Clear();
				Debug.LogError(e.ToString());
			}
			
			//Clear feature seat ,m_feature_bet
			
			if(m_feature_seat!=null)
				m_feature_seat.Clear();
			
			if(m_feature_bet!=null)
				m_feature_bet.Clear();			
		}
	}
}
