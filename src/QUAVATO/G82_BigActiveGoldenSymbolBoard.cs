using UnityEngine;

namespace QUAVATO
{
    /// <summary>The large golden symbol level board: scales in and out like the small one, or hides at once.</summary>
    public class G82_BigActiveGoldenSymbolBoard : G82_ActiveGoldenSymbolBoardBase
    {
        [SerializeField] private UGUI_TweenScale m_BoardTS;

        public override void ShowBoard()
        {
            m_BoardTS.gameObject.SetActive(true);
            m_BoardTS.Play(Vector3.zero, Vector3.one, G82_GameManager.MonoRef.m_fActiveGoldenSymbolBoardAnimaDuration);
        }

        public override void HideBoard()
        {
            m_BoardTS.Play(Vector3.one, Vector3.zero, G82_GameManager.MonoRef.m_fActiveGoldenSymbolBoardAnimaDuration);
        }

        public void HideBoardImmediately()
        {
            m_BoardTS.Play(Vector3.zero, Vector3.zero, 0f);
        }
    }
}
