/*
 * Drives one selectable frame in a grid of frames. Init stores the frame's index and click
 * callback. Show, Hide and FadeOutToHide switch its visibility through the canvas alpha, the
 * animator and the button. The Play methods set animator states together with the chosen and x2
 * flags, and the x2 methods check those flags. OnClick reports the index to the owner, and
 * AnimCallChangeFrameComplete passes it once to the callback given to PlaySelectedTrigger.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// Manage Chest Pattern
    /// </summary>
    public class G9798_FeatureFrameCtrl : MonoBehaviour
    {
        [SerializeField]
        CanvasGroup m_CanvasGroup = null;

        [SerializeField]
        Animator m_Animator = null;

        [SerializeField]
        GameObject m_x2Object = null;
        [SerializeField]
        UnityEngine.UI.Button m_Button = null;

        Action<int> Event_Click; //傳遞點擊 選擇 此Frame
        Action<int> Event_ChoosedStyleChanged; //傳遞Frame Style 初始化
        public bool CheckIsx2 { get { return m_IsX2; } } //確認該 Frame 是否為X2 情況

        int m_WheelIndex; //盤
        int m_SymbolIndex; //盤上那個圖案

        bool m_IsChoosed; //是否是被選擇到的
        bool m_IsX2;       //是否是X2
        int m_Index = -1; //總index
        Tween m_Tween;

        private void OnDestroy()
        {
            Event_Click = null;
            // The fade tween may still be running when the object is destroyed, and killing it
            // stops its OnComplete from calling Hide on a destroyed frame.
            if (m_Tween != null)
            {
                DOTween.Kill(m_Tween);
            }
        }

        public void Init(int Index, Action<int> ClickCallBack)
        {
            m_IsX2 = false;
            m_IsChoosed = false;
            m_Index = Index;
            Event_Click = ClickCallBack;
            // For example, Index 7 gives wheel 7/3 = 2 and symbol 7%3+1 = 2, and Index 0 gives
            // wheel 0 and symbol 1, so symbols run from 1 to 3.
            m_WheelIndex = m_Index / 3;//index共1~9，所以需要除3來決定盤面
            m_SymbolIndex = m_Index % 3 + 1;//index共1~9，所以需要除3來決定盤面的圖案
        }

        public int GetWheelIndex()
        {//獲取盤面
            return m_WheelIndex;
        }

        public int GetSymbolIndex()
        {//獲取在盤面的圖案
            return m_SymbolIndex;
        }

        public Vector3 GetX2Position()
        {//獲取X2動畫的播放圖案
            return m_x2Object.transform.position;
        }

        public void Show()
        {//秀出盤面
            m_CanvasGroup.alpha = 1;
            m_Animator.enabled = true;
            m_Button.interactable = false;
            // Clears any Select trigger left pending from an earlier selection, so re-enabling the
            // animator doesn't replay the select transition.
            m_Animator.ResetTrigger("Select");
        }

        public void Hide()
        {//隱藏盤面
            m_CanvasGroup.alpha = 0;
            m_Animator.enabled = false;
            m_Button.interactable = false;
            m_IsChoosed = false;
            m_IsX2 = false;
        }

        public void FadeOutToHide()
        {//淡出後才隱藏盤面
            // The tween is kept so OnDestroy can kill it. The chosen and x2 flags are reset only
            // when the fade ends, through Hide.
            m_Tween = m_CanvasGroup.DOFade(0, 0.5f).OnComplete(() => Hide());
        }

        public void PlayLock()
        {//播放鎖定狀態
            m_Animator.Play("Lock", 0, 0f);
            m_Button.interactable = false;
            m_IsChoosed = false;
        }

        public void PlayWaitingSelect()
        {//播放等待選擇的動畫
            m_Button.interactable = true;
            m_Animator.Play("WaitSelectLoop", 0, 0f);
        }

        public void PlaySelectedTrigger(Action<int> CallBack)
        {//播放被選取的動畫(選中)
            Event_ChoosedStyleChanged = CallBack;
            m_Animator.SetTrigger("Select");
            m_Button.interactable = false;
            m_IsChoosed = true;
        }

        public void PlaySelectedState(float StartPlayTime)
        {//播放被選取的動畫(如果被選取過然後讀檔用這個比較好，因為開場會跳兩次動畫=="")
            m_Animator.Play("PlayerSelectLoop", 0, StartPlayTime);
            m_Button.interactable = false;
            m_IsChoosed = true;
        }

        public void PlayIsChoosedAndGetFeature()
        {//是否有特色被選中
            m_IsChoosed = true;
            m_IsX2 = true;
        }

        public bool PlayGetFeature()
        {//如果特色被抓到了
            // Applies only to a chosen frame that isn't x2 yet. It hides the frame at once with no
            // fade, so a second call returns false and does nothing.
            if (m_IsChoosed == true && m_IsX2 == false)
            {
                m_IsX2 = true;

                m_CanvasGroup.alpha = 0;
                m_Animator.enabled = false;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Only unchosen frames are shown and jump. Chosen frames are left as they are and return
        /// false.
        /// </summary>
        public bool PlayAllx2()
        {
            if (m_IsChoosed == false)
            {
                Show();
                m_Animator.Play("x2Jump", 0, 0f);
                m_IsX2 = true;
                return true;
            }
            return false;
        }

        public void PlayScoreX2Effect()
        {
            // Only unchosen frames marked x2, as PlayAllx2 leaves them, play the disappear
            // animation.
            if (m_IsX2 && m_IsChoosed == false)
            {
                m_Animator.Play("x2Disappear", 0, 0f);
            }
        }


        public void OnClick()
        {
            if (Event_Click != null)
            {
                Event_Click.Invoke(m_Index);
            }
        }

        public void SetButtonEnable(bool IsEnable)
        {
            m_Button.interactable = IsEnable;
        }

        public float GetNowLoopNormalizeTime()
        {//取小數點的播放時間
            AnimatorStateInfo temp_State_Info = m_Animator.GetCurrentAnimatorStateInfo(0);
            // Keeps only the fractional part, so a normalizedTime of 2.35 becomes 0.35, a start
            // point that PlaySelectedState can accept.
            float temp_NormalizedTime = temp_State_Info.normalizedTime - ((float)Math.Truncate(temp_State_Info.normalizedTime));
            return temp_NormalizedTime;
        }

        private void AnimCallChangeFrameComplete()
        {//播放Frame的動畫結束後 作傳遞告知
            if (Event_ChoosedStyleChanged != null)
            {
                Event_ChoosedStyleChanged.Invoke(m_Index);
            };
            // Clearing the callback after the call means it fires at most once for each
            // PlaySelectedTrigger.
            Event_ChoosedStyleChanged = null;
        }
    }
}
