/*
 * Customises symbol win display for the jackpot mini-game symbols, IDs 15 to 18. A bingo animation
 * is spawned at the symbol's position, recorded for its wheel and slot, scheduled for hiding, and
 * then played. For the listed IDs, PlayBingoAnimaPrefab switches the prefab's LittleSymbolShowCtrl
 * to that symbol, and other IDs play nothing here. Shiny effects spawn at prefab scale, fade out
 * over 0.3 seconds, and are returned to the spawn pool.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    public class G107_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {
        /// <summary>
        /// JP小關卡 id 陣列合集
        /// </summary>
        private int[] m_iLittleSymbolIDAry = new int[] { 15, 16, 17, 18};

        #region Implementation

        /// <summary>
        /// 小關卡不做縮放。
        /// </summary>
        protected override void CreateBingoAnim(SymbolShowSetting _SymbolShowSetting, UGUI_SymbolEx _SymbolEx, int _iWheelIndex, int _iSymbolIndex, bool _bIsShowSGBingo)
        {

            // Unlisted symbols pass Vector3.one; the listed IDs pass the prefab asset's own
            // localScale to CreatPrefab.
            Vector3 _vScale = Vector3.one;

            for (int i = 0; i < m_iLittleSymbolIDAry.Length; i++)
            {
                if (_SymbolEx.m_SymbolInfo.SymbolID == m_iLittleSymbolIDAry[i])
                {
                    _vScale = _SymbolShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform.localScale;
                    break;
                }
            }
            
            Transform _PrefabTform = CreatPrefab(_SymbolShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabTform, _SymbolEx.transform.position, _vScale);
            // Recorded so later code can find this slot's animation; the array must cover these
            // wheel and symbol indices.
            m_SymbolShowInfoAry[_iWheelIndex][_iSymbolIndex].m_BingoAnimaPrefabTform = _PrefabTform;

            // The hide coroutine is started before the animation plays and runs alongside it.
            StartCoroutine(WaitToHideSymbol(_PrefabTform, _iWheelIndex, _iSymbolIndex));

            // The flag picks the base class's entry animation instead of the override below.
            if (_bIsShowSGBingo)
            {
                PlayEnterSGBingoAnimaPrefab(_SymbolEx.m_SymbolInfo.SymbolID, _PrefabTform, _iWheelIndex, _iSymbolIndex);
            }
            else {
                PlayBingoAnimaPrefab(_SymbolEx.m_SymbolInfo.SymbolID, _PrefabTform, _iWheelIndex, _iSymbolIndex);
                
            }
        }

        /// <summary>
        /// 增加替換時亮光隨符號縮放
        /// </summary>
        /// <param name="_SymbolShowSetting"></param>
        /// <param name="_SymbolEx"></param>
        /// <param name="_iWheelIndex"></param>
        /// <param name="_iSymbolIndex"></param>
        protected override void CreateShinyPrefabs(SymbolShowSetting _SymbolShowSetting, UGUI_SymbolEx _SymbolEx, int _iWheelIndex, int _iSymbolIndex)
        {

            Vector3 _vScale = Vector3.one;
            _vScale = _SymbolShowSetting.m_SymbolShinyPrefabTform.localScale;

            Transform _ShinyPrefabTform = CreatPrefab(_SymbolShowSetting.m_SymbolShinyPrefabTform, m_SymbolShinyTform, _SymbolEx.transform.position, _vScale);
            // SpriteRenderer is checked first, so if both components exist, only the sprite fades.
            var _sprite = _ShinyPrefabTform.GetComponent<SpriteRenderer>();
            var _image = _ShinyPrefabTform.GetComponent<Image>();

            if (_sprite != null)
            {
                // Alpha runs from 0.8 to 0 over 0.3 s; the IsSpawned check skips despawning an
                // instance the pool has already taken back.
                DOVirtual.Float(0.8f, 0, 0.3f, (a) =>
                {
                    _sprite.color = new Color(_sprite.color.r, _sprite.color.g, _sprite.color.b, a);

                }).OnComplete(() =>
                {
                    if (m_SymbolShowSpawnPool.IsSpawned(_ShinyPrefabTform))
                    {
                        m_SymbolShowSpawnPool.Despawn(_ShinyPrefabTform);
                    }
                });
            }
            else if (_image != null)
            {
                // Resizes the image to its sprite's native size before fading it.
                _image.SetNativeSize();

                DOVirtual.Float(0.8f, 0, 0.3f, (a) =>
                {
                    _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, a);
                }).OnComplete(() =>
                {
                    if (m_SymbolShowSpawnPool.IsSpawned(_ShinyPrefabTform))
                    {
                        m_SymbolShowSpawnPool.Despawn(_ShinyPrefabTform);
                    }
                });
            }
            else
            {
                // With neither component there is nothing to fade, so the instance goes straight
                // back to the pool.
                if (m_SymbolShowSpawnPool.IsSpawned(_ShinyPrefabTform))
                {
                    m_SymbolShowSpawnPool.Despawn(_ShinyPrefabTform);
                }
            }
        }

        public override void PlayBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            // For a listed ID, the prefab must carry a LittleSymbolShowCtrl; no other ID does
            // anything here.
            for (int i = 0; i < m_iLittleSymbolIDAry.Length; i++)
            {
                if (m_iLittleSymbolIDAry[i] == _iSymbolId) {
                    _PrefabTform.GetComponent<LittleSymbolShowCtrl>().ChangeSymbol(_iSymbolId);
                }
            }
        }
        #endregion
    }
}
