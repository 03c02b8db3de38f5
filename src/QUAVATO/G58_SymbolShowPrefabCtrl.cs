/*
 * Plays the sycee stop sound for symbol 14 in the special game, and swaps the sycee's stop-wheel
 * prefab in or out of the shared symbol settings.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G58_SymbolShowPrefabCtrl : SymbolShowPrefabControllerEx
    {
        #region Inspector
        [SerializeField] private Transform m_SyceeStopAnimaTform;
        #endregion
        private const int c_iSyceeSymbolId = 14;
        /// <summary>
        /// This override doesn't call the base, so for every symbol it only decides whether to play
        /// the sound.
        /// </summary>
        public override void PlayWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            if (MainGameHostEx.MonoRef.GetNowPlayMode() == SlotGameEx.GamePlayMode.SpecialGame &&
                _iSymbolId == c_iSyceeSymbolId)
            {
                // During a quick stop the first wheel is silent, while the other wheels still play
                // the sound.
                if (m_WheelBlockControllerEx.IsDoQuickStop)
                {
                    if (_iWheelIndex == 0)
                    {
                        return;
                    }
                }
                SlotAudioManager.Instance.PlayOnce("sycee_stop", null, true);
            }
        }

        public void SetSyceeStopAnima(bool _IsSet)
        {
            if (_IsSet)
            {
                // Expects a setting with id 14 in the list; the change edits that shared entry and
                // holds until the next call.
                SymbolShowSetting _TempSymbolShowSetting = m_SymbolShowSettingList.Find(_Setting => _Setting.m_iSymbolID == c_iSyceeSymbolId);
                _TempSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform = m_SyceeStopAnimaTform;
            }
            else
            {
                SymbolShowSetting _TempSymbolShowSetting = m_SymbolShowSettingList.Find(_Setting => _Setting.m_iSymbolID == c_iSyceeSymbolId);
                _TempSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform = null;
            }
        }
    }

}
