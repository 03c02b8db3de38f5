/*
 * Switches the background between the main-game and special-game looks by fading two sets of
 * canvas groups against each other. It also switches both backgrounds' animators between an idle
 * state and a shiny state. Change records the target type and either sets the alphas at once or
 * tweens them over m_fTransTime; ActiveBGShiny works independently of it.
 */
using QUAVATO.GenericGameDataSet;
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 背景控制器
    /// </summary>
    public class G94_BackgrandCtrl : MonoBehaviour
    {
        [SerializeField] private CanvasGroup[] m_MGGroup;
        [SerializeField] private CanvasGroup[] m_FGGroup;
        [SerializeField] private Animator m_MGAnime;
        [SerializeField] private Animator m_FGAnime;
        [SerializeField] private float m_fTransTime = 0.5f;

        /// <summary>當前背景</summary>
        private GameType m_CurrentType;

        /// <summary>
        /// 換背景
        /// </summary>
        /// <param name="_type"> 要換的類型 </param>
        /// <param name="_rightNow"> 是否瞬間轉換 </param>
        public void Change(GameType _type, bool _rightNow = false)
        {
            // m_CurrentType starts at MainGame (value 0), so a first Change to MainGame returns
            // here without touching any alpha, and a repeat call with the same type never restarts
            // a fade.
            if (m_CurrentType == _type) { return; }

            m_CurrentType = _type;
            switch (_type)
            {
                case GameType.MainGame:
                    if (_rightNow == true)
                    {
                        for (int i = 0; i < m_FGGroup.Length; i++)
                        {
                            m_FGGroup[i].alpha = 0f;
                        }
                        for (int j = 0; j < m_MGGroup.Length; j++)
                        {
                            m_MGGroup[j].alpha = 1f;
                        }
                    }
                    else
                    {
                        // One 0-to-1 tween drives both sets: main groups take the value and
                        // special groups its complement, so each pair of alphas sums to 1
                        // throughout the fade.
                        DOVirtual.Float(0f, 1f, m_fTransTime, (value) =>
                            {
                                for (int i = 0; i < m_FGGroup.Length; i++)
                                {
                                    m_FGGroup[i].alpha = 1 - value;
                                }
                                for (int j = 0; j < m_MGGroup.Length; j++)
                                {
                                    m_MGGroup[j].alpha = value;
                                }
                            }
                        );
                    }
                    break;

                case GameType.SpecialGame:
                    if (_rightNow == true)
                    {
                        for (int i = 0; i < m_FGGroup.Length; i++)
                        {
                            m_FGGroup[i].alpha = 1f;
                        }
                        for (int j = 0; j < m_MGGroup.Length; j++)
                        {
                            m_MGGroup[j].alpha = 0f;
                        }
                    }
                    else
                    {
                        // Mirror of the main-game fade: special groups rise while main groups
                        // fall.
                        DOVirtual.Float(0f, 1f, m_fTransTime, (value) =>
                            {
                                for (int i = 0; i < m_FGGroup.Length; i++)
                                {
                                    m_FGGroup[i].alpha = value;
                                }
                                for (int j = 0; j < m_MGGroup.Length; j++)
                                {
                                    m_MGGroup[j].alpha = 1 - value;
                                }
                            }
                        );
                    }
                    break;
            }
        }
        /// <summary>
        /// 背景微動
        /// </summary>
        /// <param name="_active"></param>
        public void ActiveBGShiny(bool _active)
        {
            // 微動
            if (_active == true)
            {
                // Both animators need states named Shiny and Idle.
                m_MGAnime.Play("Shiny");
                m_FGAnime.Play("Shiny");
            }
            // 恢復正常
            else
            {
                m_MGAnime.Play("Idle");
                m_FGAnime.Play("Idle");
            }
        }

        // 遊戲種類
        public enum GameType
        {
            /// <summary>
            /// Listed with value 0, which is the default of m_CurrentType.
            /// </summary>
            MainGame = 0,
            SpecialGame = 1,
        }
    }
}
