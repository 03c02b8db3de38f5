/*
 * Customizes the base symbol show controller. An off-clipping copy is a static image of the
 * symbol's sprite: the real symbol is hidden while the copy shows, and ShowSymbolOrOffClipping
 * restores whichever of the two exists. Bingo prefabs for wilds get sorting orders, and little
 * multiplier prefabs get their symbol ID. Init builds the per-wheel info table, creates a template
 * image off screen on first use, creates off-clipping copies for the symbols being shown,
 * pre-creates prefabs so their textures load, then signals completion.
 */
using System;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// 113要使用的UGUI_SymbolShowPrefabCtrl
    /// </summary>
    public class G113_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {
        /// <summary>
        /// Instantiated once in Init as the template that each static copy is cloned from.
        /// </summary>
        [SerializeField] private GameObject m_OffclippingObj = null;

        public override void PlayEnterSGBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            base.PlayEnterSGBingoAnimaPrefab(_iSymbolId, _PrefabTform, _iWheelIndex, _iSortedIndex);
            // The scatter sound plays after the base enter animation has been started.
            SlotAudioManager.Instance.PlayOnce("scatter");
        }

        // 針對113設置為額外製作一份靜態圖，當symbol要放大時隱藏symbol，顯示該靜態圖
        protected override void CreatOffClippingTform(UGUI_SymbolEx _SymbolEx, int _iWheelIndex, int _iSortedIndex)
        {
            Transform _CreatTform = CreatPrefab(m_EmptyUISpriteTform, m_OffClippingSymbolTform,
                _SymbolEx.transform.position, Vector3.one);
            Image _CreatTformImage = _CreatTform.GetComponent<Image>();
            if (_CreatTformImage != null)
            {
                // Sibling index is the symbol's order plus its depth, so the copy layers like the
                // original.
                _CreatTformImage.transform.SetSiblingIndex(_SymbolEx.GetOrder() + _SymbolEx.m_SymbolInfo.SymbolDepth);
                _CreatTformImage.sprite = _SymbolEx.GetSprite();
                _CreatTformImage.SetNativeSize();
                // Position is reapplied after sizing so the copy sits exactly over the symbol.
                _CreatTformImage.transform.position = _SymbolEx.transform.position;
            }

            AfterCreateOffClippingTform(_SymbolEx.m_SymbolInfo.SymbolID, _CreatTform, _iWheelIndex, _iSortedIndex);

            // 隱藏當前資料中的symbol
            m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex].m_SymbolEx.Hide();
            // 儲存本次創建的prefab用于destroy
            m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex].m_OffClippingTform = _CreatTform;
        }

        // 針對113設置為額外製作一份靜態圖，當symbol要放大時隱藏symbol，顯示該靜態圖
        public void ShowSymbolOrOffClipping(int _iWheelIndex, int _iSortedIndex)
        {
            SymbolShowInfo _Info = m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex];
            // The static copy takes priority; if neither a copy nor a symbol exists, nothing
            // happens.
            if (_Info.m_OffClippingTform != null)
            {
                _Info.m_OffClippingTform.gameObject.SetActive(true);
            }
            else if (_Info.m_SymbolEx != null)
            {
                _Info.m_SymbolEx.Show();
            }
        }

        public override void PlayBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            // Wild and 2x wild prefabs get sorting from wheel and row; IDs that match neither
            // branch are left as they are.
            if (_iSymbolId == (int)SYMBOL_ID.WILD || _iSymbolId == (int)SYMBOL_ID.WILD_2X)
            {
                G113_WildAnimationCtrl _ctrl = _PrefabTform.GetComponent<G113_WildAnimationCtrl>();
                _ctrl.SetSorting(_iWheelIndex, _iSortedIndex);
            }
            else if (_iSymbolId >= (int)SYMBOL_ID.LITTLE1X && _iSymbolId <= (int)SYMBOL_ID.LITTLE100X)
            {
                _PrefabTform.GetComponent<LittleSymbolShowCtrl>().ChangeSymbol(_iSymbolId);
            }
        }

        //當所有資料都刷新完成後會被呼叫，初始化Symbol顯示相關
        public override void Init(EventArgs _Args)
        { 
            m_SymbolShowInfoAry = new SymbolShowInfo[m_WheelBlockControllerEx.WheelAry.Length][];
            for (int i = 0; i < m_SymbolShowInfoAry.Length; i++)
            {
                // One info entry for each symbol slot of each wheel, sized by that wheel's
                // SymbolAmount.
                m_SymbolShowInfoAry[i] = new SymbolShowInfo[m_WheelBlockControllerEx.WheelAry[i].SymbolAmount];
                for (int j = 0; j < m_SymbolShowInfoAry[i].Length; j++)
                {
                    m_SymbolShowInfoAry[i][j] = new SymbolShowInfo();
                }
            }

            // A far-off x position keeps the template and pre-created prefabs out of view.
            Vector3 _OutOfScreenPos = Vector3.right * 1000000;

            // Created only on the first Init; later calls reuse it.
            if (m_EmptyUISpriteTform == null)
            {
                m_EmptyUISpriteTform = Instantiate(m_OffclippingObj, m_OffClippingSymbolTform).transform;
                m_EmptyUISpriteTform.position = _OutOfScreenPos;
                m_EmptyUISpriteTform.localScale = Vector3.one;
                m_EmptyUISpriteTform.name = "OffClippingPrefab";
                m_EmptyUISpriteTform.gameObject.layer = m_OffClippingSymbolTform.gameObject.layer;
            }

            CreateAllShowingSymbolsOffclipping();

            //預建立讓Prefab貼圖載入
            for (int i = 0; i < m_SymbolShowSettingList.Count; i++)
            {
                // Creates m_iInitCreatPrefabCount copies of each stop and bingo prefab that is
                // set.
                for (int j = 0; j < m_SymbolShowSettingList[i].m_iInitCreatPrefabCount; j++)
                {
                    //stopPrefab
                    if (m_SymbolShowSettingList[i].m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null)
                    {
                        CreatPrefab(m_SymbolShowSettingList[i].m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabTform,
                            _OutOfScreenPos, Vector3.one);
                    }
                    //BingoPrefab
                    if (m_SymbolShowSettingList[i].m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null)
                    {
                        CreatPrefab(m_SymbolShowSettingList[i].m_BingoAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabTform,
                            _OutOfScreenPos, Vector3.one);
                    }
                }
            }


            // Reached only after the table, copies and prefabs are all in place.
            InitialFinish();
        }
    }
}
