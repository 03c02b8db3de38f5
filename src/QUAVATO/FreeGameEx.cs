/*
 * Runs a free game as a special game. Both the opening and recovery first set IsExecuting through
 * Init, then report finished at once, and the after-award step also reports finished at once.
 */
using UnityEngine;
using QUAVATO;
using UnityEngine.UI;

namespace QUAVATO
{
public class FreeGameEx : SpecialGameBase
{
    #region __PRIVATE_ATTRIBUTION_ 

    /// <summary>
    /// These spin counters are private and are not read or written in this class.
    /// </summary>
    private int m_TotalFreeGameSpin;
    private int m_CurrentFreeGameSpin;

    #endregion

    #region __MonoBehaviour_LifeCycle__
    private void OnDestroy()
    {
    }
    #endregion

    #region __Public_Method__
    private void Init()
    {
        IsExecuting = true;
    }
    /// <summary>
    /// JsonData is not read, and opening and recovery take the same path.
    /// </summary>
    public override void EnterSpecialGameOpening(JSON JsonData)
    {
        Init();
        FinishEnterGameOpening();
    }
    public override void Recovery(JSON JsonData)
    {
        Init();
        FinishRecovery();
    }
    public override void DoProcess()
    {
        NextSlotGameProcess();
    }
    public override void DoAfterShowAward()
    {
        // Manage game status by my own
        FinishedDoAfterProcess();
    }
    #endregion

    #region __Private_Method__ 
    protected void NextSlotGameProcess()
    {
    }
    #endregion
}
}
