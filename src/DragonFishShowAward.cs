/*
 * Shows a seat's win board through ShowAwardsManager and schedules what happens to it afterward.
 * ShowDeclaredBoard copies its arguments into SpecialDeclareEventArgs. When the manager returns
 * the spawned board, the fish ID is added to its PlayerDeclaredBoard. A feature kill then despawns
 * the board after a set time, while other wins refresh the seat's board and queue the ball info
 * after 1.25 seconds.
 */
using DG.Tweening;
using JallaNia;
using UnityEngine;

public class DragonFishShowAward : MonoBehaviour
{
    /// <summary>
    /// Filled by the first instance's Awake; other code reaches the component through it.
    /// </summary>
    public static DragonFishShowAward Instance;
    private PlayerDeclaredBoard m_DeclaredBoard = null;

    [SerializeField]
    private float m_FeatureKillShowDeclareBoardTime = 1.5f;

    private void Awake()
    {
        //檢查如果類別不存在，則設為此類別
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // A second instance only logs, and Instance keeps pointing at the first.
            Debug.LogError("DragonFishShowAward has more than one file");
        }
    }


    public void ShowDeclaredBoard(string Type, int SeatID, int LangID, bool IsMainPlayer,
        string AudioName = "",
        float NarrowDelay = 0.5f,
        double TotalWin = -1,
        int TotalOdds = 0,
        double Credits = 0,
        float ScrollingDelay = 0.0f,
        int FishID = 0,
        DeclaredInfo BallDeclaredInfo = null,
        bool IsFeatureKill = false
        )
    {
        // Without the manager nothing is shown and the callback never runs.
        if (ShowAwardsManager.Instance == null)
        {
            return;
        }
        //獨贏Declare
        SpecialDeclareEventArgs args = new SpecialDeclareEventArgs();
        args.Seat = SeatID;
        args.LangID = LangID;
        args.IsMainPlayer = IsMainPlayer;
        args.IsShowMoney = true;
        args.NarrowDelay = NarrowDelay;
        args.TotalWin = TotalWin;
        args.TotalOdds = TotalOdds;
        args.PlayerCredits = Credits;
        args.EffectType = Type;
        args.AudioName = AudioName;
        args.ScrollingDelay = ScrollingDelay;
        args.IsFeatureKill = IsFeatureKill;
        ShowAwardsManager.Instance.ShowSpecialDeclare(args, Obj =>
        {
            // Read from the object the manager passes back; the delayed steps below use this
            // field.
            m_DeclaredBoard = Obj.transform.GetComponentInChildren<PlayerDeclaredBoard>();
            m_DeclaredBoard.AddDieFishIDToList(FishID);
            if (IsFeatureKill)
            {
                DOVirtual.DelayedCall(m_FeatureKillShowDeclareBoardTime, () =>
                {
                    SourceManager.Instance.EffectDespawn(Obj.gameObject, false);
                });
            }
            else
            {
                DOVirtual.DelayedCall(1.25f, () =>
                {
                    ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 150);
                    ShowAwardsManager.Instance.AddDeclaredInfoList(BallDeclaredInfo);
                    m_DeclaredBoard.isIntial = true;
                });
            }
        });
    }
}
