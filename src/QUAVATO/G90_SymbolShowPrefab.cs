/*
 * Specializes the slot's symbol-show prefab handling: a stop animation for symbol ID 1 removes its
 * prefab when the animation finishes, the scatter sound accompanies the special-game bingo
 * animation, and symbols lifted out of clipping get a sprite copy placed on the clipping sorting
 * layer.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G90_SymbolShowPrefab : UGUI_SymbolShowPrefabCtrl
    {
        public override void PlayWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            //如果是復活玉米，在動畫結束時把prefab刪掉
            if (_iSymbolId == 1)
            {
                UGUI_Sprite_Animation _anima = _PrefabTform.GetComponentInChildren<UGUI_Sprite_Animation>();
                // The callback clears itself first so it runs once, then hides the prefab at the
                // same wheel and sorted slot; other symbol IDs get no handling here.
                _anima.m_OnFinish = () =>
                {
                    _anima.m_OnFinish = null;
                    HideAnimaPrefab(_iWheelIndex, _iSortedIndex);
                };
            }
        }

        protected override void CreatOffClippingTform(UGUI_SymbolEx _SymbolEx, int _iWheelIndex, int _iSortedIndex)
        {
            Transform _TransformPrefab = CreatPrefab(m_EmptyUISpriteTform, m_OffClippingSymbolTform, _SymbolEx.transform.position, Vector3.one);
            
            {
                SpriteRenderer _SpriteRenderer = _TransformPrefab.GetComponent<SpriteRenderer>();
                
                if (_SpriteRenderer != null)
                {
                    // Adding the symbol's depth to its order keeps the copy layered the way the
                    // symbol was.
                    _SpriteRenderer.sortingOrder = _SymbolEx.GetOrder() + _SymbolEx.m_SymbolInfo.SymbolDepth;
                    _SpriteRenderer.sprite = _SymbolEx.GetSprite();
                    _SpriteRenderer.sortingLayerName = m_ClippingSortingLayer;
                    _SpriteRenderer.transform.position = _SymbolEx.transform.position;
                }
            }
            
            AfterCreateOffClippingTform(_SymbolEx.m_SymbolInfo.SymbolID, _TransformPrefab, _iWheelIndex, _iSortedIndex);       // 由子元件實作 ClippingProc
            m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex].m_SymbolEx.Hide();              // 原本的要蓋掉
            // Registered even when no SpriteRenderer was found, so later lookups find this copy
            // while the original stays hidden.
            m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex].m_OffClippingTform = _TransformPrefab;
        }

        public override void PlayEnterSGBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            SlotAudioManager.Instance.PlayOnce("scatter", null, true);
            base.PlayEnterSGBingoAnimaPrefab(_iSymbolId, _PrefabTform, _iWheelIndex, _iSortedIndex);
        }
    }
}
