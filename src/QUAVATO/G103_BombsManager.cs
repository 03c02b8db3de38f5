/*
 * Runs the bomb feature of a slot round. Bomb symbols are spawned from pools over grid rectangles
 * given as JSON and kept by id in m_BombDict; a separate set of stop bombs in m_BombList is
 * spawned per reel symbol and driven through bingo, respin and recovery animations. ShowBombAwards
 * starts a coroutine that puts every listed bomb into prewin, then explodes them one by one. For
 * each bomb it waits for the explosion callback, shows an award reel or an award object, and waits
 * until the fly-text or jackpot-board chain marks the award complete. Looping Wait animations are
 * kept in phase by copying one reference bomb's normalized time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DOVirtual = DG.Tweening.DOVirtual;
using ShortcutExtensions = DG.Tweening.ShortcutExtensions;
using TweenExtensions = DG.Tweening.TweenExtensions;
using TweenSettingsExtensions = DG.Tweening.TweenSettingsExtensions;
using PathologicalGames;
using UnityEngine;
using DG.Tweening;
using QUAVATO.SlotGameEx;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G103_BombsManager : MonoBehaviour
    {
        /// <summary>
        /// Grand to Mini are 0 to 3 and Score is 4; m_AwardType is compared with these as ints, so
        /// a value below 4 means a jackpot, and the same int indexes m_AwardItemAry, which needs
        /// one prefab per value in this order.
        /// </summary>
        private enum AwardType
        {
            Grand,
            Major,
            Minor,
            Mini,
            Score
        }

        /// <summary>
        /// DistanceX and DistanceY are matched against lower-right minus upper-left grid
        /// coordinates; the position of the matching entry becomes the bomb's SizeIndex.
        /// </summary>
        [Serializable]
        public class BombItem
        {
            public short DistanceX;
            public short DistanceY;
            public GameObject BombPrefab;

            [HideInInspector]
            public string Name = string.Empty;
        }

        private class GridPos
        {
            public short x;
            public short y;

            /// <summary>
            /// Takes x from the first element and y from the second; an array with fewer than two
            /// elements throws.
            /// </summary>
            public GridPos(short[] ary)
            {
                x = ary[0];
                y = ary[1];
            }
        }

        private Action Event_AwardShowComplete;
        /// <summary>
        /// Copied onto each stop bomb's Event_AppearComplete when GetStopBombChild spawns it, so it
        /// must be set before the stop bombs are spawned.
        /// </summary>
        public Action<G103_BombSingleSymCtrl> Event_StopBombAppearAnimComplete;

        [Header("Bomb Objects")]
        [SerializeField]
        private SpawnPool m_BombPool;  //爆掉時前面出現的物件Pool

        [SerializeField]
        private SpawnPool m_BombAwardPool; //爆掉後獲得獎金物件Pool

        [SerializeField]
        private BombItem[] m_BombItemAry; //Bomb物件陣列

        [Header("Award Objects")]
        [SerializeField]
        private GameObject[] m_AwardItemAry;

        [SerializeField]
        private G103_BombAwardReelCtrl m_AwardReelCtrl;

        [SerializeField]
        private Text m_FlyText;

        [SerializeField]
        private CollectMoveEffectCtrl m_FlyJPEffectCtrl;

        [SerializeField]
        private GameObject m_FlyTextEndParticle;

        private Dictionary<short, G103_BombSymCtrl> m_BombDict = new Dictionary<short, G103_BombSymCtrl>();  //爆開後的符號顯示管理
        private DynamicList<G103_BombSingleSymCtrl> m_BombList = new DynamicList<G103_BombSingleSymCtrl>(); //Stop時的符號顯示管理
        private long m_TotalAwardValue;

        /// <summary>
        /// Id of the bomb whose Wait phase new bombs copy, or -1 for none; it is not cleared on
        /// removal, so GetBombWaitAnimTime checks the dictionary before using it.
        /// </summary>
        private short m_OneExistKey = -1; //做為返回EC2按下SPIN時，重複Wait動畫處理
        /// <summary>
        /// This flag and the next are polled by the two WaitUntil instances in DoShowAwards, which
        /// are created once and reused.
        /// </summary>
        private bool m_IsBombShowExplosion;
        private bool m_IsThisAwardComplete;
        private WaitUntil m_WaitUntilBombPrewinComplete; //EC3爆掉的Prewin要等到完全結束才開始爆開
        private WaitUntil m_WaitUntilThisAwardComplete;

        /// <summary>
        /// The award currently on screen; the callback chain reads these three fields, so only one
        /// award can be in progress at a time.
        /// </summary>
        private short m_NowShowAwardBombID = -1;
        private int m_AwardType = -1;
        private long m_AwardValue = -1;

        private WaitForSeconds m_WaitForHalfSecond = new WaitForSeconds(0.5f);
        private readonly Vector3 m_VectOne = new Vector3(1, 1, 1);
        private const string c_TweenKey = "G103FeatureTween";
        /// <summary>
        /// Largest SizeIndex seen in the latest AddBombDataList batch; 0 means no big bomb.
        /// </summary>
        private int m_BigBombSizeIndex;  //紀錄出現爆炸大於1的數值

        private AudioSource m_BombFuseAudio;
        private AudioSource m_BombPreAudio;

        private void Awake()
        {
            m_FlyText.gameObject.SetActive(false);
            m_FlyTextEndParticle.SetActive(false);
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
            DOTween.Kill(c_TweenKey);
            Event_AwardShowComplete = null;
            Event_StopBombAppearAnimComplete = null;

            m_BombList.Release();
            m_BombList = null;
            m_BombDict.Clear();
            m_BombDict = null;
            m_WaitUntilBombPrewinComplete = null;
            m_WaitUntilThisAwardComplete = null;
            m_BombFuseAudio = null;
        }

        /// <summary>
        /// Resets award state and forgets the bombs, but despawns nothing; Clear is the method that
        /// returns pooled objects.
        /// </summary>
        public void Init()
        {
            m_FlyText.gameObject.SetActive(false);
            m_FlyTextEndParticle.SetActive(false);
            m_BombDict.Clear();
            m_NowShowAwardBombID = -1;
            m_AwardType = -1;
            m_AwardValue = -1;
            m_OneExistKey = -1;
            m_TotalAwardValue = 0;
            m_BigBombSizeIndex = 0;
        }

        public void AddBombDataList(JSON[] JsonDataAry)
        {
            // Reset for each batch, so HadBigBomb reflects only this list; stopping the fuse first
            // lets a new fuse sound start for this batch.
            m_BigBombSizeIndex = 0;
            StopAudioWithBombFuse();
            for (int i = 0, max = JsonDataAry.Length; i < max; ++i)
            {
                AddBombData(JsonDataAry[i]);
            }
        }

        public G103_BombSymCtrl AddBombData(JSON JsonData)
        {
            short currentID = JsonData.ToInt16("id");
            GridPos upperLeftPos = new GridPos(JsonData.ToArray<short>("upper_left"));
            GridPos lowerRightPos = new GridPos(JsonData.ToArray<short>("lower_right"));
            var bCtrl = CreateBomb(upperLeftPos, lowerRightPos);
            bCtrl.Show(currentID);
            // A SizeIndex 0 bomb joins the shared Wait loop at the first stop bomb's phase (0 when
            // there are none) and becomes the reference bomb; bigger bombs start the fuse sound
            // instead.
            if (bCtrl.SizeIndex == 0)
            {
                bCtrl.SetDepth(ComputeDepth(upperLeftPos.x, upperLeftPos.y));
                bCtrl.ShowWait(GetStopBombWaitTime());
                m_OneExistKey = currentID;
            }
            else
            {
                PlayAudioWithBombFuse();
            }

            //若爆開的大小大於1且值大於既有的值，就把值設定到此物件爆開的大小
            if (m_BigBombSizeIndex < bCtrl.SizeIndex)
            {
                m_BigBombSizeIndex = bCtrl.SizeIndex;
            }

            // A repeated id replaces the stored controller.
            if (m_BombDict.ContainsKey(currentID))
            {
                m_BombDict[currentID] = bCtrl;
            }
            else
            {
                m_BombDict.Add(currentID, bCtrl);
            }
            return bCtrl;
        }

        public void RemoveBombDataList(short[] RemoveIDAry)
        {
            short curTargetID = -1;
            float exitTime = 0f;
            for (int i = 0, max = RemoveIDAry.Length; i < max; ++i)
            {
                curTargetID = RemoveIDAry[i];
                // Ids that are not stored are skipped.
                if (m_BombDict.ContainsKey(curTargetID))
                {
                    G103_BombSymCtrl script = m_BombDict[curTargetID];
                    exitTime = script.Kill();
                    // The despawn is delayed by Kill's returned time (0.5 s with a CanvasGroup,
                    // otherwise 0), so the fade completes before the object returns to the pool.
                    m_BombPool.Despawn(script.transform, exitTime);
                    m_BombDict.Remove(curTargetID);
                }
            }
        }

        public void ShowBombAwards(JSON[] JsonDataAry, long StartAwardValue, Action CallBack)
        {
            // Only one completion callback is held; the running total starts from StartAwardValue,
            // so the downbar count continues from the win already shown.
            Event_AwardShowComplete = CallBack;
            m_TotalAwardValue = StartAwardValue;
            StartCoroutine(DoShowAwards(JsonDataAry));
        }

        public void Clear()
        {
            m_BombDict.Clear();
            m_BombPool.DespawnAll();
            m_BombAwardPool.DespawnAll();
            m_OneExistKey = -1;
        }

        public int ComputeDepth(int x, int y)
        {
            // Lower x and y give a higher depth: (0,0) gives 20+15+2=37 and (4,2) gives 20+3+0=23.
            return 20 + (5 - x) * 3 + (3 - y - 1);
        }

        public bool HadBigBomb()
        {
            return (m_BigBombSizeIndex > 0);
        }

        public float GetBombWaitAnimTime(short BombID, int SizeIndex)
        {
            float oldTime = 0f;
            // The reference bomb's phase is used while it is still stored; otherwise the first
            // stop bomb's phase, or 0 when there are none.
            if (m_OneExistKey > -1 && m_BombDict.ContainsKey(m_OneExistKey))
            {
                oldTime = m_BombDict[m_OneExistKey].GetWaitNormalizeTime();
            }
            else
            {
                oldTime = GetStopBombWaitTime();
            }

            // Stop bombs call Show(-1), so they never become the reference.
            if (BombID > -1)
            {
                m_OneExistKey = BombID;
            }

            return oldTime;
        }

        /// <summary>
        /// 產生出 Bomb 物件
        /// </summary>
        /// <param name="UpperLeftPos"></param>
        /// <param name="LowerRightPos"></param>
        /// <returns></returns>
        private G103_BombSymCtrl CreateBomb(GridPos UpperLeftPos, GridPos LowerRightPos)
        {
            //計算寬與高
            int dx = LowerRightPos.x - UpperLeftPos.x;
            // For upper-left (1,0) and lower-right (2,1), dx=1 and dy=1, selecting the entry with
            // DistanceX 1 and DistanceY 1.
            int dy = LowerRightPos.y - UpperLeftPos.y;

            int index = Array.FindIndex(m_BombItemAry,
                o => o.DistanceX == dx && o.DistanceY == dy);

            // m_BombItemAry must hold an entry for every size the data can send; with no match
            // FindIndex gives -1 and this access throws.
            var item = m_BombItemAry[index];
            Transform bomb = m_BombPool.Spawn(item.BombPrefab.transform, m_BombPool.transform);
            bomb.localScale = m_VectOne;
            Vector3 upperLeftVect3 = G103_GameManager.Instance.WheelCtrl
                .GetSymbolByVisibleSortedIndex(UpperLeftPos.x, UpperLeftPos.y).transform.position;
            Vector3 lowerRightVect3 = G103_GameManager.Instance.WheelCtrl
                .GetSymbolByVisibleSortedIndex(LowerRightPos.x, LowerRightPos.y).transform.position;

            // The bomb is centred between the two corner symbols: world positions (-1,1) and
            // (1,-1) give (0,0).
            Vector3 vect3 = (upperLeftVect3 + lowerRightVect3) * 0.5f;
            bomb.position = vect3;
            var bCtrl = bomb.GetComponent<G103_BombSymCtrl>();
            bCtrl.SizeIndex = index;
            return bCtrl;
        }

        private IEnumerator DoShowAwards(JSON[] JsonDataAry)
        {
            // The WaitUntil instances are created on first use and then reused for every later
            // award run.
            if (m_WaitUntilThisAwardComplete == null)
            {
                m_WaitUntilThisAwardComplete = new WaitUntil(CheckWaitUntilThisAwardComplete);
            }

            if (m_WaitUntilBombPrewinComplete == null)
            {
                m_WaitUntilBombPrewinComplete = new WaitUntil(CheckWaitUntilBombShowExplosion);
            }

            int maxAward = JsonDataAry.Length;
            PlayAudioWithBombPre();

            // Every listed bomb enters prewin before any explodes; each id must already be in
            // m_BombDict, or the lookup throws.
            for (int i = 0; i < maxAward; ++i)
            {
                short BombID = JsonDataAry[i].ToInt16("id");
                G103_BombSymCtrl script = m_BombDict[BombID];
                script.ShowPrewin();
            }

            yield return m_WaitForHalfSecond;

            bool isReelAward = false;
            for (int i = 0; i < maxAward; ++i)
            {
                m_IsThisAwardComplete = false;
                m_NowShowAwardBombID = JsonDataAry[i].ToInt16("id");
                m_AwardType = JsonDataAry[i].ToInt("award_type");
                m_AwardValue = JsonDataAry[i].ToInt64("award_value");

                // Values 0 to 3 are jackpot tiers, whose counter is told about the win as soon as
                // its bomb starts exploding.
                if (m_AwardType < 4)
                {
                    G103_GameManager.Instance.JackpotQuotaAccPlusCtrl.ShowGetJackpotWithCounter(m_AwardType, m_AwardValue);
                }

                m_IsBombShowExplosion = false;
                // The presence of a "random" field selects the reel path, and ShowTargetAwardObj
                // feeds that array to the reel.
                isReelAward = JsonDataAry[i].fields.ContainsKey("random");
                G103_BombSymCtrl bombCtrl = m_BombDict[m_NowShowAwardBombID];
                bombCtrl.ShowExplosion(isReelAward, OnBombShowExplosion);
                // The looping prewin sound stops when the last bomb explodes.
                if (i == (maxAward - 1))
                    StopAudioWithBombPre();
                PlayAudioWithBombExplode();

                // Resumes once OnBombShowExplosion sets the flag, which happens when the bomb's
                // CallAnimWithShowAward fires the callback at the end of its explosion animation.
                yield return m_WaitUntilBombPrewinComplete;

                ShowTargetAwardObj(isReelAward, JsonDataAry[i]);

                // Set by OnFlyTextComplete for score awards and by OnJpAwardBoardHide for
                // jackpots.
                yield return m_WaitUntilThisAwardComplete;

            }

            // With an empty array this still runs, after the half-second wait.
            if(Event_AwardShowComplete != null)
            {
                Event_AwardShowComplete();
            }
        }

        private void ShowTargetAwardObj(bool IsReelAward, JSON JsonData)
        {
            if(IsReelAward)
            {
                m_AwardReelCtrl.SetSoftMaskRectSize(
                    m_BombDict[m_NowShowAwardBombID].RectSize,
                    m_BombDict[m_NowShowAwardBombID].AwardObjScaleValue);
                m_AwardReelCtrl.transform.position = m_BombDict[m_NowShowAwardBombID].transform.position;
                // The reel's completion calls OnAwardReelComplete, which advances the bomb's award
                // animator and then spawns the award object, so both paths meet in
                // CreateShowAwardObj.
                m_AwardReelCtrl.Show(JsonData.ToArray<long>("random"), m_AwardType, m_AwardValue, OnAwardReelComplete);
            }
            else
            {
                CreateShowAwardObj();
            }
        }

        private void CreateShowAwardObj()
        {
            G103_BombSymCtrl bombSymCtrl = m_BombDict[m_NowShowAwardBombID];
            Transform item = m_BombAwardPool.Spawn(m_AwardItemAry[m_AwardType].transform, m_BombAwardPool.transform);
            item.localScale = new Vector3(bombSymCtrl.AwardObjScaleValue,bombSymCtrl.AwardObjScaleValue,0f);
            item.position = bombSymCtrl.transform.position;
            G103_BombAwardCtrl itemCtrl = item.GetComponent<G103_BombAwardCtrl>();
            // The award object calls OnAwardIntoComplete with the score text, which starts either
            // the fly-text or the jackpot chain.
            itemCtrl.SetCallBack(OnAwardIntoComplete);
            PlayAudioWithBombWin();
            if (m_AwardType == (int)AwardType.Score)
            {
                itemCtrl.SetValue(m_AwardValue);
            }
            else
            {
                // Jackpot objects play an alarm half a second later; the tween is tagged with
                // c_TweenKey so OnDestroy can kill it while it is pending.
                DOVirtual.DelayedCall(0.5f, PlayAudioWithJPAlarm, false).SetId(c_TweenKey);
            }
        }

        private void CreateFlyText(string AwardStr)
        {
            G103_BombSymCtrl bombSymCtrl = m_BombDict[m_NowShowAwardBombID];
            m_FlyText.transform.position = bombSymCtrl.transform.position;
            m_FlyText.transform.localScale = new Vector3(bombSymCtrl.AwardObjScaleValue, bombSymCtrl.AwardObjScaleValue);
            m_FlyText.text = AwardStr;
            m_FlyText.gameObject.SetActive(true);
            // SetUpdate(true) runs the flight independently of Time.timeScale; it lands on the
            // bottom coin display in 0.4 s and then calls OnFlyTextComplete.
            m_FlyText.transform.DOMove(SlotGameDataEx.s_BottomCoinNumberPosV3, 0.4f)
                    .SetUpdate(true)
                    .SetEase(Ease.InCirc)
                    .SetId(c_TweenKey)
                    .OnComplete(OnFlyTextComplete);
            PlayAudioWithFlyText();
        }

        private void CallFlyEffectToJP()
        {
            // The jackpot effect flies from the bomb to the title of the won tier, and
            // CallJackpotBoard runs when it arrives.
            m_FlyJPEffectCtrl
            .ShowFly(m_BombDict[m_NowShowAwardBombID].transform.position,
                     G103_GameManager.Instance.JackpotWinCtrl.GetJackpotUITitlePos(m_AwardType),
                     CallJackpotBoard);
        }

        private void CallJackpotBoard()
        {
            G103_GameManager.Instance.JackpotQuotaAccPlusCtrl.ShowGetJackpot(m_AwardType, m_AwardValue);
            G103_GameManager.Instance.JackpotWinCtrl
                .ShowJackpotWin(m_AwardType, m_AwardValue, OnJpAwardBoardHide);
        }

        private void CountUpAwardOnDownbar()
        {
            // Accumulates from the start value: start 100 with awards of 50 and 20 shows 150, then
            // 170.
            m_TotalAwardValue += m_AwardValue;
            SlotGDK.Instance.Event_ShowWinAnimCount((double)m_TotalAwardValue, 0.5f);
        }

        /// <summary>
        /// 照Index大小 正排序
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private int CompareBombSizeIndex(JSON a, JSON b)
        {
            short aBombID = a.ToInt16("id");
            short bBombID = b.ToInt16("id");

            // Equal ids return 0 without a lookup; otherwise bombs sort by ascending SizeIndex,
            // smaller sizes first.
            if (aBombID == bBombID)
            {
                return 0;
            }

            G103_BombSymCtrl aScript = m_BombDict[aBombID];
            G103_BombSymCtrl bScript = m_BombDict[bBombID];
            return aScript.SizeIndex.CompareTo(bScript.SizeIndex);
        }

        private void SetThisAwardCompleteBool()
        {
            m_IsThisAwardComplete = true;
        }

        private bool CheckWaitUntilThisAwardComplete()
        {
            return m_IsThisAwardComplete;
        }

        private bool CheckWaitUntilBombShowExplosion()
        {
            return m_IsBombShowExplosion;
        }

        ///
        /// StopBombAnim
        /// 
        /// <summary>
        /// 取得StopBomb對應Pool裡面的數值
        /// </summary>
        /// <param name="SymPos"></param>
        /// <param name="StopPrefabs"></param>
        /// <param name="ParentTrnsf"></param>
        /// <param name="DepthValue"></param>
        /// <returns></returns>
        public Transform GetStopBombChild(Vector3 SymPos, Transform StopPrefabs, Transform ParentTrnsf, int DepthValue)
        {
            // Every stop bomb is spawned from the same pool as the feature bombs, so Clear's
            // DespawnAll also returns stop bombs.
            Transform item = m_BombPool.Spawn(StopPrefabs, ParentTrnsf);
            item.transform.localScale = m_VectOne;
            item.transform.position = SymPos;

            G103_BombSingleSymCtrl bombStopScript = item.GetComponent<G103_BombSingleSymCtrl>();
            ////先進行判斷是否有存在，若有，就做相關的處理動畫
            if (bombStopScript != null)
            {
                bombStopScript.SetDepth(DepthValue);
                // Show(-1) keeps GetBombWaitAnimTime from adopting a stop bomb as the reference.
                bombStopScript.Show(-1); //動畫直接播放Appear->Wait
                // Assigned after Show, so the handler in place at spawn time receives this bomb's
                // appear completion.
                bombStopScript.Event_AppearComplete = Event_StopBombAppearAnimComplete;
                m_BombList.Add(bombStopScript);
            }

            return item;
        }

        /// <summary>
        /// 符號軸停止時，已存在此軸上的免費遊戲Bomb，進行所有存在Bomb動畫處理
        /// </summary>
        public bool ShowStopBombsBingoAnim()
        {
            int maxCount = m_BombList.Count;
            if (maxCount == 0)
            {
                // Returns false when no stop bombs exist, so the caller can tell whether any
                // animation was started.
                return false;
            }

            for (int i = 0; i < maxCount; ++i)
            {
                m_BombList[i].PlayBingo();
            }

            return true;
        }

        /// <summary>
        /// 當是按下SPIN時，斷線重連就會跳出來，要還原在按下SPIN EC2的時間點
        /// </summary>
        /// <param name="SymPos"></param>
        /// <param name="StopPrefabs"></param>
        /// <param name="ParentTrnsf"></param>
        /// <param name="DepthValue"></param>
        public void ShowRecoveryBombsBingoAnim(Vector3 SymPos, Transform StopPrefabs, Transform ParentTrnsf, int DepthValue)
        {
            Transform item = m_BombPool.Spawn(StopPrefabs, ParentTrnsf);
            item.transform.localScale = m_VectOne;
            item.transform.position = SymPos;

            G103_BombSingleSymCtrl bombStopScript = item.GetComponent<G103_BombSingleSymCtrl>();
            ////先進行判斷是否有存在，若有，就做相關的處理動畫
            if (bombStopScript != null)
            {
                bombStopScript.SetDepth(DepthValue);
                // Cleared before Show so no appear callback fires; the recovery bingo animation is
                // started directly after Show.
                bombStopScript.Event_AppearComplete = null; //斷線時 Event_AppearComplete會被清除掉，故不調用
                bombStopScript.Show(-1);
                bombStopScript.PlayRecoveryBingo();
                m_BombList.Add(bombStopScript);
            }
        }

        /// <summary>
        /// Stop Bomb 開始進行轉輪
        /// </summary>
        public void ShowStopBombRespinAnim()
        {
            for (int i = 0, max = m_BombList.Count; i < max; ++i)
            {
                m_BombList[i].PlayRespin();
            }
        }

        /// <summary>
        /// StopBomb出來時，取得目前處理(Wait)剩餘的動畫時間值，以利下一個StopBomb需要相同時間
        /// </summary>
        /// <returns>正規化時間值 0~1</returns>
        public float GetStopBombWaitTime()
        {
            if (m_BombList.Count == 0)
            {
                return 0f;
            }

            // The first stop bomb's phase is used so new stop bombs loop in step with it.
            return m_BombList[0].GetWaitNormalizeTime();
        }

        /// <summary>
        /// 清除所有Stop時的Bomb
        /// </summary>
        public void ClearAllSymbolShowBomb()
        {
            while (m_BombList.Count > 0)
            {
                // Despawns from the front until the list is empty.
                m_BombPool.Despawn(m_BombList[0].transform);
                m_BombList.RemoveAt(0);
            }
        }

        public bool CheckSymbolShowBombExist()
        {
            return m_BombList.Count > 0;
        }

        private void OnBombShowExplosion()
        {
            m_IsBombShowExplosion = true;
        }

        private void OnAwardReelComplete()
        {
            //此獎金為論圈形式，應該爆炸一次，值就加一次，最後才停止播放，改為run loop，然後關掉遮罩
            G103_BombSymCtrl bombScript = m_BombDict[m_NowShowAwardBombID];
            bombScript.ShowAwardNextAnim();
            CreateShowAwardObj();
        }

        private void OnAwardIntoComplete(string ScoreValue)
        {
            G103_BombSymCtrl bombScript = m_BombDict[m_NowShowAwardBombID];
            bombScript.StopFrameLoop();

            // Types below Score are jackpots and go to the fly effect; Score values fly as text to
            // the downbar.
            if (m_AwardType < (int)AwardType.Score)
            {
                CallFlyEffectToJP();
            }
            else
            {
                CreateFlyText(ScoreValue);
            }
        }

        private void OnFlyTextComplete()
        {
            m_FlyTextEndParticle.SetActive(false);
            m_FlyTextEndParticle.transform.position = SlotGameDataEx.s_BottomCoinNumberPosV3;
            m_FlyTextEndParticle.SetActive(true);
            PlayAudioWithFlyTextEnd();
            m_FlyText.gameObject.SetActive(false);
            CountUpAwardOnDownbar();

            // The flag is set half a second after the text lands, so the coroutine waits for the
            // end particle and the count-up before the next bomb.
            DOVirtual.DelayedCall(0.5f, SetThisAwardCompleteBool, false).SetId(c_TweenKey);
        }

        private void OnJpAwardBoardHide()
        {
            CountUpAwardOnDownbar();
            G103_GameManager.Instance.JackpotQuotaAccPlusCtrl.ShowJackpotWinComplete();
            // On the jackpot path the flag is set as soon as the board hides.
            m_IsThisAwardComplete = true;
        }

        /// <summary>
        /// Test helper: BombData must carry id 0, because the current award bomb is forced to id 0
        /// before the lookups; the bomb itself is hidden so only the reel shows.
        /// </summary>
        public void TestCallShowAwardReel(int AwardID, long AwardValue, JSON BombData, long[] ary)
        {
            m_AwardType = AwardID;
            m_AwardValue = AwardValue;
            m_NowShowAwardBombID = 0;
            AddBombData(BombData);
            m_BombDict[m_NowShowAwardBombID].gameObject.SetActive(false);
            m_AwardReelCtrl.transform.position = m_BombDict[m_NowShowAwardBombID].transform.position;
            m_AwardReelCtrl.Show(ary, m_AwardType, m_AwardValue, OnAwardReelComplete);

        }

        public void TestCallShowAward()
        {
            // Uses the current m_AwardType at a fixed 0.42 scale at the world origin.
            Transform item = m_BombAwardPool.Spawn(m_AwardItemAry[m_AwardType].transform, m_BombAwardPool.transform);
            item.localScale = new Vector3(0.42f, 0.42f);
            item.position = new Vector2(0, 0);
            G103_BombAwardCtrl itemCtrl = item.GetComponent<G103_BombAwardCtrl>();
            itemCtrl.SetCallBack(OnAwardIntoComplete);

            if (m_AwardType == (int)AwardType.Score)
            {
                itemCtrl.SetValue(m_AwardValue);
            }
        }

        public void TestCallDespawnAwardObjs()
        {
            m_BombDict.Clear();
            m_BombPool.DespawnAll();
            m_BombAwardPool.DespawnAll();
        }

        //
        // Audio
        // 

        private void PlayAudioWithJPAlarm()
        {
            SlotAudioManager.Instance.PlayOnce("bingo_alarm", null, true);
        }

        private void PlayAudioWithBombFuse()
        {
            if (m_BombFuseAudio == null)
            {
                // Started only when no fuse sound is tracked, so several big bombs in one batch
                // share one sound; StopAudioWithBombFuse is passed as the callback argument.
                m_BombFuseAudio = SlotAudioManager.Instance.PlayOnce("103_feature_bomb_fuse", StopAudioWithBombFuse, false);
            }
        }

        private void StopAudioWithBombFuse()
        {
            if (m_BombFuseAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_BombFuseAudio);
                m_BombFuseAudio = null;
            }
        }

        private void PlayAudioWithBombPre()
        {
            if (m_BombPreAudio == null)
            {
                // Loops until StopAudioWithBombPre, which DoShowAwards calls when the last bomb
                // explodes.
                m_BombPreAudio = SlotAudioManager.Instance.PlayLoop("103_feature_bomb_pre");
            }
        }

        private void StopAudioWithBombPre()
        {
            if (m_BombPreAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_BombPreAudio);
                m_BombPreAudio = null;
            }
        }

        private void PlayAudioWithBombExplode()
        {
            SlotAudioManager.Instance.PlayOnce("103_feature_bomb_explode", null, true);
        }

        private void PlayAudioWithBombWin()
        {
            SlotAudioManager.Instance.PlayOnce("103_feature_bomb_win", null, true);
        }

        private void PlayAudioWithFlyText()
        {
            SlotAudioManager.Instance.PlayOnce("103_collect_fly", null, true);
        }

        private void PlayAudioWithFlyTextEnd()
        {
            SlotAudioManager.Instance.PlayOnce("103_collect_end", null, true);
        }
    }
}
