/*
 * Holds the slot and fish-hunter tutorial stage for the whole game as an eagerly created
 * singleton. IsNeedTutorialMode decides from the game state, saved flags and experience whether
 * guidance applies. NextStep advances a raw counter by tutorial type and casts it into
 * m_TutorialStep. CheckStep turns that stage into signals on the two switch delegates or marks the
 * lobby's machine icons, and components such as TutorialMachineMono subscribe to those delegates.
 */
using UnityEngine;

public class TutorialCtrl {
    // 控制中心 -> singleton
    private static TutorialCtrl _Instance = new TutorialCtrl();
    public static TutorialCtrl Instance {
        get {
            return _Instance;
        }
    }

    // 流程分類
    public enum TutorialType {
        MACHINE      = 0,
        FISH_HUNTER  = 1,
    }
    public TutorialType m_TutorialType;

    // 於哪個流程步驟
    public enum TutorialStep {
        NONE                    = -1, // 預設初始
        CLICK_SPECIAL_BONUS     = 0,  // 點擊前往轉盤	        
        CLICK_MACHINE           = 1,  // 選擇機台
        CLICK_BET               = 2,  // 調整下注額
        CLICK_SPIN              = 3,  // 點擊啟動機台

        FINISH                  = 4, // 流程已完成

        /** 捕魚機*/
        CLICK_FISH_HUNTER_ICON  = 5,  // 直接進入捕魚機
    }
    public TutorialStep m_TutorialStep;

    public delegate void TutorialSwitch(bool _isOn);
    public TutorialSwitch OnTutorialSwitch;
    public TutorialSwitch OnFishHunterTutorialSwitch;

    /// <summary>
    /// Raw step counter starting at 0; only NextStep changes it.
    /// </summary>
    private int m_iStep;

    // 判斷是否需要指引流程
    public bool IsNeedTutorialMode() {
        bool isNeed = false;

        if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY) {
            //從捕魚場回來或開老虎機回來的玩家，不開教學
            if (Local.HasKey(SaveType.FH_ENTER_FROM_LOBBY) && Local.GetInt(SaveType.FH_ENTER_FROM_LOBBY) == 1 ||
                Local.HasKey(SaveType.HAVE_ENTER_SLOT) && Local.GetInt(SaveType.HAVE_ENTER_SLOT) == 1) {
                isNeed = false;
            } else {
                // 在一般大廳的經驗值為0。移動到機台或捕魚機時，則代表流程已經開始
                isNeed = UserData.Instance.m_dExpNum == 0;
            }
        }
        else if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE &&
                (DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY ||
                DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY)) {
            // 在機台等級裡，判斷上一次大廳時經驗值為0。
            isNeed = UserData.Instance.m_dExpNum == 0;
        }
        else {
            // 部需要
            isNeed = false;
        }

        // 如果確認要開始指引，但經驗值以>0，則流程step設定完成不需指引
        if (!isNeed && UserData.Instance.m_dExpNum > 0) {
            m_TutorialStep = TutorialStep.FINISH;
        }

        return isNeed;
    }

    //步驟繼續
    public void NextStep() {
        // A deep-link path containing the fish path, or the deep-link flag, switches the type to
        // fish hunter; the logged event carries "fb" only when the flag is set.
        if (DeviceInfo.GetDeepPath().IndexOf(ArgsCtrl.Instance.m_strFishDeepPath) != -1 || ArgsCtrl.Instance.m_bIsFishDeepLink) {
            m_TutorialType = TutorialType.FISH_HUNTER;

            // 可能為分享人參與指引或被邀請者本身
            if (ArgsCtrl.Instance.m_bIsFishDeepLink) {
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISH_DEEP_LINK_TAG, "fb", string.Empty, false);
            } else {
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISH_DEEP_LINK_TAG, string.Empty, string.Empty, false);
            }
        }

        // Slot type simply increments, e.g. 1 becomes 2 (CLICK_BET). Fish type jumps from 0 to 5
        // (fish icon), and any later call sets 4 (FINISH).
        switch (m_TutorialType) {
            case TutorialType.MACHINE:
                // 老虎機流程: 選機台 -下注 -Spin
                m_iStep++;
                break;
            case TutorialType.FISH_HUNTER:
                // 指引流程:直接進捕魚機
                switch (m_iStep) {
                    case 0:
                        m_iStep = 5;
                        break;
                    default:
                        // 已經結束流程
                        m_iStep = 4;
                        break;
                }
                break;
            default:
                break;
        }

        m_TutorialStep = (TutorialStep)m_iStep;

        CheckStep();
    }

    /// <summary>
    /// Turns guidance off first when it is not needed. The icon count is read only in the lobby
    /// with a menu manager present, so the icon loops run zero times elsewhere.
    /// </summary>
    public void CheckStep() {
        if (!IsNeedTutorialMode()) {
            if (OnTutorialSwitch != null) {
                OnTutorialSwitch(false);
            }
            return;
        }

        int count = 0;

        if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY && MachineIconMenuManager.MonoRef != null) {
            count = MachineIconMenuManager.MonoRef.m_MachineIconBuilder.m_MachineIconAry.Length;
        }

        switch (m_TutorialStep) {
            case TutorialStep.CLICK_SPECIAL_BONUS:
                if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY && OnTutorialSwitch != null) {
                    OnTutorialSwitch(true);
                }
                break;
            // Both the machine and the bet stage mark every lobby machine icon; the spin stage
            // signals nothing.
            case TutorialStep.CLICK_MACHINE:
                if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY) {
                    for (int i = 0; i < count; i++) {
                        MachineIconMenuManager.MonoRef.m_MachineIconBuilder.m_MachineIconAry[i].SetTutorial();
                    }
                }
                break;
            case TutorialStep.CLICK_BET:
                if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY) {
                    for (int i = 0; i < count; i++) {
                        MachineIconMenuManager.MonoRef.m_MachineIconBuilder.m_MachineIconAry[i].SetTutorial();
                    }
                }
                break;
            case TutorialStep.CLICK_SPIN:
                break;
            case TutorialStep.CLICK_FISH_HUNTER_ICON:
                if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY && OnFishHunterTutorialSwitch != null) {
                    OnFishHunterTutorialSwitch(true);
                }
                break;
            // NONE, FINISH and any value without a case switch guidance off.
            default:
                if (OnTutorialSwitch != null) {
                    OnTutorialSwitch(false);
                }
                break;
        }
    }

    // 帶向捕魚機+指引
    public bool GuideFishHunterLobby() {
        if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY && OnFishHunterTutorialSwitch != null) {
            OnFishHunterTutorialSwitch(true);
            return true;
        }
        return false;
    }

    public void SetTutorial(bool _isOn) {
        if (OnTutorialSwitch != null) {
            OnTutorialSwitch(_isOn);
        }
    }

    // 進機台後關閉指引 防走錯等級
    public void FinishTutorial() {
        if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE && (m_TutorialStep != TutorialStep.FINISH || m_TutorialStep != TutorialStep.NONE)) {
            if (OnTutorialSwitch != null) {
                OnTutorialSwitch(false);
            }
        }
    }
}
