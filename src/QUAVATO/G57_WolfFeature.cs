/*
 * Drives a Spine-animated wolf and its wolf symbol on wheel 4 through entering, leaving, idling
 * and a blow sequence that sends symbols flying onto the wheels as wilds. Init subscribes
 * OnWolfAniComplete to the skeleton's Complete event. While m_BlowStatus is -1 each clip end fires
 * the stored Event_AniComplete; otherwise it advances the blow through DoBlowNext. PrepareBlow
 * must run before Blow, because it fills m_WildList from key "6" of the result JSON and records
 * where the wolf sits. Kill plays a separate symbol animation and reports through its own
 * callback, and StopKill cuts that animation short.
 */
using System;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Runs the wolf character and its symbol. m_BlowStatus -1 means idle, 0 means the symbol
    /// animation, 1 means Blow, 2 means symbols are flying and 3 means Tired.
    /// </summary>
    public class G57_WolfFeature : MonoBehaviour
    {
        /// <summary>
        /// Holds the Enter or Leave caller, or during a blow the caller of Blow, which fires as
        /// Tired starts; Hide and Stay clear it.
        /// </summary>
        private Action Event_AniComplete;
        /// <summary>
        /// Kept apart from Event_AniComplete so that finishing a kill cannot fire or overwrite the
        /// blow and movement callback.
        /// </summary>
        private Action Event_SymbolAniComplete;

        [SerializeField()]
        private SkeletonAnimation m_Wolf;

        [SerializeField()]
        private WheelBlockControllerEx m_WheelCtrl;

        [SerializeField()]
        private UIMultiAtlasAniManager m_AniManager;

        [HideInInspector]
        public bool IsWolfBlow;
        /// <summary>
        /// Holds one short array per wheel, matched by index to WheelAry; null means no blow this
        /// round, and Blow then completes at once.
        /// </summary>
        private List<short[]> m_WildList;

        /// <summary>
        /// Holds the sorted index of the wolf on wheel 4, or -1 until PrepareBlow has found it.
        /// </summary>
        private int m_WolfSymbolIndex = -1;
        private SymbolEx m_WolfSym;
        private short m_BlowStatus = -1;
        /// <summary>
        /// Counts the symbols still in flight while m_BlowStatus is 2; BlowFinish counts it down.
        /// </summary>
        private short m_BlowFlySymbolCount;

        private void OnDestroy()
        {
            // Removes the handler added in Init so the destroyed component gets no further Spine
            // events.
            m_Wolf.state.Complete -= OnWolfAniComplete;
            if (m_WolfSym != null)
            {
                // Detaches from whichever animation controller m_WolfSym holds at this moment.
                m_WolfSym.GetAnimationCtrl().Event_PlayFinished -= OnSymbolAniFinished;
            }
        }

        public void Init()
        {
            // After this, every clip end on the wolf skeleton is routed through OnWolfAniComplete.
            m_Wolf.state.Complete += OnWolfAniComplete;
            Hide();
        }

        public void Hide()
        {
            // Clearing the callback first stops a hidden wolf from firing a stale completion.
            Event_AniComplete = null;
            m_Wolf.gameObject.SetActive(false);
        }
        public void Coming(Action ComingComplete)
        {
            Event_AniComplete = ComingComplete;
            m_Wolf.gameObject.SetActive(true);

            // Status -1 makes the end of Enter trigger the callback instead of a blow step.
            m_BlowStatus = -1;
            m_Wolf.state.SetAnimation(0, "Enter", false);

            PlayWolfEnterAudio();
        }

        public void Leave(Action ComingComplete)
        {
            Event_AniComplete = ComingComplete;

            m_BlowStatus = -1;
            m_Wolf.state.SetAnimation(0, "Run_away", false);

            PlayWolfRunOutAudio();
        }

        public void Stay()
        {
            Event_AniComplete = null;

            m_BlowStatus = -1;
            m_Wolf.state.SetAnimation(0, "Stay", true);
        }

        public void PrepareBlow(JSON JsonData, SlotGameEx.WheelBlockResultArgs ResultArgs)
        {
            // Reset so that a round without key "6", or with an empty block, leaves m_WildList
            // null.
            m_WildList = null;

            if (JsonData.fields.ContainsKey("6") == true)
            {
                JSON BlockWild = JsonData.ToJSON("6");

                int BlocksCount = BlockWild.fields.Count;
                if (BlocksCount == 0)
                {
                    return;
                }

                int StoreIndex = 0;
                m_WildList = new List<short[]>();

                for (int i = 0; i < BlocksCount; i++)
                {
                    // Keys are read as "0", "1" and so on. StoreIndex only moves forward on a hit,
                    // so one missing key stops every key after it from matching.
                    string SymbolKey = string.Empty + StoreIndex;
                    if (BlockWild.fields.ContainsKey(SymbolKey) == true)
                    {
                        short[] TempW = BlockWild.ToArray<short>(SymbolKey);
                        m_WildList.Add(TempW);
                        StoreIndex++;
                    }
                }

                // The wolf is looked for only on wheel 4, as result ID 4. If none is found, the
                // index from the previous round stays in place.
                for (int i = 0; i < m_WheelCtrl.WheelAry[4].SymbolAmount; i++)
                {
                    if (ResultArgs.ResultAry[4][i] == 4)
                    {
                        m_WolfSymbolIndex = i;
                        break;
                    }
                }
            }
        }

        public void Blow(Action OnComplete)
        {
            if (m_WildList == null)
            {
                OnComplete();
                return;
            }

            IsWolfBlow = true;
            Event_AniComplete = OnComplete;
            // Invoke finds the method by its name string, so renaming DoBlow stops the call
            // without any compile error.
            Invoke("DoBlow", 0.2f);
        }

        private void DoBlow()
        {
            m_BlowStatus = 0;
            m_WolfSym = m_WheelCtrl.WheelAry[4].GetSymbolBySortedIndex(m_WolfSymbolIndex);
            // Depth 100 draws the symbol above its neighbours while it animates.
            m_WolfSym.GetSprite().depth = 100;

            // Saves the current sprite so that OnSymbolAniFinished can restore it with
            // RevertSpriteToOrigin.
            m_WolfSym.SetNowSpriteToOrigin();

            UIMultiAtlasAnimation Ani = m_WolfSym.SetAnimation(m_AniManager.GetAtlasList(), m_AniManager.GetSpriteData("PlayWolf"));
            Ani.Event_PlayFinished += OnSymbolAniFinished;

            Ani.IsLoop = false;
            Ani.IsFixedSpriteSize = true;

            Ani.Play(true);

            PlayWolfSymbolAudio();
        }

        private void OnSymbolAniFinished(UIMultiAtlasAnimation Ani)
        {
            // Unsubscribes first so this handler cannot run again when the same controller is
            // reused by Kill.
            Ani.Event_PlayFinished -= OnSymbolAniFinished;
            m_WolfSym.RevertSpriteToOrigin();

            m_BlowStatus = 1;
            // Status 1 makes the end of Blow go to BlowLoop through DoBlowNext.
            m_Wolf.state.SetAnimation(0, "Blow", false);

            PlayWolfRoarAudio();
        }

        private void BlowLoop()
        {
            // Reset here because the counts returned by FlyToWild for each wheel are summed below.
            m_BlowFlySymbolCount = 0;
            m_BlowStatus = 2;
            m_Wolf.state.SetAnimation(0, "Blow_Loop", true);

            for (int i = 0; i < m_WheelCtrl.WheelAmount; i++)
            {
                G57_WheelEx TargetW = m_WheelCtrl.WheelAry[i] as G57_WheelEx;
                // The symbol info for ID 1 is the wild target passed to every wheel, and
                // BlowFinish is the callback each wheel receives.
                SlotGameEx.SymbolInfomation WildInfo = m_WheelCtrl.GetSymbolInfo(1);

                // Each wheel takes the wild array at its own index, so m_WildList needs
                // WheelAmount entries.
                m_BlowFlySymbolCount += (short)TargetW.FlyToWild(m_WildList[i], WildInfo, BlowFinish);
            }
        }

        public void BlowFinish()
        {
            // Counts down only while symbols fly; calls at any other status are ignored. Example:
            // if the wheels return 2, 0 and 1, the count is 3, and the third call reaches 0.
            if (m_BlowStatus == 2)
            {
                Debug.Log("<color='#b5d87b'>(KILL) m_BlowFlySymbolCount = " + m_BlowFlySymbolCount + "</color>", Debug.PrintLevel.all);
                m_BlowFlySymbolCount--;
                // If no symbol flies, the count stays at 0 and BlowFinish never runs, so Tired and
                // OnComplete are never reached.
                if (m_BlowFlySymbolCount <= 0)
                {
                    // Status 3 makes the end of Tired go to BlowToStay.
                    m_BlowStatus = 3;
                    m_Wolf.state.SetAnimation(0, "Tired", false);
                    PlayWolfTiredAudio();

                    // The caller is notified as Tired begins, not when it ends.
                    if (Event_AniComplete != null)
                    {
                        Event_AniComplete();
                    }
                }
            }
        }

        public void BlowToStay()
        {
            m_BlowStatus = -1;
            Stay();
        }

        public void Kill(Action Callback)
        {
            // When no blow set m_WolfSym, wheel 4 is searched for symbol ID 4; if there are
            // several matches, the last one wins.
            if (m_WolfSym == null)
            {
                for (int i = 0; i < m_WheelCtrl.WheelAry[4].SymbolAmount; i++)
                {
                    SymbolEx CurSym = m_WheelCtrl.WheelAry[4].GetSymbolBySortedIndex(i);

                    if (CurSym.SymbolInfo.SymbolID == 4)
                    {
                        m_WolfSym = CurSym;
                    }
                }
            }

            Event_SymbolAniComplete = Callback;

            // The KillWolf animation plays on the same symbol, and its end is handled by
            // OnSymbolKillAniFinished.
            UIMultiAtlasAnimation Ani = m_WolfSym.SetAnimation(m_AniManager.GetAtlasList(), m_AniManager.GetSpriteData("KillWolf"));
            Ani.Event_PlayFinished += OnSymbolKillAniFinished;

            Ani.IsLoop = false;
            Ani.IsFixedSpriteSize = true;

            Ani.Play(true);
        }

        private void OnSymbolKillAniFinished(UIMultiAtlasAnimation Ani)
        {
            Ani.Event_PlayFinished -= OnSymbolKillAniFinished;
            // Restores the atlas that the kill animation replaced.
            m_WolfSym.RevertOriginalAtlas();

            // Clearing m_WolfSym makes StopKill do nothing on a second call, and the next Kill
            // will search again.
            m_WolfSym = null;
            IsWolfBlow = false;

            // StopKill may run without an earlier Kill, so the callback can be null here.
            if (Event_SymbolAniComplete != null)
            {
                Event_SymbolAniComplete();
            }
            Event_SymbolAniComplete = null;
        }

        public void StopKill()
        {
            if (m_WolfSym != null)
            {
                // Passes the symbol's current controller so the finish path unsubscribes it and
                // runs at once.
                OnSymbolKillAniFinished(m_WolfSym.GetAnimationCtrl());
            }
        }

        /// <summary>
        /// Rebuilds m_WolfSym and IsWolfBlow from the symbols now on wheel 4. The last match wins,
        /// and nothing changes when no match is found.
        /// </summary>
        public void CheckWolfSymbol()
        {
            for (int i = 0; i < m_WheelCtrl.WheelAry[4].SymbolAmount; i++)
            {
                SymbolEx CurSym = m_WheelCtrl.WheelAry[4].GetSymbolBySortedIndex(i);

                if (CurSym.SymbolInfo.SymbolID == 4)
                {
                    m_WolfSym = CurSym;
                    IsWolfBlow = true;
                }
            }
        }

        private void OnWolfAniComplete(TrackEntry TargetTrackEntry)
        {
            // Stay loops and never ends the sequence. Other clips either finish the Enter or Leave
            // callback or move the blow sequence forward.
            if (TargetTrackEntry.Animation.Name != "Stay")
            {
                // During a blow, status 0 or higher, every clip end is handed to DoBlowNext;
                // Blow_Loop repeats, so its ends keep arriving here.
                if (m_BlowStatus == -1)
                {
                    if (Event_AniComplete != null)
                    {
                        Event_AniComplete();
                    }
                }
                else
                {
                    DoBlowNext();
                }
            }
        }

        private void DoBlowNext()
        {
            switch (m_BlowStatus)
            {
                case 1:
                    BlowLoop();
                    break;

                case 3:
                    BlowToStay();
                    break;

                // Status 0 waits on the symbol animation, and status 2 must ignore the repeated
                // Blow_Loop ends, since only BlowFinish moves on from there.
                default:
                    break;
            }
        }

        public void PlayWolfSymbolAudio()
        {
            // Each audio helper plays one named clip once through SlotAudioManager, and the
            // methods are public so other code can play the same sounds.
            SlotAudioManager.Instance.PlayOnce("12_Feature_win", null, true);
        }

        public void PlayWolfEnterAudio()
        {
            SlotAudioManager.Instance.PlayOnce("19.Wolf_in", null, true);
        }

        public void PlayWolfTiredAudio()
        {
            SlotAudioManager.Instance.PlayOnce("21.Wolf_gasp", null, true);
        }

        public void PlayWolfRunOutAudio()
        {
            SlotAudioManager.Instance.PlayOnce("23.Wolf_run", null, true);
        }

        public void PlayWolfRoarAudio()
        {
            SlotAudioManager.Instance.PlayOnce("13_Feature_woo", null, true);
        }
    }
}
