/*
 * Controls one pickable item in the select game. The Animator and Button drive how it looks and
 * whether it can be clicked, and the Set*Result methods fill its win and no-win faces according to
 * Type. A click plays "Select" and reports the item's Type and ID through Event_ClickItem, and
 * OnResultCollect reports the same pair through Event_CollectItem. ResetItem disables the button,
 * so EnableButton has to follow before the item can be picked again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    //==================================================
    // Class:  G83_SG_SelectItemCtrl
    // Date:   2020/03/11
    // Describe: G83 SelectGame的物件
    //==================================================
    public class G83_SG_SelectItemCtrl : MonoBehaviour
    {
        // 連結的Animator設定
        public Animator m_Animator;
        // 連結的Event_ClickItem
        public Action<G83_SG_SelectPartCtrl.StageType, int> Event_ClickItem;
        // 連結的Event_CollectItem
        public Action<G83_SG_SelectPartCtrl.StageType, int> Event_CollectItem;

        #region ItemInfo
        // 類別, Eg. Multiplier ,FREE_SPINS
        [SerializeField]
        G83_SG_SelectPartCtrl.StageType Type = G83_SG_SelectPartCtrl.StageType.NONE;
        // 選取的ID
        [HeaderAttribute("ItemInfo")]
        [SerializeField]
        int ID;
        // 物件選取上的Button
        [SerializeField]
        Button m_Button;
        #endregion

        #region Result Handler
        // 結果文字(No Win)
        [HeaderAttribute("Result Handler")]
        [SerializeField]
        Text m_NoWinText;
        // 文字底部區塊(No Win)
        [SerializeField]
        Text m_NoWinTextBlock;
        // 圖片底部區塊(No Win)
        [SerializeField]
        Image m_NoWinImage;
        // 一次拿兩個顯示物(No Win)
        [SerializeField]
        GameObject m_NoWinOnePick;
        // 結果文字(Win)
        [SerializeField]
        Text m_WinText;
        /// <summary>
        /// Carries the same string as m_WinText.
        /// </summary>
        [SerializeField]
        Text m_WinTextLight;
        // 圖片底部區塊(Win)
        [SerializeField]
        Image m_WinImage;
        // 示意圖的Sprite&ID
        [SerializeField]
        Sprite[] m_SymbolSprite;
        /// <summary>
        /// Parallel to m_SymbolSprite: the index of a matching ID selects the sprite.
        /// </summary>
        [SerializeField]
        int[] m_SymbolID;
        #endregion

        #region Interface Function
        /// <summary>
        /// 重置面板
        /// </summary>
        public void ResetItem()
        {
            // 依序重置主體及沒中的畫面
            m_Animator.Play("DarkIdle",0);
            // Layer 1 holds the no-win overlay and is reset separately from the body on layer 0.
            m_Animator.Play("No+1Pick",1);

            // The button stays disabled until EnableButton is called.
            m_Button.interactable = false;
        }

        /// <summary>
        /// 啟動Button
        /// </summary>
        public void EnableButton()
        {
            m_Button.interactable = true;
        }

        /// <summary>
        /// 關閉Button
        /// </summary>
        public void DisableButton()
        {
            m_Button.interactable = false;
        }

        /// <summary>
        /// 設定有中獎的內容
        /// </summary>
        public void SetWinResult(int _result)
        {
            // Free spins show "+5" for 5, and the multiplier shows the bare number without the
            // board's "x". Extra wild looks up the sprite, and an unknown ID keeps the previous
            // sprite.
            switch (Type)
            {
                case G83_SG_SelectPartCtrl.StageType.FREE_SPINS:
                    {
                        m_WinText.text = "+" + _result.ToString();
                        m_WinTextLight.text = "+" + _result.ToString();
                        break;
                    }
                case G83_SG_SelectPartCtrl.StageType.EXTRA_WILD:
                    {
                        for (int i = 0; i < m_SymbolID.Length; i++)
                        {
                            if(_result == m_SymbolID[i])
                            {
                                m_WinImage.sprite = m_SymbolSprite[i];
                                break;
                            }
                        }
                        break;
                    }
                case G83_SG_SelectPartCtrl.StageType.MULTIPLIER:
                    {
                        m_WinText.text = _result.ToString();
                        m_WinTextLight.text = _result.ToString();
                        break;
                    }
            }
        }

        /// <summary>
        /// 設定無中獎的內容
        /// </summary>
        public void SetNoWinResult(int _result , bool _haveOnePick)
        {
            // 有另外兩個結果的話顯示額外的提示
            if (_haveOnePick)
            {
                // The extra-pick hint is toggled before the type content is set.
                m_NoWinOnePick.SetActive(true);

            }else
            {
                m_NoWinOnePick.SetActive(false);
            }

            // Same formats as SetWinResult, written to both the no-win text and its block text.
            switch (Type)
            {
                case G83_SG_SelectPartCtrl.StageType.FREE_SPINS:
                    {
                        m_NoWinText.text = "+" + _result.ToString();
                        m_NoWinTextBlock.text = "+" + _result.ToString();
                        break;
                    }
                case G83_SG_SelectPartCtrl.StageType.EXTRA_WILD:
                    {
                        for (int i = 0; i < m_SymbolID.Length; i++)
                        {
                            if(_result == m_SymbolID[i])
                            {
                                m_NoWinImage.sprite = m_SymbolSprite[i];
                                break;
                            }
                        }
                        break;
                    }
                case G83_SG_SelectPartCtrl.StageType.MULTIPLIER:
                    {
                        m_NoWinText.text = _result.ToString();
                        m_NoWinTextBlock.text = _result.ToString();
                        break;
                    }
            }
        }

        /// <summary>
        /// 物件按下事件
        /// </summary>
        public void OnItemClicked()
        {
            // 呼叫Animator
            m_Animator.Play("Select", 0);

            // 呼叫連結的Callback
            if (Event_ClickItem != null)
                Event_ClickItem(Type, ID);
        }

        /// <summary>
        /// 結果領部事件
        /// </summary>
        public void OnResultCollect()
        {
            // 呼叫連結的Callback
            if (Event_CollectItem != null)
                Event_CollectItem(Type, ID);
        }
        #endregion
    }
}
