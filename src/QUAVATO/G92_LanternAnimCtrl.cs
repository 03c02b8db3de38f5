using System;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// One lantern on the reels: the symbol and place it covers, its see-through level, and its
    /// clips (stay, fly, kill, blow-out, fire). Clip events call OnAnimCenter and OnAnimEnd.
    /// </summary>
    public class G92_LanternAnimCtrl : MonoBehaviour
    {
        public Action<G92_LanternAnimCtrl> Event_AnimCenterCall;
        public Action<G92_LanternAnimCtrl> Event_AnimComplete;

        [SerializeField] private Animator m_Animator;
        [SerializeField] private CanvasGroup m_CanvasGroup;
        [SerializeField] private GameObject m_Fire;

        private int m_SymbolID = -1;
        private int m_WheelIndex = -1;
        private int m_SymbolIndex = -1;

        public int GetSymbolID { get { return m_SymbolID; } }
        public int GetWheelIndex { get { return m_WheelIndex; } }
        public int GetSymbolIndex { get { return m_SymbolIndex; } }

        public void SetData(int SymbolID, int WheelIndex, int SymbolIndex)
        {
            m_SymbolID = SymbolID;
            m_WheelIndex = WheelIndex;
            m_SymbolIndex = SymbolIndex;
        }

        public float GetAlpha()
        {
            return m_CanvasGroup.alpha;
        }

        public void SetAlpha(float Alpha)
        {
            m_CanvasGroup.alpha = Alpha;
        }

        public bool GetFireOn()
        {
            return m_Fire.activeSelf;
        }

        /// <summary>Where the stay loop is (0 to 1), so a new lantern can join it in step.</summary>
        public float GetPlayTime()
        {
            return m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1f;
        }

        public void PlayStay(float NormalizedTime)
        {
            m_Animator.Play("Stay", 0, NormalizedTime);
        }

        /// <summary>Back to the stay loop once a move is over.</summary>
        public void SetStayTrigger()
        {
            m_Animator.SetTrigger("Stay");
        }

        /// <summary>Fly onto the reels, or (IsMoveUp) up one row.</summary>
        public void PlayFly(bool IsMoveUp)
        {
            m_Animator.Play(IsMoveUp ? "FlyUp" : "Fly", 0, 0f);
        }

        public void PlayKill()
        {
            m_Animator.Play("Kill", 0, 0f);
        }

        public void PlayBlowout()
        {
            m_Animator.Play("Blowout", 0, 0f);
        }

        public void PlayFireAppear()
        {
            m_Fire.SetActive(true);
            m_Animator.Play("FireAppear", 0, 0f);
        }

        public void Hide()
        {
            m_CanvasGroup.alpha = 0f;
        }

        public void ShowSolid()
        {
            m_CanvasGroup.alpha = 1f;
        }

        /// <summary>Clip event in the middle of the kill or blow-out clip.</summary>
        public void OnAnimCenter()
        {
            if (Event_AnimCenterCall != null)
            {
                Event_AnimCenterCall(this);
            }
        }

        /// <summary>Clip event at the end of the kill or blow-out clip.</summary>
        public void OnAnimEnd()
        {
            m_Fire.SetActive(false);
            if (Event_AnimComplete != null)
            {
                Event_AnimComplete(this);
            }
        }
    }
}
