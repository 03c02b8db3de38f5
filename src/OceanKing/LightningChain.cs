/*
 * Runs a chain-lightning fish feature. Play shows a title sign, then Action builds the list of
 * fish to kill, with this feature fish first, and starts a coroutine. The coroutine draws
 * lightning from the trigger player's cannon to that fish and then from it to the other listed
 * fish, playing staged sounds. FixedUpdate steps each lightning and ends the show either when the
 * coroutine has finished, every lightning has called back and a minimum time has passed, or after
 * a longer timeout. Ending reports the kills to FishMaintainer, clears the lightnings and starts
 * the score count on the sign; FeatureEnd follows five seconds later and starts a sign fade in
 * FinishTitle, which ends by raising OnRelease.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnitySteer2D.Behaviors;
namespace OceanKing
{
    /// <summary>
    /// The coroutine and FixedUpdate share state. m_bPlaying clears only when the coroutine reaches
    /// its end, and LightningCount counts lightning callbacks, so together they decide when the
    /// chain is over.
    /// </summary>
    public class LightningChain : FeatureFish
    {

        /// <summary>
        /// Only Idle and Playing are assigned in this class. Action sets Playing, the one state in
        /// which FixedUpdate drives lightnings, and ResetParameter returns to Idle.
        /// </summary>
        private enum State
        {
            Idle,
            Playing,
            WaitFinish
        }
        public GameObject LightningPrefab;
        public GameObject LightningSignPrefabObj;
        private GameObject m_lightning_sign_obj;
        /// <summary>
        /// FeatureEnd sets this, and while it is true every FixedUpdate calls FinishTitle to fade
        /// the sign.
        /// </summary>
        private bool is_trigger_finish;
        private float sign_tick;
        private int trigger_bet;
        /// <summary>
        /// FixedUpdate sets this after it reports the chain's kills, so FeatureEnd does not report
        /// them again; Create clears it.
        /// </summary>
        private bool m_bIsFishKill;
        /// <summary>
        /// Seats numbered above 1 get a 180 degree turn about z, e.g. seat 2 gives (0,0,180) and
        /// seat 1 gives zero, the same split GetRotation uses.
        /// </summary>
        private Vector3 m_sign_pos
        {
            get {
                if (this.iTriggerSeatID > 1)
                {
                    return new Vector3(0f, 0f, 180f);
                }
                return new Vector3(0f, 0f, 0f);
}
        }

        public float SIGN_COLLECT_TIME;

        public float SIGN_COLLECT_SPEED;

        public float SIGN_FADE_OUT_TIME;

        /// <summary>
        /// One-shot flag: TriggerCountingScore sets it and CountingScore clears it on the next
        /// FixedUpdate.
        /// </summary>
        private bool is_trigger_counting_score;

        /// <summary>
        /// Sign fade time elapsed; FeatureEnd zeroes it and FinishTitle accumulates it.
        /// </summary>
        private float counting_tick;

        private Vector3 show_counting_target_pos;
        /// <summary>
        /// Minimum time on m_Timer before the chain may end. Action sets it to 4, and IsWaitToLong
        /// adds 5 on top as the timeout.
        /// </summary>
        private float m_Lightnings_tick = 0f;
        /// <summary>
        /// Lightning objects of the current chain, in creation order. Index 0 is the
        /// cannon-to-first-fish link when that link was created successfully.
        /// </summary>
        public List<GameObject> Lightnings;

        public Transform Layer;

        /// <summary>
        /// Fish to be killed by this chain, this feature fish first. Action builds it, completion
        /// sends it to FishMaintainer, and ResetParameter sets it to null.
        /// </summary>
        private List<DieFishData> m_FishInfoList;

        /// <summary>
        /// Number of tracked lightnings that have called LightningFinishedCallback; the chain
        /// counts as finished when it equals Lightnings.Count.
        /// </summary>
        private int LightningCount;
        private bool m_bShowOver = false;

        /// <summary>
        /// Reset in Action; the chain's running time is compared on it against m_Lightnings_tick.
        /// </summary>
        private Timer m_Timer = new Timer();
        private State m_state = State.Idle;
        /// <summary>
        /// True from Action until the coroutine reaches its end, which holds back the normal
        /// completion check in FixedUpdate.
        /// </summary>
        private bool m_bPlaying = false; 





        /// <summary>
        /// Raised with the trigger seat and feature ID when the feature tears itself down, from
        /// FinishTitle or EnforceRelease.
        /// </summary>
        public static event ReleaseAction OnRelease;
        public delegate void ReleaseAction(int iSeat, string strfeatureID);

        /// <summary>
        /// Timeout check against m_Lightnings_tick + 5, i.e. 4 + 5 = 9 with the value Action sets;
        /// it logs the flags and counts when it fires.
        /// </summary>
        private bool IsWaitToLong() {
            if (m_Timer.IsAbove(m_Lightnings_tick+5, false)) {
                Debug.Log("[LightningChain].IsWaitToLong m_bShowOver:" + m_bShowOver+", m_bPlaying:"+m_bPlaying+",LightningCount:"+LightningCount+ ", m_Lightnings_tick:" + m_Lightnings_tick);
                return true;
            }
            return false;
        }
        private void FixedUpdate()
        {
            switch (m_state)
            {
                case State.Idle:
                    break;
                case State.Playing:
                    if (Lightnings != null)
                    {
                        // Each lightning is stepped once per fixed frame while Playing.
                        for (int i = 0; i < Lightnings.Count; i++) {
                            Lightnings[i].GetComponent<Lightning>().Proccess();
                        }
                        // Because && binds tighter than ||, the first group needs the show not yet
                        // over, the coroutine done, every lightning called back and the minimum
                        // tick passed, while IsWaitToLong by itself is also enough.
                        if (!m_bShowOver && (!m_bPlaying && Lightnings.Count == LightningCount && m_Timer.IsAbove(m_Lightnings_tick, false)) || IsWaitToLong())
                        {
                            m_bShowOver = true;
                            m_bIsFishKill = true;
                            // The kill report must come before ResetParameter, which sets
                            // m_FishInfoList to null.
                            FishMaintainer.Instance.FishKilledByServerIDs(this.iTriggerSeatID, this.trigger_bet, this.m_FishInfoList.ToArray(), OceanKing_FeatureKind.LightningChain);
                            ResetParameter();                        
                             OceanKing_AudioManager.Instance.Stop(OceanKing_AudioManager.Sound._22_flashline_main);
                            // Sounds for another player's seat play at half volume, 0.5 against
                            // 1.0 for the local seat.
                            var volume = (PlayerInfoManager.Instance.IsOtherPlayersSeat(this.GetSeatID()) ? 0.5f : 1.0f);
                            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._24_flashend_main, volume, false);

                            //中断后需要播告示  
                            this.TriggerCountingScore();
                        }
                    }
                    else
                    {
                        // Playing with no lightning list goes straight back to Idle.
                        ResetParameter();
                    }
                    break;
                case State.WaitFinish:
                    break;
                default:
                    break;
            }

            // These checks run in every state, so score counting and the sign fade continue after
            // ResetParameter has returned to Idle.
            if (is_trigger_counting_score)
            {
                CountingScore();
            }

            if (is_trigger_finish)
            {
                FinishTitle();
            }
        }

        /// <summary>
        /// Places a lightning at s, then rotates it and stretches it along y to reach t. Example: s
        /// at (0,0) and t at (30,40) give atan2(30,40) ≈ 36.87 degrees, applied as −36.87 so the
        /// sprite's up axis points at t. The length is 50, so a sprite 10 units tall gets a y scale
        /// of 5.
        /// </summary>
        void CreateLightningFromAtoB(Transform s, Transform t)
        {
            if (Lightnings == null)
            {
                Lightnings = new List<GameObject>();
            }

            //生成lightning  & 目标点替换
            GameObject lightning = (UnityEngine.Object.Instantiate(LightningPrefab, new Vector3(OceanKingGameData.conOceanWidth * 2, OceanKingGameData.conOceanHeight * 2, 0f), Quaternion.identity)) as GameObject;
            lightning.transform.parent = Layer;
            lightning.transform.localPosition = new Vector3(s.localPosition.x, s.localPosition.y, s.localPosition.z);

            var diffVec = new Vector3(t.localPosition.x, t.localPosition.y, 0) - new Vector3(s.localPosition.x, s.localPosition.y, 0);
            // The arguments are (x, y), so the angle is measured from the +y axis, along which the
            // sprite is stretched.
            var roate = Mathf.Atan2(Mathf.Floor(diffVec.x), Mathf.Floor(diffVec.y)) * Mathf.Rad2Deg;
            var height_dis = Mathf.Abs(s.localPosition.y - t.localPosition.y);
            var width_dis = Mathf.Abs(s.localPosition.x - t.localPosition.x);
            var tan = Mathf.Atan(height_dis / width_dis);
            var dis = width_dis <= 0 ? height_dis : width_dis / Mathf.Cos(roate);
            // tan is 0 when s and t share a y and NaN when they coincide. Those cases take the
            // larger axis distance (w or 0); every other case takes the straight-line length.
            if (tan > 0f)
            {
                dis = Mathf.Sqrt(Mathf.Pow(width_dis, 2) + Mathf.Pow(height_dis, 2));
            }
            else {
                dis = width_dis < height_dis ? height_dis : width_dis;
            }
            // A y scale factor: the wanted length divided by the sprite's current height.
            var angle = dis / lightning.GetComponent<SpriteRenderer>().bounds.size.y;
            lightning.transform.localScale = new Vector3(lightning.transform.localScale.x, angle, 0);
            lightning.transform.localRotation = Quaternion.Euler(0, 0, -roate);



            Lightnings.Add(lightning);

        }
        /// <summary>
        /// Destroys every lightning and empties the list, keeping the list object itself.
        /// </summary>
        void CleanAllIghtnings() {
            if (Lightnings != null && Lightnings.Count > 0)
            {
                for (var i = 0; i < Lightnings.Count; i++)
                {
                    Destroy(Lightnings[i]);
                    Lightnings[i] = null;
                }
                Lightnings.Clear();
            }
        }
        /// <summary>
        /// The lightning stays inactive while Lightning.Setup binds it to source, target, offsets,
        /// finish callback and pullback flag. Only when Setup returns true is it added to
        /// Lightnings and activated; otherwise it is destroyed and false is returned, so a failed
        /// lightning never enters the count.
        /// </summary>
        bool CreateSingleLightning(GameObject s, GameObject t, Vector3 s_offset, Vector3 t_offset, bool pullback = false) {
            if (Lightnings == null)
            {
                Lightnings = new List<GameObject>();
            }

            //生成lightning  & 目标点替换
            GameObject lightning = (UnityEngine.Object.Instantiate(LightningPrefab, new Vector3(OceanKingGameData.conOceanWidth * 2, OceanKingGameData.conOceanHeight * 2, 0f), Quaternion.identity)) as GameObject;
            lightning.transform.parent = Layer;
            lightning.transform.localPosition = new Vector3(0,0,0);
            lightning.SetActive(false);

            var bsetup = lightning.GetComponent<Lightning>().Setup(s,t,s_offset,t_offset, LightningFinishedCallback, pullback);
            if (bsetup)
            {
                Lightnings.Add(lightning);
                lightning.SetActive(true);
                return true;
            }
            else 
            {
                Destroy(lightning);
                return false;
            }

        }
        /// <summary>
        /// Only senders still in Lightnings count, so a callback from a lightning already cleared
        /// by ResetParameter does not raise LightningCount.
        /// </summary>
        void LightningFinishedCallback(GameObject sender) 
        {
            if (Lightnings != null && Lightnings.Contains(sender)) {
                   this.LightningCount++;
            }
        }

        /// <summary>
        /// StopCoroutine by name works here because Action starts the coroutine with the same
        /// string. Then the lightnings are destroyed, counters and flags cleared, the fish list
        /// dropped and the state set to Idle.
        /// </summary>
        void ResetParameter() {
            StopCoroutine("MutipleLightningStartAsync");
            CleanAllIghtnings();
            LightningCount = 0;
            m_bPlaying = false;
            if (m_FishInfoList != null)
            { m_FishInfoList.Clear(); }
            m_FishInfoList = null;
            m_state = State.Idle;
        }

        /**连珠闪电同步**/
        IEnumerator MutipleLightningStart()
        {
            // Pairs consecutive fish. For i = 0 it first links the cannon (80 units up) to fish 0
            // and polls every 0.3 s until that lightning IsCollisioned; each pass then links fish
            // i to fish i+1 and waits for IsLightningLock. With one fish the loop never runs.
            for (int i = 0; i < (m_FishInfoList.Count - 1); i++)
            {
                DieFishData fishInfo1 = m_FishInfoList[i];
                if (i == 0)
                {
                    var success = FishMaintainer.Instance.SetFishKillPlayerByServerID(fishInfo1.Sid, this.iTriggerSeatID);
                    var fish1 = FishMaintainer.Instance.GetFishObjectBySID(fishInfo1.Sid);
                    if (success && fish1 != null) 
                    {
                        fish1.GetComponent<Fish2D>().specialHint.SetActive(false);
                        Debug.Log(" ## LightningChain ## fish" + i + ".name:" + fish1.name + ",iTriggerSeatID:"+this.iTriggerSeatID);
                        var createSuccess = CreateSingleLightning(PlayerInfoManager.Instance.GetPlayerPosition(this.iTriggerSeatID).gameObject, fish1, new Vector3(0,80,0), new Vector3(0,0,0),true);
                        if (createSuccess) {
                            while (!Lightnings[0].GetComponent<Lightning>().IsCollisioned)
                            {
                                yield return new WaitForSeconds(0.3f);
                            }
                        }

                    }
                }
                if (m_FishInfoList.Count > (i + 1))
                {
                    DieFishData fishInfo2 = m_FishInfoList[i + 1];
                    
                    var success = FishMaintainer.Instance.SetFishKillPlayerByServerID(fishInfo2.Sid, this.iTriggerSeatID);
                    var fish2 = FishMaintainer.Instance.GetFishObjectBySID(fishInfo2.Sid);
                    if (success && fish2 != null) 
                    {
                        Debug.Log(" ## LightningChain ## fish" + i + ".name:" + fish2.name);
                        var createSuccess = CreateSingleLightning(FishMaintainer.Instance.GetFishObjectBySID(fishInfo1.Sid), fish2, new Vector3(0, 0, 0), new Vector3(0, 0, 0));
                        if (createSuccess)
                        {
                            while (!Lightnings[Lightnings.Count - 1].GetComponent<Lightning>().IsLightningLock)
                            {
                                yield return new WaitForSeconds(0.3f);
                            }
                        }
                    }

                }
            }
            m_bPlaying = false;
        }

        /// <summary>
        /// Links the cannon to the first fish, then the first fish to each other fish. beginTarget
        /// moves to the first fish only if its lightning was created, so if that link fails the
        /// later ones start from the cannon. Only the first link is waited on; the rest are created
        /// in one pass.
        /// </summary>
        IEnumerator MutipleLightningStartAsync()
        {
            GameObject beginTarget = null;
            var volume = (PlayerInfoManager.Instance.IsOtherPlayersSeat(this.GetSeatID()) ? 0.5f : 1.0f);
            for (int i = 0; i < m_FishInfoList.Count; i++)
            {
                DieFishData fishInfo1 = m_FishInfoList[i];
                if (i == 0)
                {
                    var success = FishMaintainer.Instance.SetFishKillPlayerByServerID(fishInfo1.Sid, this.iTriggerSeatID);
                    var fish1 = FishMaintainer.Instance.GetFishObjectBySID(fishInfo1.Sid);
                    beginTarget = PlayerInfoManager.Instance.GetPlayerPosition(this.iTriggerSeatID).gameObject;
                    if (success && fish1 != null)
                    {
                        if (fish1.GetComponent<Fish2D>().specialHint != null) { 
                           fish1.GetComponent<Fish2D>().specialHint.SetActive(false);
                        }
                        Debug.Log(" ## LightningChain ## fish" + i + ".name:" + fish1.name + ",iTriggerSeatID:" + this.iTriggerSeatID);
                        var createSuccess = CreateSingleLightning(beginTarget, fish1, new Vector3(0, 80, 0), new Vector3(0, 0, 0), true);
                        if (createSuccess)
                        {
                            beginTarget = fish1;
                            //前置音效    
                            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._22_flashline_main2, volume,false);
                            // The main flash loop starts only if it is not already playing, so it
                            // is never layered twice; FixedUpdate stops it when the show ends.
                            if (!OceanKing_AudioManager.Instance.FindPlaying(OceanKing_AudioManager.Sound._22_flashline_main))
                            {
                              //最后一段音效时循环
                                OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._22_flashline_main, volume, true);
                            }
                            // Polls every 0.1 s until the first lightning locks on, then plays the
                            // middle and end sounds 0.5 s apart.
                            while (!Lightnings[0].GetComponent<Lightning>().IsLightningLock)
                            {
                                Debug.Log(" ## LightningChain[0] ## fish !IsLightningLock");
                                yield return new WaitForSeconds(0.1f);
                            }                            
                            yield return new WaitForSeconds(0.5f);

                              //中置音效
                            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._22_flashline_main3, volume,false);
                            yield return new WaitForSeconds(0.5f);

                          
                              //后置音效
                            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._23_flashcirc_main, volume, false);

                        }
                    }

                }
                else if (m_FishInfoList.Count > i)
                {
                    // The lead-in sound plays again once, at the second fish.
                    if (i == 1)
                    {
                        //前置音效
                        OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._22_flashline_main2, volume,false);
                    }
                    DieFishData fishInfo2 = m_FishInfoList[i];

                    var success = FishMaintainer.Instance.SetFishKillPlayerByServerID(fishInfo2.Sid, this.iTriggerSeatID);
                    var fish2 = FishMaintainer.Instance.GetFishObjectBySID(fishInfo2.Sid);
                    if (success && fish2 != null && beginTarget != null)
                    {
                        Debug.Log(" ## LightningChain ## fish" + i + ".name:" + fish2.name);
                        var createSuccess = CreateSingleLightning(beginTarget, fish2, new Vector3(0, 0, 0), new Vector3(0, 0, 0));                                               
                    }
                }
            }
            //最后一条
            if (Lightnings != null && Lightnings.Count > 1)
            { 
                    //中置音效
                    yield return new WaitForSeconds(0.5f);
                    OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._22_flashline_main3, volume,false);
                    yield return new WaitForSeconds(0.5f);

                  
                            //后置音效
                    OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._23_flashcirc_main, volume,false);

                     // Polls every 0.1 s until the last lightning created has collided; only then
                     // does m_bPlaying clear.
                     while (!Lightnings[Lightnings.Count - 1].GetComponent<Lightning>().IsCollisioned)
                            {
                                Debug.Log(" ## LightningChain ## fish !IsCollisioned");
                                yield return new WaitForSeconds(0.1f);
                            }


            }

            // Clearing m_bPlaying lets FixedUpdate's completion check pass.
            m_bPlaying = false;
        }

        //开始播放连锁电球
        public void Action(int iSeat, DieFishData[] fishInfoList, int _iBet)
        {
            // Seat -1 is rejected with an error and no state change.
            if (iSeat == -1)
            {
                UnityEngine.Debug.LogError(this.gameObject.name + " play data is wrong");
                return;
            }
            // The list is reused across runs and refilled: this feature fish first, then the
            // supplied fish, each marked as killed by iTriggerSeatID.
            if (m_FishInfoList == null)
            {
                m_FishInfoList = new List<DieFishData>();
            }
            else
            {
                m_FishInfoList.Clear();
            }
            trigger_bet = _iBet;
            this.m_bPlaying = true;
            m_bShowOver = false;
            if (this.dFishInfo != null)
            {
                
                m_FishInfoList.Add(this.dFishInfo);
            }
            if (fishInfoList != null && fishInfoList.Length > 0)
            {
                for (int i = 0; i < fishInfoList.Length; i++)
                {
                    m_FishInfoList.Add(fishInfoList[i]);
                    FishMaintainer.Instance.SetFishKillPlayerByServerID(fishInfoList[i].Sid, iTriggerSeatID);
                }
            }

            m_Timer.Reset();
            m_state = State.Playing;

            // Evaluates to 4 for any fish count.
            this.m_Lightnings_tick = ((this.m_FishInfoList.Count > 1 ? 1 : 1)) * 4f;

            // Started by name so ResetParameter's StopCoroutine(string) can stop it.
            StartCoroutine("MutipleLightningStartAsync");
          
        }


        
        private void CountingScore()
        {
            // Passes iTotalWin to the sign's FeatureDeclare to count up and plays the win sound
            // 0.5 s later; clearing the flag limits this to one call per TriggerCountingScore.
            this.m_lightning_sign_obj.GetComponent<FeatureDeclare>().TriggerCountingScore(iTotalWin);
            
            Invoke("PlayWinScoreAudio", 0.5f);
            this.is_trigger_counting_score = false;
        }
        public override void PlayWinScoreAudio(){
            base.PlayWinScoreAudio();
        }
        public override void TriggerCountingScore()
        {
            is_trigger_counting_score = true;
            // FeatureEnd follows 5 s after counting begins.
            Invoke("FeatureEnd", 5);
        }
        //创建闪电球特效
        public override void Create(int _iSeat, DieFishData _dFishInfo, string _sFeatureID)
        {
            // Resets the per-run flags and values: collect time 1.2, collect speed 5, fade-out 1.
            // The sign object is created once, hidden under the UI camera, and reused by later
            // runs.
            base.Create(_iSeat, _dFishInfo, _sFeatureID);

            SIGN_COLLECT_TIME = 1.2f;
            SIGN_COLLECT_SPEED = 5f;
            m_Lightnings_tick = 0f;
            is_trigger_counting_score = false;
            is_trigger_finish = false;
            counting_tick = 0f;
            sign_tick = 0f;
            SIGN_FADE_OUT_TIME = 1f;

            m_bIsFishKill = false;
            if (m_lightning_sign_obj == null)
            {
                m_lightning_sign_obj = Instantiate(LightningSignPrefabObj, Vector3.zero, Quaternion.identity) as GameObject;
                m_lightning_sign_obj.transform.parent = this.UICameraObj.transform;
                m_lightning_sign_obj.SetActive(false);
            }
            FishMaintainer.Instance.SetFishKillPlayerByServerID(_dFishInfo.Sid, iTriggerSeatID);
        }
        public override void Trigger()
        {
            base.Trigger();
            // Only the client whose seat triggered sends the hit request, with the fish ids from
            // CatchFishsExceptBigFish.
            if (iTriggerSeatID == PlayerInfoManager.Instance.m_iSeatID)
            {
               List<int> _fishidlist = FishMaintainer.Instance.CatchFishsExceptBigFish();
                OceanKingFeatureHandler.Instance.FeatureHitFishRequest(GetFeatureID(),_fishidlist, 1);
            }
        }

        public override void TriggerSign()
        {
            base.TriggerSign();

            // Recreates the sign if FinishTitle or EnforceRelease destroyed it, otherwise shows
            // the hidden one again; its transform is reset after FeatureDeclare.Trigger.
            if (m_lightning_sign_obj == null)
            {
                m_lightning_sign_obj = Instantiate(LightningSignPrefabObj, Vector3.zero, Quaternion.identity) as GameObject;
                m_lightning_sign_obj.transform.parent = this.UICameraObj.transform;
            }
            else
            {
                m_lightning_sign_obj.SetActive(true);
            }
            m_lightning_sign_obj.GetComponent<FeatureDeclare>().Trigger(iTriggerSeatID, this.UICameraObj.GetComponent<Camera>());
            m_lightning_sign_obj.transform.position = Vector3.zero;
            m_lightning_sign_obj.transform.localPosition = Vector3.zero;
            m_lightning_sign_obj.transform.localScale = Vector3.one;

            var volume = PlayerInfoManager.Instance.IsOtherPlayersSeat(this.iTriggerSeatID) ? 0.5f : 1.0f;
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._21_flash_title, volume,false);
        }

        
        /// <summary>
        /// Seats above 1 are turned 180 degrees about z.
        /// </summary>
        private Quaternion GetRotation(int iSeatID)
        {
            if (iSeatID>1)
            {
                return Quaternion.Euler(new Vector3(0, 0, 180));
            }
            return Quaternion.Euler(new Vector3(0, 0, 0));
        }

        public override void Play(DieFishData[] diefishlist, int _iBet)
        {
       
            // The sign comes first, then the chain, which uses the seat set on this feature rather
            // than a passed one.
            base.Play(diefishlist, _iBet);

            TriggerSign();

            Action(iTriggerSeatID, diefishlist, _iBet);
        }



        public override void FeatureEnd()
        {
            // Starts the sign fade by zeroing counting_tick and setting is_trigger_finish. If the
            // chain never reported its kills, they are reported here: the whole list if it still
            // exists, otherwise only this feature fish under OceanKing_FeatureKind.NON.
            base.FeatureEnd();
            this.counting_tick = 0;
            this.is_trigger_finish = true;
            if (!m_bIsFishKill)
            {
                if (m_FishInfoList != null)
                {
                    FishMaintainer.Instance.FishKilledByServerIDs(this.iTriggerSeatID, this.trigger_bet, this.m_FishInfoList.ToArray(), OceanKing_FeatureKind.LightningChain);
                }
                else
                {
                    FishMaintainer.Instance.FishKilledByServerID(this.iTriggerSeatID, this.trigger_bet, this.dFishInfo, OceanKing_FeatureKind.NON);
                }
            }
        }

        private void FinishTitle()
        {
            // Called from FixedUpdate, so Time.deltaTime is the fixed step. Alpha falls linearly,
            // e.g. with SIGN_FADE_OUT_TIME 1 and 0.25 elapsed it is 0.75. Once the time is
            // reached, or no child SpriteRenderer exists, the feature resets, raises OnRelease and
            // destroys the sign.
            counting_tick += Time.deltaTime;
            //淡出
            if (counting_tick < SIGN_FADE_OUT_TIME && m_lightning_sign_obj.GetComponentInChildren<SpriteRenderer>() != null)
            {
                SpriteRenderer finish_sprite = m_lightning_sign_obj.GetComponentInChildren<SpriteRenderer>();
                Color d_color = new Color(finish_sprite.color.r,
                                          finish_sprite.color.g,
                                          finish_sprite.color.b,
                                        1 - (counting_tick / SIGN_FADE_OUT_TIME));
                finish_sprite.color = d_color;
            }
            else
            {
                //方法1：直接终止全部并销毁
                ResetParameter();
                OnRelease(iTriggerSeatID, GetFeatureID());
                Destroy(m_lightning_sign_obj);
                m_lightning_sign_obj = null;
            }
        }

        public override void EnforceRelease() {
            // Immediate teardown without the fade, in the same steps as the end of FinishTitle.
            base.EnforceRelease();
            ResetParameter();
            OnRelease(iTriggerSeatID, GetFeatureID());
            Destroy(m_lightning_sign_obj);
            m_lightning_sign_obj = null;
        }

    }
}
