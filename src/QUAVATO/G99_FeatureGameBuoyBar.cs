/*
 * Drives one wheel's bar of buoy icons and its fish wild figure. ChangeBuoyState sets the bar
 * straight to a given count and state. AddBuoy instead runs a timed coroutine: it plays the
 * collect animation, reveals the next hidden buoy, then moves every shown buoy into PreWin or
 * Reach. DecBuoy hides the highest-index shown buoy. Buoys fill from the lowest index and empty
 * from the highest, so the row behaves like a stack.
 */
using UnityEngine;
using System.Collections;
using System;

namespace QUAVATO
{
    public class G99_FeatureGameBuoyBar : MonoBehaviour
    {
        public enum BuoyBarState
        {
            Normal,
            PreWin,
            Reach,
        }

        private enum BuoyBarAnimaName
        {
            Normal,
            PreWin,
            Collect,
        }

        private enum FishWildAnimaName
        {
            Stay,
            Struggle,
            StayToStruggle,
        }

        [HideInInspector]
        public int m_iWheelIndex;
        public Action<int, bool> m_ShowFishWild;

        [SerializeField]
        private Animator m_BarAnimator;
        [SerializeField]
        private TweenAlpha m_FishWildTA;
        [SerializeField]
        private Animator m_FishWildAnimator;
        [SerializeField]
        private AnimationClip m_BuoyAppearAnimaClip;
        [SerializeField]
        private AnimationClip m_CollectAnimaClip;
        [SerializeField]
        private AnimationClip m_FishWildStruggleAnimaClip;
        [SerializeField]
        private G99_FeatureGameBuoy[] m_Buoy;

        /// <summary>
        /// Last bar trigger sent, including Collect. ReplayBuoyAnima re-triggers it only when it is
        /// PreWin.
        /// </summary>
        private BuoyBarAnimaName m_CurrentBuoyBarAnimaName;

        /// <summary>
        /// Kept so a new AddBuoy can stop the running process. A stopped process never calls its
        /// callback.
        /// </summary>
        private Coroutine AddBuoyProcessCoroutine;
        private Coroutine DecBuoyProcessCoroutine;

        /// <summary>
        /// Cached UIWidget of the fish wild object, looked up on the first ChangeAlpha call.
        /// </summary>
        private UIWidget FishPanel;
        private void PlayAnima(BuoyBarAnimaName _AnimaName)
        {
            m_CurrentBuoyBarAnimaName = _AnimaName;
            m_BarAnimator.SetTrigger(_AnimaName.ToString());
        }

        public void ChangeBuoyState(int _BuoyAmount, BuoyBarState _BuoyBarAnimaState)
        {
            // A count larger than the number of buoys is ignored entirely. Any other count shows
            // exactly that many buoys.
            if (_BuoyAmount > m_Buoy.Length)
            {
                return;
            }
            // Reach uses the Normal bar animation; only PreWin changes the bar itself.
            if (_BuoyBarAnimaState == BuoyBarState.PreWin)
            {
                PlayAnima(BuoyBarAnimaName.PreWin);
            }
            else
            {
                PlayAnima(BuoyBarAnimaName.Normal);
            }
            if (_BuoyBarAnimaState == BuoyBarState.Reach)
            {
                // Reach shows the fish wild at full alpha without a fade, in its Stay pose. Any
                // other state hides it.
                ShowFishWild(true, false);
                m_FishWildAnimator.SetTrigger(FishWildAnimaName.Stay.ToString());
            }
            else
            {
                ShowFishWild(false, true);
            }
            // Example with 5 buoys, amount 3 and state Normal: buoys 0 to 2 play Stay if already
            // shown or Appear otherwise, and buoys 3 and 4 play Disappear if they were shown.
            for (int i = 0; i < m_Buoy.Length; i++)
            {
                if (i < _BuoyAmount)
                {
                    if (_BuoyBarAnimaState == BuoyBarState.PreWin)
                    {
                        m_Buoy[i].PlayAnima(G99_FeatureGameBuoy.BuoyAnimaName.PreWin);
                    }
                    else if (_BuoyBarAnimaState == BuoyBarState.Reach)
                    {
                        m_Buoy[i].PlayAnima(G99_FeatureGameBuoy.BuoyAnimaName.Reach);
                    }
                    else
                    {
                        if (m_Buoy[i].IsShow())
                        {
                            m_Buoy[i].PlayAnima(G99_FeatureGameBuoy.BuoyAnimaName.Stay);
                        }
                        else
                        {
                            m_Buoy[i].PlayAnima(G99_FeatureGameBuoy.BuoyAnimaName.Appear);
                        }
                    }
                }
                else
                {
                    if (m_Buoy[i].IsShow())
                    {
                        m_Buoy[i].PlayAnima(G99_FeatureGameBuoy.BuoyAnimaName.Disappear);
                    }
                }
            }
        }

        public void ReplayBuoyAnima()
        {
            if (m_CurrentBuoyBarAnimaName == BuoyBarAnimaName.PreWin)
            {
                PlayAnima(m_CurrentBuoyBarAnimaName);
            }
            for (int i = 0; i < m_Buoy.Length; i++)
            {
                m_Buoy[i].ReplayCurrentAnima();
            }
        }

        public void AddBuoy(BuoyBarState _BuoyBarAnimaState, Action _Callback)
        {
            if (AddBuoyProcessCoroutine != null)
            {
                StopCoroutine(AddBuoyProcessCoroutine);
            }
            AddBuoyProcessCoroutine = StartCoroutine(AddBuoyProcess(_BuoyBarAnimaState, _Callback));
        }

        private IEnumerator AddBuoyProcess(BuoyBarState _BuoyBarAnimaState, Action _Callback)
        {
            PlayAnima(BuoyBarAnimaName.Collect);
            // Half the collect clip plays before the new buoy appears.
            yield return new WaitForSeconds(m_CollectAnimaClip.length / 2);
            // Reveals only the lowest-index hidden buoy. If all buoys are already shown, none
            // appears.
            for (int i = 0; i < m_Buoy.Length; i++)
            {
                if (!m_Buoy[i].IsShow())
                {
                    m_Buoy[i].PlayAnima(G99_FeatureGameBuoy.BuoyAnimaName.Appear);
                    break;
                }
            }
            // In Normal the new buoy is left in Appear. Other states wait for it to finish
            // appearing, then switch every shown buoy.
            if (_BuoyBarAnimaState != BuoyBarState.Normal)
            {
                yield return new WaitForSeconds(m_BuoyAppearAnimaClip.length);
                if (_BuoyBarAnimaState == BuoyBarState.PreWin)
                {
                    PlayAnima(BuoyBarAnimaName.PreWin);
                }
                else if (_BuoyBarAnimaState == BuoyBarState.Reach)
                {
                    // On Reach the fish wild fades in over 0.5 s and plays its Struggle trigger.
                    ShowFishWild(true);
                    m_FishWildAnimator.SetTrigger(FishWildAnimaName.Struggle.ToString());
                }
                else
                {
                    PlayAnima(BuoyBarAnimaName.Normal);
                }

                for (int i = 0; i < m_Buoy.Length; i++)
                {
                    if (m_Buoy[i].IsShow())
                    {
                        if (_BuoyBarAnimaState == BuoyBarState.PreWin)
                        {
                            m_Buoy[i].PlayAnima(G99_FeatureGameBuoy.BuoyAnimaName.PreWin);
                        }
                        else if (_BuoyBarAnimaState == BuoyBarState.Reach)
                        {
                            m_Buoy[i].PlayAnima(G99_FeatureGameBuoy.BuoyAnimaName.Reach);
                        }
                        else
                        {
                            m_Buoy[i].PlayAnima(G99_FeatureGameBuoy.BuoyAnimaName.Stay);
                        }
                    }
                }
            }
            // Runs at the end of the sequence; in Normal that is right after the buoy is revealed.
            if (_Callback != null)
            {
                _Callback();
            }
        }

        public void DecBuoy()
        {
            DecBuoyProcess();
        }

        private void DecBuoyProcess()
        {
            // Scans from the top index so the most recently added buoy is hidden first. An empty
            // bar is left unchanged.
            for (int i = m_Buoy.Length - 1; i >= 0; i--)
            {
                if (m_Buoy[i].IsShow())
                {
                    m_Buoy[i].PlayAnima(G99_FeatureGameBuoy.BuoyAnimaName.Disappear);
                    break;
                }
            }
        }

        public void ShowFishWild(bool _bIsShow, bool _bIsTween = true)
        {
            if (m_ShowFishWild != null)
            {
                m_ShowFishWild(m_iWheelIndex, _bIsShow);
            }
            // The listener is notified in both cases. Fading or setting alpha happens only when
            // showing; hiding just deactivates the object.
            if (_bIsShow)
            {
                if (_bIsTween)
                {
                    SlotBaseFunc.PlayTweenAlpha(m_FishWildTA, 0, 1, 0.5f);
                }
                else
                {
                    ChangeAlpha(1);
                }
            }
            m_FishWildAnimator.gameObject.SetActive(_bIsShow);
        }
        
        public bool FishWildIsShow()
        {
            // Reads the object's own active flag, ignoring whether its parents are active.
            return m_FishWildAnimator.gameObject.activeSelf;
        }

        public void ChangeAlpha(float a)
        {
            if (FishPanel == null)
            {
                FishPanel = m_FishWildAnimator.gameObject.GetComponent<UIWidget>();
            }
            // Unity's bool conversion also treats a destroyed widget as missing. Without a
            // UIWidget, alpha is left unchanged.
            if (FishPanel)
            {
                FishPanel.alpha = a;
            }
        }
    }
}
