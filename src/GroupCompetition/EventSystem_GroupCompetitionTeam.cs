/*
 * Animates one team's boat with four effects: a score label that counts up from the value it shows
 * to the new score, a move along x to a target given by the racing controller, a cheer-up effect
 * with an optional timed end, and a bobbing tween that starts after a random delay. The controller
 * calls SetScoreAndRun first to start the count-up, then SetPositionAndRun with the mapped
 * position. Each starts its own coroutine and stops the previous one of the same kind, so a new
 * update interrupts the old animation and continues from the current label value and position.
 * ResetData moves the boat back to m_InitPosX and turns the cheer-up particle and animation off.
 */
using UnityEngine;
using System.Collections;

namespace GroupCompetition
{
        public class EventSystem_GroupCompetitionTeam : MonoBehaviour
        {
                [Header("Object Reference")]
                [Tooltip("分數顯示的 UI Label")]
                public UILabel m_dScoreLabel;

                [Tooltip("上下浮動的 Tween Position")]
                public TweenPosition m_TweenPosition;

                [Tooltip("玩家頭像")]
                public UserFBPic m_PlayerPic;

                [Tooltip("鼓舞粒子")]
                public GameObject m_CheerUpParticle;

                [Tooltip("鼓舞文字提示")]
                public GameObject m_CheerUpText;

                [Tooltip("動畫相關")]
                public Animator m_Animator;

                [Tooltip("自己隊伍的指示")]
                public GameObject m_SelfPointer;



                [Tooltip("移動的緩動曲線")]
                public AnimationCurve m_MovingCurve;

                /// <summary>
                /// x that ResetData moves the boat back to; y and z are kept.
                /// </summary>
                [Tooltip("初始的位置")]
                public float m_InitPosX = 0;




                [Header("Parameter Setting")]

                [Tooltip("分數往上數的時間間隔")]
                public float m_fCountingDuration = 1;
                [Tooltip("移動的時間間隔")]
                public float m_fMovingDuration = 1;




                #region 內部變數               
                /// <summary>
                /// Target score of the count-up; the controller reads it through CurrentScore to
                /// place the boats.
                /// </summary>
                double m_dCurrentScore;
                Vector3 m_vecCurrentPos;
                Vector3 m_vecLastPos;
                /// <summary>
                /// Start value of the count-up, read from the label text on each update.
                /// </summary>
                double m_dLastScore;
                float m_accCountingTime = 0;
                float m_accMovingTime = 0;
                Coroutine m_CountingCoroutine;
                Coroutine m_MovingCoroutine;
                Coroutine m_CheerUpCoroutine;

                string m_userID;
                /// <summary>
                /// Third-party picture id last loaded, used to avoid reloading the same picture.
                /// </summary>
                string m_strMyThirdPartyID = string.Empty;

                AudioCtrlManager m_AudioCtrlManager;
               
                #endregion
               

                public double CurrentScore
                {
                        get
                        {
                                return m_dCurrentScore;
                        }
                }


                /// <summary>
                /// 重置資料
                /// </summary>
                public void ResetData()
                {
                        if (m_CheerUpParticle != null)
                                m_CheerUpParticle.SetActive(false);
                        if (m_Animator != null)
                                m_Animator.SetBool("IsCheerUp", false);


                        // m_SelfPointer has to be assigned; the cheer-up objects and the animator
                        // are null-checked.
                        m_SelfPointer.SetActive(false);
                        Vector3 tmpv3 = this.transform.localPosition;
                        tmpv3.x = m_InitPosX;
                        this.transform.localPosition = tmpv3;

                        m_dLastScore = 0;
                        m_vecLastPos = this.transform.localPosition;
                }

                #region UNITY API

                void Start()
                {                        
                        m_dScoreLabel.text = m_dLastScore.ToString("N0");
                        m_TweenPosition.enabled = false;
                        // Bobbing starts after a random delay of 0 to 1 s, so boats that start
                        // together do not bob in step.
                        StartCoroutine(DelayTweenPosition(Random.Range(0f, 1f)));
                }

                public void Stop()
                {
                        if (m_MovingCoroutine != null)
                                StopCoroutine(m_MovingCoroutine);
                        if (m_CountingCoroutine != null)
                                StopCoroutine(m_CountingCoroutine);
                }

                #endregion

                #region 設定參數
                public void SetCountingDurationTime(float _fInterval)
                {
                        // Zero or negative intervals are ignored and the old duration is kept.
                        if (_fInterval <= 0)
                        {
                                return;
                        }
                        m_fCountingDuration = _fInterval;
                }

                public void SetMovingDurationTime(float _fInterval)
                {
                        if (_fInterval <= 0)
                        {
                                return;
                        }

                        m_fMovingDuration = _fInterval;
                }
                #endregion

                #region 設定玩家
                public void SetPlayerInfo(string _userID, UserFBPic.ThirdPartyPicInfo _data)
                {
                        m_userID = _userID;

                        // The picture is reset to the default and reloaded only when the
                        // third-party id changes; the same id keeps the current picture.
                        if (m_strMyThirdPartyID != _data.m_sID)
                        {
                                m_PlayerPic.SetUserPictureVisible(false);
                                m_PlayerPic.SetDefaultPictureVisible(true);
                                m_PlayerPic.SetUserPic(_data, true);

                                m_strMyThirdPartyID = _data.m_sID;
                        }
                        
                }
                #endregion



                //啟動搬移
                //注意這裡是 score
                public void SetScoreAndRun(double _score, float _cheerUpCDTime, float _updateFrequency, bool isPlayerTeam, bool isEasing = true)
                {
                        m_SelfPointer.SetActive(isPlayerTeam);

                        m_dCurrentScore = _score;



                        double labelScore;
                        // Parsing the shown text makes an interrupted count-up resume from the
                        // number on screen; double.TryParse accepts the N0 thousands separators.
                        // If parsing fails, the previous m_dLastScore stays.
                        if ( double.TryParse(m_dScoreLabel.text, out labelScore ) )
                        {
                                m_dLastScore = labelScore;
                        }
                        

                        

                        //注意這裡是 CheerUpCDTime
                        if (_cheerUpCDTime > 0)
                        {          
                                // Example with an update frequency of 5: a cool-down of 8 turns
                                // the effect on with no end timer, so it stays on until a later
                                // update, while a cool-down of 3 shows it for 3 s. A cool-down of
                                // 0 or less leaves the effect as it was.
                                if( _cheerUpCDTime > _updateFrequency)
                                {                                       
                                        SetCheerUpEffect(true);
                                }
                                else
                                {
                                        if (m_CheerUpCoroutine != null)
                                                StopCoroutine(m_CheerUpCoroutine);
                                        // A new countdown replaces any pending one, so only the
                                        // latest cool-down decides when the effect turns off.
                                        m_CheerUpCoroutine = StartCoroutine(CheerUpTimeCountDown(_cheerUpCDTime));
                                }
                         
                        }


                        if (m_CountingCoroutine != null)
                                StopCoroutine(m_CountingCoroutine);
                        // The count-up restarts on every update, even when the score has not
                        // changed.
                        m_CountingCoroutine = StartCoroutine(CountingUp(isEasing));
                }



                IEnumerator CheerUpTimeCountDown(float _cdTime)
                {
                        SetCheerUpEffect(true);

                        yield return new WaitForSeconds(_cdTime);

                        SetCheerUpEffect(false);
                }
                IEnumerator CountingUp(bool isEasing)
                {
                        // Without easing, the elapsed time starts at the full duration, so the
                        // loop is skipped and the label jumps straight to the new score.
                        if (!isEasing)
                        {
                                m_accCountingTime = m_fCountingDuration;
                        }
                        else
                        {
                                m_accCountingTime = 0.0f;
                        }

                        while (m_accCountingTime / m_fCountingDuration < 1.0f)
                        {
                                m_accCountingTime += Time.deltaTime;

                                // Example: last score 100, new score 300, duration 1 s; after 0.5
                                // s the label shows 200. The interpolation runs in float, and the
                                // exact value is written after the loop.
                                float _curScore = Mathf.Lerp((float)m_dLastScore, (float)m_dCurrentScore, m_accCountingTime / m_fCountingDuration);
                                m_dScoreLabel.text = _curScore.ToString("N0");

                                yield return new WaitForEndOfFrame();
                        }

                        // The reached score becomes the start of the next count-up.
                        m_dLastScore = m_dCurrentScore;
                        m_dScoreLabel.text = m_dLastScore.ToString("N0");
                }


                public void SetPositionAndRun(Vector3 _pos, bool isEasing = true)
                {
                        m_vecCurrentPos = _pos;

                        // Starting from the current position, not the previous target, lets an
                        // interrupted move continue without a jump.
                        m_vecLastPos = this.transform.localPosition;


                        if (m_MovingCoroutine != null)
                                StopCoroutine(m_MovingCoroutine);
                        m_MovingCoroutine = StartCoroutine(MovingForward(isEasing));
                }

                void SetCheerUpEffect(bool _bIsActive)
                {

                        if (m_CheerUpParticle != null)
                                m_CheerUpParticle.SetActive(_bIsActive);
                        if (m_Animator != null)
                                m_Animator.SetBool("IsCheerUp", _bIsActive);
                        if (m_CheerUpText != null)
                                m_CheerUpText.SetActive(_bIsActive);
                }

                public void SetAudioCtrlManager(AudioCtrlManager _audioCtrlManager)
                {
                        m_AudioCtrlManager = _audioCtrlManager;
                }


                IEnumerator MovingForward(bool isEasing)
                {
                        // Without easing, t is already 1 on the first pass, so the boat lands on
                        // the target after one frame.
                        if (!isEasing)
                        {
                                m_accMovingTime = m_fMovingDuration;
                        }
                        else
                        {
                                m_accMovingTime = 0.0f;
                        }

                        while (true)
                        {
                                yield return new WaitForEndOfFrame();
                                m_accMovingTime += Time.deltaTime;
                                float _t = m_accMovingTime / m_fMovingDuration;
                                float _easeT = m_MovingCurve.Evaluate(_t);
                                Vector3 _curPos = Vector3.Lerp(m_vecLastPos, m_vecCurrentPos, _easeT);
                                transform.localPosition = _curPos;

                                // The coroutine ends itself once t reaches 1; m_MovingCoroutine
                                // refers to this run because SetPositionAndRun stores it right
                                // after starting it.
                                if (_t >= 1.0f)
                                {
                                        _t = 1.0f;
                                        StopCoroutine(m_MovingCoroutine);
                                }
                        }
                }


                IEnumerator DelayTweenPosition(float _fDelay)
                {
                        yield return new WaitForSeconds(_fDelay);
                        m_TweenPosition.enabled = true;
                }

                public void ShowUserInfoWindow()
                {
                        FriendData _data = new FriendData();
                        // Nothing opens when the id is the empty string.
                        if (m_userID == string.Empty)
                        {
                                return;
                        }
                        _data.m_sFriendCode = m_userID;
                        PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, _data, true);
                }


                /// <summary>
                /// 點擊按鈕執行
                /// </summary>
                public void OnClickButton()
                {
                        FriendData _data = new FriendData();
                        // Unlike ShowUserInfoWindow, this opens the profile even when no id has
                        // been set.
                        _data.m_sFriendCode = m_userID;

                        PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, _data, true);
                }


                /// <summary>
                /// The function is being run when this instance's gameObject destroying.
                /// </summary>
                void OnDestroy()
                {
                        // Stops the move and count-up coroutines when the object is destroyed.
                        Stop();
                }
        }
}
