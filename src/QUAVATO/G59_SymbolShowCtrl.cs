/*
 * Adjusts the wheel symbol animation prefabs for this game by matching each prefab's sprite depth
 * to the depth of the wheel symbol it sits on. Scatter prefabs (symbol id 2) are chained: each new
 * scatter stop animation takes the loop animation of the previous one as its reference. The last
 * loop animation stays in a field until a scatter's stop animation is stopped, which ends the
 * chain.
 */
using UnityEngine;
using UnityEngine.UI;
using QUAVATO;
using DG.Tweening;

namespace QUAVATO {
    //Scatter停止動畫表現
    public class G59_SymbolShowCtrl : SymbolShowPrefabControllerEx {

        private UISpriteAnimation m_LastScatterStopAnim;

        public override void PlayBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex) {
            ChangeAnimDepth(_iSymbolId, _PrefabTform, _iWheelIndex, _iSortedIndex, true);
        }
        public override void PlayWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex) {
            ChangeAnimDepth(_iSymbolId, _PrefabTform, _iWheelIndex, _iSortedIndex);

            if(2 == _iSymbolId) {
                G59_ScatterStopAnimCtrl anim = _PrefabTform.GetComponent<G59_ScatterStopAnimCtrl>();

                // The first scatter in a chain gets no reference; later ones copy the previous
                // loop's frame when their stop animation ends.
                if (null != m_LastScatterStopAnim)
                    anim.SetRefLoopAnim(m_LastScatterStopAnim);

                m_LastScatterStopAnim = anim.GetLoopAnim();
            }
        }

        public override void StopWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex) {
            if (2 == _iSymbolId && null != m_LastScatterStopAnim)
                m_LastScatterStopAnim = null;
        }

        private void ChangeAnimDepth(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex, bool _bBingo = false) {
            SymbolEx Symbolx = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].GetSymbolBySortedIndex(_iSortedIndex);

            // Wheel-stop scatters set both of their sprites through the scatter controller. Bingo
            // plays and other ids use G59_SymbolAnimCtrl, which may be missing, so it is
            // null-checked.
            if (2 == _iSymbolId && !_bBingo) {
                G59_ScatterStopAnimCtrl anim = _PrefabTform.GetComponent<G59_ScatterStopAnimCtrl>();
                anim.SetSpriteDepth(Symbolx.GetSprite().depth);
            }
            else {
                G59_SymbolAnimCtrl anim = _PrefabTform.GetComponent<G59_SymbolAnimCtrl>();

                if (null != anim)
                    anim.SetDepth(Symbolx.GetSprite().depth);
            }
        }
    }
}
