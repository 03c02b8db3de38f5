/*
 * Renders one board square from a SpaceInfo and plays its animator cues. SetUI first clears the
 * square through InitObject, then shows the coin, fragment or orb sprites or a loaded item, picks
 * the square and frame-glow sprites by type, applies the VIP lock, and restores feature depths.
 * The default feature depth is cached in Awake, so Awake must run before ResetFeatureLayer is
 * used. Animator triggers are ignored until a SetUI call with non-null info has succeeded. Draw
 * order is adjusted from outside through OffsetLayer, SetFeatureLayer and FeatureHide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Monopoly.MainGame
{
    public class Space : MonoBehaviour
    {
        // Space info
        private SpaceInfo m_SpaceInfo;
        /// <summary>
        /// Null until SetUI receives a non-null SpaceInfo; a later null call keeps the previous
        /// info.
        /// </summary>
        public SpaceInfo spaceInfo { get { return m_SpaceInfo; } }

        /// <summary>
        /// Awake reads element [0], so the array must not be empty. ResetFeatureLayer gives each
        /// element the cached depth plus its index, so [1] draws above [0].
        /// </summary>
        [Header("格子上的特殊物件道具 ([0]一般 [1]發光)")]
        public NGUISpriteChange[] m_FeatureObjSCAry;
        [Header("格子上的道具位置")]
        public Transform m_ItemTrans;

        [Header("格子")]
        public NGUISpriteChange m_SpaceSC;
        [Header("金格子")]
        public NGUISpriteChange m_GoldenSpaceSC;
        [Header("發光框")]
        public NGUISpriteChange m_FrameGlowSC;

        [Header("動畫")]
        public Animator m_Animator;

        [Header("VIP鎖")]
        public GameObject m_VIPLock;
        [Header("VIP鎖 - VIP顯示")]
        public NGUISpriteChange m_VIPIconSC;

        [Header("JP 特效")]
        public GameObject m_JPEffect;

        /// <summary>
        /// Set only by a successful SetUI; every Play*Effect method except PlayJPEffect returns
        /// early while it is false.
        /// </summary>
        private bool m_bIsInitial;
        /// <summary>
        /// Mirrors the last value passed to SetLandOnHint.
        /// </summary>
        private bool m_bIsLandOnShow;
        /// <summary>
        /// Set by ShowFeature: true for COIN, ITEM, ITEM_FRAGMENT and ORB, false for every other
        /// type.
        /// </summary>
        private bool m_bIsExistFeatureObj;
        /// <summary>
        /// Depth of feature sprite [0] as authored in the prefab; ResetFeatureLayer counts up from
        /// it.
        /// </summary>
        private int m_iFeatureDefaultLayer;

        // 道具
        private Items.ItemObjCtrl m_ItemObj;

        /// <summary> Temp, for testing UI Prefab. </summary>
        public void UITesting_Init(JSON _data)
        {
            // Parses the JSON into a new SpaceInfo and renders it through the same SetUI path as
            // live data.
            SpaceInfo _testSpaceInfo = new SpaceInfo();
            _testSpaceInfo.JsonToSpaceInfoParser(_data);
            SetUI(_testSpaceInfo);
        }

        #region "Initial"
        private void Awake()
        {
            // Reset the display
            InitObject();

            // These flags are cleared after InitObject, so the reset call does not depend on them.
            m_bIsInitial = false;
            m_bIsExistFeatureObj = false;
            m_bIsLandOnShow = false;

            m_JPEffect.SetActive(false);

            // Read here, before SetFeatureLayer or FeatureHide can change it. Element [0] must
            // carry a UISprite, or this line throws.
            m_iFeatureDefaultLayer = m_FeatureObjSCAry[0].GetComponent<UISprite>().depth;
        }

        public void SetUI(SpaceInfo _spaceInfo)
        {
            // The reset runs even when the info is null, so a null call leaves the square blank.
            InitObject();

            if (_spaceInfo != null)
            {
                m_SpaceInfo = _spaceInfo;

                // Order matters: ShowFeature sets the feature flag, ShowSpace swaps sprites,
                // SetVipLimit then overrides the square's colour, and ResetFeatureLayer undoes any
                // earlier FeatureHide.
                ShowFeature();
                ShowSpace();
                SetVipLimit();
                ResetFeatureLayer();

                m_bIsInitial = true;
            }
            else
                Debug.LogError("[Monopoly] Init Award UI : Space Info is null");
        }
        #endregion "Initial"

        #region Effect

        public void PlayLandOnAndCollectEffect()
        {
            // PlayLandOnEffect has no body, so the only visible result here is the Collect
            // trigger.
            if (m_Animator == null || !m_bIsInitial)
                return;

            // 格子發光提示
            PlayLandOnEffect();
            
            // 收集的動畫
            m_Animator.SetTrigger("Collect");
        }

        /// <summary> This function will be triggered by Landing on animation. </summary>
        public void PlayGoThroughEffect()
        {
            if (m_Animator == null || !m_bIsInitial)
                return;

            m_Animator.SetTrigger("Through");
        }

        /// <summary> This function will be triggered by Landing on animation. </summary>
        public void PlayTokenLeaveAndFeatureObjAppear()
        {
            // Plain squares skip this. The depths are restored first, so a feature lowered by
            // FeatureHide reappears above the square before the ItemAppear animation plays.
            if (m_Animator == null || !m_bIsInitial || !m_bIsExistFeatureObj)
                return;

            ResetFeatureLayer();
            m_Animator.SetTrigger("ItemAppear");
        }
        #endregion Effect


        #region Layer related
        /// <summary>
        /// Both square sprites move by the same amount, so their relative order is kept. For
        /// example, depths 5 and 6 with offset 10 become 15 and 16. Calls add up, and the feature
        /// and glow sprites are not shifted. Nothing changes if either UISprite is missing.
        /// </summary>
        public void OffsetLayer(int _offset)
        {
            UISprite _spaceSprite = m_SpaceSC.GetComponent<UISprite>();
            UISprite _goldenSpaceSprite = m_GoldenSpaceSC.GetComponent<UISprite>();

            if (_spaceSprite != null && _goldenSpaceSprite != null)
            {
                _spaceSprite.depth += _offset;
                _goldenSpaceSprite.depth += _offset;
            }
        }
        #endregion Layer related

        #region Feature
        /// <summary>
        /// Gives every feature sprite the same depth, so their relative order is lost until
        /// ResetFeatureLayer runs.
        /// </summary>
        public void SetFeatureLayer(int _layer)
        {
            // Set layer
            for (int _i = 0; _i < m_FeatureObjSCAry.Length; _i++)
            {
                UISprite _featureSprite = m_FeatureObjSCAry[_i].GetComponent<UISprite>();
                if (_featureSprite != null)
                    _featureSprite.depth = _layer;
            }
        }

        public void ResetFeatureLayer()
        {
            // Set layer
            for (int _i = 0; _i < m_FeatureObjSCAry.Length; _i++)
            {
                UISprite _featureSprite = m_FeatureObjSCAry[_i].GetComponent<UISprite>();
                if (_featureSprite != null)
                    _featureSprite.depth = m_iFeatureDefaultLayer + _i;
            }
        }

        /// <summary>
        /// Only lowers depth to 0; the feature objects stay active.
        /// </summary>
        public void FeatureHide()
        {
            SetFeatureLayer(0);
        }
        #endregion Feature

        #region Details
        /// <summary>Display the color of space</summary>
        private void ShowSpace()
        {
            // Both square sprites get the same enum ordinal, and the glow colour is chosen on its
            // own. GEM and TICKET match no case, so they keep the white sprites from InitObject
            // and whatever glow was set before.
            switch (m_SpaceInfo.type)
            {
                case SpaceInfo.DisplayType.NONE:
                case SpaceInfo.DisplayType.COIN:
                case SpaceInfo.DisplayType.ITEM:
                case SpaceInfo.DisplayType.ORB:
                    // The enum's ordinal is what ChangeSprite receives, so reordering SpaceSprite
                    // changes which sprite each type shows.
                    m_SpaceSC.ChangeSprite((int)SpaceSprite.WHITE);
                    m_GoldenSpaceSC.ChangeSprite((int)SpaceSprite.WHITE);

                    m_FrameGlowSC.ChangeSprite((int)FrameGlowSprite.PINK);
                    break;

                case SpaceInfo.DisplayType.START:
                    m_SpaceSC.ChangeSprite((int)SpaceSprite.START);
                    m_GoldenSpaceSC.ChangeSprite((int)SpaceSprite.START);

                    m_FrameGlowSC.ChangeSprite((int)FrameGlowSprite.PINK);
                    break;

                case SpaceInfo.DisplayType.MOVE_FORWARD:
                    m_SpaceSC.ChangeSprite((int)SpaceSprite.FORWARD);
                    m_GoldenSpaceSC.ChangeSprite((int)SpaceSprite.FORWARD);

                    m_FrameGlowSC.ChangeSprite((int)FrameGlowSprite.PINK);
                    break;

                case SpaceInfo.DisplayType.MOVE_BACKWARD:
                    m_SpaceSC.ChangeSprite((int)SpaceSprite.BACKWARD);
                    m_GoldenSpaceSC.ChangeSprite((int)SpaceSprite.BACKWARD);

                    m_FrameGlowSC.ChangeSprite((int)FrameGlowSprite.GREEN);
                    break;

                case SpaceInfo.DisplayType.ITEM_FRAGMENT:
                    m_SpaceSC.ChangeSprite((int)SpaceSprite.WHITE_FRAME);
                    m_GoldenSpaceSC.ChangeSprite((int)SpaceSprite.WHITE_FRAME);
                    m_FrameGlowSC.ChangeSprite((int)FrameGlowSprite.PINK);
                    break;

                case SpaceInfo.DisplayType.CHANCE:
                    m_SpaceSC.ChangeSprite((int)SpaceSprite.QUESTION);
                    m_GoldenSpaceSC.ChangeSprite((int)SpaceSprite.QUESTION);
                    m_FrameGlowSC.ChangeSprite((int)FrameGlowSprite.ORANGE);
                    break;

                case SpaceInfo.DisplayType.ROLL_AGAIN:
                    m_SpaceSC.ChangeSprite((int)SpaceSprite.ROLL_AGAIN);
                    m_GoldenSpaceSC.ChangeSprite((int)SpaceSprite.ROLL_AGAIN);
                    m_FrameGlowSC.ChangeSprite((int)FrameGlowSprite.PINK);
                    break;

                case SpaceInfo.DisplayType.JACKPOT:
                    m_SpaceSC.ChangeSprite((int)SpaceSprite.JACKPOT);
                    m_GoldenSpaceSC.ChangeSprite((int)SpaceSprite.JACKPOT);

                    m_FrameGlowSC.ChangeSprite((int)FrameGlowSprite.PINK);
                    break;
            }
        }

        void SetVipLimit()
        {
            // Example: vipLimit 3 with player level 1 locks the square, shows icon index 2, and
            // greys the square. A limit of 0 with level 0 does not lock it.
            if (UserData.Instance.m_iVIPLv < m_SpaceInfo.vipLimit)
            {
                m_VIPLock.SetActive(true);
                m_VIPIconSC.ChangeSprite(m_SpaceInfo.vipLimit - 1);
                // Only the base square is tinted; the golden sprite keeps its own colour.
                m_SpaceSC.GetComponent<UISprite>().color = Color.grey;
            }
            else
            {
                m_VIPLock.SetActive(false);
                m_SpaceSC.GetComponent<UISprite>().color = Color.white;
            }
        }

        // ----------------------- land on hint ------------------------
        private void SetLandOnHint(bool _isActive)
        {
            UISprite _bg = m_GoldenSpaceSC.GetComponent<UISprite>();
            // The golden sprite stays active; when inactive it is only faded to alpha 0.01.
            _bg.color = _isActive == true ? Color.white : new Color(1, 1, 1, 0.01f);
            m_bIsLandOnShow = _isActive;
        }

        private void PlayLandOnEffect()
        {

        }

        /// <summary>
        /// COIN, fragment and ORB squares reuse the same feature sprites with a different sprite
        /// index. ITEM squares instead use a separately loaded item object.
        /// </summary>
        void ShowFeature()
        {
            switch (m_SpaceInfo.type)
            {
                case SpaceInfo.DisplayType.COIN:
                    for (int _i = 0; _i < m_FeatureObjSCAry.Length; _i++)
                    {
                        m_FeatureObjSCAry[_i].gameObject.SetActive(true);
                        m_FeatureObjSCAry[_i].ChangeSprite((int)FeatureSprite.COIN);
                    }
                    m_bIsExistFeatureObj = true;
                    break;

                case SpaceInfo.DisplayType.ITEM:
                    // --Do item loading
                    if (m_ItemObj == null)
                    {
                        // item load
                        GameObject itemObj = BundleCtrl.Instance.GetResObject("Item") as GameObject;
                        if (itemObj != null)
                        {
                            m_ItemObj = Instantiate(itemObj, m_ItemTrans).GetComponent<Items.ItemObjCtrl>();
                            if (m_ItemObj != null)
                            {
                                // InitObject deactivates the item on every SetUI; this creation
                                // path and the reuse path below turn it back on.
                                m_ItemObj.gameObject.SetActive(true);
                                // Clears any transform the prefab carried so the item sits exactly
                                // at m_ItemTrans.
                                m_ItemObj.transform.localScale = Vector3.one;
                                m_ItemObj.transform.localPosition = Vector3.zero;
                                m_ItemObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                                m_ItemObj.SetItem(m_SpaceInfo.itemInfo.m_StaticData, m_SpaceInfo.itemInfo.m_DynamicData, Items.ItemObjCtrl.ClickEvent.DoNothing, false, null, true);
                            }
                        }
                    }
                    else
                    {
                        m_ItemObj.gameObject.SetActive(true);
                        m_ItemObj.SetItem(m_SpaceInfo.itemInfo.m_StaticData, m_SpaceInfo.itemInfo.m_DynamicData, Items.ItemObjCtrl.ClickEvent.DoNothing, false, null, true);
                    }
                    // Set even if loading or GetComponent failed and no item is shown.
                    m_bIsExistFeatureObj = true;
                    break;

                case SpaceInfo.DisplayType.ITEM_FRAGMENT:
                    for (int _i = 0; _i < m_FeatureObjSCAry.Length; _i++)
                    {
                        m_FeatureObjSCAry[_i].gameObject.SetActive(true);
                        m_FeatureObjSCAry[_i].ChangeSprite((int)FeatureSprite.FRAGMENT);
                    }
                    m_bIsExistFeatureObj = true;
                    break;

                case SpaceInfo.DisplayType.ORB:
                    for (int _i = 0; _i < m_FeatureObjSCAry.Length; _i++)
                    {
                        m_FeatureObjSCAry[_i].gameObject.SetActive(true);
                        m_FeatureObjSCAry[_i].ChangeSprite((int)FeatureSprite.ORB);
                    }
                    m_bIsExistFeatureObj = true;
                    break;

                default:
                    m_bIsExistFeatureObj = false;
                    break;
            }
        }

        /// <summary> 
        /// Handling the jp effect appear timing
        /// </summary>
        public void PlayJPEffect()
        {
            // Each call starts its own close timer. For example, calls at 0 s and 2 s both leave
            // the effect switched off at 3 s.
            m_JPEffect.SetActive(true);
            StartCoroutine(CloseJPEffect());
        }

        private IEnumerator CloseJPEffect()
        {
            yield return new WaitForSeconds(3f);

            m_JPEffect.SetActive(false);
        }
        #endregion Details

        // 格子的外觀
        private enum SpaceSprite
        {
            START,
            WHITE,
            WHITE_FRAME,
            QUESTION,
            FORWARD,
            BACKWARD,
            ROLL_AGAIN,
            JACKPOT,
        }
        /// <summary>
        /// Ordinals are passed to m_FrameGlowSC.ChangeSprite.
        /// </summary>
        private enum FrameGlowSprite
        {
            PINK,
            ORANGE,
            GREEN
        }
        // 格子的道具
        private enum FeatureSprite
        {
            FRAGMENT = 0,
            COIN,
            ORB
        }

        #region Reset display
        /// <summary>
        /// Clears features, the item and the square sprites only; the frame glow, VIP lock and
        /// square colour are left for SetUI's later steps.
        /// </summary>
        private void InitObject()
        {
            for (int _i = 0; _i < m_FeatureObjSCAry.Length; _i++)
                m_FeatureObjSCAry[_i].gameObject.SetActive(false);

            if (m_ItemObj != null)
                m_ItemObj.gameObject.SetActive(false);

            m_SpaceSC.ChangeSprite((int)SpaceSprite.WHITE);
            m_GoldenSpaceSC.ChangeSprite((int)SpaceSprite.WHITE);
            // Fades the golden layer almost fully out.
            SetLandOnHint(false);
        }
        #endregion Reset display
    }
}
