/*
 * Drives one side board of a bonus game: Init fills per-level free-spin and coin labels from JSON,
 * the Show methods toggle the light, jackpot light, collect area and fruit tags, and the level
 * methods move an Animator between award levels. InitlevelBoard resets the arrowheads, rainbow
 * lights, prewin tweens, prewin particles and panel clips, and ShowAwardLevelText,
 * ShowArrowheadAnima and ShowFruitPrewinParticle switch those parts back on, so the reset comes
 * first. Fruit codes 1 to 4 select the same four collect objects in ShowFruitTag and
 * GetCollectFruitIconPos. m_iCurrentAwardLevel is shared by SetlevelBoard and InitlevelBoard to
 * decide when a level change plays a sound.
 */
using UnityEngine;
using DG.Tweening;
using System;
namespace QUAVATO
{
    public class G70_BonusGameRightBoard : MonoBehaviour
    {
        #region /*-----取得遊戲節點-----*/
        [SerializeField]
        private Animator m_LightAnimator;

        [SerializeField]
        private Animator m_FruitCollectAreaDebugAnimator;

        [SerializeField]
        private TweenAlpha m_TitleTA;
        [SerializeField]
        private TweenAlpha m_LightPanelTA;
        [SerializeField]
        private TweenAlpha[] m_StarTA;

        [SerializeField]
        private GameObject m_CollectFruitParentGobj;
        [SerializeField]
        private GameObject m_CollectWatermelonAnimaGobj;
        [SerializeField]
        private GameObject m_CollectOrangeAnimaGobj;
        [SerializeField]
        private GameObject m_CollectLemonAnimaGobj;
        [SerializeField]
        private GameObject m_CollectCherryAnimaGobj;

        [SerializeField]
        private GameObject[] m_FriutTagPrewinParticle;

        [SerializeField]
        private UILabel[] m_PlayTimesLabel;

        [SerializeField]
        private Animator m_JPLightAnimator;
        [SerializeField]
        private TweenAlpha m_JPLightPanelTA;
        [SerializeField]
        private TweenAlpha[] m_JPStarTA;

        [SerializeField]
        private GameObject m_TimesBoardGobj;

        [SerializeField]
        private Animator m_LevelBoardAnimator;
        [SerializeField]
        private GameObject m_RainbowLightU;
        [SerializeField]
        private GameObject m_RainbowLightD;
        [SerializeField]
        private UISprite m_ArrowheadRSprite;
        [SerializeField]
        private UIMultiAtlasAnimation m_ArrowheadRAtlasAnima;
        [SerializeField]
        private UISprite m_ArrowheadLSprite;
        [SerializeField]
        private UIMultiAtlasAnimation m_ArrowheadLAtlasAnima;
        [SerializeField]
        private Animator m_ArrowheadAnimator;
        [SerializeField]
        private TweenAlpha[] m_AwardLevelPrewinTAAry;
        [SerializeField]
        private UIPanel[] m_LevelBoardPanel;
        [SerializeField]
        private AwardLevelLabelGroup[] m_AwardLevelLabelGroup;
        /// <summary>
        /// One entry per award level, matched by index to the JSON fields read in Init;
        /// Serializable so the Inspector can fill it.
        /// </summary>
        [Serializable]
        private class AwardLevelLabelGroup
        {
            public UILabel m_AddFreeSpinTimeLabel;
            public UILabel m_PrewinAddFreeSpinTimeLabel;
            public UILabel m_BlockAddFreeSpinTimeLabel;
            public UILabel m_GetCoinLabel;
            public UILabel m_PrewinGetCoinLabel;
            public UILabel m_BlockGetCoinLabel;
        }
        #endregion

        #region /*-----紀錄參數-----*/
        /// <summary>
        /// Last level passed to SetlevelBoard or InitlevelBoard; it is only compared to tell
        /// whether a new SetlevelBoard call changes the level.
        /// </summary>
        private int m_iCurrentAwardLevel;
        #endregion

        #region /*-----初始化-----*/
        /// <summary>
        /// Expects one field per award level under keys "0", "1", ... read in index order, each
        /// holding the free-spin count under "0" and the coin amount under "1"; three fields fill
        /// groups 0 to 2, so m_AwardLevelLabelGroup needs at least as many entries as there are
        /// fields.
        /// </summary>
        public void Init(JSON _DataJson)
        {
            for (int i = 0; i < _DataJson.fields.Count; i++)
            {
                JSON tAwardLevelJD = _DataJson.ToJSON(i.ToString());
                int tFreeSpinTimes = tAwardLevelJD.ToInt("0");
                // A zero count leaves the three free-spin labels with their existing text, and if
                // any of the three is unassigned none of them is written.
                if(tFreeSpinTimes != 0)
                {
                    if (m_AwardLevelLabelGroup[i].m_AddFreeSpinTimeLabel != null && m_AwardLevelLabelGroup[i].m_PrewinAddFreeSpinTimeLabel != null && m_AwardLevelLabelGroup[i].m_BlockAddFreeSpinTimeLabel != null)
                    {
                        m_AwardLevelLabelGroup[i].m_AddFreeSpinTimeLabel.text = tFreeSpinTimes.ToString();
                        m_AwardLevelLabelGroup[i].m_PrewinAddFreeSpinTimeLabel.text = tFreeSpinTimes.ToString();
                        m_AwardLevelLabelGroup[i].m_BlockAddFreeSpinTimeLabel.text = tFreeSpinTimes.ToString();
                    }
                }
                double tGetCoin = tAwardLevelJD.ToDouble("1");
                // The main coin label keeps its existing text when the amount is zero or the label
                // is unassigned.
                if (m_AwardLevelLabelGroup[i].m_GetCoinLabel != null && tGetCoin != 0)
                {
                    m_AwardLevelLabelGroup[i].m_GetCoinLabel.text = "+" + SlotBaseFunc.ScoreAbbr(tGetCoin,1);
                }
                // The prewin and block coin labels are written for every level, zero included, so
                // each group needs both assigned.
                m_AwardLevelLabelGroup[i].m_PrewinGetCoinLabel.text = "+" + SlotBaseFunc.ScoreAbbr(tGetCoin, 1);
                m_AwardLevelLabelGroup[i].m_BlockGetCoinLabel.text = "+" + SlotBaseFunc.ScoreAbbr(tGetCoin, 1);
            }
        }
        #endregion

        #region /*-----設定顯示/隱藏-----*/
        /// <summary>
        /// Only the Animator component is switched; the GameObject stays active, so hiding stops
        /// the animation on its current pose.
        /// </summary>
        public void ShowFruitCollectAreaDebugAnimator(bool _bIsShow)
        {
            m_FruitCollectAreaDebugAnimator.enabled = _bIsShow;
        }
        public void ShowAwardBoardLevel(bool _bIsShow)
        {
            m_LevelBoardAnimator.gameObject.SetActive(_bIsShow);
        }
        /// <summary>
        /// On show, Rebind returns the Animator to its default pose before Play restarts "Light" on
        /// layer 0 from normalized time 0, the panel fades in through PlayTweenAlpha and the stars
        /// snap to full alpha; on hide the stars snap to zero alpha and the panel is deactivated
        /// without a fade.
        /// </summary>
        public void ShowLightAnima(bool _bIsShow)
        {
            if (_bIsShow)
            {
                m_LightAnimator.enabled = true;
                m_LightAnimator.Rebind();
                m_LightAnimator.Play("Light", 0, 0f);
                m_LightPanelTA.gameObject.SetActive(true);
                SlotBaseFunc.PlayTweenAlpha(m_LightPanelTA, 0.01f, 1f, 0.5f);
                for (int i = 0; i < m_StarTA.Length; i++)
                {
                    m_StarTA[i].value = 1f;
                }
            }
            else
            {
                m_LightAnimator.enabled = false;
                m_LightPanelTA.gameObject.SetActive(false);
                for (int i = 0; i < m_StarTA.Length; i++)
                {
                    m_StarTA[i].value = 0f;
                }
            }
            
        }
        /// <summary>
        /// Same steps as ShowLightAnima with the "BG_JACKPOT" state and the jackpot stars, except
        /// that hiding also sets the title alpha to zero.
        /// </summary>
        public void ShowJPLightAnimator(bool _bIsShow)
        {
            if (_bIsShow)
            {
                m_JPLightAnimator.enabled = true;
                m_JPLightAnimator.Rebind();
                m_JPLightAnimator.Play("BG_JACKPOT", 0, 0f);
                m_JPLightPanelTA.gameObject.SetActive(true);
                SlotBaseFunc.PlayTweenAlpha(m_JPLightPanelTA, 0.01f, 1f, 0.5f);
                for (int i = 0; i < m_JPStarTA.Length; i++)
                {
                    m_JPStarTA[i].value = 1f;
                }
            }
            else
            {
                m_JPLightAnimator.enabled = false;
                m_JPLightPanelTA.gameObject.SetActive(false);
                m_TitleTA.value = 0f;
                for (int i = 0; i < m_JPStarTA.Length; i++)
                {
                    m_JPStarTA[i].value = 0f;
                }
            }

        }
        public void ShowCollectFruitGobj(bool _bIsShow)
        {
            m_CollectFruitParentGobj.SetActive(_bIsShow);
        }
        /// <summary>
        /// Codes outside 1 to 4 change nothing, and tags turned on earlier stay on, so several can
        /// show together until HideAllFruitTag.
        /// </summary>
        public void ShowFruitTag(int _iFruitType)
        {
            if (_iFruitType == 1)
            {
                m_CollectWatermelonAnimaGobj.SetActive(true);
            }
            if (_iFruitType == 2)
            {
                m_CollectOrangeAnimaGobj.SetActive(true);
            }
            if (_iFruitType == 3)
            {
                m_CollectLemonAnimaGobj.SetActive(true);
            }
            if (_iFruitType == 4)
            {
                m_CollectCherryAnimaGobj.SetActive(true);
            }
        }
        public void HideAllFruitTag()
        {
            m_CollectWatermelonAnimaGobj.SetActive(false);
            m_CollectCherryAnimaGobj.SetActive(false);
            m_CollectLemonAnimaGobj.SetActive(false);
            m_CollectOrangeAnimaGobj.SetActive(false);
        }

        #endregion

        #region /*-----設定板子-----*/
        /// <summary>
        /// Example: with a stored level of 1, a call with 2 plays the sound and sets "Level" to 2;
        /// calling with 2 again is silent but writes "Level" again.
        /// </summary>
        public void SetlevelBoard(int _iLevel)
        {
            if (m_iCurrentAwardLevel != _iLevel)
            {
                m_iCurrentAwardLevel = _iLevel;
                SlotAudioManager.Instance.PlayOnce("sg1_boost", null, true);
            }

            // Values outside 0 to 4 still update the stored level and play the sound but leave the
            // Animator parameter alone.
            if (_iLevel >= 0 && _iLevel <= 4)
            {
                m_LevelBoardAnimator.SetInteger("Level", _iLevel);
            }
        }
        /// <summary>
        /// Stores the level without a sound, so a following SetlevelBoard with the same level stays
        /// silent.
        /// </summary>
        public void InitlevelBoard(int _iLevel)
        {
            m_iCurrentAwardLevel = _iLevel;
            // The arrowhead frame animations stop and both sprites return to "BG_arrowhead__00" at
            // x = 106 and -106, keeping y and z; ShowArrowheadAnima restarts the animations.
            m_ArrowheadRAtlasAnima.enabled = false;
            m_ArrowheadLAtlasAnima.enabled = false;
            m_ArrowheadRSprite.spriteName = "BG_arrowhead__00";
            m_ArrowheadLSprite.spriteName = "BG_arrowhead__00";
            m_ArrowheadRSprite.transform.localPosition = new Vector3(106, m_ArrowheadRSprite.transform.localPosition.y, m_ArrowheadRSprite.transform.localPosition.z);
            m_ArrowheadLSprite.transform.localPosition = new Vector3(-106, m_ArrowheadLSprite.transform.localPosition.y, m_ArrowheadLSprite.transform.localPosition.z);
            m_ArrowheadAnimator.enabled = false;
            m_RainbowLightU.SetActive(false);
            m_RainbowLightD.SetActive(false);
            // Prewin tweens are stopped at 0.3 alpha; ShowFruitPrewinParticle enables them again.
            if (m_AwardLevelPrewinTAAry != null)
            {
                for (int i = 0; i < m_AwardLevelPrewinTAAry.Length; i++)
                {
                    m_AwardLevelPrewinTAAry[i].enabled = false;
                    m_AwardLevelPrewinTAAry[i].value = 0.3f;
                }
            }
            for (int i = 0; i < m_FriutTagPrewinParticle.Length; i++)
            {
                m_FriutTagPrewinParticle[i].SetActive(false);
            }
            // The Animator is off while each panel's clip region gets a third component of 1 with
            // x, y and w kept, then it is re-enabled and rebound so it starts again from its
            // default state.
            m_LevelBoardAnimator.enabled = false;
            for (int i = 0; i < m_LevelBoardPanel.Length; i++)
            {
                m_LevelBoardPanel[i].baseClipRegion = new Vector4(m_LevelBoardPanel[i].baseClipRegion.x, m_LevelBoardPanel[i].baseClipRegion.y, 1f, m_LevelBoardPanel[i].baseClipRegion.w);
            }

            m_LevelBoardAnimator.enabled = true;
            m_LevelBoardAnimator.Rebind();
            // ShowText is cleared and Level set to 0 before the cross-fade; level 2, for example,
            // fades over 0.1 s into "BG_BoardArrowUp2_HideText", so a state with that name is
            // needed for every level passed in.
            m_LevelBoardAnimator.SetBool("ShowText", false);
            m_LevelBoardAnimator.SetInteger("Level", 0);
            m_LevelBoardAnimator.CrossFade("BG_BoardArrowUp" + _iLevel + "_HideText", 0.1f);
        }
        #endregion

        #region /*-----取得狀態-----*/
        /// <summary>
        /// Returns the world position of the matching collect object; an unknown code such as 0 or
        /// 5 returns Vector3.zero.
        /// </summary>
        public Vector3 GetCollectFruitIconPos(int _iFruitType)
        {
            Vector3 tIconPos = Vector3.zero;
            if (_iFruitType == 1)
            {
                tIconPos = m_CollectWatermelonAnimaGobj.transform.position;
            }
            if (_iFruitType == 2)
            {
                tIconPos = m_CollectOrangeAnimaGobj.transform.position;
            }
            if (_iFruitType == 3)
            {
                tIconPos = m_CollectLemonAnimaGobj.transform.position;
            }
            if (_iFruitType == 4)
            {
                tIconPos = m_CollectCherryAnimaGobj.transform.position;
            }
            return tIconPos;
        }
        public Vector3 GetTimesBoardPos()
        {
            return m_TimesBoardGobj.transform.position;
        }
        #endregion

        #region /*-----設定狀態-----*/
        public void SetPlayTimes(int _iPlayTimes)
        {
            for (int i = 0; i < m_PlayTimesLabel.Length; i++)
            {
                m_PlayTimesLabel[i].text = _iPlayTimes.ToString();
            }
        }
        /// <summary>
        /// Undoes the ShowText false and the hidden rainbow lights set by InitlevelBoard.
        /// </summary>
        public void ShowAwardLevelText()
        {
            m_LevelBoardAnimator.SetBool("ShowText", true);
            m_RainbowLightU.SetActive(true);
            m_RainbowLightD.SetActive(true);
        }
        public void ShowArrowheadAnima()
        {
            m_ArrowheadRAtlasAnima.enabled = true;
            m_ArrowheadLAtlasAnima.enabled = true;
            m_ArrowheadAnimator.enabled = true;
        }
        /// <summary>
        /// Turns on every prewin tween but only the particle at the given index, which must be
        /// within m_FriutTagPrewinParticle; particles turned on earlier stay on until
        /// InitlevelBoard.
        /// </summary>
        public void ShowFruitPrewinParticle(int _iShowPrewinIndex)
        {
            if (m_AwardLevelPrewinTAAry != null)
            {
                for (int i = 0; i < m_AwardLevelPrewinTAAry.Length; i++)
                {
                    m_AwardLevelPrewinTAAry[i].enabled = true;
                }
            }
            m_FriutTagPrewinParticle[_iShowPrewinIndex].SetActive(true);
        }
        #endregion
    }
}
