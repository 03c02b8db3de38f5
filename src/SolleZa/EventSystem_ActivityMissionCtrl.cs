/*
 * Asks the server for an activity-mission reward and, when the reply flags a roulette, follows up
 * with a flash-sale request for the mission wheel and opens the piggy-bank roulette popup. Reward
 * results reach listeners through OnCollectActivityMission, and the popup's own callback is
 * forwarded through OnPiggyBankRoulettePopUp. The roulette reply handler hands control back to
 * RewardMessageCtrl.ShowNextReward on every path that does not end with the popup's callback
 * hooked.
 */
using UnityEngine;
using System;
using Ark;
using DG.Tweening;


namespace SolleZa
{
	public class EventSystem_ActivityMissionCtrl
	{
		/// <summary>
		/// Taken from EventSystemCtrl.Instance in the constructor, so that singleton must exist
		/// before this object is created; only its CmdSender is used.
		/// </summary>
		private EventSystemCtrl m_Ctrl;

		//=================CallBack
		public Action<JSON> OnCollectActivityMission;
		/// <summary>
		/// Raised with the bool the roulette popup reports through
		/// OnPiggyBankRouletteMonoPopAction.
		/// </summary>
		public Action<bool> OnPiggyBankRoulettePopUp;


		public EventSystem_ActivityMissionCtrl ()
		{
			m_Ctrl = EventSystemCtrl.Instance;
		}

        //================== Mission
		public void SendCollectActivityMissionReward(string _sMissionID, string _sEvent)
		{
			JSON data = new JSON ();
			data["mission_id"] = _sMissionID;
			data["event"] = _sEvent;
			m_Ctrl.CmdSender.Send(CMD.COLLECT_ACTIVITY_MISSION_REWARD, data, CmdData.LEVEL.NOMRAL,new Ark.ArkClient.ArkCallback(CollectActivityMissionRewardCallBack));
		}

		/// <summary>
		/// A non-OK status or a null reply is dropped silently: no listener is raised and no
		/// roulette is requested. Listeners get the inner data object before is_roulette is read,
		/// so they see the collect result before the wheel request goes out.
		/// </summary>
		private void CollectActivityMissionRewardCallBack(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
		{
			//{"result":"OK","cmd":"collect_activity_mission_reward","sn":672,"elapsed":0,"fields":{},"data":{"status":2,"mission_id":"10000035","is_roulette":false}}}}
			if(status != ArkClient.ResultStatus.OK || arkData == null)return;

			if(arkData != null && arkData.fields.ContainsKey("data"))
			{
				JSON taskData = arkData.ToJSON("data");
				if(OnCollectActivityMission != null)
				{
					OnCollectActivityMission(taskData);
				}

				bool isRoulette = taskData.ToBoolean("is_roulette");
				if(isRoulette == true)
				{
					SendGetActivityMissionRoulette();
				}
			}
		}

        //============================================================ Roulette
		#region Roulette
		public	void SendGetActivityMissionRoulette( )
		{
			JSON data= new JSON();
			// Payment type and language come from the BuyCtrl and LanguageCtrl singletons; app_id
			// is included only when BuyCtrl holds a non-empty one.
			data["pay_type"] = BuyCtrl.Instance.m_sPayType;
			if(string.IsNullOrEmpty(BuyCtrl.Instance.m_sAppID) == false)
			{
				data["app_id"] = BuyCtrl.Instance.m_sAppID;
			}
			data["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer(string.Empty);
			data["event"] = "activity_mission_wheel";
			// Goes through NetCnct.Instance.SendCmd with the flash-sale command, not through
			// m_Ctrl.CmdSender as the collect request does.
			NetCnct.Instance.SendCmd(CMD.GET_FLASH_SALE, data, GetActivityMissionRouletteCallBack);
		}
		
		private void GetActivityMissionRouletteCallBack( string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
		{
			GetProductData _GetTopUpData = new GetProductData();
			if ( status != ArkClient.ResultStatus.OK) 
			{
				Debug.LogError("GetActivityMissionRouletteCallBack callback: sArkType=" + arkType + 
				               " arkStatus=" + status.ToString()
				               + " error=" + www.error);
				RewardMessageCtrl.Instance.ShowNextReward();
				return;		
			}
			// A reply that arrives while a scene is loading opens no popup; it is logged and the
			// reward queue moves on.
			if(LoadSceneManager.Instance.NowState == SceneState.Loading)
			{
				Debug.LogError("ERROR GetActivityMissionRouletteCallBack In Loading");
				RewardMessageCtrl.Instance.ShowNextReward();
				return;
			}
			
			// Any exception thrown while reading the reply or opening the popup is caught, logged
			// by message only, and the reward queue moves on.
			try
			{
				if(arkData != null)
				{
					if( arkData.fields.ContainsKey("data") == true)
					{
						JSON dataArkData =  arkData.ToJSON("data");
						
						if(dataArkData != null && dataArkData.fields.ContainsKey("event") == true)
						{
							// The popup opens only when SetRouletteResultPiggyData reports
							// success; the event name is copied after that, from the same data
							// object.
							bool isSetComplete = _GetTopUpData.m_RouletteData.SetRouletteResultPiggyData(dataArkData);
							if(isSetComplete == true)
							{
								_GetTopUpData.m_sEventName = dataArkData.ToString("event");
								PiggyBankRouletteMono tempScript = PopUpMessageCtrl.ShowPiggyBankRouletteMessage(_GetTopUpData).GetComponent<PiggyBankRouletteMono>();
								if(tempScript != null)
								{
									// Once the callback is hooked, control passes to
									// OnPiggyBankRouletteMonoPopAction instead of ShowNextReward
									// being called here.
									tempScript.s_isPopUpCallback += OnPiggyBankRouletteMonoPopAction;
								}
								else
								{
									RewardMessageCtrl.Instance.ShowNextReward();
								}
							}
							else
							{
								RewardMessageCtrl.Instance.ShowNextReward();
							}
						}
						else
						{
							RewardMessageCtrl.Instance.ShowNextReward();
						}
					} 
					else
					{
						RewardMessageCtrl.Instance.ShowNextReward();
						Debug.LogError("GetActivityMissionRouletteCallBack callback: None");
						
					}
				}
				else
				{
					RewardMessageCtrl.Instance.ShowNextReward();
				}
			}
			catch(Exception ex)
			{
				RewardMessageCtrl.Instance.ShowNextReward();
				Debug.LogError(ex.Message);
				
				
			}
		}
		#endregion

		/// <summary>
		/// Passes the flag on unchanged; with no listener on OnPiggyBankRoulettePopUp the flag is
		/// dropped.
		/// </summary>
		public void OnPiggyBankRouletteMonoPopAction(bool _isPopUp)
		{
			if(OnPiggyBankRoulettePopUp != null)
			{
				OnPiggyBankRoulettePopUp(_isPopUp);
			}
		}


		/// <summary>
		/// Returns a JSON whose serialized text is a fixed sample roulette reply, with a data
		/// object holding an event key and product content in the shape the roulette callback
		/// reads.
		/// </summary>
		private JSON GetTestRoultteJsData()
		{
			JSON resultJS = new JSON();
			
			string sJs = "{\"data\": {\n            \"left_number\": 1,\n            \"total_number\": 1,\n            \"product_content\": [\n                {\n                    \"flash_sale_id\": \"PW1007333600054_0\",\n                    \"total_item\": {},\n                    \"product_id\": \"spec06\",\n                    \"vip_point\": 4000,\n                    \"price\": 99.99,\n                    \"max_rate\": 10.0,\n                    \"currency_id\": \"USD\",\n                    \"base_item\": {\n                        \"coin\": 100000000\n                    },\n                    \"item_id\": 6,\n                    \"wheel_map\": [\n                        { \"color\": \"blue\", \"rate\": 1.4},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"blue\", \"rate\": 1.5},\n        \t\t\t  { \"color\": \"red\", \"rate\": 3.5}\t\t\t\t \n    ],\n                    \"pay_id\": \"spec06\"\n                }\n            ],\n            \"promo_type\": 0,\n            \"left_time\": 60,\n            \"ad_pic_url\": {\n                \"result\": \"http://cdn.example/roulette/Xmas_Result.png\",\n                \"preface\": \"https://cdn.example/roulette/Xmas_Preface.png\"\n            },\n            \"event\": \"activity_event_wheel\"\n}\n}";
			
			resultJS.serialized = sJs;
			
			return resultJS;
		}
	}
}
