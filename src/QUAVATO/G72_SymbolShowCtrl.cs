using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Symbol animation display for this game. A scatter's bingo plays the scatter win sound,
    /// which the free game stops when it starts; the free game also clears every animation.
    /// </summary>
    public class G72_SymbolShowCtrl : SymbolShowPrefabControllerEx
    {
        private const int c_ScatterID = 2;

        [SerializeField] private string m_ScatterWinAudioKey = "scatter_win";
        private AudioSource m_ScatterWinAudio;

        public override void PlayBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            if (_iSymbolId == c_ScatterID && m_ScatterWinAudio == null)
            {
                m_ScatterWinAudio = SlotAudioManager.Instance.PlayOnce(m_ScatterWinAudioKey, () => m_ScatterWinAudio = null, false);
            }
        }

        public void StopScatterWinAudio()
        {
            if (m_ScatterWinAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_ScatterWinAudio);
                m_ScatterWinAudio = null;
            }
        }

        /// <summary>Removes the animation over one symbol and shows the symbol again.</summary>
        public void HideTargetAnimaPrefab(int _iWheelIndex, int _iSortedIndex)
        {
            HideAnimaPrefab(_iWheelIndex, _iSortedIndex);
        }

        public void FreeGameSetClear()
        {
            StopScatterWinAudio();
            HideAllPrefab();
        }
    }
}
