/*
 * Shows and hides the board by tweening its scale between zero and one, using the game manager's
 * shared duration for both directions.
 */
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    public class G82_SmallActiveGoldenSymbolBoard : G82_ActiveGoldenSymbolBoardBase
    {
        [SerializeField]
        private UGUI_TweenScale m_BoardTS;

        public override void ShowBoard()
        {
            m_BoardTS.Play(Vector3.zero, Vector3.one, G82_GameManager.MonoRef.m_fActiveGoldenSymbolBoardAnimaDuration);
        }

        public override void HideBoard()
        {
            m_BoardTS.Play(Vector3.one, Vector3.zero, G82_GameManager.MonoRef.m_fActiveGoldenSymbolBoardAnimaDuration);
        }
    }
}
