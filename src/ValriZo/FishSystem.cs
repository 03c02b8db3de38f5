/*
 * Turns fish-related server messages into fish spawns and C# events. Init registers one handler
 * per command, and both the full fish script reply and single or group create messages feed each
 * fish record through createFish. createFish maps the record's coordinates and features and hands
 * the result to FishMaintainer. Update measures an average frame rate and, every fps_times
 * seconds, asks the server for a script time sync unless the rate is low and more than 20 fish are
 * tracked. OnDestroy drops the subscribers of FishEvent, FishStringEvent, SceneChangeEvent and
 * ScriptNameEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnitySteer2D.Behaviors;
using JallaNia;

namespace ValriZo
{
	public class FishSystem : BaseSystem
	{
		GameSystem m_GameSystem;

		/// <summary>
		/// Bounds for mapping server x/y percentages onto a pixel range: createFish computes min +
		/// value * (max - min) / 100, so x 0 gives 480 and x 100 gives 852, while y 50 gives 270 +
		/// 105 = 375.
		/// </summary>
		public static int minVideoWidth = 480;
		public static int maxVideoWidth = 852;
        public static int minVideoHeight = 270;
        public static int maxVideoHeight = 480;

        public TextAsset FishArrayConfig;
		public event Action<string> FishEvent;
		public event Action<int> FishStringEvent;
		public event Action<int> SceneChangeEvent;
        public event Action<string> ScriptNameEvent;
        public event Action<bool> SyncKingTaco;
        /// <summary>
        /// update_time counts seconds toward the next sync request at fps_times, while Frames and
        /// FpsAccum gather frames and seconds for the average stored in _Fps each time FpsAccum
        /// passes FpsFrequency seconds.
        /// </summary>
        float update_time = 0;
		int fps_times = 5;
		int Frames = 0;
		float FpsAccum = 0.0f;
		int FpsFrequency = 1;
		/// <summary>
		/// Starting at 30 means the first sync check treats the frame rate as at least 20 before
		/// any measurement exists.
		/// </summary>
		private float _Fps = 30.0f;

		FishData m_FishData = new FishData();
		FishSystemCmd m_FishSystemCmd = new FishSystemCmd();

		public FishSystem(GameClient gameClient):base(gameClient, "fish")
		{
		}

		public override void OnDestroy()
		{
			// Clearing the events stops handlers from firing after teardown and releases
			// references to listener objects.
			FishEvent = null;
			FishStringEvent = null;
			SceneChangeEvent = null;
			ScriptNameEvent = null;
		}

		public override void Init()
		{
			// m_GameSystem is taken from the client here, so it is null until Init runs.
			m_GameSystem = m_GameClient.getGameSystem ();

			// 捕魚協議
			Register(m_FishSystemCmd.fish_create, onCreateFish);

			// 魚群腳本
			Register(m_FishSystemCmd.fish_script, onFishScript);

			// 魚群同步
			Register(m_FishSystemCmd.fish_script_time, onFishScriptTime);
			
			// 捕魚事件
			Register(m_FishSystemCmd.fish_event, OnReceiveFishEvent);

			// 捕魚事件腳本
			Register(m_FishSystemCmd.fish_script_event, OnReceiveFishScriptEvent);

			// 場景切換
            Register(m_FishSystemCmd.fish_scene, OnReceiveSceneChange);

            Register(m_FishSystemCmd.fish_feature_event, OnFeatureFishEvent);

            // This command is registered by its literal name rather than through m_FishSystemCmd.
            Register ("script_name", OnReceiveScriptName);
		}

		/// <summary>
		/// 每幀調用
		/// </summary>
		public override void Update()
		{
            update_time += Time.deltaTime;
			FpsAccum += Time.deltaTime;
			++Frames;
			// Once fps_times (5) seconds have built up, a sync is requested if the average is at
			// least 20 fps, or, when lower, only if FishMaintainer tracks 20 or fewer fish;
			// otherwise update_time keeps growing and the check repeats every frame until a branch
			// passes.
			if (update_time >= fps_times)
			{
				if (_Fps >= 20.0f)
				{
					update_time = 0;
					FishScriptTimeRequest();
				}
				else if (_Fps < 20 && FishMaintainer.Instance.FishServerIDs.Count <= 20)
				{
					update_time = 0;
					FishScriptTimeRequest();
				}
			}
			// Example: 31 frames over 1.02 seconds gives _Fps of about 30.4, after which both
			// accumulators restart.
			if (FpsAccum > FpsFrequency)
			{
				//	Frames/FpsAccum  为该FpsFrequency秒的平均帧率
				this._Fps = Frames / FpsAccum;

				FpsAccum = 0;
				Frames = 0;
			}
		}

		/// <summary>
		/// 發送同步時間請求
		/// </summary>
		public void FishScriptTimeRequest ()
		{	
			// The sync request has an empty body; only the command identifies it.
			JSON req = new JSON();

			Send(m_FishSystemCmd.fish_script_time, req);
		}

		/// <summary>
		/// 接收同步時間消息
		/// </summary>
		public void onFishScriptTime (JSON data)
		{
			int current = data.ToInt(m_FishData.current);
		}

		/// <summary>
		/// Asks the server for the current fish script; the reply reaches onFishScript and is
		/// applied by InitFishScript.
		/// </summary>
		public void FishScriptRequest ()
		{	
			JSON req = new JSON();

			Send(m_FishSystemCmd.fish_script, req);
		}

		public void onFishScript(JSON data)
		{
			InitFishScript(data);
		}

		/// <summary>
		/// 初始化魚群腳本
		/// </summary>
		public void InitFishScript(JSON data)
		{
			int current = data.ToInt(m_FishData.current);
			int scene = data.ToInt(m_FishData.scene);
			int syncCount = 0;

			JSON[] fish_group = data.ToArray<JSON>(m_FishData.fish_group);

            // Scene 1003 is written into the shared game info and announced through SyncKingTaco
            // before any fish are created.
            if (scene == 1003)
            {
                GameClient.Instance.getGameSystem().GameInfo().SceneID = scene;
                if (SyncKingTaco != null)
                {
                    SyncKingTaco(true);
                }
            }

            for(int i = 0; i < fish_group.Length; ++i)
			{
				JSON fish_data = fish_group[i];

				int type = fish_data.ToInt (m_FishData.type);
				int frame = fish_data.ToInt (m_FishData.frame);
				// syncTime is how far along a fish already is, e.g. current 500 and frame 420 give
				// 80.
				float syncTime = (float)(current - frame) * 1.0f;
				
				// createFish gets the unadjusted syncTime and applies the teleport delay itself,
				// and the count below repeats that subtraction locally.
				createFish(fish_data, syncTime);
				
				if (fish_data.ToInt (m_FishData.teleport) == 1) {
					syncTime -= SkillSummonObject.DelayCreateFishTime;
				}
				// Only fish with a positive syncTime after the teleport delay, and not of type 24,
				// are counted; these match the non-path fish that createFish activates with a
				// catch-up time.
				if (syncTime > 0 && type != 24) {
					syncCount += 1;
				}
			}
			
			// With catch-up fish pending, FishMaintainer is told how many to wait for; with none,
			// including an empty fish_group, sync is declared finished at once.
			if (syncCount > 0) 
			{
				FishMaintainer.Instance.m_NeedSyncCount = syncCount;
			} 
			else 
			{
				FishMaintainer.Instance.InitFishSyncFinish();
			}
		}

		/// <summary>
		/// 創建魚群
		/// </summary>
		public void createFishGroup(JSON data)
		{
			// Group members all spawn with syncTime 0, at their starting state.
			JSON[] fish_group = data.ToArray<JSON>(m_FishData.fish_group);
			foreach(JSON fish_data in fish_group)
			{
				createFish(fish_data, 0.0f);
			}
		}

		/// <summary>
		/// 發送魚游出協議
		/// </summary>
		/// <param name='fish_id'>
		/// 魚id
		/// </param>
		public void FishOutRequest (int fish_id)
		{
			JSON req = new JSON();
			
			// The fish id is the only field of the fish_out request.
			req[m_FishData.id] = fish_id;
			
			Send(m_FishSystemCmd.fish_out, req);
		}

		/// <summary>
		/// 創建魚
		/// </summary>
		public void createFish(JSON fish_data, float syncTime = 0.0f)
		{
			int id = fish_data.ToInt (m_FishData.id);
			
			int type = fish_data.ToInt (m_FishData.type);
			int feature = fish_data.ToInt (m_FishData.feature);
			int position = fish_data.ToInt (m_FishData.position);
			int subType = fish_data.ToInt(m_FishData.sub_type);
			// Multiplying before dividing keeps integer precision, e.g. x 50 gives 480 + 18600 /
			// 100 = 666.
			int x = minVideoWidth + fish_data.ToInt (m_FishData.x) * (maxVideoWidth - minVideoWidth) / 100;
			int y = minVideoHeight + fish_data.ToInt (m_FishData.y) * (maxVideoHeight - minVideoHeight) / 100;
			
			int o = fish_data.ToInt (m_FishData.o);
			int size = fish_data.ToInt (m_FishData.size);
			int min_bet = fish_data.ToInt(m_FishData.min_bet);
			
			// features has size slots, all zero except index position, which holds feature; if
			// position is outside 0..size-1 every slot stays zero, and size 0 gives an empty
			// array.
			int[] features = new int[size];
			for(int i = 0; i < size; ++i)
			{
				if(i == position)
				{
					features[i] = feature;
				}
				else
				{
					features[i] = 0;
				}
			}

			int teleport = fish_data.ToInt(m_FishData.teleport);
            float teleport_rotate = 0.0f;
            // Teleported fish skip the percentage mapping: the raw x/y go through
            // Fish2D.unity2Cocos, and teleport_rotate turns the fish toward the ocean centre,
            // offset by 90 degrees.
            if(teleport == 1)
            {
                Vector3 pos = Fish2D.unity2Cocos(new Vector3(fish_data.ToInt(m_FishData.x), fish_data.ToInt (m_FishData.y), 0.0f));
				
                x = (int)pos.x;
                y = (int)pos.y;
                Vector3 dirPos = new Vector3(OceanKingGameData.conOceanWidth / 2.0f - pos.x, OceanKingGameData.conOceanHeight / 2.0f - pos.y, 0.0f);
                // Atan2 gives the angle of the vector to the centre, so a fish directly below the
                // centre gets 90 degrees and ends with rotation 0.
                teleport_rotate = FishRigidBody2D.RadiansToDegrees(Mathf.Atan2 (dirPos.y, dirPos.x)) - 90;

				// 區域傳送的魚會延遲一段特效時間才出現
                syncTime -= SkillSummonObject.DelayCreateFishTime;
            }

			string path = fish_data.ToString(m_FishData.path);
			// A non-empty path overrides the mapping above: the raw x/y and the full syncTime go
			// to the path overload, whatever the type or the sign of syncTime.
			if(path != string.Empty)
			{
				x = fish_data.ToInt(m_FishData.x);
				y = fish_data.ToInt(m_FishData.y);
				FishMaintainer.Instance.FishActive((Fish2D.enumFishType)type, x, y, o, size, path, features, id, syncTime);
			}
			else
			{
				// Without a path, a positive syncTime spawns the fish partway along, and type 24
				// is then not spawned at all; otherwise the fish starts at 0 with o and the
				// teleport flag false.
				if (syncTime > 0.0f)
				{
					if (type != 24)
					{
						if (teleport == 1)
						{
							FishMaintainer.Instance.FishActive((Fish2D.enumFishType)type, x, y, teleport_rotate, features, 0, id, size, true, syncTime, subType, min_bet);
						}
						else
						{
							FishMaintainer.Instance.FishActive((Fish2D.enumFishType)type, x, y, o, features, 0, id, size, false, syncTime, subType, min_bet);
						}
					}
				}
				else
				{
					FishMaintainer.Instance.FishActive((Fish2D.enumFishType)type, x, y, o, features, 0, id, size, false, 0.0f, subType, min_bet);
				}
			}
		}
		
		/// <summary>
		/// 創建魚群活動
		/// </summary>
		public void onCreateFish(JSON data)
		{
			// script_type chooses between one record under the fish key and a fish_group array;
			// any other value is ignored.
			string script_type = data.ToString (m_FishData.script_type);
			
			if (script_type == m_FishData.fish) {

				JSON fish_data = data.ToJSON (m_FishData.fish);
				createFish (fish_data, 0.0f);
			} else if (script_type == m_FishData.fish_group) {
					createFishGroup(data);
			}
		}

		public void OnReceiveSceneChange (JSON data)
		{
			Global.DebugLog("FishSystem:OnReceiveSceneChange:" + data.serialized);
			int scene = data.ToInt (m_FishData.scene);
			if (SceneChangeEvent != null) {
				SceneChangeEvent(scene);
			}
		}

		private void OnReceiveFishEvent(JSON Data)
		{
			Global.DebugLog("FishSystem:OnReceiveFishEvent" + Data.serialized);
			int type = Data.ToInt(m_FishData.type);
            string id = Data.ToString(m_FishData.id);
			if (FishEvent != null) {
                FishEvent(id);
			}
			
		}

		private void OnReceiveFishScriptEvent(JSON Data)
		{
			Global.DebugLog("FishSystem:OnReceiveFishScriptEvent" + Data.serialized);
			int type = Data.ToInt(m_FishData.type);
			if (FishStringEvent != null) {
				FishStringEvent(type);
			}
		}

		private void OnReceiveScriptName(JSON Data)
		{
			string scriptName = Data.ToString ("name");
			if (ScriptNameEvent != null) 
			{
                ScriptNameEvent(scriptName);
			}
		}

		private void OnFeatureFishEvent(JSON Data)
		{
				SpecialFish_ZalnelinFish (Data);
		}

		/// <summary>
		/// The fish is looked up by server id; if none is found nothing happens, and a fish of any
		/// other type only logs an error, so odds and level apply only to the Zalnelin type.
		/// </summary>
		void SpecialFish_ZalnelinFish (JSON Data)
		{
				int id = Data.ToInt ("fish_id");
				int odds = Data.ToInt ("odds");
				int level = Data.ToInt ("level");
				
				Fish2D FishNeedChange = FishMaintainer.Instance.GetFishBySID (id);
				
				if (FishNeedChange != null) 
				{
						if (FishNeedChange.type != Fish2D.enumFishType.enumType_ZalnelinFish) 
						{
								Debug.LogError ("Get Wrong Fish !! this is " + FishNeedChange.type.ToString ());
						} 
						else 
						{
								FishNeedChange.ZalnelinFishOddRefresh (odds, level);
						}
				}
		}

		void SpecalFish_TreatureEvent (JSON Data)
		{
				int id = Data.ToInt ("id");
				int wins = Data.ToInt ("win");
				int seats = Data.ToInt ("seats");
				int odds = Data.ToInt ("odds");
				
				
				FishDieEventArgs e = new FishDieEventArgs ();
				
				DieFishData fishdata = new DieFishData ();
				e.PlaySeat = seats;
				e.DieFishDataList.Clear ();
				
				fishdata.Wins = wins;
				fishdata.Odds = odds;
				fishdata.Pos = FishMaintainer.Instance.GetFishBySID (id).transform.position;
				
				e.DieFishDataList.Add (fishdata);
				
				
				// bFortuneGodSeat is true when the award belongs to another seat, so only the main
				// player's wins are added to the credit list, and the sound plays only for those
				// wins with odds of 3 or more.
				bool bFortuneGodSeat = seats != m_GameSystem.getMainPlayerSeat ();
				
				if (!bFortuneGodSeat) 
				{
						m_GameSystem.AddMoneyToList (wins);
				}
				
				if (odds >= 3 && !bFortuneGodSeat) 
				{
						JallaNia.AudioManager.Instance.PlaySoundTreasureBowls (1f);
				}
				
				ShowAwardsManager.Instance.ShowMoneyAward (e, bFortuneGodSeat, false, true);
				
		}
		
		

		/// <summary>
		/// Raises FishStringEvent with the given type, the same event fed by fish_script_event
		/// messages.
		/// </summary>
		public void KingComingSync (int type)
		{
				if (FishStringEvent != null)
				{
					FishStringEvent (type);
				}
		}

        

	}
}
