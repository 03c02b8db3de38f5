/*
 * A pickable box in a bonus game: its owner gives it an id with SetId, subscribes to m_OnSelect
 * and enables clicks with OpenCollider, and a click plays "Select", shuts the collider and reports
 * the id. OpenCover then reveals a result code, where 1 to 4 show a fruit sprite and coin amount,
 * 5 fires "Boost" and 6 fires "AddTwoPick", and marks the box opened. Block greys the box out and
 * stops its lights, and Reset undoes Block, HideLabel and the opened flag so the box can be
 * reused.
 */
using UnityEngine;
using DG.Tweening;
using System;
namespace QUAVATO
{
    public class G70_BonusGameSelectBox : MonoBehaviour
    {
        #region /*----- 設定參數-----*/
        private int m_BoxId;
        private bool m_bIsOpened;
        #endregion
        #region /*-----取得遊戲節點-----*/
        [SerializeField]
        private UILabel m_CoinLabel;
        [SerializeField]
        private UILabel m_CoinLightLabel;
        [SerializeField]
        private UISprite m_FruitSprite;
        [SerializeField]
        private UISprite m_FruitLightSprite;
        [SerializeField]
        private Animator m_Animator;
        [SerializeField]
        private BoxCollider m_Collider;
        public UIWidgetDepthSorting m_UIWidgetDepthSorting;
        [SerializeField]
        private TweenColor[] m_SpriteTCAry;
        [SerializeField]
        private UISprite[] m_LightSpriteAry;
        [SerializeField]
        private UIMultiAtlasAnimation[] m_AtlasAnimaAry;
        #endregion
        public Action<int> m_OnSelect;
        public void SetId(int _iId)
        {
            m_BoxId = _iId;
        }
        /// <summary>
        /// Labels go back to opaque white, undoing the fade from HideLabel; the atlas animations
        /// and light sprites come back on after Block turned them off.
        /// </summary>
        public void Reset()
        {
            m_CoinLabel.color = new Color(1f, 1f, 1f, 1f);
            m_CoinLightLabel.color = new Color(1f, 1f, 1f, 1f);
            for (int i = 0; i < m_AtlasAnimaAry.Length; i++)
            {
                m_AtlasAnimaAry[i].enabled = true;
            }
            for (int i = 0; i < m_SpriteTCAry.Length; i++)
            {
                // Tweens are set to white and disabled so Block's grey does not linger and no
                // colour tween keeps running.
                m_SpriteTCAry[i].value = Color.white;
                m_SpriteTCAry[i].enabled = false;
            }
            for (int i = 0; i < m_LightSpriteAry.Length; i++)
            {
                m_LightSpriteAry[i].gameObject.SetActive(true);
                m_LightSpriteAry[i].enabled = true;
            }
            m_bIsOpened = false;
            // The box stays unclickable until OpenCollider.
            m_Collider.enabled = false;
            // Deactivating and reactivating the object resets the Animator to its default state,
            // and the loop then clears every trigger so one set before the reset, such as "Open",
            // cannot fire later.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            for (int i = 0,j= m_Animator.parameters.Length ; i < j; i++)
            {
                if (m_Animator.parameters[i].type == AnimatorControllerParameterType.Trigger)
                    m_Animator.ResetTrigger(m_Animator.parameters[i].name);
            }
        }
        /// <summary>
        /// Sprites whose objects are active in the hierarchy fade from white to 0.35 grey over 0.5
        /// s, inactive ones take the grey at once; light sprites and atlas animations stay off
        /// until Reset.
        /// </summary>
        public void Block()
        {
            m_Animator.SetTrigger("Block");
            for (int i = 0; i < m_SpriteTCAry.Length; i++)
            {
                if (m_SpriteTCAry[i].gameObject.activeInHierarchy)
                {
                    SlotBaseFunc.PlayTweenColor(m_SpriteTCAry[i], Color.white, new Color(0.35f, 0.35f, 0.35f), 0.5f);
                }
                else
                {
                    m_SpriteTCAry[i].value = new Color(0.35f, 0.35f, 0.35f);
                }
            }
            for (int i = 0; i < m_LightSpriteAry.Length; i++)
            {
                m_LightSpriteAry[i].gameObject.SetActive(false);
                m_LightSpriteAry[i].enabled = false;
            }
            for (int i = 0; i < m_AtlasAnimaAry.Length; i++)
            {
                m_AtlasAnimaAry[i].enabled = false;
            }
        }
        public bool CheckIsOpened()
        {
            return m_bIsOpened;
        }
        #region /*-----設定點擊-----*/
        public void OpenCollider()
        {
            m_Collider.enabled = true;
        }
        public void CloseCollider()
        {
            m_Collider.enabled = false;
        }
        /// <summary>
        /// The collider goes off right after selection so a second click on the same box cannot
        /// report again; with no subscriber the box still plays "Select".
        /// </summary>
        public void OnClick()
        {
            SetSelect();
            m_Collider.enabled = false;
            if (m_OnSelect != null)
            {
                m_OnSelect(m_BoxId);
            }
        }
        #endregion
        #region /*-----設定狀態-----*/
        public void SetSelect()
        {
            m_Animator.SetTrigger("Select");
        }
        /// <summary>
        /// The opened flag is set for any code; the three result triggers are cleared first so only
        /// the one for this code is pending, and codes outside 1 to 6 fire only "Open".
        /// </summary>
        public void OpenCover(int _iFruitType, double _dCoin)
        {
            m_bIsOpened = true;
            m_Animator.SetTrigger("Open");
            m_Animator.ResetTrigger("Frult");
            m_Animator.ResetTrigger("Boost");
            m_Animator.ResetTrigger("AddTwoPick");
            if (_iFruitType == 1 || _iFruitType == 2 || _iFruitType == 3 || _iFruitType == 4)
            {
                m_Animator.SetTrigger("Frult");
                // For example, code 3 puts "BG_Box_Fruit_03" on both fruit sprites, and the coin
                // amount goes on both labels through ScoreAbbr.
                String tSpriteName = "BG_Box_Fruit_0" + _iFruitType;
                if (_iFruitType == 1)
                {
                    m_FruitSprite.spriteName = tSpriteName;
                    m_FruitLightSprite.spriteName = tSpriteName;
                    m_CoinLabel.text = SlotBaseFunc.ScoreAbbr(_dCoin, 1);
                    m_CoinLightLabel.text = SlotBaseFunc.ScoreAbbr(_dCoin, 1);
                }
                else if (_iFruitType == 2)
                {
                    m_FruitSprite.spriteName = tSpriteName;
                    m_FruitLightSprite.spriteName = tSpriteName;
                    m_CoinLabel.text = SlotBaseFunc.ScoreAbbr(_dCoin, 1);
                    m_CoinLightLabel.text = SlotBaseFunc.ScoreAbbr(_dCoin, 1);
                }
                else if (_iFruitType == 3)
                {
                    m_FruitSprite.spriteName = tSpriteName;
                    m_FruitLightSprite.spriteName = tSpriteName;
                    m_CoinLabel.text = SlotBaseFunc.ScoreAbbr(_dCoin, 1);
                    m_CoinLightLabel.text = SlotBaseFunc.ScoreAbbr(_dCoin, 1);
                }
                else if (_iFruitType == 4)
                {
                    m_FruitSprite.spriteName = tSpriteName;
                    m_FruitLightSprite.spriteName = tSpriteName;
                    m_CoinLabel.text = SlotBaseFunc.ScoreAbbr(_dCoin, 1);
                    m_CoinLightLabel.text = SlotBaseFunc.ScoreAbbr(_dCoin, 1);
                }
            }
            else if (_iFruitType == 5)
            {
                m_Animator.SetTrigger("Boost");
            }
            else if (_iFruitType == 6)
            {
                m_Animator.SetTrigger("AddTwoPick");
            }
        }
        /// <summary>
        /// DOTween calls the callback on each update with a value running from 1 to 0 over 0.3 s,
        /// which becomes the alpha of both labels; Reset restores full alpha.
        /// </summary>
        public void HideLabel()
        {
            DOVirtual.Float(1f, 0f, 0.3f, (a) =>
            {
                m_CoinLabel.color = new Color(m_CoinLabel.color.r, m_CoinLabel.color.g, m_CoinLabel.color.b, a);
                m_CoinLightLabel.color = new Color(m_CoinLabel.color.r, m_CoinLabel.color.g, m_CoinLabel.color.b, a);
            });
        }
        #endregion
    }
}
