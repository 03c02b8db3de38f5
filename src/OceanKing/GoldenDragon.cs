/*
 * Plays the golden dragon kill sequence and pays it out. Explosion stores the win, bet and killer
 * seat, shows the explosion objects, and uses the one nearest the world origin as the totem spawn
 * point. It also computes a collect point beside the killer's seat, shakes the camera and plays a
 * sound. It then schedules the totem after 2 s and the sign after 1.5 s. Unity does not call
 * DragonUpdate itself, so the owner must tick it. It steps through HIT, CREATE_TOTEM,
 * COLLECT_TOTEM and END: it waits, eases the totem to the collect point, destroys the spawned
 * objects, drops coins and restores the idle dragon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace OceanKing
{
	public class GoldenDragon : MonoBehaviour
	{
		public GameObject dragon_main_anime;

		/// <summary>
		/// Set true on the END tick and cleared on the next DragonUpdate, because END returns the
		/// state to HIT.
		/// </summary>
		public bool bIsFinish  = false;

		public GameObject DragonCreateTotemPrefabObj;
		private GameObject dragon_create_totem_obj;
		public GameObject DragonTotemPrefabObj;
		private GameObject dragon_totem_obj;

		public GameObject DragonSignPrefabObj;
		private GameObject dragon_sign_obj;


		private Camera UICamera;

		public List<GameObject> dragon_explosion_objs = new List<GameObject>();

		/// <summary>
		/// Smallest distance to the origin seen during Explosion. Each call resets it to 9999.
		/// </summary>
		private float min_mag;
		/// <summary>
		/// Seconds spent in the current state. It is zeroed on every transition.
		/// </summary>
		private float fCurTime;

		//ドロップ用
		private int iTotalWin;
		private int iBet;

		private Vector3 create_totem_pos;
		/// <summary>
		/// Holds create_totem_pos negated when the local seat is above 1, and an unchanged copy
		/// otherwise.
		/// </summary>
		private Vector3 create_totem_pos_ngui;
		public float COLLECT_SIGN_POS_Y;
		public float COLLECT_TOTEM_POS_Y ;
		public float COLLECT_TOTEM_TIME;

		//サイン用
		public float COUNTING_BIAS_POS_Y ;
		public float COUNTING_SCORE_HIGHT ;

		private Vector3 collect_totem_pos;//回収位置
		private Vector3 collect_counting_num_pos;//カウンティングポジション

		public enum enumDragonState
		{
			HIT,
			CREATE_TOTEM,		//トーテムを作成
			COLLECT_TOTEM,		//トーテムを回収
			END,
		}


		private enumDragonState state;


		private GameObject big_coin_number_go;

		public void Start()
		{
			// Start overwrites any inspector value with 2 seconds.
			COLLECT_TOTEM_TIME = 2f;

			fCurTime = 0f;
			state = enumDragonState.HIT;
		}
		public void DragonUpdate()
		{
			switch(state)
			{
			case enumDragonState.HIT:

				bIsFinish  = false;
				break;

			case enumDragonState.CREATE_TOTEM:

				fCurTime += Time.deltaTime;	

				// The totem stays at its spawn point for 2.5 s before collection starts.
				if(fCurTime > 2.5f)
				{
					fCurTime = 0f;
					state = enumDragonState.COLLECT_TOTEM;
				}
				break;

			case enumDragonState.COLLECT_TOTEM:
				
				fCurTime += Time.deltaTime;	
				
				// Progress is normalised, clamped to 1, and then eased with a sine curve. At half
				// of COLLECT_TOTEM_TIME, t = sin(π/4) ≈ 0.707, so the totem has covered about 71%
				// of the path.
				float t = fCurTime / COLLECT_TOTEM_TIME;
				if(t > 1f)
				{
					t = 1f;
				}
				
				t = Mathf.Sin(t * Mathf.PI * 0.5f);
				
				Vector3 pos = Vector3.Lerp(create_totem_pos,collect_totem_pos, t);
				// Within 1 unit of the target the totem snaps onto it. The state ends only once
				// fCurTime passes 2.5 × COLLECT_TOTEM_TIME (5 s with Start's value), so the totem
				// lingers at the target.
				if((pos - collect_totem_pos).magnitude < 1f)
				{

					dragon_totem_obj.transform.position = collect_totem_pos;
					
					if(fCurTime > COLLECT_TOTEM_TIME * 2.5f)
					{
						fCurTime = 0f;		
						state = enumDragonState.END;
					}
				}
				else
				{
					dragon_totem_obj.transform.position = pos;
				}
				
				break;

			case enumDragonState.END:

				bIsFinish  = true;
				Destroy(dragon_sign_obj);
				Destroy(dragon_totem_obj);
				Destroy(dragon_create_totem_obj);

				dragon_sign_obj = null;
				dragon_totem_obj = null;

				fCurTime = 0f;
				// Going back to HIT lets the same component run another Explosion.
				state = enumDragonState.HIT;

				//////////////
				//DROP COIN
				bool bOtherPos = PlayerInfoManager.Instance.IsOtherPlayersSeat(iKillerSeatID);
				// Coins drop from the collect point using the stored bet, killer seat and total
				// win. bOtherPos is the result of IsOtherPlayersSeat for the killer.
				OceanKing_DropItemSystem.Instance.DropCoins(collect_totem_pos, iBet, bOtherPos, iKillerSeatID, iTotalWin, true);

				//デフォルトに戻す
				End();

				break;
			}
		}

		private int iKillerSeatID;

		IEnumerator CreateSign()
		{
			// The sign appears 1.5 s after Explosion, parented to the UI camera at zero local
			// position and unit scale. CollectSign starts the score count 4 s later, 5.5 s after
			// Explosion.
			yield return new WaitForSeconds(1.5f);
			dragon_sign_obj = (GameObject)GameObject.Instantiate(DragonSignPrefabObj);

			dragon_sign_obj.transform.parent = UICamera.transform;
			dragon_sign_obj.transform.position = Vector3.zero;
			dragon_sign_obj.transform.localPosition = Vector3.zero;
			dragon_sign_obj.transform.localScale = Vector3.one;
			
			dragon_sign_obj.GetComponent<FeatureDeclare>().Trigger(iKillerSeatID, UICamera.GetComponent<Camera>());

			StartCoroutine(CollectSign());

		}
		IEnumerator CollectSign()
		{
			yield return new WaitForSeconds(4f);
			dragon_sign_obj.GetComponent<FeatureDeclare>().TriggerCountingScore(iTotalWin);
		}

		public void Explosion(int _total_win,int _iBet, int _iKilledSeatID,Camera _uiCam)
		{
			iTotalWin = _total_win;
			iBet = _iBet;
			min_mag = 9999f;

			dragon_main_anime.SetActive(false);

			iKillerSeatID = _iKilledSeatID;
			UICamera = _uiCam;

			for(int i = 0 ; i < dragon_explosion_objs.Count ; i++)
			{
				GameObject _go = dragon_explosion_objs[i];
				_go.SetActive(true);
				_go.GetComponentInChildren<Animator>().Play(0,0,0);
				
				// Measures distance from the world origin, and the nearest object becomes the
				// spawn point. With an empty list, create_totem_pos keeps its previous value.
				float _mag = (_go.transform.position - new Vector3(0,0,0)).magnitude;
				if(_mag < min_mag)
				{
					min_mag = _mag;
					create_totem_pos = _go.transform.position;
				}
			}

			int seat_id = PlayerInfoManager.Instance.m_iSeatID;
			// Uses the local player's seat here, not the killer's.
			if(seat_id > 1)
			{
				create_totem_pos_ngui = -create_totem_pos;
			}else
			{
				create_totem_pos_ngui = create_totem_pos;
			}

			// The collect point is the killer's player-info position shifted by
			// COLLECT_TOTEM_POS_Y: up for seats 0 and 1, down for the others.
			Vector3 target_pos = PlayerInfoManager.Instance.GetPlayerInfoPosition(iKillerSeatID).position;
			Vector3 target_ngui_pos = PlayerInfoManager.Instance.GetNGUIPlayerPosition(iKillerSeatID).localPosition;

			//TOTEM
			collect_totem_pos = target_pos + new Vector3(0,  iKillerSeatID <= 1 ? COLLECT_TOTEM_POS_Y : -COLLECT_TOTEM_POS_Y ,0);
			collect_counting_num_pos = target_ngui_pos;

			//SIGN
			float _fsign_bias = COLLECT_SIGN_POS_Y + COUNTING_BIAS_POS_Y ;
			if(PlayerInfoManager.Instance.IsReverseSeat)
			{
				collect_counting_num_pos += new Vector3(0,  iKillerSeatID <= 1 ? -_fsign_bias + COUNTING_SCORE_HIGHT : _fsign_bias ,0);
			}
			else
			{
				collect_counting_num_pos += new Vector3(0,iKillerSeatID <= 1 ? _fsign_bias : -_fsign_bias + COUNTING_SCORE_HIGHT ,0);
			}

			OceanKingSceneModule.Instance.TriggerCameraShake(1.5f, 10);

			// Plays at half volume when IsOtherPlayersSeat returns true for the local seat id.
			float vol = PlayerInfoManager.Instance.IsOtherPlayersSeat(seat_id) ? 0.5f : 1.0f;
			OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._41_catch_bigfish, vol);

			// Invoke finds the method by its name string, so renaming CreateTotem would silently
			// stop the totem from spawning.
			Invoke("CreateTotem",2f);
			StartCoroutine(CreateSign());
		}


		/// <summary>
		/// Seats above 1 get the totem rotated 180 degrees about z.
		/// </summary>
		private Quaternion GetRotation(int iSeatID)
		{
			if(iSeatID > 1)
			{
				return Quaternion.Euler(new Vector3(0f,0f,180f));
			}
			else
			{
				return Quaternion.Euler(new Vector3(0f,0f,0f));
			}

		}

		private void CreateTotem()
		{

			dragon_create_totem_obj = GameObject.Instantiate(DragonCreateTotemPrefabObj,create_totem_pos,Quaternion.identity) as GameObject;
			dragon_totem_obj = GameObject.Instantiate(DragonTotemPrefabObj,create_totem_pos,Quaternion.identity) as GameObject;
			dragon_totem_obj.transform.rotation = GetRotation(iKillerSeatID);
			state = enumDragonState.CREATE_TOTEM;
		}


		/// <summary>
		/// Restores the idle look: the main dragon is shown and every explosion object is hidden.
		/// It is called from the END state and can also be called from outside.
		/// </summary>
		public void End()
		{
			dragon_main_anime.SetActive(true);

			for(int i = 0 ; i < dragon_explosion_objs.Count ; i++)
			{
				GameObject _go = dragon_explosion_objs[i];
				_go.SetActive(false);
			}
		}

		void OnDestroy()
		{
			if(dragon_explosion_objs != null)
			{
				dragon_explosion_objs.Clear();
				dragon_explosion_objs = null;
			}
		}
	}
}
