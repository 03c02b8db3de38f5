/*
 * Drives one tournament entrance tile built with NGUI: its background tint, label colours, overlay
 * objects, red-dot count and the BoxCollider that lets it receive clicks. The tile starts dark and
 * unclickable, with no overlay. SetUnderMaintenance and SetComingSoon switch it between that
 * locked look with an overlay and an open, highlighted, clickable look. Clicking an open tile
 * loads the configured target scene.
 */
using UnityEngine;

namespace TournamentCenter
{

       public class TournamentEntranceItem : MonoBehaviour
        {
                /* Object Reference */
                [Header("【Object Reference】")]
                public GameObject m_UnderMaintenanceGO;
                public GameObject m_ComingSoonGO;
                /// <summary>
                /// Null slots are skipped when the labels are recoloured.
                /// </summary>
                public UILabel[] m_LabelAry = new UILabel[0];
                public RedDotNotification m_RedDotNotification;
                public GameObject m_ShinyEffectGO;
                [Space(5)]
                public UISprite m_Background;

                /* Parameter Setting */
                [Header("【Parameter Setting】")]
                public SceneState m_TargetEnterScene;

                /* Private Variable */
                private BoxCollider m_BoxCollider;

                #region Unity Interface

                void Awake()
                {

                        m_BoxCollider = GetComponent<BoxCollider>();
                        m_BoxCollider.enabled = false;
                }

                void Start()
                {
                        // Start resets the tile to the locked look without an overlay, so any
                        // setter called before Start has run is overwritten.
                        m_Background.color = new Color(0.25f,0.25f,0.25f);
                        m_BoxCollider.enabled = false;
                        m_UnderMaintenanceGO.SetActive(false);
                        m_ShinyEffectGO.SetActive(false);
                        m_ComingSoonGO.SetActive(false);
                        SetNotification(0);
                }

                #endregion Unity Interface

                /// <summary>
                /// True greys the background and labels, disables clicks, shows the maintenance
                /// overlay, hides the shine and clears the red dot. False whitens the background,
                /// enables clicks, hides the overlay and shows the shine. It leaves label colours
                /// and the coming-soon overlay as they are.
                /// </summary>
                public void SetUnderMaintenance(bool _isActive)
                {
                    if (_isActive)
                    {
                        m_Background.color = new Color(0.25f, 0.25f, 0.25f);
                        for (int i = 0; i < m_LabelAry.Length; i++)
                        {
                            if(m_LabelAry[i] != null)
                            {
                                m_LabelAry[i].color = new Color(0.58f, 0.58f, 0.58f);
                            }
                        }
                        m_BoxCollider.enabled = false;
                        m_UnderMaintenanceGO.SetActive(true);
                        m_ShinyEffectGO.SetActive(false);

                        SetNotification(0);

                        return;
                    }
                    else
                    {
                        m_Background.color = new Color(1f, 1f, 1f);

                        m_BoxCollider.enabled = true;
                        m_UnderMaintenanceGO.SetActive(false);
                        m_ShinyEffectGO.SetActive(true);

                        return;
                    }
                }

                public void SetComingSoon(bool _isActive)
                {
                        if (_isActive)
                        {
                                m_Background.color = new Color(0.25f,0.25f,0.25f);
                                for (int i = 0; i < m_LabelAry.Length; i++)
                                {
                                        if (m_LabelAry[i] != null)
                                        {
                                                // Labels become fully transparent, hiding their text
                                                // behind the coming-soon overlay.
                                                m_LabelAry[i].color = new Color(0, 0 ,0 , 0);
                                        }
                                }
                                m_BoxCollider.enabled = false;
                                m_ComingSoonGO.SetActive(true);
                                m_ShinyEffectGO.SetActive(false);

                                SetNotification(0);

                                return;
                        }
                        else
                        {
                                for (int i = 0; i < m_LabelAry.Length; i++)
                                {
                                        if (m_LabelAry[i] != null)
                                        {
                                                // Restores opaque white labels, which also undoes
                                                // the grey set by SetUnderMaintenance(true).
                                                m_LabelAry[i].color = new Color(1f, 1f, 1f ,1f);
                                        }
                                }
                                m_Background.color = new Color(1f,1f,1f);
                                m_BoxCollider.enabled = true;
                                m_ComingSoonGO.SetActive(false);
                                m_ShinyEffectGO.SetActive(true);

                                return;
                        }
                }

                public void SetNotification(int _iNotifyCount)
                {
                        // Zero is passed to clear the dot in the locked states and at Start.
                        m_RedDotNotification.SetCount(_iNotifyCount);
                }

                #region API

                /// <summary>
                /// 點擊進入Button
                /// </summary>
                public void ClickButtonAndEnterScene()
                {
                        // Passes SceneState.Loading and the Inspector-set m_TargetEnterScene to
                        // LoadSceneManager. Clicks reach this method only while the collider is
                        // enabled.
                        LoadSceneManager.Instance.LoadScene(SceneState.Loading, m_TargetEnterScene, true);
                }

                #endregion API
        }
}
