/*
 * Plays the lantern blow-out feature: PlayFeature takes a list of per-lantern JSON entries and
 * starts the DoShowBlowOut coroutine, which handles them one at a time. For each entry it waits
 * for the lantern animation to signal its midpoint through OnLanternBlowoutCenterCall, spawns a
 * boom and wild effect, then flies pooled light lines to every marked cell, and each line's tween
 * completion turns its cell into a wild. After the longest line plus two seconds, all marked cells
 * and the lantern's own cell become wild symbols and the pool is emptied. If any entry carried a
 * jackpot type, an alarm plays and a jackpot board is shown; IsPlaying is cleared at the end of
 * the loop, or when that board reports it is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using QUAVATO;

namespace QUAVATO
{
    public class G92_BoomFeature : FeatureRemoteEx
    {
        /// <summary>
        /// Base flight time of each light line in seconds; ShowLightLine halves it when the line is
        /// shorter than 100 units.
        /// </summary>
        [SerializeField] float m_LightLineMoveDuration = 1f;
        [Tooltip("當急停或是第一顆天燈就是第五輪時，是不是需要等待")]
        [SerializeField] float m_DelayPlayFeatureTime = 1f;
        /// <summary>
        /// Extra wait used after a quick stop, or when the first entry's lantern sits at wheel
        /// index 3 or above; isStayed makes sure it is added at most once per show.
        /// </summary>
        [SerializeField] float m_DelayPlayFeatureTimeWithSpCase = 1f;


        /// <summary>
        /// Pool that owns every spawned line, boom and wild object; DespawnAll after each lantern
        /// returns them together.
        /// </summary>
        [SerializeField] SpawnPool m_Pool;
        [Header("Prefabs")]
        [SerializeField] GameObject m_WildPrefabs;
        [SerializeField] GameObject m_LinePrefabs;
        [SerializeField] GameObject m_JPLinePrefabs;
        [SerializeField] GameObject m_BoomEffectPrefabs;
        [Header("Jackpot")]
        [SerializeField] GameObject m_JPCircleEffect;
        [SerializeField] Animator m_JPEffectAnim;

        /// <summary>
        /// Indexed by jackpot type; Awake and OnDestroy touch the first four entries, so the array
        /// needs at least four boards.
        /// </summary>
        [SerializeField] G92_FreeGameBoard[] m_JPBoardAry;
        /// <summary>
        /// Jackpot type found during the current show, or -1 for none; a later entry with a jackpot
        /// overwrites an earlier one.
        /// </summary>
        int m_JpType = -1;
        long m_JpAward;
        /// <summary>
        /// Amount passed to the win counter when the jackpot board hides; set to m_JpAward when the
        /// entry has no total_win field.
        /// </summary>
        long m_TotalWin;

        /// <summary>
        /// Cells to turn into wilds for the lantern being processed: every marked cell plus the
        /// lantern's own cell; cleared for each lantern.
        /// </summary>
        DynamicList<G92_LanternData> m_PointList;
        /// <summary>
        /// Lets the change sound play once per lantern even though many lines finish; reset before
        /// each lantern's lines are spawned.
        /// </summary>
        bool m_IsPlayingChangeWildAudio = false;
        /// <summary>
        /// Set by the lantern animation's center callback; the coroutine waits on it before
        /// spawning the boom.
        /// </summary>
        bool m_IsRealBlowCanStart;
        /// <summary>
        /// Wild effect spawned at the current lantern and played by OnLanternBlowoutComplete;
        /// reassigned for each lantern.
        /// </summary>
        G92_WildAppearCtrl m_LanternWild;
        QUAVATO.SlotGameEx.SymbolInfomation m_WildInfo;

        /// <summary>
        /// Rebuilt for every lantern because its length depends on that lantern's longest line; the
        /// other waits are cached on first use.
        /// </summary>
        WaitForSeconds m_WaitForMoveToTarget;
        WaitForSeconds m_WaitForDelayPlayFeature;
        WaitForSeconds m_WaitForDelayPlayFeatureWithSpCase;
        WaitForSeconds m_WaitForDelayPlayAlarm;
        WaitUntil m_WaitUntilRealBlowCanStart;
        AudioSource m_JPAwardBoardLoopAudio;

        /// <summary>
        /// Subscribes to the first four jackpot boards using m_JpType as the loop counter; it ends
        /// at 4, and DoShowBlowOut sets it back to -1 before any jackpot is read.
        /// </summary>
        void Awake()
        {
            m_JpType = 0;
            while (m_JpType < 4)
            {
                m_JPBoardAry[m_JpType].Event_DisapperStart += OnJPAwardBoardDisapearStart;
                m_JPBoardAry[m_JpType].Event_HideComplete += OnJPAwardBoardHidden;
                m_JpType++;
            }
        }

        /// <summary>
        /// Stops the coroutines, unsubscribes the same four boards and stops any jackpot loop sound
        /// still held.
        /// </summary>
        void OnDestroy()
        {
            StopAllCoroutines();

            m_JpType = 0;
            while (m_JpType < 4)
            {
                m_JPBoardAry[m_JpType].Event_DisapperStart -= OnJPAwardBoardDisapearStart;
                m_JPBoardAry[m_JpType].Event_HideComplete -= OnJPAwardBoardHidden;
                m_JpType++;
            }
            StopJpBoardLoopAudio();
            m_WaitUntilRealBlowCanStart = null;
        }

        public override void StartFeature()
        {
        }

        /// <summary>
        /// 天燈特色首次訊息執行
        /// </summary>
        public override bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
        {
            // Marked busy here; cleared when the show ends without a jackpot, or in
            // OnJPAwardBoardHidden after the board hides.
            IsPlaying = true;

            m_Data = DataArg;
            MainGameHostEx.MonoRef.GetAwardController.ChangeStartDelayTime(0);

            // Value must be a list whose items are JSON entries, each with an l object for the
            // lantern, a w list of per-wheel marks, and optional jp, jp_win and total_win fields.
            List<object> dataList = (List<object>)DataArg.Value;
            StartCoroutine(DoShowBlowOut(dataList));
            return true;
        }

        public override void PlayEnding()
        {
            // Hides the jackpot circle effect that OnGetJackpotPoint turned on.
            m_JPCircleEffect.gameObject.SetActive(false);
        }

        /// <summary>
        /// 天燈秀演出
        /// </summary>
        IEnumerator DoShowBlowOut(List<object> objList)
        {
            // Clears the jackpot result of any earlier show so the final check only sees this
            // run's entries.
            m_JpType = -1;
            m_JpAward = 0;
            m_TotalWin = 0;
            bool isStayed = false;
            G92_GameManager.Instance.LanternsCtrl.ResetPrepareKillList();
            if (m_WaitForDelayPlayFeature == null)
            {
                m_WaitForDelayPlayFeature = new WaitForSeconds(m_DelayPlayFeatureTime);
            }
            // The base delay always runs first; a quick stop adds the special-case delay on top
            // and sets isStayed so the loop does not add it again.
            yield return m_WaitForDelayPlayFeature;
            if (G92_GameManager.Instance.WheelCtrl.IsDoQuickStop)
            {
                if (m_WaitForDelayPlayFeatureWithSpCase == null)
                {
                    m_WaitForDelayPlayFeatureWithSpCase = new WaitForSeconds(m_DelayPlayFeatureTimeWithSpCase);
                }
                yield return m_WaitForDelayPlayFeatureWithSpCase;
                isStayed = true;
            }

            for (int i = 0; i < objList.Count; i++)
            {
                JSON jsonData = objList[i] as JSON;
                G92_LanternData targetLanternData = new G92_LanternData(jsonData.ToJSON("l"));
                // Only the first entry can add this wait, and only when the quick-stop wait did
                // not already run.
                if (!isStayed && i == 0 && targetLanternData.WheelIndex >= 3) //第四輪fs結束時，動畫安排第五輪先滾停
                {
                    if (m_WaitForDelayPlayFeatureWithSpCase == null)
                    {
                        m_WaitForDelayPlayFeatureWithSpCase = new WaitForSeconds(m_DelayPlayFeatureTimeWithSpCase);
                    }
                    yield return m_WaitForDelayPlayFeatureWithSpCase;
                }

                // Reset before starting the animation so the WaitUntil blocks until this lantern's
                // own center callback fires.
                m_IsRealBlowCanStart = false;
                //天燈吹滅
                Transform lanternTran = G92_GameManager.Instance.LanternsCtrl.PlayLanternBlowOut(targetLanternData.WheelIndex, targetLanternData.SymbolIndex, OnLanternBlowoutCenterCall, OnLanternBlowoutComplete);
                // The WaitUntil reads the field through a lambda each frame, so one cached
                // instance serves every lantern.
                if (m_WaitUntilRealBlowCanStart == null)
                {
                    m_WaitUntilRealBlowCanStart = new WaitUntil(() =>
                   {
                       return m_IsRealBlowCanStart;
                   });
                }
                yield return m_WaitUntilRealBlowCanStart;
                CreateBoom(lanternTran.transform.position);
                m_LanternWild = CreateWildAppear(lanternTran.position);

                UGUI_SymbolEx sym = G92_GameManager.Instance.WheelCtrl.GetSymbolByIndex(targetLanternData.WheelIndex, targetLanternData.SymbolIndex);
                // Hides the real symbol under the lantern so only the effects show until the cell
                // is swapped to a wild below.
                sym.Hide();

                if (m_PointList == null)
                {
                    m_PointList = new DynamicList<G92_LanternData>();
                }
                m_PointList.Clear();

                //光線特效
                m_IsPlayingChangeWildAudio = false;
                int pointAmount = 0;
                float maxDuration = 0;
                // w holds one list per wheel and each value above zero marks that visible row; the
                // list index is shifted by one for the wheel. Example: w = [[0,1],[0,0,2]] marks
                // wheel 1 symbol 2 and wheel 2 symbol 3.
                IList wildPosList = (IList)jsonData.fields["w"];
                pointAmount = wildPosList.Count;
                for (int wheelIdx = 0; wheelIdx < wildPosList.Count; wheelIdx++)
                {
                    IList visiblePosList = (IList)wildPosList[wheelIdx];
                    for (int posIdx = 0; posIdx < visiblePosList.Count; posIdx++)
                    {
                        if (Convert.ToInt16(visiblePosList[posIdx]) > 0)
                        {
                            G92_LanternData point = new G92_LanternData(1, wheelIdx + 1, posIdx + 1); //模板轉盤0為輪帶1
                            m_PointList.Add(point);
                            // 圖示顯示用
                            Transform posTran = G92_GameManager.Instance.WheelCtrl.GetSymbolTransByVisibleSortedIndex(wheelIdx + 1, posIdx);
                            // Each line's completion callback converts its target cell; the
                            // longest duration decides how long the coroutine waits below.
                            float lightLineDuration = ShowLightLine(point, lanternTran.transform.position, posTran.position);
                            if (lightLineDuration > maxDuration)
                            {
                                maxDuration = lightLineDuration;
                            }
                        }
                    }
                }

                // A jp value of -1 or below means this entry has no jackpot.
                if (jsonData.fields.ContainsKey("jp"))
                {
                    int jpType = jsonData.ToInt("jp");
                    if (jpType > -1)
                    {
                        m_JpType = jpType;
                        m_JpAward = jsonData.ToInt64("jp_win");
                        if (jsonData.fields.ContainsKey("total_win"))
                        {
                            m_TotalWin = jsonData.ToInt64("total_win");
                        }
                        else
                        {
                            m_TotalWin = m_JpAward;
                        }
                        // The jackpot line flies to the circle effect, and its duration is not
                        // counted in maxDuration.
                        ShowLightLine(true, lanternTran.transform.position, m_JPCircleEffect.transform.position, OnGetJackpotPoint);
                    }
                }

                // 放入被點亮的天燈的位置
                m_PointList.Add(new G92_LanternData(1, targetLanternData.WheelIndex, targetLanternData.SymbolIndex));
                // The wait is the longest line plus two seconds, which also covers the 0.5 s
                // delayed wild play in each line's callback. Example: lines of 1 s and 0.5 s give
                // a 3 s wait.
                maxDuration += 2;
                m_WaitForMoveToTarget = new WaitForSeconds(maxDuration);
                yield return m_WaitForMoveToTarget;

                // 處理彩球聚合動畫遺留下的軌跡問題
                for (int i2 = 0; i2 < m_PointList.Count; i2++)
                {
                    // Each point is swapped to the wild symbol, shown again, has its wheel fire
                    // effect hidden and is registered with the symbol show controller.
                    G92_LanternData tempPointData = m_PointList[i2];
                    sym = G92_GameManager.Instance.WheelCtrl.GetSymbolByIndex(tempPointData.WheelIndex, tempPointData.SymbolIndex);
                    if (m_WildInfo == null)
                    {
                        // Wild symbol info is looked up once and kept for later lanterns and
                        // shows.
                        m_WildInfo = G92_GameManager.Instance.WheelCtrl.GetSymbolInfo((int)SlotGameEx.SymbolInfomation.SymType.WILD);
                    }
                    sym.ChangeSymbol(m_WildInfo);
                    sym.Show();
                    G92_WheelEx tempWheel = G92_GameManager.Instance.WheelCtrl.WheelAry[tempPointData.WheelIndex] as G92_WheelEx;
                    tempWheel.HideFire(tempPointData.SymbolIndex);
                    G92_GameManager.Instance.SymbolShowCtrl.SetTargetSymbolShowInfo(tempPointData.WheelIndex, tempPointData.SymbolIndex, sym);
                }
                // Returns every spawned line, boom and wild at once, after the real symbols have
                // been swapped in under them.
                m_Pool.DespawnAll();

                m_PointList.Clear();
            }

            // A jackpot from any entry leads to the board; otherwise the feature ends here.
            if (m_JpType > -1)
            {
                SlotAudioManager.Instance.PlayOnce("bingo_alarm");
                if (m_WaitForDelayPlayAlarm == null)
                {
                    m_WaitForDelayPlayAlarm = new WaitForSeconds(2f);
                }
                yield return m_WaitForDelayPlayAlarm;
                ShowJackpotBoard();
            }
            else
            {
                IsPlaying = false;
            }
        }

        /// <summary>
        /// 顯示天燈間的光線
        /// </summary>
        float ShowLightLine(G92_LanternData TargetData, Vector3 StartPos, Vector3 EndPos)
        {
            // Normal lines get a callback that converts the target cell: boom, wild effect, hidden
            // symbol and the shared change sound.
            return ShowLightLine(false, StartPos, EndPos, () =>
            {
                CreateBoom(EndPos);
                G92_WildAppearCtrl wildTrans = CreateWildAppear(EndPos);
                UGUI_SymbolEx sym = G92_GameManager.Instance.WheelCtrl.GetSymbolByIndex(TargetData.WheelIndex, TargetData.SymbolIndex);
                sym.Hide();
                PlayChangeAudio();

                //添加Wild出現在天燈上的時機
                DOVirtual.DelayedCall(0.5f, wildTrans.Play, false);
            });
        }

        /// <summary>
        /// 顯示天燈間的光線
        /// </summary>
        float ShowLightLine(bool IsJP, Vector3 StartPos, Vector3 EndPos, TweenCallback OnComplete)
        {
            // Spawns a line, then tweens a 0 to 1 value and places the line at
            // SlotBaseFunc.SquareBezier of that value with start, a control point offset on x by
            // half the straight distance, and end. Example: start (0,0,0) and end (0,200,0) give
            // control point (100,0,0) and the full duration.
            Transform line = null;
            if (IsJP)
            {
                line = m_Pool.Spawn(m_JPLinePrefabs, m_Pool.transform);
            }
            else
            {
                line = m_Pool.Spawn(m_LinePrefabs, m_Pool.transform);
            }

            line.transform.position = StartPos;

            float distance = Vector3.Distance(EndPos, StartPos);
            Vector3 middlePos = StartPos;
            middlePos = middlePos + new Vector3(distance * 0.5f, 0, 0);
            float moveDuration = m_LightLineMoveDuration;
            // Distance is never negative, so this only tests for short lines; an 80-unit line
            // takes half the base duration.
            if (Mathf.Abs(distance) < 100)
            {
                moveDuration *= 0.5f;
            }
            // Tweens carry the G92ProcessTween id so they can be found as a group; OnComplete
            // fires when the value reaches 1, with the line at EndPos.
            DOVirtual.Float(0, 1, moveDuration, (percent) =>
            {
                Vector3 currentPos = SlotBaseFunc.SquareBezier(percent, StartPos, middlePos, EndPos);
                line.transform.position = currentPos;
            }).SetId("G92ProcessTween").OnComplete(OnComplete);
            // Returns the duration at once, before the tween finishes, so the caller can size its
            // wait.
            return moveDuration;
        }

        /// <summary>
        /// 秀JackpotBoard並播放之後的特色
        /// </summary>
        void ShowJackpotBoard()
        {
            // Lowers the free-game BGM and shows the board for the stored type; the board's events
            // later drive the disappear sound and OnJPAwardBoardHidden.
            G92_GameManager.Instance.FreeGameCtrl.TweenBGMLower(0, 0.5f);
            m_JPBoardAry[m_JpType].ShowBoard(m_JpAward);
            PlayJpBoardAppearAudio();
        }

        void CreateBoom(Vector3 Pos)
        {
            Transform boom = m_Pool.Spawn(m_BoomEffectPrefabs, m_Pool.transform);
            boom.transform.position = Pos;
            boom.GetComponent<AutoDespawnObj>().SetPool(m_Pool);
        }

        G92_WildAppearCtrl CreateWildAppear(Vector3 EndPos)
        {
            Transform wildTrans = m_Pool.Spawn(m_WildPrefabs, m_Pool.transform);
            wildTrans.transform.position = EndPos;

            return wildTrans.GetComponent<G92_WildAppearCtrl>();
        }

        /// <summary>
        /// Runs when the jackpot line lands: shows the circle, plays the animator state named after
        /// the type number, such as "2", and reports the award.
        /// </summary>
        void OnGetJackpotPoint()
        {
            m_JPCircleEffect.gameObject.SetActive(true);
            m_JPEffectAnim.Play(m_JpType.ToString(), 0, 0);
            G92_GameManager.Instance.InGameJPCtrl.PlayerGetJackpotAward(m_JpType, m_JpAward);
        }

        void OnJPAwardBoardDisapearStart()
        {
            StopJpBoardLoopAudio();
            PlayJpBoardDissappearAudio();
        }

        /// <summary>
        /// Last step of a jackpot show: counts up the total win, resets the circle effect and
        /// clears IsPlaying.
        /// </summary>
        void OnJPAwardBoardHidden()
        {
            SlotGDK.Instance.Event_ShowWinAnimCount((double)m_TotalWin, 1.5f);
            m_JPCircleEffect.gameObject.SetActive(false);
            m_JPEffectAnim.Play("Hide", 0, 0);
            G92_GameManager.Instance.InGameJPCtrl.AllPoolCounter();
            IsPlaying = false;
        }

        /// <summary>
        /// Fired midway through the lantern animation; releases the WaitUntil in DoShowBlowOut.
        /// </summary>
        void OnLanternBlowoutCenterCall(G92_LanternAnimCtrl LanternCtrl)
        {
            m_IsRealBlowCanStart = true;
        }
        void OnLanternBlowoutComplete(G92_LanternAnimCtrl LanternCtrl)
        {
            m_LanternWild.Play();
        }

        void PlayChangeAudio()
        {
            if (m_IsPlayingChangeWildAudio)
            {
                return;
            }
            m_IsPlayingChangeWildAudio = true;
            SlotAudioManager.Instance.PlayOnce("92_Feature_Change");
        }

        void PlayJpBoardAppearAudio()
        {
            MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            SlotAudioManager.Instance.PlayOnce("92_Jp_In", PlayJpBoardLoopAudio);
        }

        void PlayJpBoardDissappearAudio()
        {
            SlotAudioManager.Instance.PlayOnce("92_Jp_End");
        }

        /// <summary>
        /// Started as the callback of the appear sound; the null check stops a second loop from
        /// starting. Type 1 gives the clip name 92_Jp_1.
        /// </summary>
        void PlayJpBoardLoopAudio()
        {
            if (m_JPAwardBoardLoopAudio == null)
            {
                string name = "92_Jp_" + m_JpType;
                m_JPAwardBoardLoopAudio = SlotAudioManager.Instance.PlayOnce(name, null, false);
            }
        }

        /// <summary>
        /// Clears the handle even when nothing was playing, so the next jackpot can start a new
        /// loop.
        /// </summary>
        void StopJpBoardLoopAudio()
        {
            if (m_JPAwardBoardLoopAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_JPAwardBoardLoopAudio);
            }
            m_JPAwardBoardLoopAudio = null;
        }
    }
}
