/*
 * A feature fish that catches every live fish of the same kind as its trigger fish. Trigger sends
 * the hit request, but only from the client whose seat triggered it. Play shows the catch effects,
 * the vortex and the declare sign, and schedules score counting 4.5 seconds later. Update then
 * calls CountingScore on one frame, which shows the total on the sign and schedules the win audio
 * and FeatureEnd. FeatureEnd destroys the spawned objects and raises the static OnRelease with the
 * seat and feature id.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnitySteer2D.Behaviors;

namespace OceanKing
{
    public class VortexFish : FeatureFish
    {
        public delegate void ReleaseAction(int seat, string iFeatureID);

        public static event ReleaseAction OnRelease;

        public GameObject VortexPrefabObj = null;       //預置龍捲風Object
        public GameObject VortexSignPrefabObj = null;

        public float SIGN_COLLECT_SPEED = 1f;          //DragShip時的速度


        /// <summary>
        /// Seat returned by GetSeatID in Play; -1 until then or when that lookup fails.
        /// </summary>
        private int m_iPlayerSit = -1;
        private GameObject m_vortex_sign_obj = null;    //龍捲風印章Object
        private bool is_trigger_counting_score = false; //是否計分動畫
        private Vector3 target_pos;                     //主角ship的位置
        private Vector3 show_counting_target_pos;       //要顯示分數的位置(overlay)
        private float counting_tick = 0f;
        private List<object> m_FishInfoList = null;
        private GameObject vortex_obj = null;
        public float VORTEX_POS_BIAS = 0f;              //轉換座位時，龍捲風印章與龍捲風位置的差異量
        public float SIGN_COLLECT_POS_BIAS = 0;         //DragSign對應player座位時，加上的偏移


        private DieFishData trigger_fish_info; //trigger fish data (Commit use)
        void Start()
        {
        }
        public override void Create(int _iSeat, DieFishData _dFishInfo, string _sFeatureID)
        {
            base.Create(_iSeat, _dFishInfo, _sFeatureID);
            // Vertical offset of the vortex from the seat: +300 for seats 0 and 1, -300 for higher
            // seats.
            VORTEX_POS_BIAS = (iTriggerSeatID <= 1) ? 300 : -300;
            SIGN_COLLECT_SPEED = 5f;                        //DragShip時的速度
            SIGN_COLLECT_POS_BIAS = 150f;                   //DragSign對應player座位時，加上的偏移


            trigger_fish_info = _dFishInfo;
            // The sign is created once per instance, parented to the UI camera and kept inactive
            // until TriggerSign.
            if (m_vortex_sign_obj == null)
            {
                m_vortex_sign_obj = Instantiate(VortexSignPrefabObj, Vector3.zero, Quaternion.identity) as GameObject;
                m_vortex_sign_obj.transform.parent = this.UICameraObj.transform;
                m_vortex_sign_obj.SetActive(false);

            }
        }

        void Update()
        {
            

            // TriggerCountingScore sets the flag and CountingScore clears it, so CountingScore
            // runs on a single frame for each trigger.
            if (is_trigger_counting_score)
            {
                CountingScore();
            }
        }

        public override void Trigger()
        {
            base.Trigger();

            // Only the local seat that triggered the feature builds and sends the hit list.
            if (iTriggerSeatID == PlayerInfoManager.Instance.m_iSeatID)
            {
                List<int> fish_id_list = FindSameTypeFish(trigger_fish_info); //找活著同種類漁
                OceanKingFeatureHandler.Instance.FeatureHitFishRequest(this.GetFeatureID(), fish_id_list, 0);
            }
        }

        //for NGUI
        public void TriggerSign(int iSeat)
        {
			// The sign is activated before FeatureDeclare.Trigger, then placed at the origin under
			// the UI camera with unit scale.
			m_vortex_sign_obj.SetActive (true);
            m_vortex_sign_obj.GetComponent<FeatureDeclare>().Trigger(iSeat, UICameraObj.GetComponent<Camera>());
            m_vortex_sign_obj.transform.position = new Vector3(0, 0, 0);
            m_vortex_sign_obj.transform.localPosition = new Vector3(0, 0, 0);
            m_vortex_sign_obj.transform.localScale = new Vector3(1, 1, 1);
        }
     

       
        /// <summary>
        /// Seats above 1 face the opposite way, rotated 180 degrees about z.
        /// </summary>
        private Quaternion GetRotation(int iSeatID)
        {
            if (iSeatID > 1)
            {
                return Quaternion.Euler(new Vector3(0, 0, 180));
            }
            else
            {
                return Quaternion.Euler(new Vector3(0, 0, 0));
            }
        }
        
        /// <summary>
        /// Moves the seat position by SIGN_COLLECT_POS_BIAS: down for seats above 1, up for seats 0
        /// and 1. With a bias of 150 and seat 0 at y -300, the result is y -150.
        /// </summary>
        private Vector3 GetSignPosition(int iSeatID)
        {
            Vector3 position = Vector3.zero;
            position = PlayerInfoManager.Instance.GetPlayerPosition(iSeatID).position;
            if (iSeatID > 1)
            {
                position -= new Vector3(0, SIGN_COLLECT_POS_BIAS, 0);
            }
            else
            {
                position += new Vector3(0, SIGN_COLLECT_POS_BIAS, 0);
            }
            return position;
        }

        /// <summary>
        /// 抓出所有活著同種類漁
        /// </summary>
        /// <returns></returns>
        public List<int> FindSameTypeFish(DieFishData _trigger_fish_data)
        {
            // The trigger fish's sid is always first. Every other tracked fish that is moving, has
            // the same Type and has SubType NON is then added. A trigger sid 7 of type 3 with two
            // other moving plain type-3 fish gives [7, a, b].
            List<int> fish_id_list = new List<int>();
            int type = _trigger_fish_data.Type;
            int sid = _trigger_fish_data.Sid;
            fish_id_list.Add(sid);
            List<GameObject> FishList = FishMaintainer.Instance.FishObjs;

            if (FishList != null)
            {
                for (int i = 0; i < FishList.Count; ++i)
                {
                    GameObject _fish_go = FishList[i];
                    Fish2D f2d = _fish_go.GetComponent<Fish2D>();
                    if (f2d.sid != sid)
                    {
                        if (f2d.state == Fish2D.enumFishState.enumFishMoving && (int)f2d.type == type && (int)f2d.SubType == (int)OceanKing_FeatureKind.NON)
                        {
                            fish_id_list.Add(f2d.sid);
                        }
                    }
                }
            }

            return fish_id_list;
        }
        public override void Play(DieFishData[] fish_obj, int _iBet)
        {
            base.Play(fish_obj, _iBet);

            // -1 means no valid seat; playback stops here without ending the feature.
            m_iPlayerSit = GetSeatID();
            if (m_iPlayerSit == -1)
            {
                Debug.LogError(this.gameObject.name + " play data is wrong");
                return;
            }
            // If the trigger fish is gone or inactive, the feature ends immediately and no effects
            // are shown.
            if (fish_go == null || !fish_go.activeSelf)
            {
                FeatureEnd();
                return;
            }

            fish_go.GetComponent<Fish2D>().specialHint.SetActive(false);
            fish_go.GetComponent<Fish2D>().CatchByVortexEffect(m_iPlayerSit, trigger_fish_info.Odds, trigger_fish_info.Wins);
            CreateVortex();
            VortexLockFish(fish_obj);   //發光＆死魚 (event:撈魚效果)
            TriggerSign(m_iPlayerSit);  //龍捲風印章啟動
            // Sounds play at half volume when the feature belongs to another player; after this,
            // score counting is scheduled 4.5 seconds out.
            float volume = (PlayerInfoManager.Instance.IsOtherPlayersSeat(this.iTriggerSeatID)) ? 0.5f : 1.0f;
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._14_wind_title, volume, false);


            //delay 4.5秒後開始計顯示總分
            this.Invoke("TriggerCountingScore", 4.5f);
            

        }

        /// <summary>
        /// 依序龍捲風初始的點及位置
        /// </summary>
        private void CreateVortex()
        {
            // The vortex spawns at the seat position shifted by VORTEX_POS_BIAS; if it already
            // exists it is reused and not moved.
            Vector3 vPosition = PlayerInfoManager.Instance.GetPlayerPosition(m_iPlayerSit).position;
            vPosition += new Vector3(0f, VORTEX_POS_BIAS, 0f);
            if (vortex_obj == null)
            {
                vortex_obj = Instantiate(VortexPrefabObj, vPosition, Quaternion.identity) as GameObject;
            }
            float volume = (PlayerInfoManager.Instance.IsOtherPlayersSeat(this.iTriggerSeatID)) ? 0.5f : 1.0f;
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._15_wind_main, volume, false);

        }

        /// <summary>
        /// 龍捲風撈魚，發光效果(相當於漁被tag 5＝VortexHit)
        /// </summary>
        /// <param name="fish_obj"></param>
        private void VortexLockFish(DieFishData[] fish_obj)
        {
            // Every returned fish still found by server id gets the vortex catch effect with its
            // own odds and win; ids that are not found are skipped.
            if (fish_obj != null)
            {
                if (fish_obj.Length > 0)
                {
                    for (int i = 0; i < fish_obj.Length; i++)
                    {
                        DieFishData _return = fish_obj[i];
                        int fish_id = System.Convert.ToInt32(_return.Sid);
                        int win = System.Convert.ToInt32(_return.Wins);
                        int OddsWinRate = _return.Odds;
                        GameObject __fish_go = FishMaintainer.Instance.GetFishByServerID(fish_id);
                        if (__fish_go != null)
                        {
                            Fish2D fish2d = __fish_go.GetComponent<Fish2D>();
                            fish2d.CatchByVortexEffect(m_iPlayerSit, OddsWinRate, win);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// (delaycall)確定龍捲風印章歸位後，開始動畫顯示總分
        /// </summary>
        private void TriggerCountingScore()
        {
            // The counting position is 50 units from target_pos, down for trigger seats above 1
            // and up otherwise.
            if (iTriggerSeatID > 1)
            {
                show_counting_target_pos = target_pos + new Vector3(0, -50f, 0);
            }
            else
            {
                show_counting_target_pos = target_pos + new Vector3(0, 50f, 0);
            }
            counting_tick = 0f;

            OceanKing_AudioManager.Instance.Stop(OceanKing_AudioManager.Sound._15_wind_main);
            is_trigger_counting_score = true;
        }
        /// <summary>
        /// 依遞增時間顯示總分
        /// </summary>
        private void CountingScore()
        {
            // Schedules FeatureEnd 5 seconds and the win audio 0.5 seconds after the total is
            // shown. The flag is then cleared so Update does not schedule them again.
            counting_tick += Time.deltaTime;
            m_vortex_sign_obj.GetComponent<FeatureDeclare>().TriggerCountingScore(iTotalWin);

            this.Invoke("FeatureEnd", 5f);

            this.Invoke("PlayWinScoreAudio", 0.5f);

            is_trigger_counting_score = false;
        }

        public override void PlayWinScoreAudio()
        {
            base.PlayWinScoreAudio();
        }

        /// <summary>
        /// UI結束 -> 效果關閉、彈殼、粒子銷毀、物件銷毀
        /// </summary>
        public override void FeatureEnd()
        {
            // Cancelling a pending FeatureEnd stops a direct call from being followed by a second
            // one later. The vortex and sign are destroyed and their references cleared, so a
            // repeat call skips them.
            base.FeatureEnd();

            this.CancelInvoke("FeatureEnd");

            if (vortex_obj != null)
            {
                Destroy(vortex_obj);
                vortex_obj = null;
            }

            if (m_vortex_sign_obj)
            {
                Destroy(m_vortex_sign_obj);
                m_vortex_sign_obj = null;
            }
            OnRelease(m_iPlayerSit, this.GetFeatureID());
            
        }
    }
}
