/*
 * Drives one slot of the feature bar, which holds seven display groups, one per item kind.
 * ChangeItemInfo picks the group for a G78_FeatureItemInfo, fills its text or sprites from the
 * argument, hides every other group and shows the chosen one. This happens either at once or, when
 * fading, half way through the change-bet animation. Each group wraps a root CanvasGroup for show
 * and hide, light and dark CanvasGroups that SetLight crossfades, and an Animator driven by named
 * triggers. Most other public methods forward to the group currently shown, so ChangeItemInfo must
 * have set one first.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
namespace QUAVATO
{
    public class G78_FeatureItem : MonoBehaviour
    {
        [SerializeField] CanvasGroup m_CanvasGroup;//整個下註是否淡入淡出
        //淡入淡出時
        //會有所有的item關掉但因為在目前的g78設計canvasgroup.alpha開啟就要是1，關閉就要是0，且要關閉所有非本身的子物件
        //否則會發生如果非本身物件是開啟的，淡入淡出時是透過調整canvas.alpha形成淡入淡出的畫面，裡面如果有開啟的物件就會一起淡入淡出
        [SerializeField] GobjGroup m_GrandJPGobjGroup;
        [SerializeField] GobjGroup m_MajorJPGobjGroup;
        [SerializeField] GobjGroup m_MinorJPGobjGroup;
        [SerializeField] GobjGroup m_FreeGameGobjGroup;
        [SerializeField] GobjGroup m_WildGobjGroup;
        [SerializeField] FreeSpinTimesGobjGroup m_FreeSpinGobjGroup;
        [SerializeField] MultiplierGobjGroup m_MultiplierGobjGroup;
        [SerializeField] AnimationClip m_ChangeBetAnimaClip; //下注轉換時需要多久
        /// <summary>
        /// Assigned inside ChangeItemInfo_Sub, so during the fade wait it still refers to the
        /// outgoing group.
        /// </summary>
        GobjGroup m_CurrentShowGobjGroup = null;//目前顯示的國寶群

        /// <summary>
        /// Inspector-configured objects for one item kind; the subclasses add the text or sprites
        /// that an item's argument controls.
        /// </summary>
        [System.Serializable]
        class GobjGroup
        {
            [SerializeField] CanvasGroup m_RootCG;//此國寶群淡入淡出
            [SerializeField] CanvasGroup m_LightGobj;//此國寶群亮的時候有哪些物件要顯示
            [SerializeField] CanvasGroup m_DarkGobj;//此國寶群暗的時候有哪些物件要顯示
            [SerializeField] Animator m_Animator;
            public GameObject m_FireParticleObj;//wild特色飛向jp時的火焰特效
            readonly float m_FadeDuration = 0.5f;//明暗轉換時間
            /// <summary>
            /// Starts true, so a first SetLight(true) tweens nothing, whatever alphas the scene
            /// starts with.
            /// </summary>
            bool m_IsLight = true;//是否點亮
            //開關入口
            public void ActiveRootGobj(bool _bIsActive, bool _bIsFade)
            {
                // Exits early only when alpha is exactly at the target; a group caught mid-fade is
                // tweened again from its current alpha.
                if ((m_RootCG.alpha == 0 && _bIsActive == false) || (m_RootCG.alpha == 1 && _bIsActive == true)) { return; }
                // Enabling here lets later Fly and Wait triggers take effect, since both require
                // an enabled Animator.
                m_Animator.enabled = true;
                float targetValue = _bIsActive ? 1 : 0;
                if (_bIsFade)
                {
                    // The tween starts from the current alpha, so an interrupted fade continues
                    // from there over a full 0.5 s.
                    DOVirtual.Float(m_RootCG.alpha, targetValue, m_FadeDuration, (_fAlpha) =>
                   {
                       m_RootCG.alpha = _fAlpha;
                   });
                }
                else
                {
                    m_RootCG.alpha = targetValue;
                }
            }
            //亮暗轉換
            public void SetLight(bool _bIsLight)
            {
                if (m_IsLight != _bIsLight)
                {
                    // Light and dark alphas always sum to 1 through the 0.2 s crossfade; for
                    // example, a quarter of the way to light gives light 0.25 and dark 0.75.
                    DOVirtual.Float(0, 1, 0.2f, (_fAlpha) =>
                   {
                       if (_bIsLight)
                       {
                           m_LightGobj.alpha = _fAlpha;
                           m_DarkGobj.alpha = 1 - _fAlpha;
                       }
                       else
                       {
                           m_LightGobj.alpha = 1 - _fAlpha;
                           m_DarkGobj.alpha = _fAlpha;
                       }
                   });
                }
                // The state is recorded even when unchanged, so repeated calls with the same value
                // start no tween.
                m_IsLight = _bIsLight;
            }

            public void PlayPrepareTriggerAnima()
            {
                m_Animator.enabled = true;
                m_Animator.SetTrigger("PrepareTrigger");
            }

            public void SetLoopTrigger()
            {
                // normalizedTime counts whole loops, so the check passes from half way through the
                // first play of "Trigger" onward; in any other state the call does nothing.
                if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Trigger") == true &&
                    m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f)
                {
                    m_Animator.SetTrigger("Loop");
                }
            }

            public void SetFlyTrigger()
            {
                // Skipped while the Animator is disabled; in this file only ActiveRootGobj,
                // PlayPrepareTriggerAnima and PlayChangeBetTriggerAnima enable it.
                if (m_Animator.enabled == true)
                {
                    m_Animator.SetTrigger("Fly");
                }
            }

            public void PlayChangeBetTriggerAnima()
            {
                m_Animator.enabled = true;
                m_Animator.SetTrigger("ChangeBet");
            }

            public void PlayWaitAnima()
            {
                if (m_Animator.enabled == true)
                {
                    m_Animator.SetTrigger("Wait");
                }
            }

            //所有特色觸發關閉
            public void ResetAllTrigger()
            {
                // Only Trigger-type parameters are cleared; bools, floats and ints keep their
                // values. This stops a trigger queued for the previous item from firing after a
                // change.
                for (int i = 0; i < m_Animator.parameters.Length; i++)
                {
                    if (m_Animator.parameters[i].type == AnimatorControllerParameterType.Trigger)
                    {
                        m_Animator.ResetTrigger(m_Animator.parameters[i].name);
                    }
                }
            }
        }

        [System.Serializable]
        class MultiplierGobjGroup : GobjGroup
        {
            [SerializeField] Image[] m_ImageAry;
            [SerializeField] Image m_DarkImage;
            [SerializeField] Sprite[] m_MutiplierSpriteAry;
            [SerializeField] Sprite[] m_DarkMutiplierSpriteAry;
            [SerializeField] GameObject m_MultipBoard;
            [SerializeField] Text m_MultipBoardText;

            //設置成對應的特色
            public void SetMultiplier(double _dMultiplier)
            {
                int spriteIndex = 0;
                // The cast truncates, so 10.9 becomes 10 and maps to index 1. Any value other than
                // 10, 25, 50, 100, 250 or 500 falls back to index 0, so both sprite arrays need at
                // least seven entries.
                switch ((int)_dMultiplier)
                {
                    case 10:
                        spriteIndex = 1;
                        break;
                    case 25:
                        spriteIndex = 2;
                        break;
                    case 50:
                        spriteIndex = 3;
                        break;
                    case 100:
                        spriteIndex = 4;
                        break;
                    case 250:
                        spriteIndex = 5;
                        break;
                    case 500:
                        spriteIndex = 6;
                        break;
                }

                for (int i = 0; i < m_ImageAry.Length; i++)
                {
                    m_ImageAry[i].sprite = m_MutiplierSpriteAry[spriteIndex];
                    // Resizing to the sprite's rect keeps each image at the sprite's own pixel
                    // size as the multiplier changes.
                    m_ImageAry[i].rectTransform.sizeDelta = new Vector2(m_MutiplierSpriteAry[spriteIndex].rect.width, m_MutiplierSpriteAry[spriteIndex].rect.height);
                }


                m_DarkImage.sprite = m_DarkMutiplierSpriteAry[spriteIndex];
                m_DarkImage.rectTransform.sizeDelta = new Vector2(m_DarkMutiplierSpriteAry[spriteIndex].rect.width, m_DarkMutiplierSpriteAry[spriteIndex].rect.height);
            }

            public void SetMultiBoardTextAndOpen(double wins)
            {
                // The text is filled via ScoreAbbr with the win and 1 before the board is shown.
                m_MultipBoardText.text = SlotBaseFunc.ScoreAbbr(wins, 1);
                m_MultipBoard.SetActive(true);
            }

            public void MultiBoardClose() {
                m_MultipBoard.SetActive(false);
            }   
        }

        [System.Serializable]
        class FreeSpinTimesGobjGroup : GobjGroup
        {
            [SerializeField] Text[] m_FreeSpinTimesTextAry;
            //設置次數
            public void SetFreeSpinTimes(double _dSpineTimes)
            {
                for (int i = 0; i < m_FreeSpinTimesTextAry.Length; i++)
                {
                    // Fractions are truncated; for example, 5.0 gives "+5".
                    m_FreeSpinTimesTextAry[i].text = "+" + ((int)_dSpineTimes).ToString();
                }
            }
        }
        #region C# Mathod
        //改變item的資訊與light參數設定
        public void ChangeItemInfo(G78_FeatureItemInfo _G78FeatureItemInfo, bool _bIsFade)
        {
            //撥放動畫
            if (m_CurrentShowGobjGroup != null)
            {
                // Resetting first keeps stale triggers from the previous item from competing with
                // the ChangeBet or Wait trigger set next.
                ResetAllTrigger();
                //淡出式轉換
                if (_bIsFade) {
                    m_CurrentShowGobjGroup.PlayChangeBetTriggerAnima();
                }    
                else {
                    PlayWaitAnima();
                }
            }

            // Stopping the earlier coroutine means rapid successive changes apply only the last
            // item.
            if (m_ChangeItemInfoCoroutine != null) { StopCoroutine(m_ChangeItemInfoCoroutine); }
            m_ChangeItemInfoCoroutine = StartCoroutine(ChangeItemInfo_Sub(_G78FeatureItemInfo, _bIsFade));
        }

        Coroutine m_ChangeItemInfoCoroutine = null;
        /// <summary>
        /// Waits half the change-bet clip only when fading away from an existing group; a 1.2 s
        /// clip gives 0.6 s, so the swap lands mid-animation. Otherwise the swap runs immediately
        /// inside StartCoroutine. A kind not listed in the switch, such as None, leaves the
        /// previous group selected.
        /// </summary>
        IEnumerator ChangeItemInfo_Sub(G78_FeatureItemInfo _G78FeatureItemInfo, bool _bIsFade)
        {
            //如果是淡出式轉換要等切換背景的地方切換物件並且播放轉換動畫
            if (_bIsFade && m_CurrentShowGobjGroup != null) { yield return new WaitForSeconds(m_ChangeBetAnimaClip.length * 0.5f); }
            //選國寶
            switch (_G78FeatureItemInfo.m_FeatureItemKind)
            {
                case G78_FeatureItemKind.GrandJP:
                    m_CurrentShowGobjGroup = m_GrandJPGobjGroup;
                    break;
                case G78_FeatureItemKind.MajorJP:
                    m_CurrentShowGobjGroup = m_MajorJPGobjGroup;
                    break;
                case G78_FeatureItemKind.MinorJP:
                    m_CurrentShowGobjGroup = m_MinorJPGobjGroup;
                    break;
                case G78_FeatureItemKind.FreeGame:
                    m_CurrentShowGobjGroup = m_FreeGameGobjGroup;
                    break;
                case G78_FeatureItemKind.FreeSpin:
                    m_CurrentShowGobjGroup = m_FreeSpinGobjGroup;
                    // The argument is the number of spins shown on the group's texts.
                    m_FreeSpinGobjGroup.SetFreeSpinTimes(_G78FeatureItemInfo.m_dArg);
                    break;
                case G78_FeatureItemKind.Multiplier:
                    m_CurrentShowGobjGroup = m_MultiplierGobjGroup;
                    // The argument chooses which multiplier sprite is shown.
                    m_MultiplierGobjGroup.SetMultiplier(_G78FeatureItemInfo.m_dArg);
                    break;
                case G78_FeatureItemKind.Wild:
                    m_CurrentShowGobjGroup = m_WildGobjGroup;
                    break;
            }

            //關掉其餘的國寶
            if (m_CurrentShowGobjGroup != m_GrandJPGobjGroup) { m_GrandJPGobjGroup.ActiveRootGobj(false, _bIsFade); }
            // Comparisons are by reference, and a group that is already fully hidden returns early
            // inside ActiveRootGobj, so only visible groups actually fade out.
            if (m_CurrentShowGobjGroup != m_MajorJPGobjGroup) { m_MajorJPGobjGroup.ActiveRootGobj(false, _bIsFade); }
            if (m_CurrentShowGobjGroup != m_MinorJPGobjGroup) { m_MinorJPGobjGroup.ActiveRootGobj(false, _bIsFade); }
            if (m_CurrentShowGobjGroup != m_FreeGameGobjGroup) { m_FreeGameGobjGroup.ActiveRootGobj(false, _bIsFade); }
            if (m_CurrentShowGobjGroup != m_FreeSpinGobjGroup) { m_FreeSpinGobjGroup.ActiveRootGobj(false, _bIsFade); }
            if (m_CurrentShowGobjGroup != m_WildGobjGroup) { m_WildGobjGroup.ActiveRootGobj(false, _bIsFade); }
            if (m_CurrentShowGobjGroup != m_MultiplierGobjGroup) { m_MultiplierGobjGroup.ActiveRootGobj(false, _bIsFade); }

            //打開當前物件
            m_CurrentShowGobjGroup.ActiveRootGobj(true, _bIsFade);
        }
        #endregion
        #region Other Mathod
        //亮暗轉換
        public void SetLight(bool _bIsLight)
        {
            // All seven groups are set, hidden ones included, so whichever group is shown next
            // already has the right light state.
            m_GrandJPGobjGroup.SetLight(_bIsLight);
            m_MajorJPGobjGroup.SetLight(_bIsLight);
            m_MinorJPGobjGroup.SetLight(_bIsLight);
            m_FreeGameGobjGroup.SetLight(_bIsLight);
            m_FreeSpinGobjGroup.SetLight(_bIsLight);
            m_WildGobjGroup.SetLight(_bIsLight);
            m_MultiplierGobjGroup.SetLight(_bIsLight);
        }
        //準備觸發特色準備動畫
        public void PlayPrepareTriggerAnima()
        {
            // Requires a group chosen by ChangeItemInfo.
            m_CurrentShowGobjGroup.PlayPrepareTriggerAnima();
        }

        public void PlayWaitAnima()
        {
            m_CurrentShowGobjGroup.PlayWaitAnima();
        }

        //移動特色圖示位置
        public void TweenPosition(Vector3 _TargetV3, float _fDuration)
        {
            // Moves in local coordinates, relative to the slot's parent.
            transform.DOLocalMove(_TargetV3, _fDuration);
        }
        //透明度
        public void TweenAlpha(float _fFrom, float _fTo, float _fDuration)
        {
            // Fades the whole slot through m_CanvasGroup, separately from each group's own root
            // alpha.
            DOVirtual.Float(_fFrom, _fTo, _fDuration, (_fAlpha) =>
            {
                m_CanvasGroup.alpha = _fAlpha;
            });
        }

        //透明度設定
        public void SetAlpha(float _fValue)
        {
            m_CanvasGroup.alpha = _fValue;
        }

        public void SetLoopTrigger()
        {
            m_CurrentShowGobjGroup.SetLoopTrigger();
        }

        public void SetFlyTrigger()
        {
            m_CurrentShowGobjGroup.SetFlyTrigger();
        }

        //所有觸發參數重設為false
        public void ResetAllTrigger()
        {
            m_CurrentShowGobjGroup.ResetAllTrigger();
        }

        public void FlyFireBallToJPText(Vector3 pos)
        {
            // Resets the particle to its parent's origin so each flight starts from the item.
            m_CurrentShowGobjGroup.m_FireParticleObj.transform.localPosition = Vector3.zero;

            // Passing true makes the 0.5 s delay ignore Time.timeScale. The current group is read
            // when the callback runs, not when this method is called.
            DOVirtual.DelayedCall(0.5f, () => { 
                SlotAudioManager.Instance.PlayOnce("special_wild_appear");
                // pos is a world position, since DOMove is used; after the 1 s flight the group
                // returns to its Wait animation.
                m_CurrentShowGobjGroup.m_FireParticleObj.transform.DOMove(pos, 1f).OnComplete(() => { PlayWaitAnima();}); }, true);
        }

        public void SetMultiBoardValue(double _val)
        {
            // Always targets the multiplier group, whichever group is currently shown.
            m_MultiplierGobjGroup.SetMultiBoardTextAndOpen(_val);
        }

        public void MultiBoardClose() {
            m_MultiplierGobjGroup.MultiBoardClose();
        }
        #endregion
    }
}
