/*
 * Runs one board cell of the select game: it shows a result as text (free spins, multiplier) or as
 * one or two symbol images (extra wild), and it moves a meteor particle along Bezier curves to
 * carry results in and out. MeteorFly flies the meteor along a cubic curve from a picked item's
 * start point into the cell, then shows the result and raises Event_Explosion with the stage type.
 * MeteorFlyToWheelBoard flies along a quadratic curve from the cell to a wheel board or the bottom
 * spin button, so it must follow MeteorFly or a Recovery call, which fill the content it reads.
 * m_Type picks the branch in every public method, and ResetContent hides the content and clears
 * the one-more-pick flag between rounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    //==================================================
    // Class:  G83_SG_SelectBoardContentCtrl
    // Date:   2020/03/12
    // Describe: G83 SelectGame的方塊內容
    //==================================================
    public class G83_SG_SelectBoardContentCtrl : MonoBehaviour
    {
        // 連接的Animator設定
        public Animator m_Animator;
        // 連接的隕石粒子特效
        [SerializeField]
        GameObject m_MeteorParticle;
        // 連接的停止結果粒子特效
        [SerializeField]
        GameObject m_StarExplosionParticle;
        // 連接的Event_Explosion
        public Action<G83_SG_SelectPartCtrl.StageType> Event_Explosion;

        #region Setting Parameter
        // 類別，依照不同類別會有不同的表現
        [SerializeField]
        G83_SG_SelectPartCtrl.StageType m_Type = G83_SG_SelectPartCtrl.StageType.NONE;
        // 流星飛行時間
        [SerializeField]
        float m_fMeteorFlyTime = 0.5f;
        // 結果粒子特效的初始縮放時間
        [SerializeField]
        float m_fZoomInTime = 0.5f;
        // 結果粒子特效的縮放後還原時間
        [SerializeField]
        float m_fZoomOutTime = 0.3f;
        // 結果粒子特效的縮放還原開始位置
        [SerializeField]
        float m_fZoomOutStart = 0.4f;
        // 結果粒子特效的Image類型內容物
        [SerializeField]
        float m_fImageZoomMax = 0.49f;
        // 結果粒子特效的WheelBoardImage類型內容物
        [SerializeField]
        float m_fWheelBoardImageZoomMax = 0.41f;
        #endregion

        // 以下為粒子特效到結果飛行的Bezer途經點
        [SerializeField]
        Transform[] m_MeteorStartPoint;     // 流星派發的的起點
        /// <summary>
        /// Middle control points of the cubic curve in MeteorFly; the curve runs from an item start
        /// point to the chosen content element, not to these points.
        /// </summary>
        [SerializeField]
        Transform m_ResultBezPoint_1;       // 到結果飛行的Bezer途中點1
        [SerializeField]
        Transform m_ResultBezPoint_2;       // 到結果飛行的Bezer途中點2

        // 以下為結果飛到輪盤看板的Bezer途徑點
        [SerializeField]
        Transform m_EndBezPoint;
        //-----------------------------
        [SerializeField]
        Text m_ContentText;                 // 方格裡的數字結果(Multiplier, FreeSpin)
        [SerializeField]
        Image m_ContentImage_OnlyOne;       // 方格裡的符號結果(ExtraWild)
        /// <summary>
        /// Pair of symbol slots. Slot 0 is filled on a more-pick flight, and slot 1 is filled on
        /// the next flight while slot 0 is already active.
        /// </summary>
        [SerializeField]
        Image[] m_ContentImage_Two;
        //-------------------
        [SerializeField]
        Text m_WheelBoardText;
        /// <summary>
        /// The wheel board single image; its world position is also the end of the image flight,
        /// even when the pair is shown.
        /// </summary>
        [SerializeField]
        Image m_WheelBoardImage_OnlyOne;
        /// <summary>
        /// Index-matched with m_ContentImage_Two; MeteorFlyWheelBoard_image copies cell sprite i
        /// into wheel board image i.
        /// </summary>
        [SerializeField]
        Image[] m_WheelBoardImage_Two;
        //-----------------------------
        // 示意圖的拾取Sprite&ID
        [SerializeField]
        Sprite[] m_SymbolSprite;
        /// <summary>
        /// Parallel to m_SymbolSprite: the index of a matching ID selects the sprite, so
        /// m_SymbolSprite needs at least as many entries.
        /// </summary>
        [SerializeField]
        int[] m_SymbolID;

        // 一次拿兩個結果的flag
        bool m_bOneMorePick;

        #region Recovery API
        /// <summary>
        /// 回復文字結果
        /// </summary>
        public void RecoveryText(int _result)
        {
            // Only free-spin and multiplier cells hold text; a multiplier of 3 is shown as "x3".
            // Any other type logs an error and leaves the text as it was.
            switch (m_Type)
            {
                case G83_SG_SelectPartCtrl.StageType.FREE_SPINS:
                    {
                        m_ContentText.text = _result.ToString();
                        break;
                    }
                case G83_SG_SelectPartCtrl.StageType.MULTIPLIER:
                    {
                        m_ContentText.text = "x" + _result.ToString();
                        break;
                    }
                default:
                    {
                        Debug.LogError("public void RecoveryText(int _result) Be not a correct type!");
                        return;
                    }
            }

            // TextTweenScale can leave the text at zero or mid-tween scale, so full scale is set
            // before showing it.
            m_ContentText.transform.localScale = Vector3.one;
            m_ContentText.gameObject.SetActive(true);
        }

        /// <summary>
        /// 回復圖片結果
        /// </summary>
        public void RecoveryImage(int[] _result)
        {
            // Image recovery is valid only for extra-wild cells.
            if (m_Type != G83_SG_SelectPartCtrl.StageType.EXTRA_WILD)
            {
                Debug.LogError("public void RecoveryImage(List<int> _result) Be not a correct type!"); 
                return;
            }

            // A single ID goes to the single image. The loop keeps scanning after a match, so if
            // an ID appears twice in m_SymbolID, the last match wins.
            if(_result.Length == 1)
            {
                for (int i = 0; i < m_SymbolID.Length; i++)
                {
                    if(m_SymbolID[i] == _result[0])
                    {
                        m_ContentImage_OnlyOne.sprite = m_SymbolSprite[i];
                        m_ContentImage_OnlyOne.SetNativeSize();
                        m_ContentImage_OnlyOne.transform.localScale = new Vector3(m_fImageZoomMax, m_fImageZoomMax, m_fImageZoomMax);
                        m_ContentImage_OnlyOne.gameObject.SetActive(true);
                    }
                }

            }
            else if(_result.Length == 2)
            {
                // Two IDs fill the pair slot by slot, and -1 marks an empty slot that ends
                // processing. For example, [5, -1] shows only slot 0, while [-1, 5] shows nothing.
                for (int j = 0; j < _result.Length; j++)
                {
                    if (_result[j] == -1)
                        return;

                    for (int i = 0; i < m_SymbolID.Length; i++)
                    {
                        if (m_SymbolID[i] == _result[j])
                        {
                            m_ContentImage_Two[j].sprite = m_SymbolSprite[i];
                            m_ContentImage_Two[j].SetNativeSize();
                            m_ContentImage_Two[j].transform.localScale = new Vector3(m_fImageZoomMax, m_fImageZoomMax, m_fImageZoomMax);
                            m_ContentImage_Two[j].gameObject.SetActive(true);
                        }
                    }
                }
            }
            else
            {
                // Any other length, such as 0 or 3, only logs an error.
                Debug.LogError("public void RecoveryImage(List<int> _result) _result isn't correct count!");
                return;
            }
        }
        #endregion

        /// <summary>
        /// 重制面板內容
        /// </summary>
        public void ResetContent()
        {
            // 重設MorePick Flag
            m_bOneMorePick = false;

            // Each reference is checked before use, so a cell with only some content elements
            // still resets.
            if (m_ContentText != null)
                m_ContentText.gameObject.SetActive(false);

            if (m_ContentImage_OnlyOne != null)
                m_ContentImage_OnlyOne.gameObject.SetActive(false);

            if(m_ContentImage_Two != null)
            {
                // Hiding both slots sends the next non-more-pick extra-wild flight back to the
                // single image.
                for (int i = 0; i < m_ContentImage_Two.Length; i++)
                {
                    m_ContentImage_Two[i].gameObject.SetActive(false);
                }
            }
        }

        #region Meteor Fly Function
        /// <summary>
        /// 開啟流星飛行
        /// </summary>
        public void MeteorFly(int _itemIndex, int _result,bool _morePick)
        {
            // 設定飛行結束點的位置
            m_bOneMorePick = _morePick;
            // Landing point by type. Text types land on the text. Extra wild lands on slot 0 for a
            // more-pick, on slot 1 if slot 0 is already shown, and on the single image otherwise.
            // NONE keeps the zero vector.
            Vector3 _endVec = new Vector3();
            switch (m_Type)
            {
                case G83_SG_SelectPartCtrl.StageType.FREE_SPINS:
                    {
                        _endVec = m_ContentText.transform.localPosition;
                        break;
                    }
                case G83_SG_SelectPartCtrl.StageType.EXTRA_WILD:
                    {
                        if (_morePick)
                        {
                            _endVec = m_ContentImage_Two[0].transform.localPosition;
                        }else
                        {
                            if(m_ContentImage_Two[0].gameObject.activeSelf)
                            {
                                _endVec = m_ContentImage_Two[1].transform.localPosition;
                            }else
                            {
                                _endVec = m_ContentImage_OnlyOne.transform.localPosition;
                            }
                        }
                        break;
                    }
                case G83_SG_SelectPartCtrl.StageType.MULTIPLIER:
                    {
                        _endVec = m_ContentText.transform.localPosition;
                        break;
                    }
                default:
                    break;
            }

            // 關閉並重新開啟, 啟動流星粒子把他設定於派發的位置上
            m_MeteorParticle.SetActive(false);
            // _itemIndex selects the start point of the picked item and must lie within
            // m_MeteorStartPoint.
            m_MeteorParticle.transform.localPosition = m_MeteorStartPoint[_itemIndex].localPosition;
            m_MeteorParticle.SetActive(true);

            // 音效
            SlotAudioManager.Instance.PlayOnce("sg_meteor_fly");

            // 開始流星飛行
            DOVirtual.Float(0, 1, m_fMeteorFlyTime, (float value) =>
            {
                // The value runs from 0 to 1 over m_fMeteorFlyTime (0.5s by default). Local
                // positions are used throughout, and the start point is read again on each update.
                m_MeteorParticle.transform.localPosition = SlotBaseFunc.CubeBezier(value
                                                                                    , m_MeteorStartPoint[_itemIndex].localPosition
                                                                                    , m_ResultBezPoint_1.localPosition
                                                                                    , m_ResultBezPoint_2.localPosition
                                                                                    , _endVec);
            }).OnComplete(()=> 
            {
                // 啟動結果粒子特效
                m_StarExplosionParticle.transform.localPosition = _endVec;
                // Toggling the effect off and then on re-triggers it even if it is still active.
                // ShowResult then reveals the value only when the meteor arrives.
                m_StarExplosionParticle.SetActive(false);
                m_StarExplosionParticle.SetActive(true);

                // 呼叫放大結果
                ShowResult(_result);

                // 呼叫Callback(給外層拆解飛行)
                if (Event_Explosion != null)
                    Event_Explosion(m_Type);
            });
        }

        /// <summary>
        /// 結果飛到輪盤上
        /// </summary>
        public void MeteorFlyToWheelBoard()
        {
            // Each known type plays its own sound and flight; NONE does nothing.
            switch (m_Type)
            {
                case G83_SG_SelectPartCtrl.StageType.EXTRA_WILD:
                    {
                        // 音效
                        SlotAudioManager.Instance.PlayOnce("sg_fly_wild");
                        MeteorFlyWheelBoard_image();
                        break;
                    }
                case G83_SG_SelectPartCtrl.StageType.FREE_SPINS:
                    {
                        // 音效
                        SlotAudioManager.Instance.PlayOnce("sg_fly_spin");
                        // Free spins fly to the stored bottom spin button position. On arrival,
                        // the cell's number becomes the free-game bar's starting count, passed
                        // with 0 as the first argument.
                        MeteorFlyWheelBoard_Text(SlotGameDataEx.s_BottomSpinBtnPosV3, () =>
                        {
                            // Parsing works because free-spin text is a bare number; multiplier
                            // text such as "x3" would throw FormatException here.
                            int refrenceScore = System.Convert.ToInt32(m_ContentText.text);

                            // 啟用免費轉數介面
                            if (SlotGDK.Instance.Event_ActiveFreeGameBar != null)
                                SlotGDK.Instance.Event_ActiveFreeGameBar(true);

                            // 設定免費轉數初始
                            if (SlotGDK.Instance.Event_SetFreeGameBarSpinTimes != null)
                                SlotGDK.Instance.Event_SetFreeGameBarSpinTimes(0, refrenceScore);
                        });
                        break;
                    }
                case G83_SG_SelectPartCtrl.StageType.MULTIPLIER:
                    {
                        // 音效
                        SlotAudioManager.Instance.PlayOnce("sg_fly_multi");

                        // The multiplier flies to the wheel board text. On arrival, the text is
                        // copied with its "x" and grows from 0 to 0.8 over 0.5s. The
                        // select-to-spin transition is scheduled 0.3s later, so it starts while
                        // that growth is still running.
                        MeteorFlyWheelBoard_Text(m_WheelBoardText.transform.position , () =>
                        {
                            m_WheelBoardText.text = m_ContentText.text;
                            m_WheelBoardText.transform.localScale = Vector3.zero;
                            m_WheelBoardText.gameObject.SetActive(true);
                            DOVirtual.Float(0, 0.8f, 0.5f, (float value) =>
                            {
                                m_WheelBoardText.transform.localScale = new Vector3(value, value, value);
                            });

                            DOVirtual.DelayedCall(0.3f, G83_TransitionCtrl.Instance.FadeSelectToSpin);
                        });
                        break;
                    }
            }
        }

        /// <summary>
        /// 飛往WheelBoard(image)
        /// </summary>
        private void MeteorFlyWheelBoard_image()
        {
            // World positions are used here, unlike the local positions in MeteorFly. The flight
            // starts at the single image even when the pair is shown.
            Vector3 _bazStart = m_ContentImage_OnlyOne.transform.position;
            Vector3 _bazMid = m_EndBezPoint.position;
            Vector3 _bazEnd = m_WheelBoardImage_OnlyOne.transform.position;

            // All wheel board images are hidden first, so the chosen ones can grow from zero when
            // the meteor arrives.
            m_WheelBoardImage_OnlyOne.gameObject.SetActive(false);
            m_WheelBoardImage_Two[0].gameObject.SetActive(false);
            m_WheelBoardImage_Two[1].gameObject.SetActive(false);

            // Fade入新看板
            G83_TransitionCtrl.Instance.FadeInBoard(m_Type);

            m_MeteorParticle.SetActive(false);
            m_MeteorParticle.transform.position = _bazStart;
            m_MeteorParticle.SetActive(true);

            // The lists pair by index: the single image maps to the wheel board single image, or
            // both slots map to the wheel board pair. The active state of the single image decides
            // which pairing is used.
            List<Image> _content = new List<Image>();
            List<Image> _wheelBoard = new List<Image>();

            // 如果單張圖啟用時 只操作單張圖 反之
            if(m_ContentImage_OnlyOne.gameObject.activeSelf)
            {
                _content.Add(m_ContentImage_OnlyOne);
                _wheelBoard.Add(m_WheelBoardImage_OnlyOne);
            }else
            {
                _content.Add(m_ContentImage_Two[0]);
                _content.Add(m_ContentImage_Two[1]);
                _wheelBoard.Add(m_WheelBoardImage_Two[0]);
                _wheelBoard.Add(m_WheelBoardImage_Two[1]);
            }

            // 方塊放大再縮小
            DOVirtual.Float(m_fImageZoomMax, m_fImageZoomMax + 0.1f, 0.5f, (float value) =>
            {
                for (int i = 0; i < _content.Count; i++)
                    _content[i].transform.localScale = new Vector3(value, value, value);
            }).OnComplete(()=>
            {
                // Second half of the cell pulse. With the default 0.49, the scale rises to 0.59
                // over 0.5s and then returns to 0.49 over 0.5s, alongside the flight.
                DOVirtual.Float(m_fImageZoomMax + 0.1f, m_fImageZoomMax, 0.5f, (float value) =>
                {
                    for (int i = 0; i < _content.Count; i++)
                        _content[i].transform.localScale = new Vector3(value, value, value);
                });
            });

            // 流星飛往WheelBoard_Image
            DOVirtual.Float(0, 1, m_fMeteorFlyTime, (float value) =>
            {
                // Quadratic curve from the cell through m_EndBezPoint to the wheel board. It takes
                // m_fMeteorFlyTime, so with the defaults it lands as the pulse peaks.
                m_MeteorParticle.transform.position = SlotBaseFunc.SquareBezier(value, _bazStart, _bazMid, _bazEnd);
            }).OnComplete(() =>
            {
                // 啟動結果粒子特效
                m_StarExplosionParticle.SetActive(false);
                // The explosion replays at the wheel board position, and the old board fades out
                // at the same moment.
                m_StarExplosionParticle.transform.position = _bazEnd;
                m_StarExplosionParticle.SetActive(true);

                // Fade出舊看板
                G83_TransitionCtrl.Instance.FadeOutBoard(m_Type);

                // 顯示結果方塊
                for (int i = 0; i < _wheelBoard.Count; i++)
                {
                    // Each wheel board image takes its cell's sprite at native size and starts at
                    // zero scale, so the next tween grows it in.
                    _wheelBoard[i].sprite = _content[i].sprite;
                    _wheelBoard[i].SetNativeSize();
                    _wheelBoard[i].transform.localScale = Vector3.zero;
                    _wheelBoard[i].gameObject.SetActive(true);
                }

                // 放大結果方塊
                DOVirtual.Float(0, m_fWheelBoardImageZoomMax, 0.5f, (float value) =>
                {
                    // Grows to m_fWheelBoardImageZoomMax (0.41 by default) over 0.5s.
                    for (int i = 0; i < _wheelBoard.Count; i++)
                        _wheelBoard[i].transform.localScale = new Vector3(value, value, value);
                });
            });
        }

        /// <summary>
        /// 飛往WheelBoard(Text)
        /// </summary>
        private void MeteorFlyWheelBoard_Text(Vector3 _endPoint, Action _onFinish)
        {
            // Starts from the text's world position. For free spins, the end is the bottom spin
            // button position passed in.
            Vector3 _bazStart = m_ContentText.transform.position;
            Vector3 _bazMid = m_EndBezPoint.position;
            Vector3 _bazEnd = _endPoint;

            // 關閉結果文字 (Multiplier)
            if (m_Type == G83_SG_SelectPartCtrl.StageType.MULTIPLIER)
            {
                // Only multipliers hide the wheel board text and fade in the new board. Every type
                // still fades out the old board on arrival.
                m_WheelBoardText.gameObject.SetActive(false);

                // Fade入新看板
                G83_TransitionCtrl.Instance.FadeInBoard(m_Type);
            }

            m_MeteorParticle.SetActive(false);
            m_MeteorParticle.transform.position = _bazStart;
            m_MeteorParticle.SetActive(true);

            // 結果文字放大再縮小
            DOVirtual.Float(1f, 1.2f, 0.5f, (float value) =>
            {
                // The text pulses from 1 to 1.2 and back to 1, taking 0.5s each way, while the
                // meteor flies.
                m_ContentText.transform.localScale = new Vector3(value, value, value);
            }).OnComplete(() =>
            {
                DOVirtual.Float(1.2f, 1f, 0.5f, (float value) =>
                {
                    m_ContentText.transform.localScale = new Vector3(value, value, value);
                });
            });

            // 流星飛往WheelBoard_Text
            DOVirtual.Float(0, 1, m_fMeteorFlyTime, (float value) =>
            {
                // Same quadratic path as the image flight, through m_EndBezPoint to _endPoint.
                m_MeteorParticle.transform.position = SlotBaseFunc.SquareBezier(value, _bazStart, _bazMid, _bazEnd);
            }).OnComplete(() =>
            {
                // 啟動結果粒子特效
                m_StarExplosionParticle.SetActive(false);
                // The explosion replays at the end point before the old board fades out and
                // _onFinish runs.
                m_StarExplosionParticle.transform.position = _bazEnd;
                m_StarExplosionParticle.SetActive(true);

                // Fade出舊看板
                G83_TransitionCtrl.Instance.FadeOutBoard(m_Type);

                // 呼叫結束Callback
                if (_onFinish != null)
                    _onFinish();
            });
        }
        #endregion

        /// <summary>
        /// 顯示結果
        /// </summary>
        private void ShowResult(int _result)
        {
            // Picks the slot the same way MeteorFly picks _endVec, using the stored
            // m_bOneMorePick. The active state of slot 0 is read on arrival, after the flight.
            switch (m_Type)
            {
                case G83_SG_SelectPartCtrl.StageType.FREE_SPINS:
                    {
                        // Free spins show the bare number, which MeteorFlyToWheelBoard later
                        // parses back to an int.
                        TextTweenScale(_result.ToString());
                        break;
                    }
                case G83_SG_SelectPartCtrl.StageType.EXTRA_WILD:
                    {
                        if (m_bOneMorePick)
                        {
                            TweenScaleImage(m_ContentImage_Two[0], _result);
                        }
                        else
                        {
                            if (m_ContentImage_Two[0].gameObject.activeSelf)
                            {
                                TweenScaleImage(m_ContentImage_Two[1], _result);
                            }
                            else
                            {
                                TweenScaleImage(m_ContentImage_OnlyOne, _result);
                            }
                        }
                        break;
                    }
                case G83_SG_SelectPartCtrl.StageType.MULTIPLIER:
                    {
                        // The multiplier gets the "x" prefix, so 2 shows as "x2".
                        TextTweenScale("x" + _result.ToString());
                        break;
                    }
            }
        }
        #region Tween API

        /// <summary>
        /// 結果文字動畫
        /// </summary>
        private void TextTweenScale(string _text)
        {
            // 如果原結果文字為開啟的話 先緩慢縮小再放大
            if (m_ContentText.gameObject.activeSelf)
            {
                // Visible text shrinks from 1 to 0 over m_fZoomInTime and swaps its string. It
                // then grows from m_fZoomOutStart to 1 over m_fZoomOutTime, so with the defaults
                // it jumps from 0 to 0.4 and grows over 0.3s.
                DOVirtual.Float(1f, 0f, m_fZoomInTime, (float value) =>
                {
                    m_ContentText.transform.localScale = new Vector3(value, value, value);

                }).OnComplete(() =>
                {
                    // Complete設定文字後再把大小設定回來
                    m_ContentText.text = _text;

                    DOVirtual.Float(m_fZoomOutStart, 1f, m_fZoomOutTime, (float value) =>
                    {
                        m_ContentText.transform.localScale = new Vector3(value, value, value);
                    });
                });
            }
            // 如果原結果並沒有開啟的話
            else
            {
                // 先把大小設定回來&啟用&設定文字
                m_ContentText.transform.localScale = Vector3.zero;
                // Hidden text starts at zero and grows to 1 over both durations combined, 0.8s
                // with the defaults, which matches the total time of the visible-text path.
                m_ContentText.gameObject.SetActive(true);
                m_ContentText.text = _text;

                DOVirtual.Float(0, 1, m_fZoomInTime + m_fZoomOutTime, (float value) =>
                {
                    m_ContentText.transform.localScale = new Vector3(value, value, value);
                });
            }
        }

        /// <summary>
        /// 結果圖片動畫
        /// </summary>
        private void TweenScaleImage(Image _target , int _symbolID)
        {
            // Takes the first matching ID. An unknown ID returns early and leaves the target
            // unchanged and possibly hidden.
            Sprite _sprite = null;

            // 撈出要改變的Sprite
            for (int i = 0;i < m_SymbolID.Length; i++)
            {
                if(_symbolID == m_SymbolID[i])
                {
                    _sprite = m_SymbolSprite[i];
                    break;
                }
            }

            // 不存在則離開
            if (_sprite == null)
                return;

            // 縮小並且變換Sprite
            _target.transform.localScale = Vector3.zero;
            // The target is set to zero scale before the sprite swap and activation, so the new
            // symbol never appears at full size.
            _target.sprite = _sprite;
            _target.SetNativeSize();

            // 設定完之後啟用
            _target.gameObject.SetActive(true);

            // Grows to m_fImageZoomMax (0.49 by default) over m_fZoomInTime plus m_fZoomOutTime.
            DOVirtual.Float(0, m_fImageZoomMax, (m_fZoomInTime + m_fZoomOutTime), (float value) =>
            {
                _target.transform.localScale = new Vector3(value, value, value);
            });
        }
        #endregion
    }
}
