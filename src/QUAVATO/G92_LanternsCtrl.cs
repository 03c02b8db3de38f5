/*
 * Manages lantern objects drawn over the slot wheels. It spawns them from a pool at a wheel row,
 * flies new ones in along a random curve, lifts existing ones up one row per move, kills or blows
 * out the ones a caller names, and fades them between a dim alpha and solid. Live lanterns sit in
 * m_LanterObjList, keyed by wheel index and symbol index, and most lookups search it. Blown-out
 * lanterns wait in m_PrepareKillLanternsList until KillPrepareKillLantern despawns them. Fly and
 * kill completions count m_NowLanternMovedCount down and raise Event_MoveComplete when it reaches
 * zero, and OnInit must run before MoveLanterns so that m_DistanceY holds the height of one row.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PathologicalGames;
using DG.Tweening;
using System;
using FishCore;

namespace QUAVATO
{
    public class G92_LanternsCtrl : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Controller移動完成時呼叫的Callback
        /// </summary>
        public Action Event_MoveComplete = null;

        [SerializeField]
        private SpawnPool m_LanternPool;

        [SerializeField]
        private float m_FlyDuration = 1.5f;

        [SerializeField]
        private float m_DelayToShowSolidTime = 0.3f;

        /// <summary>
        /// Parent per wheel, indexed by wheel index; CheckDepth reorders lanterns among the
        /// children of this parent.
        /// </summary>
        [SerializeField]
        private GameObject[] m_Root;

        /// <summary>
        /// Indexed by symbol ID minus 4, so symbol ID 4 uses element 0 and any ID below 4 or past
        /// the end of the array throws.
        /// </summary>
        [SerializeField]
        private GameObject[] m_LanternPrefabsAry;

        [SerializeField]
        private Transform m_TopPoint;

        /// <summary>
        /// Live lanterns that are still on a wheel; entries are removed when killed, blown out or
        /// flown off the top.
        /// </summary>
        private DynamicList<G92_LanternAnimCtrl> m_LanterObjList = new DynamicList<G92_LanternAnimCtrl>();

        /// <summary>
        /// Stays null until ResetPrepareKillList creates it, and PlayLanternBlowOut adds to it
        /// without a null check.
        /// </summary>
        private DynamicList<G92_LanternAnimCtrl> m_PrepareKillLanternsList;

        /// <summary>
        /// World-space height of one row, taken in OnInit as row 0's y minus row 1's y on wheel 0;
        /// a one-row lift adds this to y.
        /// </summary>
        private float m_DistanceY;

        /// <summary>
        /// Counts lanterns whose move is still pending; MoveLanterns overwrites it with the list
        /// count, while CreateOutLantern adds one per new lantern.
        /// </summary>
        private int m_NowLanternMovedCount;

        private const string c_LanternAlphaTweenKey = "G92LanternAlphaTweenKey";

        private const string c_LanternFlyTweenKey = "G92LanternFlyTweenKey";

        /// <summary>
        /// Dim alpha that lanterns settle at between spins; TweenShowSolid and the fire-on path
        /// raise it to 1.
        /// </summary>
        private const float c_Alpha = 0.32f;

        private UnityEngine.AudioSource m_FlyLoopAudio;
        private UnityEngine.AudioSource m_PrepareBoomStayAudio;
        private WaitForSeconds m_WaitForShowSolid;

        #endregion Fields

        private void Awake()
        {
            // Wheel symbol positions are read in OnInit, so the row height is measured once the
            // host signals init instead of in Awake.
            MainGameHostEx.s_Init += OnInit;
        }

        private void OnDestroy()
        {
            MainGameHostEx.s_Init -= OnInit;

            // Coroutines and the tweens tagged with the two keys are stopped so that no pending
            // callback touches this object after it is destroyed.
            this.StopAllCoroutines();

            DOTween.Kill(c_LanternAlphaTweenKey);
            DOTween.Kill(c_LanternFlyTweenKey);
            DOTween.Kill(c_Alpha);

            // The audio manager singleton may already be gone during teardown, so the loop sound
            // is stopped only while it still exists.
            if(SlotAudioManager.Instance != null)
            {
                StopFlyLoopAudio();
            }
        }

        #region Create

        /// <summary>
        /// 創建燈籠元件
        /// </summary>
        /// <param name="TargetPos">目標位置</param>
        /// <param name="SymID">Symbol ID</param>
        /// <param name="WheelIndex">屬於輪帶的索引</param>
        /// <param name="SymbolIndex">Symbol索引</param>
        public G92_LanternAnimCtrl CreateLantern(Vector3 TargetPos, int SymID, int WheelIndex, int SymbolIndex)
        {
            // The pooled instance is parented under the wheel's root and then placed by world
            // position, so TargetPos is in world space.
            Transform Ltrans = m_LanternPool.Spawn(m_LanternPrefabsAry[SymID - 4], m_Root[WheelIndex].transform);
            Ltrans.localScale = Vector3.one;
            Ltrans.position = TargetPos;
            G92_LanternAnimCtrl ctrl = Ltrans.GetComponent<G92_LanternAnimCtrl>();
            ctrl.SetData(SymID, WheelIndex, SymbolIndex);
            UGUI_SymbolEx symbolEx = G92_GameManager.Instance.WheelCtrl.GetSymbolByIndex(WheelIndex, SymbolIndex);
            // A special symbol under a lantern is swapped for the symbol info with ID 20;
            // ClearLanternOnWheel applies the same swap to every live lantern.
            if (symbolEx.m_SymbolInfo.Type == SlotGameEx.SymbolType.Special)
            {
                symbolEx.ChangeSymbol(G92_GameManager.Instance.WheelCtrl.GetSymbolInfo(20));
            }
            if (m_LanterObjList.Count > 0)
            {
                // Starts the stay animation at the first existing lantern's play time so the new
                // one stays in step with the rest.
                ctrl.PlayStay(m_LanterObjList[0].GetPlayTime());
            }
            var keepCountList = m_LanterObjList.FindAll(d => d.GetWheelIndex == WheelIndex && Math.Abs(d.GetSymbolIndex - SymbolIndex) == 1);
            // The lantern is added before CheckDepth so it is included in its wheel's sibling
            // ordering.
            m_LanterObjList.Add(ctrl);
            CheckDepth(WheelIndex);
            G92_GameManager.Instance.DataMgr.SetNeedSaveLanternEffect(true);
            return ctrl;
        }

        /// <summary>
        /// 創建從空中降下的燈籠元素
        /// </summary>
        /// <param name="Data">燈籠資料</param>
        public void CreateOutLantern(G92_LanternData Data)
        {
            G92_GameManager.Instance.DataMgr.SetNeedSaveLanternEffect(true);
            // Target is the world position of the lantern's row on its wheel; the lantern starts
            // off-screen and flies there.
            Vector3 TargetPos = ((G92_WheelEx)G92_GameManager.Instance.WheelCtrl.WheelAry[Data.WheelIndex]).GetTargtIndexPos(Data.SymbolIndex);
            // Start height is between 500 and 100 units below the target, so the lantern rises
            // into place.
            float height = UnityEngine.Random.Range(TargetPos.y - 500, TargetPos.y - 100);
            float weight = Screen.width * 0.65f;
            float abbreviate = 80;
            // The integer Random.Range excludes its maximum, so the result is WheelIndex or
            // WheelIndex + 1. Wheels 0 and 1 therefore always start on the negative-x side, wheel
            // 2 does so half the time, and wheels 3 and up always start at positive x. abbreviate
            // flips sign with the side.
            if (UnityEngine.Random.Range(Data.WheelIndex, Data.WheelIndex + 2) < 3)
            {
                weight *= -1;
                abbreviate *= -1;
            }

            G92_LanternAnimCtrl lanternCtrl = CreateLantern(new Vector3(weight, height), Data.SymbolID, Data.WheelIndex,
                Data.SymbolIndex);
            // Adds one pending move, which is removed by OnLanternFlyComplete when the flight
            // ends.
            m_NowLanternMovedCount++;

            float Duration = m_FlyDuration;
            // Example with the default 1.5 s: a distance of 250 plus 80 gives 330, which is over
            // 300, so the flight takes 4.5 s; with -80 it gives 170, which is under 200, so it
            // takes 1.8 s.
            float Distance = Mathf.Abs(Vector3.Distance(TargetPos, lanternCtrl.transform.position)) + abbreviate; 
            if(Distance < 200)
            {
                Duration *= 1.2f;
            }
            else if(Distance > 300)
            {
                Duration *= 3.0f;
            }
            else
            {
                Duration *= 2.0f;
            }
            PlayFlyLoopAudio();
            // On arrival the lantern dims to c_Alpha, enters its stay state, stops the fly-in
            // sound and counts its move as done.
            LanternTweenMoveToTarget(lanternCtrl, TargetPos, Duration, abbreviate, () =>
            {
                lanternCtrl.SetAlpha(c_Alpha);
                lanternCtrl.SetStayTrigger();
                StopFlyLoopAudio();
                OnLanternFlyComplete();
            });

            // Starts the fly animation after the tween is set up; false selects a different
            // variant from the one MoveLanterns uses for row lifts.
            lanternCtrl.PlayFly(false);
        }

        #endregion Create

        #region Interface

        /// <summary>
        /// 燈籠移動
        /// </summary>
        /// <param name="KillList">點覆後需要Kill的Symbol</param>
        public void MoveLanterns(List<G92_LanternData> KillList)
        {
            int KillSomThingListCut = -1;
            int LanterCnt = m_LanterObjList.Count;
            // Every lantern present now must report back exactly once, through a kill callback,
            // the end of a lift tween, or a delayed call for lanterns that fly off. Only then does
            // Event_MoveComplete fire.
            m_NowLanternMovedCount = LanterCnt;
            Vector3 TargetPos;
            bool HaveLanternKill = false;
            bool HaveLanternMove = false;

            // i advances only when a lantern stays in the list; a removal shifts the next lantern
            // into slot i and lowers LanterCnt instead.
            for (int i = 0; i < LanterCnt;)
            {
                var lanternCtrl = m_LanterObjList[i];
                KillSomThingListCut = -1;
                if (KillList != null)
                {
                    KillSomThingListCut = KillList.FindIndex(d => d.WheelIndex == lanternCtrl.GetWheelIndex && d.SymbolIndex == lanternCtrl.GetSymbolIndex);
                }

                // Each matched entry is also removed from KillList, so one entry kills at most one
                // lantern and the caller's list shrinks.
                if (KillSomThingListCut > -1)//被點覆的部分需要被Kill
                {
                    // The kill animation's completion despawns the lantern and counts down the
                    // pending moves.
                    lanternCtrl.Event_AnimComplete = OnLanternKillComplete;
                    lanternCtrl.PlayKill();
                    m_LanterObjList.RemoveAt(i);
                    KillList.RemoveAt(KillSomThingListCut);
                    HaveLanternKill = true;
                    LanterCnt--;
                }
                else
                {
                    HaveLanternMove = true;
                    lanternCtrl.Event_AnimComplete = null;
                    //判定當前燈籠是否可以往上
                    if (lanternCtrl.GetSymbolIndex > 1)
                    {
                        lanternCtrl.PlayFly(true);
                        TargetPos = lanternCtrl.transform.position + new Vector3(0, m_DistanceY);
                        LanternTweenMoveUp(lanternCtrl, TargetPos, m_FlyDuration, OnLanternFlyComplete);
                        // Enters the stay state once the lift time has passed; it is not tagged
                        // with a tween key, so OnDestroy does not kill it.
                        DOVirtual.DelayedCall(m_FlyDuration, () => { FanternMoveEndAndStay(lanternCtrl); }, true);

                        G92_GameManager.Instance.CloudsCtrl.ShowCloudOut(lanternCtrl.GetWheelIndex, lanternCtrl.GetSymbolIndex - 1);
                        //設定新SymbolIndex
                        lanternCtrl.SetData(lanternCtrl.GetSymbolID, lanternCtrl.GetWheelIndex, lanternCtrl.GetSymbolIndex - 1);
                        i++;
                    }
                    else//燈籠已經無法往上 
                    {
                        // Reads element 0 before this lantern is removed, so it may take its own
                        // play time.
                        lanternCtrl.PlayStay(m_LanterObjList[0].GetPlayTime());
                        TargetPos = lanternCtrl.transform.position;
                        TargetPos.y = m_TopPoint.position.y;
                        // The flight to the top takes 1.6 times as long as a lift, but the pending
                        // count drops after a normal lift time, so Event_MoveComplete can fire
                        // while the lantern is still rising.
                        var Duration = m_FlyDuration * 1.6f;
                        LanternTweenMoveUp(lanternCtrl, TargetPos, Duration, null);
                        m_LanterObjList.RemoveAt(i);
                        LanterCnt--;
                        DOVirtual.DelayedCall(m_FlyDuration, OnLanternFlyComplete).SetId(c_LanternFlyTweenKey);
                        // The lantern leaves the list right away but is returned to the pool only
                        // when its longer flight ends.
                        DOVirtual.DelayedCall(Duration, () => { DespawnLantern(lanternCtrl); }).SetId(c_LanternFlyTweenKey);
                    }
                }
            }
            // LanterCnt now counts only lanterns left on the wheels.
            if (LanterCnt > 0)
            {
                ShowAllLanternAlpha();
                G92_GameManager.Instance.DataMgr.SetNeedSaveLanternEffect(true);
            }
            else
            {
                //沒有燈籠可以H2I
                G92_GameManager.Instance.DataMgr.SetNeedSaveLanternEffect(true);
                // With no lanterns left there is nothing to wait for, so the award's start delay
                // is set to zero.
                MainGameHostEx.MonoRef.GetAwardController.ChangeStartDelayTime(0);//沒有燈籠蠟燭就立即出現
            }

            if (HaveLanternMove == true)
                PlayFlyAudio();
            if (HaveLanternKill == true)
                PlayDisappearAudio();
        }

        /// <summary>
        /// 燈籠爆發(搭配滑輪滑動)
        /// </summary>
        /// <param name="WheelIndex">輪帶索引</param>
        /// <param name="SymbolIndex">Symbol索引</param>
        /// <param name="BlowStartCallBack">開始爆發的Call Back</param>
        /// <param name="CompleteCallBack">動畫播放完成的Call Back</param>
        /// <returns>需要搭配效果的Transform帶出去</returns>
        public Transform PlayLanternBlowOut(int WheelIndex ,int SymbolIndex, Action<G92_LanternAnimCtrl>BlowStartCallBack, Action<G92_LanternAnimCtrl> CompleteCallBack)
        {
            // Returns null without side effects when no live lantern sits at that wheel and row.
            int findTargetIndex = m_LanterObjList.FindIndex(d => d.GetWheelIndex == WheelIndex && d.GetSymbolIndex == SymbolIndex);
            if(findTargetIndex > -1)
            {
                G92_LanternAnimCtrl targetLantern = m_LanterObjList[findTargetIndex];
                targetLantern.Event_AnimCenterCall = BlowStartCallBack;
                targetLantern.Event_AnimComplete = CompleteCallBack;
                //Spin停止前的爆發效果
                targetLantern.PlayBlowout();
                // Moved from the live list to the prepare-kill list, so later lookups by position
                // no longer find it; it is despawned only by KillPrepareKillLantern or
                // KillAllLanterns clearing the reference.
                m_LanterObjList.RemoveAt(findTargetIndex);
                // Also stops the loop started by PlayKindleAudio before playing the burst sound.
                PlayBlowOutAudio();
                m_PrepareKillLanternsList.Add(targetLantern);
                return targetLantern.transform;
            }

            return null;
        }

        /// <summary>
        /// 燈籠刷新(從Server取回)
        /// </summary>
        /// <param name="LanternList">取回的組合資料</param>
        public void ReShowLanterns(DynamicList<G92_LanternData> LanternList)
        {
            // Clears both lists and despawns every live lantern before rebuilding from the server
            // data.
            KillAllLanterns();
            int Count = LanternList.Count;
            for (int i = 0; i < Count; i++)
            {
                G92_LanternData data = LanternList[i];
                var symbolEx = G92_GameManager.Instance.WheelCtrl.GetSymbolByIndex(data.WheelIndex, data.SymbolIndex);
                // Each lantern is placed on its symbol's current world position, not flown in.
                CreateLantern(symbolEx.transform.position, data.SymbolID, data.WheelIndex, data.SymbolIndex);
            }
            // CreateLantern sets the save flag to true for each lantern, so it is cleared here
            // because restored data does not need saving again.
            G92_GameManager.Instance.DataMgr.SetNeedSaveLanternEffect(false);
        }

        /// <summary>
        /// 取得所有元素的資訊集合
        /// </summary>
        /// <returns>所有燈籠的資料集合</returns>
        public DynamicList<G92_LanternData> GetLantersData()
        {
            // Builds a fresh snapshot in list order holding wheel, row and symbol ID;
            // GetLantersData does not return the live controllers.
            DynamicList<G92_LanternData> lights = new DynamicList<G92_LanternData>();
            int Count = m_LanterObjList.Count;
            for (int i = 0; i < Count; i++)
            {
                G92_LanternData Data;
                Data = new G92_LanternData();
                Data.WheelIndex = m_LanterObjList[i].GetWheelIndex;
                Data.SymbolIndex = m_LanterObjList[i].GetSymbolIndex;
                Data.SymbolID = m_LanterObjList[i].GetSymbolID;
                lights.Add(Data);
            }
            return lights;
        }

        /// <summary>
        /// 得到指定燈籠資訊
        /// </summary>
        /// <param name="WheelIndex">輪帶索引</param>
        /// <param name="SymbolIndex">Symbol索引</param>
        /// <returns>元素資料</returns>
        public G92_LanternAnimCtrl GetTargetLantersData(int WheelIndex, int SymbolIndex)
        {
            // Returns the first live lantern at that wheel and row, or the list's default when
            // none exists.
            return m_LanterObjList.Find(l => l.GetWheelIndex == WheelIndex && l.GetSymbolIndex == SymbolIndex);
        }

        /// <summary>
        /// 隱藏指定燈籠元件
        /// </summary>
        /// <param name="WheelIndex">輪帶索引</param>
        /// <param name="SymbolIndex">Symbol索引</param>
        public void HideTargetLantern(int WheelIndex, int SymbolIndex)
        {
            G92_LanternAnimCtrl ctrl = m_LanterObjList.Find(d => d.GetWheelIndex == WheelIndex &&
                                                            d.GetSymbolIndex == SymbolIndex);
            if(ctrl != null)
                ctrl.Hide();
        }

        /// <summary>
        /// 顯示指定燈籠元件
        /// </summary>
        public void ShowTargetLantern(int WheelIndex, int SymbolIndex)
        {
            G92_LanternAnimCtrl ctrl = m_LanterObjList.Find(d => d.GetWheelIndex == WheelIndex &&
                                                            d.GetSymbolIndex == SymbolIndex);
            if (ctrl != null)
                ctrl.ShowSolid();
        }

        /// <summary>
        /// 移除全部的燈籠
        /// </summary>
        public void KillAllLanterns()
        {
            // Prepare-kill lanterns are only forgotten here, not despawned; live lanterns are
            // returned to the pool one at a time from the front.
            if(m_PrepareKillLanternsList != null)
            {
                m_PrepareKillLanternsList.Clear();
            }

            while (m_LanterObjList.Count > 0)
            {
                G92_LanternAnimCtrl ctrl = m_LanterObjList[0];
                m_LanterObjList.RemoveAt(0);
                m_LanternPool.Despawn(ctrl.transform);
            }

            G92_GameManager.Instance.DataMgr.SetNeedSaveLanternEffect(false);
        }

        /// <summary>
        /// 殺死Spin停止前爆發的燈籠
        /// </summary>
        public void KillPrepareKillLantern()
        {
            if(m_PrepareKillLanternsList != null)
            {
                // DespawnLantern reads the live list to restore clouds, so this runs after the
                // blown-out lanterns have left that list.
                while (m_PrepareKillLanternsList.Count > 0)
                {
                    DespawnLantern(m_PrepareKillLanternsList[0]);
                    m_PrepareKillLanternsList.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// 清除輪帶上的燈籠
        /// </summary>
        public void ClearLanternOnWheel()
        {
            int Count = m_LanterObjList.Count;
            for (int i = 0; i < Count; i++)
            {
                G92_LanternAnimCtrl ctrl = m_LanterObjList[i];
                UGUI_SymbolEx PosSymbolCtrl = G92_GameManager.Instance.WheelCtrl.GetSymbolByIndex(ctrl.GetWheelIndex,
                    ctrl.GetSymbolIndex);
                // Same special-symbol swap as in CreateLantern, applied to the cell under every
                // live lantern.
                if (PosSymbolCtrl.m_SymbolInfo.Type == SlotGameEx.SymbolType.Special)
                {
                    PosSymbolCtrl.ChangeSymbol(G92_GameManager.Instance.WheelCtrl.GetSymbolInfo(20));
                }
            }
        }

        /// <summary>
        /// 顯示某個輪帶的燈籠
        /// </summary>
        /// <param name="WheelIndex">輪帶Index</param>
        public void ShowSolidByWheel(int WheelIndex)
        {
            var tempLight = m_LanterObjList.FindAll(d => d.GetWheelIndex == WheelIndex);
            for (int i = 0; i < tempLight.Length; i++)
            {
                tempLight[i].ShowSolid();
            }
        }

        /// <summary>
        /// 透過動畫顯示燈籠實心
        /// </summary>
        public void TweenShowSolid(G92_LanternAnimCtrl Ctrl)
        {
            // Fades from the current alpha to fully solid in 0.2 s; the key lets
            // ShowAllLanternAlpha or TweenTargetLantern cancel it.
            DOVirtual.Float(Ctrl.GetAlpha(), 1, 0.2f, Ctrl.SetAlpha).SetId(c_LanternAlphaTweenKey);
        }

        /// <summary>
        /// 讓該輪帶燈籠顯示淡化值
        /// </summary>
        public void ShowAllLanternAlpha()
        {
            // Cancels every running alpha tween first so that an earlier fade to solid cannot
            // overwrite the dim value.
            DOTween.Kill(c_LanternAlphaTweenKey);
            int Count = m_LanterObjList.Count;
            for (int i = 0; i < Count; i++)
            {
                G92_LanternAnimCtrl Ctrl = m_LanterObjList[i];
                // Lanterns already within 0.01 of c_Alpha are skipped, so no tween starts for
                // them.
                if (Ctrl != null && Mathf.Abs(Ctrl.GetAlpha() - c_Alpha) > 0.01f)
                {
                    DOVirtual.Float(Ctrl.GetAlpha(), c_Alpha, 0.2f, Ctrl.SetAlpha).SetId(c_LanternAlphaTweenKey);
                }
            }
        }

        /// <summary>
        /// 燈籠淡化
        /// </summary>
        /// <param name="TargetAlpha">淡化值</param>
        public void TweenTargetLantern(int WheelIndex, int SortedIndex, float TargetAlpha)
        {
            // Kills alpha tweens by key, which stops in-progress fades on every lantern, not just
            // this one.
            DOTween.Kill(c_LanternAlphaTweenKey);
            G92_LanternAnimCtrl ctrl = m_LanterObjList.Find(d => d.GetWheelIndex == WheelIndex &&
                                                            d.GetSymbolIndex == SortedIndex);
            if (ctrl != null && Mathf.Abs(ctrl.GetAlpha() - TargetAlpha) > 0.01f)
            {

                DOVirtual.Float(ctrl.GetAlpha(), TargetAlpha, 0.35f, ctrl.SetAlpha).SetId(c_LanternAlphaTweenKey);
            }
        }

        /// <summary>
        /// 所有輪帶停止時的燈籠行為
        /// </summary>
        public IEnumerator DoAllWheelStopped(DynamicList<G92_LanternData> KindleList)
        {
            if (m_LanterObjList.Count > 0)
            {
                // Example with the default 0.3 s: the award start delay becomes 0.55 s, or 1.3 s
                // when any lantern kindles.
                bool haveKindleLanterns = KindleList != null && KindleList.Count > 0;
                
                float delayTime = m_DelayToShowSolidTime + 0.25f;

                if(haveKindleLanterns)
                {
                    delayTime = m_DelayToShowSolidTime + 1.0f;
                }

                MainGameHostEx.MonoRef.GetAwardController.ChangeStartDelayTime(delayTime);//顯示時機延後
                // The wait is created once and reused, so later changes to m_DelayToShowSolidTime
                // are not reflected here.
                if (m_WaitForShowSolid == null)
                {
                    m_WaitForShowSolid = new WaitForSeconds(m_DelayToShowSolidTime);
                }
                yield return m_WaitForShowSolid;
                if(haveKindleLanterns)
                {
                    PlayKindleAudio();
                }

                int Count = m_LanterObjList.Count;
                for (int i = 0; i < Count; i++)
                {
                    G92_LanternAnimCtrl ctrl = m_LanterObjList[i];
                    // Lanterns whose fire is on are left as they are; the rest fade to solid.
                    if (!ctrl.GetFireOn())
                    {
                        TweenShowSolid(ctrl);
                    }
                }
            }
        }

        /// <summary>
        /// 單一輪帶停止時檢測是否出現燈火(Kindle)
        /// </summary>
        public void PlaySingleWheelStopAndCheckFireOn(G92_LanternData[] KindleAry)
        {
            {
                for (int i = 0; i < KindleAry.Length; i++)
                {
                    // FindIndex runs at once, so the lambda reads KindleAry[i] for the current i;
                    // entries with no lantern at their cell are skipped.
                    int findIndex = m_LanterObjList.FindIndex(d => d.GetWheelIndex == KindleAry[i].WheelIndex && d.GetSymbolIndex == KindleAry[i].SymbolIndex);
                    if (findIndex > -1)
                    {
                        m_LanterObjList[findIndex].PlayFireAppear();
                        // Fades to full alpha in 0.15 s without killing earlier alpha tweens
                        // first.
                        DOVirtual.Float(m_LanterObjList[findIndex].GetAlpha(), 1.0f, 0.15f, m_LanterObjList[findIndex].SetAlpha).SetId(c_LanternAlphaTweenKey);
                    }
                }
            }
            KindleAry = null;
        }

        /// <summary>
        /// 重置預計會被Kill的清單
        /// </summary>
        public void ResetPrepareKillList()
        {
            // Must be called before PlayLanternBlowOut, which adds to this list without creating
            // it.
            if (m_PrepareKillLanternsList == null)
            {
                m_PrepareKillLanternsList = new DynamicList<G92_LanternAnimCtrl>();
            }
            m_PrepareKillLanternsList.Clear();
        }

        public void SetLanternsInSymbolShow()
        {
            int Count = m_LanterObjList.Count;
            for (int i = 0; i < Count; i++)
            {
                var ctrl = m_LanterObjList[i];
                // Copies each live lantern's symbol ID into the symbol-show controller at the
                // lantern's wheel and row.
                G92_GameManager.Instance.SymbolShowCtrl.SetTargetSymbolShowInfoByID(ctrl.GetWheelIndex, ctrl.GetSymbolIndex, ctrl.GetSymbolID);
            }
        }

        /// <summary>
        /// Same as the public overload, limited to lanterns on one wheel.
        /// </summary>
        private void SetLanternsInSymbolShow(int WheelIndex)
        {
            G92_LanternAnimCtrl[] lanterns = m_LanterObjList.FindAll(ctrl => ctrl.GetWheelIndex == WheelIndex);

            for (int i = 0; i < lanterns.Length; i++)
            {
                G92_GameManager.Instance.SymbolShowCtrl.SetTargetSymbolShowInfoByID(WheelIndex, lanterns[i].GetSymbolIndex, lanterns[i].GetSymbolID);
            }
        }

        #endregion Interface

        #region Anim

        /// <summary>
        /// 燈籠往上移動
        /// </summary>
        /// <param name="LanternCtrl">燈籠元件</param>
        /// <param name="TargetPos">目標點位置</param>
        /// <param name="TotalDuration">總共需花費時間</param>
        /// <param name="OnCompleteCallBack">移動完成時呼叫的Callback</param>
        private void LanternTweenMoveUp(G92_LanternAnimCtrl LanternCtrl, Vector3 TargetPos, float TotalDuration, TweenCallback OnCompleteCallBack)
        {
            // The path is split into three legs taking 25 %, 50 % and 25 % of the time, swaying 10
            // units left and then right. Example: a rise of 100 over 1.5 s passes (-10, 25) at
            // 0.375 s and (10, 75) at 1.125 s, then reaches (0, 100) at 1.5 s.
            Vector3 SelfPos = LanternCtrl.transform.position;
            Vector3 DifferenceValue = TargetPos - LanternCtrl.transform.position;
            Sequence seq = DOTween.Sequence();
            seq.SetId(c_LanternFlyTweenKey);
            seq.Append(LanternCtrl.transform.DOMove(SelfPos + DifferenceValue * 0.25f + new Vector3(-10, 0), TotalDuration * 0.25f));
            seq.Append(LanternCtrl.transform.DOMove(SelfPos + DifferenceValue * 0.75f + new Vector3(10, 0), TotalDuration * 0.50f));
            seq.Append(LanternCtrl.transform.DOMove(SelfPos + DifferenceValue, TotalDuration * 0.25f));
	        seq.OnComplete(OnCompleteCallBack);
        }

        /// <summary>
        /// 燈籠往指定目標點移動
        /// </summary>
        /// <param name="LanternCtrl">燈籠</param>
        /// <param name="TargetPos">移動座標位置</param>
        /// <param name="TotalDuration">過程總時間</param>
        /// <param name="VariableValue">變化量</param>
        /// <param name="OnCompleteCallBack">完成時回呼</param>
        private void LanternTweenMoveToTarget(G92_LanternAnimCtrl LanternCtrl , Vector3 TargetPos , float TotalDuration , float VariableValue , TweenCallback OnCompleteCallBack)
        {
            Vector3 SelfPos = LanternCtrl.transform.position;
            Vector3 DifferenceValue = TargetPos - LanternCtrl.transform.position;
            // Axis2 is drawn so that Axis1 plus Axis2 stays at most 0.8. Example: with Axis1 0.5
            // and Axis2 0.2, the first point is 50 % along x and 20 % along y, and the second is
            // 70 % along both; the Catmull-Rom curve then ends on the target.
            float Axis1 = UnityEngine.Random.Range(0.35f, 0.6f);
            float Axis2 = UnityEngine.Random.Range(0.1f, 0.8f - Axis1);

            Vector3[] path = new Vector3[3];
            path[0] = SelfPos + new Vector3(DifferenceValue.x * (Axis1), DifferenceValue.y * (Axis2));
            path[1] = path[0] + new Vector3(DifferenceValue.x * (Axis2), DifferenceValue.y * (Axis1));
            path[2] = TargetPos;

            LanternCtrl.transform.DOPath(path, TotalDuration, PathType.CatmullRom, PathMode.TopDown2D, 10).OnComplete(OnCompleteCallBack).SetId(c_LanternFlyTweenKey);
        }

        /// <summary>
        /// 燈籠移動結束時呼叫Stay
        /// </summary>
        /// <param name="LanternCtrl">燈籠</param>
        private void FanternMoveEndAndStay(G92_LanternAnimCtrl LanternCtrl)
        {
            LanternCtrl.SetStayTrigger();
        }

        /// <summary>
        /// 移除燈籠
        /// </summary>
        /// <param name="LanternCtrl">燈籠元件</param>
        private void DespawnLantern(G92_LanternAnimCtrl LanternCtrl)
        {
            // Finds the lowest row still holding a live lantern on this wheel, starting at 5 when
            // there is none. Clouds then return on rows below that value down to row 1, never row
            // 0. Example: lanterns left on rows 3 and 4 bring clouds back on rows 2 and 1.
            int FlyMinIndex = 5;
            for (int i = 0; i < m_LanterObjList.Count; i++)
            {
                if (m_LanterObjList[i].GetWheelIndex == LanternCtrl.GetWheelIndex &&
                    FlyMinIndex > m_LanterObjList[i].GetSymbolIndex)
                {
                    FlyMinIndex = m_LanterObjList[i].GetSymbolIndex;
                }
            }
            for (int i = FlyMinIndex - 1; i > 0; i--)
            {
                G92_GameManager.Instance.CloudsCtrl.ShowCloudIn(LanternCtrl.GetWheelIndex, i);
            }

            // Callers remove the lantern from the live list first, so it is not counted in the
            // scan above.
            m_LanternPool.Despawn(LanternCtrl.transform);
        }

        /// <summary>
        /// 移動完成後應該被呼叫
        /// </summary>
        private void ChangeMovedCount()
        {
            // Each pending lantern must call this exactly once; an extra call would push the count
            // below zero and skip the event.
            m_NowLanternMovedCount--;
            if (m_NowLanternMovedCount == 0 && Event_MoveComplete != null)
            {
                Event_MoveComplete();
            }
        }

        /// <summary>
        /// Sorts the wheel's lanterns by ascending row and sets sibling indices 0, 1, 2 and so on,
        /// so lanterns on higher rows draw on top of lower ones. Array.Sort is not stable, so
        /// lanterns on the same row can come out in either order.
        /// </summary>
        private void CheckDepth(int WheelIndex)
        {
            G92_LanternAnimCtrl[] SameWheelLanterns = m_LanterObjList.FindAll(d => d.GetWheelIndex == WheelIndex);

            Array.Sort(SameWheelLanterns, SortLantern);

            for (int i = 0; i < SameWheelLanterns.Length; i++)
            {
                SameWheelLanterns[i].transform.SetSiblingIndex(i);
            }
        }

        private int SortLantern(G92_LanternAnimCtrl A, G92_LanternAnimCtrl B)
        {
            if (A.GetSymbolIndex < B.GetSymbolIndex)
            {
                return -1;
            }
            else if (A.GetSymbolIndex > B.GetSymbolIndex)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }


        #endregion Anim

        #region CallBack

        private void OnInit()
        {
            // Unsubscribes itself so the row height is measured only once.
            MainGameHostEx.s_Init -= OnInit;
            m_DistanceY = G92_GameManager.Instance.WheelCtrl.GetSymbolByIndex(0, 0).transform.position.y - G92_GameManager.Instance.WheelCtrl.GetSymbolByIndex(0, 1).transform.position.y;
        }

        /// <summary>
        /// 燈籠移動結束時移除
        /// </summary>
        private void OnLanternFlyComplete()
        {
            ChangeMovedCount();
        }

        /// <summary>
        /// 燈籠Kill結束時移除
        /// </summary>
        /// <param name="LanternCtrl">燈籠</param>
        private void OnLanternKillComplete(G92_LanternAnimCtrl LanternCtrl)
        {
            // Despawns the lantern first, then counts its move as finished.
            DespawnLantern(LanternCtrl);
            ChangeMovedCount();
        }

        #endregion CallBack

        #region Audio

        private void PlayFlyAudio()
        {
            SlotAudioManager.Instance.PlayOnce("92_Skylight_Move");
        }

        private void PlayFlyLoopAudio()
        {
            // Keeps the returned source so StopFlyLoopAudio can stop it; only the most recently
            // started source is held.
            m_FlyLoopAudio = SlotAudioManager.Instance.PlayOnce("92_Free_Skylight_In");
        }

        private void StopFlyLoopAudio()
        {
            if(m_FlyLoopAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_FlyLoopAudio);
            }
            m_FlyLoopAudio = null;
        }

        private void PlayDisappearAudio()
        {
            SlotAudioManager.Instance.PlayOnce("92_Skylight_Fire");
        }

        public void PlayTriggerFireAudio()
        {
            SlotAudioManager.Instance.PlayOnce("92_Feature_Trigger");
        }

        private void PlayKindleAudio()
        {
            // Stored so PlayBlowOutAudio can stop this loop before the burst sound.
            m_PrepareBoomStayAudio = SlotAudioManager.Instance.PlayLoop("92_Feature_Stay");
        }

        private void PlayBlowOutAudio()
        {
            if(m_PrepareBoomStayAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_PrepareBoomStayAudio);
                m_PrepareBoomStayAudio = null;
            }
            SlotAudioManager.Instance.PlayOnce("92_Feature_Bomb");
        }

        #endregion Audio
    }
}
