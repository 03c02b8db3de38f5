/*
 * Shows and hides one jackpot winner list panel with DOTween, and parks it 100000 units up while
 * hidden. Init must run first, because it sets the list index that ends every tween ID, so several
 * lists can run their own tweens without killing each other's. ShowList fades and slides the root
 * widget in, then starts a lifetime timer that calls HideList. WaitForUseFinished restarts that
 * timer and CheckAndKillExistWating cancels it, while HideList slides the widget out and parks it
 * again.
 */
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    public class InGameJackpotWinnerList : MonoBehaviour
    {
        // 資料內容都要放在 Content 底下
        [SerializeField]
        private UIWidget m_RootWidget;  //最外層root,改比例用的
        [SerializeField]
        private UIPanel m_ContentRoot;  //偏內層，會用SetActive的那一層
        private GameObject m_Content;   //資料本身，要靠代碼產生
        
        /// <summary>
        /// Offset added when hiding; CheckListIsHiding counts any y within 100 of it as hidden.
        /// </summary>
        private const float c_WinnerListHidePosY = 100000f;
        private const string c_WinnerListTweenKey = "WinnerListTween";
        private const string c_WinnerListExistTweenKey = "WinnerListExistTween";

        [SerializeField]
        private float m_TargetPosY = -15f;

        /// <summary>
        /// Stays -1 until Init, so tween IDs built before Init end in -1.
        /// </summary>
        private int m_ListIndex = -1;
        private float m_WinnerListExistTime = 3f;

        void OnDestroy()
        {
            KillTweenAnima();
        }

        public void KillTweenAnima()
        {
            if (DOTween.IsTweening(c_WinnerListExistTweenKey + m_ListIndex))
                DOTween.Kill(c_WinnerListExistTweenKey + m_ListIndex);
            if (DOTween.IsTweening(c_WinnerListTweenKey + m_ListIndex))
                DOTween.Kill(c_WinnerListTweenKey + m_ListIndex);
        }

        public void Init(int Index, float ExistTime)
        {
            m_ListIndex = Index;
            m_WinnerListExistTime = ExistTime;
            // Adds the offset instead of setting y, so the list starts hidden relative to where it
            // was placed; alpha 0.01 matches the start value of ShowList's tween.
            transform.localPosition += new Vector3(0f, c_WinnerListHidePosY);
            m_RootWidget.alpha = 0.01f;
        }

        public void SetContent(GameObject ListObj)
        {
            if (ListObj != null)
            {
                // NGUITools.AddChild instantiates ListObj under the content panel; a null ListObj
                // leaves m_Content unchanged.
                m_Content = NGUITools.AddChild(m_ContentRoot.gameObject, ListObj);
            }
        }

        public bool CheckListIsHiding()  // 確認List現在狀態是否隱藏中
        {
            return Mathf.Abs(transform.localPosition.y - c_WinnerListHidePosY) < 100f;
        }

        public bool CheckTweenListNow()   // 確認列表有無在移動中
        {
            return DOTween.IsTweening(c_WinnerListTweenKey + m_ListIndex);
        }

        public bool CheckAndKillExistWating()  // 確認並取消存活計時
        {
            if (DOTween.IsTweening(c_WinnerListExistTweenKey + m_ListIndex))
            {
                DOTween.Kill(c_WinnerListExistTweenKey + m_ListIndex);
                return true;
            }
            return false;
        }

        public Vector2 GetContentSize()
        {
            return new Vector2(m_ContentRoot.baseClipRegion.z, m_ContentRoot.baseClipRegion.w);
        }

        public void ShowList()
        {
            DOVirtual.Float(0.01f, 1f, 0.3f, (float a) => { TweenWinnerList(a); }).OnComplete(() =>
            {
                WaitForWinnerListExist();
            }).SetId(c_WinnerListTweenKey + m_ListIndex);
        }

        public void HideList()
        {
            // A running show or hide tween blocks this, so a lifetime timer that fires
            // mid-animation does nothing.
            if (DOTween.IsTweening(c_WinnerListTweenKey + m_ListIndex))
                return;
            DOVirtual.Float(1f, 0.01f, 0.3f, (float a) => { TweenWinnerList(a); }).OnComplete(() =>
            {
                m_RootWidget.transform.localPosition += new Vector3(0f, c_WinnerListHidePosY);
            }).SetId(c_WinnerListTweenKey + m_ListIndex);
        }

        public void WaitForWinnerListExist()
        {
            if (DOTween.IsTweening(c_WinnerListExistTweenKey + m_ListIndex))
                return;
            // Passing false keeps the delay on scaled time; the guard above stops repeated
            // ShowList calls from stacking timers.
            DOVirtual.DelayedCall(m_WinnerListExistTime, () => 
            {
                HideList();
            }, false).SetId(c_WinnerListExistTweenKey + m_ListIndex);
        }

        public void WaitForUseFinished()
        {
            string KeyName = c_WinnerListExistTweenKey + m_ListIndex;
            if (DOTween.IsTweening(KeyName))
            {
                // Restarting with the delay included starts the countdown again and extends the
                // list's lifetime; if no timer runs, nothing happens.
                DOTween.Restart(KeyName, true);
            }
        }

        protected void TweenWinnerList(float Value)
        {
            // Value 1 gives y = m_TargetPosY (-15 by default), and Value 0.01 gives -15 + 0.99 ×
            // 30 = 14.7, so the widget moves about 30 units down while fading in and back up while
            // fading out.
            float NewPosY = m_TargetPosY + (1f - Value) * 30;
            m_RootWidget.transform.localPosition = new Vector3(m_RootWidget.transform.localPosition.x, NewPosY);
            m_RootWidget.alpha = Value;
        }
    }
}
