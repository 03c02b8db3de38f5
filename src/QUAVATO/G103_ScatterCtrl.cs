/*
 * When a scatter's stop animation ends, its loop animation starts from the frame index returned by
 * SymbolShowCtrl.GetFirstScatterLoopTime. GetLoopAnimFrameIndex reports 0 until the loop has
 * started. Disabling the object resets the loop to frame 0 and clears the playing flag.
 */
using PathologicalGames;
using UnityEngine;

namespace QUAVATO
{
    public class G103_ScatterCtrl : MonoBehaviour
    {
        [SerializeField]
        private UGUI_Sprite_Animation m_StopAnim;
        [SerializeField]
        private UGUI_Sprite_Animation m_LoopAnim;

        private bool m_IsPlayLoopAnim;

        private void Awake()
        {
            m_IsPlayLoopAnim = false;
            m_StopAnim.m_OnFinish += OnStopAnimComplete;
        }

        private void OnEnable()
        {
            m_LoopAnim.Stop();
        }

        private void OnDestroy()
        {
            m_StopAnim.m_OnFinish -= OnStopAnimComplete;
        }

		private void OnDisable()
		{
			m_IsPlayLoopAnim = false;
            m_LoopAnim.m_iStartIndex = 0;
            m_LoopAnim.Stop(0);
		}

		public int GetLoopAnimFrameIndex()
		{
			if (m_IsPlayLoopAnim)
			{
				return m_LoopAnim.GetFrameIndex;
			}
			return 0;
		}

        private void OnStopAnimComplete()
        {
            m_IsPlayLoopAnim = true;
            m_LoopAnim.m_iStartIndex = G103_GameManager.Instance.SymbolShowCtrl.GetFirstScatterLoopTime();
            m_LoopAnim.Play();
        }
    }
}
