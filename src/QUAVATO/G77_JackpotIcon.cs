/*
 * Drives one clickable jackpot icon that owns four prize Animators sharing a single spot: the one
 * moved to the local origin is visible, and the others are parked far away in an Empty state. Init
 * stores the item index and clears the flags, and NormalMode shows prize 0 idling. Select,
 * OpenMode, PrewinMode, SetWinResult and DarkMode then move the chosen prize animator through its
 * states, while RecoveryMode jumps straight to a restored result. OnClick, OnResultOpenFinished
 * and OnDarkOpenFinished raise the public Actions, passing the item index where the Action takes
 * one. Delayed triggers are DOTween calls tagged with one id and killed on destroy.
 */
namespace QUAVATO
{
    using System;
    using UnityEngine;
    using Debug = global::Debug;
    using UnityEngine.UI;
    using DG.Tweening;

    public class G77_JackpotIcon : MonoBehaviour
    {
        #region === Public Var ===
        /// <summary>
        /// Receives the item index stored by Init, which is -1 before Init runs.
        /// </summary>
        public System.Action<int> Event_ClickItem;
        /// <summary>
        /// Receives the item index, not the prize index.
        /// </summary>
        public System.Action<int> Event_ShowWinTime;
        public System.Action Event_ShowDarkFinished;
        #endregion === Public Var ===

        #region === Public Function ===
        /// <summary>
        /// Set by OpenMode or RecoveryMode. NormalMode sets it back to -1, which DarkMode reads as
        /// "never opened".
        /// </summary>
        public int GetPrizeIndex { get { return m_PrizeIndex; } }
        /// <summary>
        /// Becomes true in either SetWinResult overload and stays true until Init or NormalMode
        /// clears it.
        /// </summary>
        public bool CheckIsWinAnima { get { return m_IsShowWin; } }
        #endregion === Public Function ===

        #region === Private Var ===
        /// <summary>
        /// Indexed by prize index. Element 0 is the closed icon whose time OpenMode and DarkMode
        /// copy, and the loops touch indexes 0 to 3, so at least four entries are required.
        /// </summary>
        [SerializeField] private Animator[] m_PrizeAnimAry;
        [SerializeField] private Button m_Button;
        
        private int m_ItemIndex = -1;
        private int m_PrizeIndex = -1;
        private bool m_IsShowWin;

        /// <summary>
        /// Set by PrepareDark and cleared by DarkMode, so each PrepareDark allows at most one
        /// DarkMode pass.
        /// </summary>
        private bool m_IsNeedDark;

        //  === Tween Tag ===
        private const string c_DelayTweenKey = "G77JPIconDelayTweenKey";
        #endregion === Private Var ===

        #region === Private Function ===
        /// <summary>
        /// Kills pending delayed triggers so their lambdas never touch the animators of a destroyed
        /// icon.
        /// </summary>
        private void OnDestroy()
        {
            DOTween.Kill(c_DelayTweenKey);
        }
        #endregion === Private Function ===

        #region === Public Function ===
        public void Init(int ItemIndex)
        {
            this.m_ItemIndex = ItemIndex;
            this.m_IsNeedDark = false;
            this.m_IsShowWin = false;

            // All four prize objects are activated here; hiding afterwards works by moving them,
            // not by deactivating them.
            for(int i = 0; i < 4; i++)
            {
                this.m_PrizeAnimAry[i].gameObject.SetActive(true);
            }
            HideAllPrize();
        }

        /// <summary>
        /// 正常模式，待機狀態
        /// </summary>
        public void NormalMode()
        {
            HideAllPrize();

            this.m_PrizeIndex = -1;
            this.m_IsNeedDark = false;
            this.m_IsShowWin = false;

            ShowPrizeIcon(0);
            this.m_Button.interactable = true;
            // Restarts the idle loop from time 0 on animator 0, the only animator ShowPrizeIcon
            // just made visible.
            this.m_PrizeAnimAry[0].Play("CloseLoop", 0, 0f);
            
        }

        /// <summary>
        /// 斷線回復模式
        /// </summary>
        /// <param name="ResultIndex"></param>
        /// <param name="IsPrewin"></param>
        public void RecoveryMode(int ResultIndex, bool IsPrewin)
        {
            this.m_PrizeIndex = ResultIndex;

            // -1 means there is no result to restore, so nothing is shown and the button stays
            // clickable. Example: ResultIndex 2 with IsPrewin false plays Result from the start on
            // animator 2, moves it to the origin and disables the button.
            if(ResultIndex > -1)
            {
                if(IsPrewin)
                {
                    this.m_PrizeAnimAry[ResultIndex].Play("Prewin", 0, 0f);
                }
                else
                {
                    this.m_PrizeAnimAry[ResultIndex].Play("Result", 0, 0f);
                }

                ShowPrizeIcon(ResultIndex);
                this.m_Button.interactable = false;
            }
            else
            {
                this.m_Button.interactable = true;
            }
        }

        /// <summary>
        /// 重置模式，此模式會重置動畫參數
        /// </summary>
        public void ResetMode()
        {
            for (int i = 0; i < 4; i++)
            {
                // Only initialized animators get the Reset trigger, but every icon is still
                // hidden.
                if (this.m_PrizeAnimAry[i].isInitialized)
                {
                    this.m_PrizeAnimAry[i].SetTrigger("Reset");
                }

                HidePrizeIcon(i);
            }
        }

        /// <summary>
        /// 選中
        /// </summary>
        public void Select()
        {
            // Only the closed icon on animator 0 receives the trigger; the prize animators are
            // untouched until OpenMode.
            this.m_PrizeAnimAry[0].SetTrigger("Selected");
            this.m_Button.interactable = false;
        }
        /// <summary>
        /// 開獎模式
        /// </summary>
        /// <param name="ResultIndex"></param>
        public void OpenMode(int ResultIndex)
        {
            this.m_PrizeIndex = ResultIndex;
            // Prize 0 is the closed icon itself, so it only needs the Open trigger. Example:
            // OpenMode(3) shows animator 3 and starts it in SelectLoop at animator 0's current
            // normalizedTime, so the loop carries on from the same point. It then hides animator 0
            // and triggers Open on animator 3 after 0.1 s.
            if(this.m_PrizeIndex > 0)
            {
                ShowPrizeIcon(this.m_PrizeIndex);
                this.m_PrizeAnimAry[this.m_PrizeIndex].Play("SelectLoop", 0, this.m_PrizeAnimAry[0].GetCurrentAnimatorStateInfo(0).normalizedTime);
                HidePrizeIcon(0);

                DOVirtual.DelayedCall(0.1f, () => {
                    // The lambda reads m_PrizeIndex when it fires, so a change within the 0.1 s
                    // redirects the trigger.
                    this.m_PrizeAnimAry[this.m_PrizeIndex].SetTrigger("Open");
                }).SetId(c_DelayTweenKey);
            }
            else
            {
                this.m_PrizeAnimAry[this.m_PrizeIndex].SetTrigger("Open");
            }
        }

        public void PrewinMode()
        {
            Debug.Log("PrewinMode", Debug.PrintLevel.all);
            // Precondition: OpenMode or RecoveryMode has set m_PrizeIndex to a valid prize index.
            this.m_PrizeAnimAry[this.m_PrizeIndex].SetTrigger("Prewin");
        }

        /// <summary>
        /// Unlike the trigger overload, this enters Prewin directly at NormalizedTime; for example,
        /// 0.5 starts halfway through the first pass of the clip.
        /// </summary>
        public void PrewinMode(float NormalizedTime)
        {
            Debug.Log("PrewinMode => " + NormalizedTime, Debug.PrintLevel.all);
            this.m_PrizeAnimAry[this.m_PrizeIndex].Play("Prewin", 0, NormalizedTime);
        }

        /// <summary>
        /// 設置贏分結果
        /// </summary>
        public void SetWinResult()
        {
            this.m_IsShowWin = true;
            this.m_PrizeAnimAry[this.m_PrizeIndex].SetTrigger("Win");
        }

        /// <summary>
        /// Enters Win directly at NormalizedTime, a value of the form GetWinAnimNormalizedTime
        /// returns.
        /// </summary>
        public void SetWinResult(float NormalizedTime)
        {
            this.m_IsShowWin = true;
            this.m_PrizeAnimAry[this.m_PrizeIndex].Play("Win", 0, NormalizedTime);
        }

        public float GetWinAnimNormalizedTime()
        {
            // Looping states keep counting past 1, so 1.25 means a quarter of the way into the
            // second pass.
            return this.m_PrizeAnimAry[this.m_PrizeIndex].GetCurrentAnimatorStateInfo(0).normalizedTime;
        }

        /// <summary>
        /// 準備變暗
        /// </summary>
        public void PrepareDark()
        {
            this.m_IsNeedDark = true;
        }

        /// <summary>
        /// 變暗模式
        /// </summary>
        public void DarkMode(int ResultIndex)
        {
            // DarkMode does nothing unless PrepareDark ran first. The flag is cleared before any
            // work, so a repeated call is ignored.
            if (m_IsNeedDark == false)
            {
                return;
            }
            this.m_IsNeedDark = false;
            // An icon that was never opened reveals ResultIndex as a closed loop. Example:
            // ResultIndex 2 shows animator 2 in CloseLoop synced to animator 0's time, hides
            // animator 0 and triggers DarkJump on animator 2 after 0.1 s. With ResultIndex 0,
            // animator 0 simply stays visible and gets the delayed DarkJump.
            if(this.m_PrizeIndex == -1)
            {
                if (ResultIndex > 0)
                {
                    ShowPrizeIcon(ResultIndex);
                    this.m_PrizeAnimAry[ResultIndex].Play("CloseLoop", 0, this.m_PrizeAnimAry[0].GetCurrentAnimatorStateInfo(0).normalizedTime);
                    HidePrizeIcon(0);
                }

                DOVirtual.DelayedCall(0.1f, () => {
                    this.m_PrizeAnimAry[ResultIndex].SetTrigger("DarkJump");
                }).SetId(c_DelayTweenKey);
            }
            else
            {
                // An icon that was already opened dims its own prize animator and ignores
                // ResultIndex.
                this.m_PrizeAnimAry[this.m_PrizeIndex].SetTrigger("DarkJump");
            }
        }

        /// <summary>
        /// 重製所有獎項
        /// </summary>
        private void HideAllPrize()
        {
            for (int i = 0; i < 4; i++)
            {
                if (this.m_PrizeAnimAry[i].isInitialized)
                {
                    // Triggers stay set until a transition consumes them, so clearing them here
                    // stops a trigger left over from the previous round from firing later.
                    this.m_PrizeAnimAry[i].ResetTrigger("Open");
                    this.m_PrizeAnimAry[i].ResetTrigger("Reset");
                    this.m_PrizeAnimAry[i].ResetTrigger("Win");
                    this.m_PrizeAnimAry[i].ResetTrigger("ParticleOpen");
                    this.m_PrizeAnimAry[i].ResetTrigger("ParticleEnd");
                    this.m_PrizeAnimAry[i].ResetTrigger("DarkJump");
                }
                HidePrizeIcon(i);
            }
        }

        /// <summary>
        /// 隱藏ICON
        /// </summary>
        /// <param name="Index"></param>
        private void HidePrizeIcon(int Index)
        {
            // Hiding moves the animator 1,000,000 units along x instead of deactivating it, so the
            // GameObject stays active. ShowPrizeIcon undoes this by returning it to the origin.
            this.m_PrizeAnimAry[Index].transform.localPosition = new Vector3(1000000.0f, 0f);
            if (this.m_PrizeAnimAry[Index].isInitialized)
            {
                this.m_PrizeAnimAry[Index].Play("Empty", 0, 0f);
            }
        }
        /// <summary>
        /// 顯示ICON
        /// </summary>
        /// <param name="Index"></param>
        private void ShowPrizeIcon(int Index)
        {
            this.m_PrizeAnimAry[Index].transform.localPosition = new Vector3(0f, 0f);
        }

        /// <summary>
        /// 被按時的回呼
        /// </summary>
        public void OnClick()
        {
            // No subscriber means no call.
            if(this.Event_ClickItem != null)
            {
                this.Event_ClickItem(this.m_ItemIndex);
            }
        }

        /// <summary>
        /// 打開結果時呼叫的Event
        /// </summary>
        public void OnResultOpenFinished()
        {
            if(this.Event_ShowWinTime != null)
            {
                this.Event_ShowWinTime(this.m_ItemIndex);
            }
        }

        public void OnDarkOpenFinished()
        {
            if (this.Event_ShowDarkFinished != null)
            {
                this.Event_ShowDarkFinished();
            }
        }
        #endregion
    }
}
