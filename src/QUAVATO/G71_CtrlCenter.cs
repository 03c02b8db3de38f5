/*
 * Runs the main game's reel stop order and a trigger that fires when the first and last wheels
 * both land the same special symbol in three consecutive rows. Awake subscribes to the wheel
 * block's spin-request, first-stop and single-stop events. OnSpinRequest sets the stop order and
 * whether quick stop is allowed. OnFirstWheelStopped remembers a matching special symbol ID in
 * m_SameLongSymID, and OnSingleWheelStopped checks the last wheel against it to start prewin fire,
 * stop the remaining wheels and play a fading trigger sound. The public methods forward prewin,
 * off-clipping and prefab requests to the prewin controller and the two symbol show controllers.
 */
using UnityEngine;
using QUAVATO;
using DG.Tweening;

namespace QUAVATO
{
    /// <summary>
    /// MG底層。
    /// </summary>
    public class G71_CtrlCenter : MonoBehaviour
    {
        [SerializeField]
        private WheelBlockControllerEx m_WheelCtrl;

        [SerializeField]
        private G71_SymbolShowCtrl m_MGSymbolShowCtrl;

        [SerializeField]
        private G71_SymbolShowCtrl m_OFGSymbolShowCtrl;

        [SerializeField]
        private G71_PrewinCtrlEx m_PrewinCtrl;

        [SerializeField]
        private BigRectSymbolParserEx m_BigRectParse;

        /// <summary>
        /// 0 means no match is pending; any other value is the special symbol ID that filled the
        /// first wheel's three rows starting at OutOfTopSymbolAmount.
        /// </summary>
        private int m_SameLongSymID;

        /// <summary>
        /// DOTween id for the delayed volume fade, so OnDestroy can kill it while it is still
        /// pending.
        /// </summary>
        private const string c_DelayTweenAudioVolumeKey = "G71DelayTweenAudioVolumeKey";
        private AudioSource m_OverallTriggerAudio;

        private void Awake()
        {
            Init();
        }

        private void OnDestroy()
        {
            G71_Setting.Instance.Destroy();
            m_WheelCtrl.Event_GetSpinRequest -= OnSpinRequest;
            m_WheelCtrl.Event_FirstWheelStopped -= OnFirstWheelStopped;
            m_WheelCtrl.Event_SingleWheelStopped -= OnSingleWheelStopped;

            DOTween.Kill(c_DelayTweenAudioVolumeKey);
        }

        public void Init()
        {
            m_WheelCtrl.Event_GetSpinRequest += OnSpinRequest;
            m_WheelCtrl.Event_FirstWheelStopped += OnFirstWheelStopped;
            m_WheelCtrl.Event_SingleWheelStopped += OnSingleWheelStopped;
        }

        public void ShowTargetPrewinFire(int Index)
        {
            m_PrewinCtrl.StartPrewinFire(Index, false);
        }

        public void StopAllPrewinFire()
        {
            m_PrewinCtrl.StopPrewinFire();
        }

        public void ShowMGOffclipping(int WheelIndex, int SymbolSortedIndex)
        {
            m_MGSymbolShowCtrl.ShowOffclipping(WheelIndex, SymbolSortedIndex);
        }

        public void HideMGAniObjs()
        {
            m_MGSymbolShowCtrl.HideAllPrefab();
        }

        public void HideOFGAniObjs()
        {
            m_OFGSymbolShowCtrl.HideAllPrefab();
        }

        public void RemoveMGTargetOffClipping(int WheelIndex, int SymbolSortedIndex)
        {
            m_MGSymbolShowCtrl.SetSymbolShowOffClippingIsNull(WheelIndex, SymbolSortedIndex);
        }

        public void SetFeatureSymbolShowEnd()
        {
            // Checks the stop transforms for indices 0 to 8 at sorted index 1. Each
            // G71_FeatureBigSym found is told to end, and when its finish event fires it clears
            // the handler, so the handler runs once, and hides its own object.
            for (int i = 0; i < 9; i++)
            {
                Transform _Trans = m_OFGSymbolShowCtrl.GetSymbolShowStopTransform(i, 1);
                if (_Trans != null)
                {
                    G71_FeatureBigSym _Ctrl = _Trans.GetComponent<G71_FeatureBigSym>();
                    if (_Ctrl != null)
                    {
                        _Ctrl.SetEndTrigger();
                        _Ctrl.Event_FinishedAnim = (G71_FeatureBigSym Ctrl) =>
                         {
                             Ctrl.Event_FinishedAnim = null;
                             _Ctrl.gameObject.SetActive(false);
                         };
                    }
                }
            }
        }

        public void PrepareToSetSymbolShowInfo(int WheelIndex, int SymbolIndex, SymbolEx SymObj)
        {
            // For an inactive symbol, the big-rect parser gives the wheel and sort index of its
            // group's symbol, and that symbol's info is shown in its place.
            if (!SymObj.gameObject.activeSelf)
            {
                SlotGameEx.SymbolPosInfo _SymbolPosInfo = m_BigRectParse.GetTargetBigRectGroupData(WheelIndex, SymbolIndex);
                SymObj = m_WheelCtrl.GetTargetSymbolBySortedIndex(_SymbolPosInfo.m_iWheelIndex, _SymbolPosInfo.m_iSortIndex);
            }
            m_MGSymbolShowCtrl.SetTargetSymbolShowInfo(WheelIndex, SymbolIndex, SymObj);
        }

        public void StopOtherWheels(int StartIndex)
        {
            // Reorders the stop sequence first, then asks every wheel to stop.
            SetMGWheelCtrlStopIndexByOrder(StartIndex);
            m_WheelCtrl.DoAllStop();
        }

        private void SetMGWheelCtrlStopIndexByOrder(int StartIndex)
        {
            // Fills five consecutive values starting one below StartIndex: StartIndex 1 gives
            // 0,1,2,3,4 and StartIndex 2 gives 1,2,3,4,5. SortWheelStop then applies them.
            m_WheelCtrl.StopWheelSequenceAry[0] = StartIndex - 1;
            m_WheelCtrl.StopWheelSequenceAry[1] = StartIndex;
            m_WheelCtrl.StopWheelSequenceAry[2] = StartIndex + 1;
            m_WheelCtrl.StopWheelSequenceAry[3] = StartIndex + 2;
            m_WheelCtrl.StopWheelSequenceAry[4] = StartIndex + 3;
            m_WheelCtrl.SortWheelStop();
        }

        #region MGFunc
        private void OnSpinRequest(QUAVATO.SlotGameEx.WheelBlockResultArgs Args)
        {
            // With prewin data, slots 0 and 4 get 0 and 1, slots 1 to 3 get -1, and quick stop and
            // the stop button are disabled. Otherwise the plain order 0 to 4 is used and quick
            // stop is allowed.
            if (Args.PreWinAry != null && Args.PreWinAry.Length > 0)
            {
                m_WheelCtrl.StopWheelSequenceAry[0] = 0;
                m_WheelCtrl.StopWheelSequenceAry[1] = -1;
                m_WheelCtrl.StopWheelSequenceAry[2] = -1;
                m_WheelCtrl.StopWheelSequenceAry[3] = -1;
                m_WheelCtrl.StopWheelSequenceAry[4] = 1;
                m_WheelCtrl.SortWheelStop();
                m_WheelCtrl.CanQuickStop = false;
                SlotGDK.Instance.Event_ActiveStopBtn(false);
            }
            else
            {
                m_WheelCtrl.CanQuickStop = true;
                SetMGWheelCtrlStopIndexByOrder(1);
            }
        }

        private void OnFirstWheelStopped(int CtrlIndex, int WheelIndex, SymbolEx[] SymAry)
        {
            // Example: with OutOfTopSymbolAmount 1, rows 1, 2 and 3 must hold the same special ID.
            // In that case the ID is kept and the spin button is enabled; in every other case the
            // ID is reset to 0.
            int _SpecialSymIndex = m_WheelCtrl.WheelAry[0].OutOfTopSymbolAmount;
            SymbolEx _SpecialSym = SymAry[_SpecialSymIndex];
            m_SameLongSymID = 0;
            if (_SpecialSym.SymbolInfo.Type == SlotGameEx.SymbolType.Special)
            {
                m_SameLongSymID = _SpecialSym.SymbolInfo.SymbolID;
                if (m_SameLongSymID == SymAry[_SpecialSymIndex + 1].SymbolInfo.SymbolID && m_SameLongSymID == SymAry[_SpecialSymIndex + 2].SymbolInfo.SymbolID)
                {
                    SlotGDK.Instance.Event_ActiveSpinBtn(true);
                }
                else
                {
                    m_SameLongSymID = 0;
                }
            }
        }

        private void OnSingleWheelStopped(int CtrlIndex, int WheelIndex, SymbolEx[] SymAry)
        {
            // Only the last wheel is checked: with WheelAmount 5, wheel indices 0 to 3 return
            // here.
            if (WheelIndex < m_WheelCtrl.WheelAmount - 1)
            {
                return;
            }

            int _SpecialSymIndex = m_WheelCtrl.WheelAry[WheelIndex].OutOfTopSymbolAmount;
            SymbolEx _SpecialSym = SymAry[_SpecialSymIndex];

            // If the last wheel shows the remembered ID in all three rows, prewin fires on index
            // 0, StopOtherWheels(2) stops the rest, the trigger sound plays and the match is
            // cleared.
            if (m_SameLongSymID > 0 && _SpecialSym.SymbolInfo.Type == SlotGameEx.SymbolType.Special)
            {
                if (m_SameLongSymID == _SpecialSym.SymbolInfo.SymbolID &&
                        m_SameLongSymID == SymAry[_SpecialSymIndex + 1].SymbolInfo.SymbolID &&
                        m_SameLongSymID == SymAry[_SpecialSymIndex + 2].SymbolInfo.SymbolID)
                {
                    m_PrewinCtrl.StartPrewinFire(0, false);
                    StopOtherWheels(2);
                    PlayOverallTriggerAudio();

                    m_SameLongSymID = 0;
                }
                else
                {
                    int _CutSymId = _SpecialSym.SymbolInfo.SymbolID;
                    // A different special ID filling all three rows leaves the stop order as it
                    // is; any other mix stops the remaining wheels. Both cases end prewin fire.
                    if (_CutSymId == SymAry[_SpecialSymIndex + 1].SymbolInfo.SymbolID &&
                            _CutSymId == SymAry[_SpecialSymIndex + 2].SymbolInfo.SymbolID)
                    {

                    }
                    else
                    {
                        StopOtherWheels(2);
                    }
                    StopAllPrewinFire();
                    m_SameLongSymID = 0;
                }
            }
            else
            {
                // When the last wheel does not start with a special symbol, a remembered ID still
                // forces the other wheels to stop, and prewin fire ends.
                if (m_SameLongSymID > 0)
                {
                    StopOtherWheels(2);
                }
                StopAllPrewinFire();
                m_SameLongSymID = 0;
            }
        }

        private void PlayOverallTriggerAudio()
        {
            m_OverallTriggerAudio = SlotAudioManager.Instance.PlayOnce("71_overall_trigger", null, false);
            // The third argument, true, makes the 3-second delay ignore the time scale.
            DOVirtual.DelayedCall(3f, DelayToTweenAudioVolume, true).SetId(c_DelayTweenAudioVolumeKey);
        }

        private void DelayToTweenAudioVolume()
        {
            // Moves the trigger sound's volume with the arguments 1, 0 and 1; the callback then
            // stops the source and drops the reference.
            SlotAudioManager.Instance.VolumeMoveTowards(m_OverallTriggerAudio, 1f, 0f, 1f, OnTweenOverallTriggerAudioFinished);
        }

        private void OnTweenOverallTriggerAudioFinished()
        {
            SlotAudioManager.Instance.Stop(m_OverallTriggerAudio);
            m_OverallTriggerAudio = null;
        }

        #endregion
    }
}
