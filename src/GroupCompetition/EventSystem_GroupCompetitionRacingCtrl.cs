/*
 * Lays out the racing team boats along a horizontal band whose edges widen with event progress,
 * and plays a finish-flag slide. Each score update goes from SetScoreAndRun into every team, which
 * starts its own score count-up. UpdateBoatsPosition then maps each team's score into the band
 * between m_CurrentBoatAreaXMin and m_CurrentBoatAreaXMax, and hands that target to the team's own
 * move animation. Positions are only recomputed inside SetScoreAndRun, so SetRiverArea must run
 * before a score update for a new band to take effect. ResetData, called from Awake, puts the
 * band, the flag and every team back to their starting state.
 */
using UnityEngine;
using System.Collections;

namespace GroupCompetition
{
        public class EventSystem_GroupCompetitionRacingCtrl : MonoBehaviour
        {
                const int RIVER_AREA_MIN = -600;
                const int RIVER_AREA_MAX = 550;


                /// <summary>
                /// Band edges at event start (From) and event end (To); SetRiverArea interpolates
                /// between each pair by event progress.
                /// </summary>
                public int m_InitialRacingAreaMinFrom = 0;
                public int m_InitialRacingAreaMinTo = 0;

                public int m_InitialRacingAreaMaxFrom = 0;
                public int m_InitialRacingAreaMaxTo = 0;


                /// <summary>
                /// Teams in display order; index i here matches index i of every score, cheer-up
                /// and player-info array passed in.
                /// </summary>
                public EventSystem_GroupCompetitionTeam[] m_Team;


                [Header("Parameter Setting")]
                [Tooltip("分數最低的龍船水平位置(紅色線)參考用")]
                public float m_CurrentBoatAreaXMin;

                [Tooltip("分數最高的龍船水平位置(藍色線)參考用")]
                public float m_CurrentBoatAreaXMax;

                [Header("第一次初始化時的最小值")]
                public int m_OutsideRacing;

                public AudioCtrlManager m_AudioManager;

                /// <summary>
                /// Passed to each team as the threshold for cheer-up handling; until
                /// SetUIUpdateFrequency is called it is so large that any cool-down gets a timed
                /// countdown.
                /// </summary>
                float m_fUpdateFrequency = 99999f;




                #region Flag

                public Transform m_FlagTf;
                public float m_FlagFrom;
                public float m_FlagTo;
                /// <summary>
                /// Handle of the running flag slide; while it is non-null, StartToShowResult
                /// refuses to start another, and only Init clears it.
                /// </summary>
                Coroutine m_FlagComing = null;
                public AnimationCurve m_MovingCurve;
                /// <summary>
                /// Seconds into the slide, capped at m_FlagAccTotalTime (10 s) so the curve input
                /// ends at 1.
                /// </summary>
                float m_FlagAccTime;
                float m_FlagAccTotalTime = 10f;


                #endregion




                void Awake()
                {
                        ResetData();
                }




                public void SetAudioCtrlManager(AudioCtrlManager _audioManager)
                {
                        m_AudioManager = _audioManager;
                        // Every team gets the same manager.
                        for (int i = 0; i < m_Team.Length; i++)
                        {
                                m_Team[i].SetAudioCtrlManager(m_AudioManager);
                        }
                }

                public void ResetData()
                {
                        // Init resets the band and the flag first; the left edge is then replaced
                        // by m_OutsideRacing, and the right edge stays at
                        // m_InitialRacingAreaMaxFrom.
                        Init();
                        SetRiverAreaMin(m_OutsideRacing);
                        for (int i = 0; i < m_Team.Length; i++)
                        {
                                m_Team[i].ResetData();
                        }

                }

                private void Init()
                {
                        m_CurrentBoatAreaXMin = m_InitialRacingAreaMinFrom;
                        m_CurrentBoatAreaXMax = m_InitialRacingAreaMaxFrom;

                        // The flag snaps back to its start and any slide in progress is stopped,
                        // so a later StartToShowResult runs again from zero.
                        m_FlagTf.localPosition = new Vector3(m_FlagFrom, 0, 0);
                        if (m_FlagComing != null)
                        {
                                StopCoroutine(m_FlagComing);
                                m_FlagComing = null;
                        }
                        m_FlagAccTime = 0f;

                }

                public void StopUpdate()
                {
                        for (int i = 0; i < m_Team.Length; i++)
                        {
                                m_Team[i].Stop();
                        }
                }

                public void SetAllBoatCountingDuration(float _fInterval)
                {
                        for (int i = 0; i < m_Team.Length; i++)
                        {
                                m_Team[i].SetCountingDurationTime(_fInterval);
                        }
                }

                public void SetAllBoatMovingDuration(float _fInterval)
                {

                        for (int i = 0; i < m_Team.Length; i++)
                        {
                                m_Team[i].SetMovingDurationTime(_fInterval);
                        }
                }

                public float GetFirstBoatMovingDuration
                {
                        get
                        {
                                // Reads team 0 only, so it reflects every team only when all
                                // durations were set through SetAllBoatMovingDuration.
                                return m_Team[0].m_fMovingDuration;
                        }
                }


                public int GetGameObjectCount
                {
                        get
                        {
                                if (m_Team == null) return 0;
                                return m_Team.Length;
                        }
                }


                public void SetScoreAndRun(double[] _dScoreAry, float[] _fCheerUpCDTime, int _iPlayerTeam, bool isEasing = true)
                {

                        // When there are no teams, or the score count differs from the team count,
                        // nothing happens, not even a position update.
                        if (m_Team == null)
                        {
                                return;
                        }

                        if (_dScoreAry.Length != m_Team.Length)
                        {
                                return;
                        }

                        for (int i = 0; i < m_Team.Length; i++)
                        {
                                if (i < _dScoreAry.Length)
                                {                                        
									// Only the team at _iPlayerTeam shows its self pointer; an
									// index outside the array marks no team.
									bool _isPlayerTeam = i == _iPlayerTeam;
                                        m_Team[i].SetScoreAndRun(_dScoreAry[i], _fCheerUpCDTime[i], m_fUpdateFrequency, _isPlayerTeam, isEasing);
                                }
                        }

                        // Positions are computed after all scores are set, because each boat's x
                        // depends on the highest and lowest score across all teams.
                        UpdateBoatsPosition(isEasing);
                }

                public void SetUIUpdateFrequency(float _sentTimeGap)
                {
                        m_fUpdateFrequency = _sentTimeGap;
                }

                public void SetPlayerPic(string[] _userID, UserFBPic.ThirdPartyPicInfo[] _thirdPartyInfo)
                {

                        if (m_Team == null)
                        {
                                return;
                        }

                        if (_thirdPartyInfo.Length != m_Team.Length)
                        {
                                return;
                        }

                        for (int i = 0; i < m_Team.Length; i++)
                        {
                                if (i < _thirdPartyInfo.Length)
                                {
                                        m_Team[i].SetPlayerInfo(_userID[i], _thirdPartyInfo[i]);
                                }
                        }
                }

                //設定競賽河道的面積
                public void SetRiverArea(float _fEventRunPercentage)
                {
                        // Progress outside 0 to 1 is clamped, so the band never passes its To
                        // values; the int cast truncates. Example: MaxFrom 100, MaxTo 500 and
                        // progress 0.25 give 200.
                        _fEventRunPercentage = Mathf.Clamp(_fEventRunPercentage, 0, 1);
                        SetRiverAreaMax((int)Mathf.Lerp(m_InitialRacingAreaMaxFrom, m_InitialRacingAreaMaxTo, _fEventRunPercentage));
                        SetRiverAreaMin((int)Mathf.Lerp(m_InitialRacingAreaMinFrom, m_InitialRacingAreaMinTo, _fEventRunPercentage));
                }
                //設定競賽河道最大值。
                private void SetRiverAreaMax(int _iValue)
                {
                        m_CurrentBoatAreaXMax = _iValue;
                }

                //設定競賽河道最小值。
                private void SetRiverAreaMin(int _iValue)
                {
                        m_CurrentBoatAreaXMin = _iValue;
                }


                private void UpdateBoatsPosition(bool isEasing = true)
                {

                        // dMin starts at the smallest double and rises to the highest score; dMax
                        // starts at the largest and falls to the lowest score. In the formula
                        // below, dMin is therefore the top score and dMax the bottom score.
                        double dMin = double.MinValue;
                        double dMax = double.MaxValue;



                        for (int i = 0; i < m_Team.Length; i++)
                        {
                                if (m_Team[i].CurrentScore > dMin)
                                        dMin = m_Team[i].CurrentScore;

                                if (m_Team[i].CurrentScore < dMax)
                                        dMax = m_Team[i].CurrentScore;
                        }


                        for (int i = 0; i < m_Team.Length; i++)
                        {
                                // A positive spread means at least two distinct scores; with one
                                // team or all scores tied, every boat goes to the left edge.
                                if (dMin - dMax > 0)
                                {
                                        double boatScore = m_Team[i].CurrentScore;

                                        // Linear map of score into the band: the lowest score
                                        // lands on XMin and the highest on XMax. Example: scores
                                        // 100, 200 and 300 with a band of -400 to 400 put the 200
                                        // boat at 800*100/200-400 = 0.
                                        double xPos = (m_CurrentBoatAreaXMax - m_CurrentBoatAreaXMin) * (boatScore - dMax) / (dMin - dMax) + m_CurrentBoatAreaXMin;
                                        // Only x is replaced; y and z are kept from the boat's
                                        // current local position.
                                        Vector3 tmpBoatAreaXPos = m_Team[i].gameObject.transform.localPosition;

                                        tmpBoatAreaXPos.x = (float)xPos;
                                        m_Team[i].SetPositionAndRun(tmpBoatAreaXPos, isEasing);
                                }
                                else
                                {
                                        Vector3 tmpBoatAreaXPos = m_Team[i].gameObject.transform.localPosition;
                                        tmpBoatAreaXPos.x = m_CurrentBoatAreaXMin;
                                        m_Team[i].SetPositionAndRun(tmpBoatAreaXPos, isEasing);
                                }
                        }
                }


                public void StartToShowResult()
                {
                        // Ignored while a slide handle exists, even one that has finished, until
                        // Init clears it.
                        if (m_FlagComing != null)
                        {
                                return;
                        }
                        m_FlagComing = StartCoroutine(FlagComing());

                }

                IEnumerator FlagComing()
                {
                        while (true)
                        {
                                // Each pass waits for the end of the frame, so the first pass
                                // already adds one frame's deltaTime before the flag moves.
                                yield return new WaitForEndOfFrame();
                                if (m_FlagAccTime <= m_FlagAccTotalTime)
                                {
                                        m_FlagAccTime += Time.deltaTime;
                                }
                                else if (m_FlagAccTime > m_FlagAccTotalTime)
                                {
                                        m_FlagAccTime = m_FlagAccTotalTime;
                                        StopCoroutine(m_FlagComing);
                                }
                                
                                float _fT = m_MovingCurve.Evaluate(m_FlagAccTime / m_FlagAccTotalTime);
                                Vector3 _FormV3 = new Vector3(m_FlagFrom, 0, 0);
                                Vector3 _ToV3 = new Vector3(m_FlagTo, 0, 0);
                                
                                // The flag moves along x only, from m_FlagFrom to m_FlagTo, eased
                                // by m_MovingCurve.
                                m_FlagTf.localPosition = Vector3.Lerp(_FormV3, _ToV3, _fT);
                        }
                }



        }
}
