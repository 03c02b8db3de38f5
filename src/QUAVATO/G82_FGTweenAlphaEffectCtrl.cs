/*
 * Runs a canvas transition effect made of several canvas groups plus a header object, shown either
 * by a one-second alpha fade or by a Spine curtain sequence. Init caches the group count and hides
 * everything, so it must run before the other methods for their loops to reach any group.
 * ShowWithFade fades each group in and raises Event_Finish through OnComplete when the first
 * group's fade ends. ShowWithSpine plays Spine clip 0 with curtain audio, then after 1.8 s raises
 * Event_OnTheWay, shows or hides the groups, switches to clip 1 and finishes 2 s later. Fade
 * tweens carry an indexed id so Exit can kill them.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G82_FGTweenAlphaEffectCtrl : CanvasObjectEffectBase
    {
        /// <summary>
        /// Raised only by NeedCallOnTheWayEvent, which passes the caller's flag through unchanged.
        /// </summary>
        public Action<bool> Event_OnTheWayCustom;

        [SerializeField]
        CanvasGroup[] m_CanvasGroupAry;
        [SerializeField]
        GameObject m_HeaderObj;
        [SerializeField]
        SpineAnimationCtrlEventKey m_SpinCtrl;

        /// <summary>
        /// Stays zero until Init runs, in which case every group loop below does nothing.
        /// </summary>
        int m_CanvasGroupLength;
        const string c_ProcessTweenKey = "SceneChange_";

        public override void Init()
        {
            m_CanvasGroupLength = m_CanvasGroupAry.Length;
            HideImmediately();
        }

        protected override void Exit()
        {
            for (int i = 0; i < m_CanvasGroupLength; i++)
            {
                // Kills ids "SceneChange_0", "SceneChange_1" and so on; passing false means kill
                // without completing, so OnComplete and Event_Finish are not triggered.
                DOTween.Kill(c_ProcessTweenKey + i, false);
            }
        }

        public override void ShowWithFade()
        {
            //RewardContorl的動畫， Cancel()後，會把 m_Anim 殺掉，並把k物件 active刪除，所以需要特別把位移問題補上
            //然後順便補 SetActive true
            m_HeaderObj.transform.localPosition = new Vector3(0, m_HeaderObj.transform.localPosition.y);
            m_HeaderObj.SetActive(true);

            for (int i = 0; i < m_CanvasGroupLength; i++)
            {
                m_CanvasGroupAry[i].gameObject.SetActive(true);
                // Each group is activated and reset to nearly transparent so every fade restarts
                // from the same point.
                m_CanvasGroupAry[i].alpha = 0.01f;
                // The field is overwritten on each pass and ends holding the last group's tween,
                // while the completion callback is attached only to group 0.
                m_DoProcessTween = m_CanvasGroupAry[i].DOFade(1, 1.0f).SetId(c_ProcessTweenKey + i);
                if (i == 0)
                    m_DoProcessTween.OnComplete(OnComplete);
            }
        }

        public void ShowWithSpine(bool IsShowFG = false)
        {
            m_SpinCtrl.SetSpineAnimationCtrl(0);
            m_SpinCtrl.gameObject.SetActive(true);
            PlayCurtainAudio();
            // The false argument makes the delay follow Unity's time scale; the whole sequence
            // takes about 1.8 s plus 2 s.
            m_DoProcessTween = DOVirtual.DelayedCall(1.8f, () =>
            {
                //呼叫 off the way
                if (Event_OnTheWay != null)
                {
                    Event_OnTheWay(this);
                }

                if (IsShowFG)
                {
                    // Choosing to show here brings the groups in at full alpha behind the curtain,
                    // with no fade.
                    ShowImmediately();
                }
                else
                {
                    HideImmediately();
                }

                //delay
                m_SpinCtrl.SetSpineAnimationCtrl(1);
                m_DoProcessTween = DOVirtual.DelayedCall(2.0f, OnComplete, false);
            }
            , false);
        }

        //用這個方式，有中途呼叫On way的
        public override void ShowImmediately()
        {
            for (int i = 0; i < m_CanvasGroupLength; i++)
            {
                m_CanvasGroupAry[i].gameObject.SetActive(true);
                m_CanvasGroupAry[i].alpha = 1f;
            }

            m_HeaderObj.gameObject.SetActive(true);
            // Showing immediately also resets the award controller of the main host.
            MainGameHostEx.MonoRef.GetAwardController.Reset();
        }

        public override void HideWithFade()
        {
            // Hiding with fade means running the curtain with IsShowFG left false, so the groups
            // are hidden behind it.
            ShowWithSpine();
        }

        public override void HideImmediately()
        {
            for (int i = 0; i < m_CanvasGroupLength; i++)
            {
                m_CanvasGroupAry[i].gameObject.SetActive(false);
            }

            m_HeaderObj.gameObject.SetActive(false);
        }

        public void NeedCallOnTheWayEvent(bool IsEnterFeatureGame)
        {
            if (Event_OnTheWayCustom != null)
            {
                Event_OnTheWayCustom(IsEnterFeatureGame);
            }
        }

        void OnComplete()
        {
            // The Spine object is deactivated before listeners hear Event_Finish.
            m_SpinCtrl.gameObject.SetActive(false);
            if (Event_Finish != null)
                Event_Finish(this);
        }

        void PlayCurtainAudio()
        {
            SlotAudioManager.Instance.PlayOnce("82_curtain", null, true);
        }
    }
}
