/*
 * Shows win frames and symbol animations over the wheels in timed steps. InitAndStart builds
 * m_ShowFrameList: the first entry marks every cell that is part of any bingo, and in Single mode
 * each bingo's own grid follows it. The DoShowBingoFrame coroutine then goes through the entries.
 * For each one it spawns frames from the pool at the symbols' positions, waits, and in Single or
 * ShowAll mode hides them again before the next entry, then starts over when m_bRepeat is set.
 * m_ShowingSymbolAnimList records the entry on screen so AllStop can stop those animations.
 */
using UnityEngine;
using QUAVATO;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;

namespace QUAVATO
{
public class FrameControllerEx : FrameControllerExBase
{
    #region __Accessor__
    /// <summary>
    /// Single shows the combined grid and then each bingo in turn, hiding between them. ShowAll
    /// shows only the combined grid, hides it and repeats it. ShowAllAndKeep shows the combined
    /// grid once and leaves it up.
    /// </summary>
    public enum ShowMode
    {
        Single,
        ShowAll,
        ShowAllAndKeep,
    }
    #endregion
    #region __Inspector_Attribution__

    [SerializeField]
    protected ShowMode m_ShowMode;

    [SerializeField]
    protected bool m_bRepeat = true;

    /// <summary>
    /// This value is replaced by AwardData.m_fBingoFrameStayTime on every InitAndStart.
    /// </summary>
    [SerializeField]
    protected float m_fShowBingoLineTime = 2f;

    /// <summary>
    /// This is the pause after an entry is hidden and before the next entry shows, used only in
    /// Single and ShowAll modes.
    /// </summary>
    [SerializeField]
    protected float m_fHideBingoLineTime = 0.5f;

    [Header("Bingo Frame Prefabs")]
    [SerializeField]
    protected SpawnPool m_BingoFramePool;
    [SerializeField]
    protected GameObject m_BingoFramePrefab;
    /// <summary>
    /// Each spawned frame receives this size through BingoFrameCtrl.Setting.
    /// </summary>
    [SerializeField]
    private Vector2 m_RectSize;
    #endregion

    #region __PRIVATE_ATTRIBUTION__
    protected WheelblockCtrlExBase m_WheelBlocksCtrl;
    protected List<QUAVATO.SlotGameEx.BingoArgs> m_BingoArgsList;
    protected List<List<short[]>> m_ShowFrameList;
    protected List<short[]> m_ShowingSymbolAnimList;
    #endregion

    #region __LifeCycle__
    private void OnDestroy()
    {
        StopAllCoroutines();
    }
    #endregion
    #region __Public_Method__
    public override void InitAndStart(List<QUAVATO.SlotGameEx.BingoArgs> BingoArgsList, WheelblockCtrlExBase WheelBlockCtrl, AwardControllerEx.AwardData AwardData)
    {
        m_fShowBingoLineTime = AwardData.m_fBingoFrameStayTime;
        m_BingoArgsList = BingoArgsList;
        m_WheelBlocksCtrl = WheelBlockCtrl;
        m_ShowFrameList = null;
        // A new list is made for each start, so entries from an earlier win are not shown again.
        m_ShowFrameList = new List<List<short[]>>();
        CreateShowFrameList(m_BingoArgsList);
        // StartCoroutine runs the coroutine up to its first wait at once, so the first entry is
        // already on screen when Event_BingoFrameEnd is raised just below.
        StartCoroutine(DoShowBingoFrame(AwardData.m_bIsSpecialGame));

        if (SlotGDK.Instance.Event_BingoFrameEnd != null)
            SlotGDK.Instance.Event_BingoFrameEnd();
    }

    public override void AllStop()
    {
        // Stopping the coroutines first ensures the repeat loop cannot spawn new frames after they
        // are hidden.
        StopAllCoroutines();
        HideBingoFrame();

        if (m_WheelBlocksCtrl != null)
        {
            // When an entry is on screen, only its animations are stopped, and otherwise every
            // symbol animation on the wheels is stopped.
            if (m_ShowingSymbolAnimList != null)
            {
                StopSymbolAnim(m_ShowingSymbolAnimList, false);
                m_ShowingSymbolAnimList = null;
            }
            else
            {
                m_WheelBlocksCtrl.StopAllSymbolsShowAnimation();
            }
        }
        // With the wheel controller cleared, later StopSymbolAnim and StopSGSymbolAnim calls skip
        // the wheel work and only hide frames.
        m_WheelBlocksCtrl = null;
    }
    public override void ShowSymbolAnim(List<short[]> AnimPosList, WheelblockCtrlExBase WheelBlockCtrl, bool bIsSpecialSymbol)
    {
        // A special-symbol show first stops the special animations and every coroutine, which also
        // ends a running DoShowBingoFrame loop.
        if (bIsSpecialSymbol)
        {
            StopSGSymbolAnim();
            StopAllCoroutines();
        }
            
        m_WheelBlocksCtrl = WheelBlockCtrl;
        m_WheelBlocksCtrl.ShowBingoSymbolAnim(AnimPosList, bIsSpecialSymbol);

        if (bIsSpecialSymbol == false)
        {
            for (int i = 0; i < AnimPosList.Count; i++)
            {
                for (int j = 0; j < AnimPosList[i].Length; j++)
                {
                    // Any cell value of 1 or more gets a frame, and frames are drawn only for
                    // non-special shows.
                    if (AnimPosList[i][j] >= 1)
                    {
                        ShowBingoFrame(i, j);
                    }

                }
            }
        }
    }

    public override void StopSymbolAnim(List<short[]> bingoSymbolList, bool bIsSpecialGame)
    {
        if (m_WheelBlocksCtrl != null)
            m_WheelBlocksCtrl.StopSymbolsShowAnimation(bingoSymbolList, bIsSpecialGame);
        HideBingoFrame();
    }

    public override void StopSGSymbolAnim()
    {
        if (m_WheelBlocksCtrl != null)
        {
            m_WheelBlocksCtrl.StopSGSymbolsShowAnimation();
            m_WheelBlocksCtrl.HideOverFrameSymbol();
        }

        HideBingoFrame();
    }
    #endregion

    #region __Private_Method__
    // Cal seperately for m_bIsSpecialGame
    protected void CreateShowFrameList(List<QUAVATO.SlotGameEx.BingoArgs> bingoList)
    {
        // With null or empty input, or no grid in the first bingo, m_ShowFrameList stays empty and
        // the coroutine shows nothing.
        if (null == bingoList)
            return;

        if (bingoList.Count <= 0)
            return;

        if (null == bingoList[0].BingoPosList)
            return;

        //==list create check===
        List<short[]> showFrameList = new List<short[]>();
        // The first bingo's grid is copied cell by cell to form the combined grid, so marking
        // cells with 1 does not change that bingo's own data.
        for (int i = 0; i < bingoList[0].BingoPosList.Count; i++)
        {
            short[] frameList = bingoList[0].BingoPosList[i];
            short[] frameArr = new short[frameList.Length];
            for (int j = 0; j < frameArr.Length; j++)
            {
                frameArr[j] = frameList[j];
            }
            showFrameList.Add(frameArr);
        }

        //==
        for (int count = 0; count < bingoList.Count; count++)
        {
            QUAVATO.SlotGameEx.BingoArgs bingo = bingoList[count];
            // Every later bingo's grid must fit the shape of the first one, or the index into
            // showFrameList goes out of range. For example, rows {0,2,0} and {1,0,0} combine to
            // {1,1,0}.
            for (int i = 0; i < bingo.BingoPosList.Count; i++)
            {
                for (int j = 0; j < bingo.BingoPosList[i].Length; j++)
                {
                    if (bingo.BingoPosList[i][j] > 0)
                    {
                        showFrameList[i][j] = 1;
                    }
                }
            }

            if (ShowMode.Single == m_ShowMode)
            {
                // In Single mode the bingo's own list is added as a reference, not as a copy.
                m_ShowFrameList.Add(bingo.BingoPosList);
            }
        }
        
        // The combined grid goes to the front, so it is always the first entry shown.
        m_ShowFrameList.Insert(0, showFrameList);
    }

    protected IEnumerator DoShowBingoFrame(bool bIsSpecialGame)
    {
        int index = 0;

        for (int i = 0; i < m_ShowFrameList.Count; i++)
        {
            List<short[]> bingoFrameInWheel = m_ShowFrameList[i];

            // index always equals i here. In a normal game the first entry (the combined grid)
            // gets frames only, while later entries, or every entry in a special game, also get
            // symbol animations through ShowSymbolAnim.
            if (index > 0 || false != bIsSpecialGame)
            {
                ShowSymbolAnim(bingoFrameInWheel, m_WheelBlocksCtrl, false);
            }
            else
            {
                for (int wheelIndex = 0; wheelIndex < bingoFrameInWheel.Count; wheelIndex++)
                {
                    for (int frameIndex = 0; frameIndex < bingoFrameInWheel[wheelIndex].Length; frameIndex++)
                    {
                        if (bingoFrameInWheel[wheelIndex][frameIndex] > 0)
                            ShowBingoFrame(wheelIndex, frameIndex);
                    }
                }
            }

            m_ShowingSymbolAnimList = bingoFrameInWheel;

            yield return new WaitForSeconds(m_fShowBingoLineTime);

            // ShowAllAndKeep skips this step, so its frames and animations stay up after the wait.
            if(ShowMode.Single == m_ShowMode || m_ShowMode == ShowMode.ShowAll)
            {
                StopSymbolAnim(bingoFrameInWheel, false);
                m_ShowingSymbolAnimList = null;
                yield return new WaitForSeconds(m_fHideBingoLineTime);
            }
            index++;
        }

        switch(m_ShowMode)
        {
            case ShowMode.Single:
            case ShowMode.ShowAll:
                // The loop restarts from the combined grid only if at least one entry was shown
                // and m_bRepeat is set, and ShowAllAndKeep never repeats.
                if (index > 0 && m_bRepeat)
                {
                    StopAllCoroutines();
                    StartCoroutine(DoShowBingoFrame(bIsSpecialGame));
                }
                break;
        }

    }

    protected void ShowBingoFrame(int WheelIndex, int FrameIndex)
    {
        // Frames are spawned under this object and then moved to the world position and local
        // scale of the matching visible symbol.
        Transform frame = m_BingoFramePool.Spawn(m_BingoFramePrefab, transform);
        BingoFrameCtrl frameCtrl = frame.GetComponent<BingoFrameCtrl>();
        if (frameCtrl != null)
        {
            frameCtrl.Setting(m_RectSize);
            frameCtrl.PlayBingo();
        }

        frame.gameObject.SetActive(true);
        Transform symbol = m_WheelBlocksCtrl.GetSymbolTransByVisibleSortedIndex(WheelIndex, FrameIndex);
        frame.transform.position = symbol.position;
        frame.transform.localScale = symbol.localScale;
    }

    protected virtual void HideBingoFrame()
    {
        // m_OneBingoLineShowFinish is raised every time frames are hidden, including during stops,
        // before all pooled frames are despawned.
        if (m_OneBingoLineShowFinish != null)
            m_OneBingoLineShowFinish();

        m_BingoFramePool.DespawnAll();
    }
    #endregion
}
}
