/*
 * Extends the symbol-show prefab controller with this game's special symbols. When a reel stops,
 * it sets each prefab's depth from its symbol, queues ids 7 and 8 for later collection, writes the
 * award on id 2 and triggers the golden pot for id 1. The bingo pass writes the id-2 award again
 * and plays the trigger sound. The queue and the sound flag last until ResetCustom, which runs on
 * every prepared spin. CallAllPlusSymboalPlayCollect later plays collect on every queued prefab in
 * order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G82_SpecialSymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {
        /// <summary>
        /// Limits the trigger sound to one play per spin however many id-2 symbols animate;
        /// ResetCustom clears it.
        /// </summary>
        private bool m_IsPlayScatterTriggerAudio;
        private DynamicList<SpeSymItem> PlusSpinSymList;
        /// <summary>
        /// Pause between successive collect animations in DoCallAllPlusSymboalPlayCollect.
        /// </summary>
        private WaitForSeconds m_WaitForNextPlusSpinFly = new WaitForSeconds(0.6f);

        class SpeSymItem
        {
            public G82_SymbolEx Sym;
            public G82_SpecialSymCtrl Ctrl;
            public SpeSymItem(G82_SymbolEx S, G82_SpecialSymCtrl C)
            {
                Sym = S;
                Ctrl = C;
            }
        }

        /// <summary>
        /// Drops the queue entirely; the next queued symbol creates a fresh list.
        /// </summary>
        protected override void DeInitialFinish()
        {
            if (PlusSpinSymList != null)
            {
                PlusSpinSymList.Clear();
            }
            PlusSpinSymList = null;
        }

        protected override void OnPrepareSpinFinish()
        {
            ResetCustom();
        }

        public void ResetCustom()
        {
            if (PlusSpinSymList != null)
            {
                PlusSpinSymList.Clear();
            }
            m_IsPlayScatterTriggerAudio = false;
        }

        /// <summary>
        /// Change 當下的動畫
        /// </summary>
        public override void PlayWheelStopAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            G82_SpecialSymCtrl _CtrlEx = PrefabTform.GetComponent<G82_SpecialSymCtrl>();
            G82_SymbolEx _SymbolEx = m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SortedIndex) as G82_SymbolEx;

            _CtrlEx.SetDepth(_SymbolEx.GetOrder());

            if (SymbolId == 7 || SymbolId == 8)
            {
                // Created on the first id 7 or 8 stop and kept afterwards; ResetCustom only clears
                // it.
                if(PlusSpinSymList == null)
                {
                    PlusSpinSymList = new DynamicList<SpeSymItem>();
                }
                PlusSpinSymList.Add(new SpeSymItem(_SymbolEx, _CtrlEx));
			}
			if (SymbolId == 2)
			{
				_CtrlEx.SetText(_SymbolEx.GetNowAwardValue);
			}
            if(SymbolId == 1)
            {
                G82_GameManager.MonoRef.GoldenPot.PlayGetIngots(PrefabTform.position);
            }
        }

        public override void PlayBingoAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            G82_SpecialSymCtrl _CtrlEx = PrefabTform.GetComponent<G82_SpecialSymCtrl>();
            G82_SymbolEx _SymbolEx = m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SortedIndex) as G82_SymbolEx;

            _CtrlEx.SetDepth(_SymbolEx.GetOrder());

            if (SymbolId == 2)
            {
                _CtrlEx.SetText(_SymbolEx.GetNowAwardValue);
                //在 BingoAnim 播放時才播放此音效
                playScatterTriggerAudio();
            }
        }

        /// <summary>
        /// 播放所有加一次 Spin_Feature 會用到的特殊 Symbol 動畫
        /// </summary>
        public void CallAllPlusSymboalPlayCollect(Action<G82_SpecialSymCtrl> OnFinished)
        {
            StartCoroutine(DoCallAllPlusSymboalPlayCollect(OnFinished));
        }

        /// <summary>
        /// The count is read once, so entries added while this runs are not visited. Each entry
        /// receives OnFinished, so the callback runs once per queued symbol with that symbol's
        /// controller. Id 8 symbols are also swapped to id 9 on the wheel. A 0.6 s wait follows
        /// every entry, the last one included. A null list does nothing and never invokes the
        /// callback.
        /// </summary>
        private IEnumerator DoCallAllPlusSymboalPlayCollect(Action<G82_SpecialSymCtrl> OnFinished)
        {
            if(PlusSpinSymList != null)
            {
                for(int i = 0, c = PlusSpinSymList.Count; i < c; ++i)
                {
                    PlusSpinSymList[i].Ctrl.PlayCollect(OnFinished);
                    if (PlusSpinSymList[i].Sym.m_SymbolInfo.SymbolID == 8)
                    {
                        PlusSpinSymList[i].Sym.ChangeSymbol(m_WheelBlockControllerEx.GetSymbolInfo(9));
                    }

                    yield return m_WaitForNextPlusSpinFly;
                }
            }
        }

        /// <summary>
        /// For every show slot, shows the wheel symbol again and deactivates its off-clipping
        /// transform, wheel-stop prefab and bingo prefab.
        /// </summary>
        public void HideAllPrefabs()
        {
            UGUI_SymbolShowPrefabCtrl.SymbolShowInfo _SymbolShowInfo = null;
            for (int i = 0; i < this.m_SymbolShowInfoAry.Length; i++)
            {
                for (int j = 0; j < this.m_SymbolShowInfoAry[i].Length; j++)
                {
                    _SymbolShowInfo = this.m_SymbolShowInfoAry[i][j];

                    if (_SymbolShowInfo.m_SymbolEx != null)
                    {
                        _SymbolShowInfo.m_SymbolEx.Show();
                        if (_SymbolShowInfo.m_OffClippingTform != null)
                        {
                            _SymbolShowInfo.m_OffClippingTform.gameObject.SetActive(false);
                        }
                    }
                    if (_SymbolShowInfo.m_WheelStopAnimaPrefabTform != null)
                    {
                        _SymbolShowInfo.m_WheelStopAnimaPrefabTform.gameObject.SetActive(false);
                    }
                    if (_SymbolShowInfo.m_BingoAnimaPrefabTform != null)
                    {
                        _SymbolShowInfo.m_BingoAnimaPrefabTform.gameObject.SetActive(false);
                    }
                }
            }
        }

        private void playScatterTriggerAudio()
        {
            if (m_IsPlayScatterTriggerAudio)
            {
                return;
            }
            m_IsPlayScatterTriggerAudio = true;
            SlotAudioManager.Instance.PlayOnce("82_fg_trigger");
        }
    }
}
