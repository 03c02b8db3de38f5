/*
 * Controls one reward capsule in a gacha result. InitSet shows the item, plays a closed pose and
 * picks one of four effect types from the win level and the reward count. Open plays the opening
 * animation. Skip snaps the position tween to its end and plays the looping opened state. Callers
 * set the tween targets, then call PlayTween.
 */
using UnityEngine;
using Items;

namespace Cachapon
{
    public class FH_CachaponRewardItemCtrl : MonoBehaviour
    {
        // + Variable + Structure ++++++++++++++++++++++++++++++++

        #region+Enum
        public enum EffectType
        {
            NORMAL,
            SPECIAL,
            NORMAL_MULTIPLE,
            SPECIAL_MULTIPLE, 
        }

        #endregion

        #region+Public Variable

        /// <summary>
        /// Set to true only by Skip in this class. After that, PlayTween does nothing.
        /// </summary>
        [HideInInspector]public bool m_bTweenFinished = false;

        /// <summary>
        /// Set only by Skip. Open checks this flag but does not set it, so Open can replay the
        /// opening.
        /// </summary>
        [HideInInspector] public bool m_bOpenFinished = false;

        [HideInInspector]   public EffectType m_EffectType = EffectType.NORMAL;
        #endregion

        #region+Seialize Field

        [SerializeField] private Animator m_ItemAni;

        [SerializeField] private TweenPosition m_TweenPos;

        [SerializeField] private TweenScale m_TweenScale;

        [SerializeField] private ItemObjCtrl m_RewardItem;

        [SerializeField] private FH_CachaponAniEvent m_AniEvent;
        #endregion

        #region +Private Variable
        /// <summary>
        /// Win levels at or above this value use the special animations.
        /// </summary>
        private int m_iSpecialLevel = 10;
        #endregion

        /// <summary>
        /// The sound callback is added with +=, so each call to InitSet adds another subscriber.
        /// OnDestroy clears them all.
        /// </summary>
        public void InitSet(JSON _ItemJs, int _iRewardNum, System.Action<SoundIndex> _PlaySound)
        {
            m_AniEvent.m_SoundPlay += _PlaySound;

            ItemInfo sRewardInfo = new ItemInfo(_ItemJs.ToString("named"), new ItemInfoDynamic(_ItemJs));

            if (sRewardInfo.m_sItemName == "Coin" || sRewardInfo.m_sItemName == "Gem" || sRewardInfo.m_sItemName == "Ticket") //由於Item表沒有Currency的對應ID，所以先寫死
            {
                ItemObjCtrl.SpecialItemType eSpecialItemType = (ItemObjCtrl.SpecialItemType)System.Enum.Parse(typeof(ItemObjCtrl.SpecialItemType), sRewardInfo.m_sItemName);
                m_RewardItem.SetSpecialItem(eSpecialItemType, sRewardInfo.m_DynamicData.Amount);
            }
            else
            {
                m_RewardItem.SetItem(sRewardInfo.m_StaticData, sRewardInfo.m_DynamicData,ItemObjCtrl.ClickEvent.DoNothing);
            }



            // For example, win_level 12 plays "Special_Close" and 9 plays "Normal_Close", both
            // from the first frame.
            if (_ItemJs.ToInt("win_level") >= m_iSpecialLevel)
            {
                m_ItemAni.Play("Special_Close", -1, 0f);
            }
            else
            {
                m_ItemAni.Play("Normal_Close", -1, 0f);
            }


            //設置動畫類型
            SetEffectType(_ItemJs.ToInt("win_level"), _iRewardNum);
        }



        public void Open()
        {
            if (!m_bOpenFinished)
            {
                PlayEffect(false);
            }
        }

        public void Skip()
        {
            // Only the position tween's duration is zeroed. The scale tween keeps its own
            // duration.
            m_TweenPos.duration = 0;
            PlayTween();
            // The flag is set after PlayTween, so this call still runs the tween and later
            // PlayTween calls are ignored.
            m_bTweenFinished = true;

            if (!m_bOpenFinished)
            {
                PlayEffect(true);
                m_bOpenFinished = true;
            }
        }

        public void SetToPosition(Vector3 _To)
        {
            m_TweenPos.to = _To;
        }

        public void SetToScale(Vector3 _To)
        {
            m_TweenScale.to = _To;
        }

        public void PlayTween()
        {
            if (!m_bTweenFinished)
            {
                m_TweenPos.ResetToBeginning();
                m_TweenScale.ResetToBeginning();
                m_TweenPos.enabled = true;
                m_TweenScale.enabled = true;
            }
        }

        /// <summary>
        /// Level decides normal or special, and a count above 1 picks the multiple variant. For
        /// example, level 10 with 10 rewards gives SPECIAL_MULTIPLE, and level 3 with 1 reward
        /// gives NORMAL.
        /// </summary>
        private void SetEffectType(int _WinLevel, int _iRewardNum)
        {
            if (_WinLevel >= m_iSpecialLevel)
            {
                if (_iRewardNum > 1)
                {
                    m_EffectType = EffectType.SPECIAL_MULTIPLE;
                }
                else
                {
                    m_EffectType = EffectType.SPECIAL;
                }
            }
            else
            {
                if (_iRewardNum > 1)
                {
                    m_EffectType = EffectType.NORMAL_MULTIPLE;
                }
                else
                {
                    m_EffectType = EffectType.NORMAL;
                }
            }
        }

        /// <summary>
        /// Plays the open clip, or its loop when skipping, on the default layer. The two normal
        /// types also play "Normal_Effect" on layer 1; the special types play nothing on that
        /// layer.
        /// </summary>
        private void PlayEffect(bool _bSkip)
        {
            switch (m_EffectType)
            {
                case EffectType.NORMAL:
                    if (_bSkip)
                    {
                        m_ItemAni.Play("Normal_OpenLoop", -1, 0f);
                    }
                    else
                    {
                        m_ItemAni.Play("Normal_Open", -1, 0f);
                    }
                    m_ItemAni.Play("Normal_Effect", 1, 0f);
                    break;

                case EffectType.NORMAL_MULTIPLE:
                    if (_bSkip)
                    {
                        m_ItemAni.Play("Normal_OpenLoop_10", -1, 0f);
                    }
                    else
                    {
                        m_ItemAni.Play("Normal_Open_10", -1, 0f);
                    }
                    m_ItemAni.Play("Normal_Effect", 1, 0f);
                    break;

                case EffectType.SPECIAL:
                    if (_bSkip)
                    {
                        m_ItemAni.Play("Special_OpenLoop", -1, 0f);
                    }
                    else
                    {
                        m_ItemAni.Play("Special_Open", -1, 0f);
                    }
                    break;

                case EffectType.SPECIAL_MULTIPLE:
                    if (_bSkip)
                    {
                        m_ItemAni.Play("Special_OpenLoop_10", -1, 0f);
                    }
                    else
                    {
                        m_ItemAni.Play("Special_Open_10", -1, 0f);
                    }
                    break;
            }
        }

        private void OnDestroy()
        {
            // Assigning null drops every subscriber on the shared event component, not only the
            // ones InitSet added.
            m_AniEvent.m_SoundPlay = null;
        }
    }
}
