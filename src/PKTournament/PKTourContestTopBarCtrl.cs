/*
 * Drives the PK tournament top bar, which shows both players' scores, remaining spins and time,
 * the tug-of-war bar, opponent feature signs and the round intro banners. The server-facing side
 * pushes data in through SetRound, SetMyTopBarData, SetOpponentTopBarData,
 * SetMyLeftTimeAndSpinTimes and FinishRound. This class caches those values in fields and forwards
 * them to the child widgets. Display only changes when a value differs from the cached one, or on
 * the first call for each side. It also acts as the audio hub: sound events raised by the score
 * and banner widgets, and prewin events from the main game, land here. It plays a looping lead
 * sound while the player is ahead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PKTournament
{
    public class PKTourContestTopBarCtrl : MonoBehaviour {

        [Header("Reference")]
        public AudioCtrlManager m_AudioMgr;
        public List<AudioClip> m_BattleBGMList = new List<AudioClip>();


        [Space(10)]
        public PKTourContestTopBarScore m_MyScore;
        public PKTourContestTopBarScore m_OppoScore;
        public PKTourContestTopBarGameState m_LGameState;
        public PKTourContestTopBarGameState m_RGameState;
        public PKTourContestTopBarFightingBar m_FightingBar;
        public PKTourContestTopBarFeatureState m_OppoFeatureState;
        public PKTourContestTopBarLeftButton m_LeftTopButton;

        [Space(20)]
        public UIAnchor m_Anchor;
        public PKTourContestTopBarAnima[] m_TopBarAnima;

        public GameObject m_PKShieldObj;
        public UILabel m_RoundLabel;
        public GameObject m_RoundLightUI;
        public GameObject m_Round1to9AniGO;
        public GameObject m_RoundFinalAniGO;

        [Header("Parameter Settings")]
        public float m_TopYPosition = 0f;

        /// <summary>
        /// Public flags are read by other components. m_bIsSpiningState is set when spin data
        /// arrives and cleared when a changed player score is applied. While it is set, the
        /// opponent's finish offer is deferred.
        /// </summary>
        public bool m_bIsUpdateFinished = false;
        public bool m_bIsSpiningState = false;
        /// <summary>
        /// Last sign sent to the opponent feature widget, so repeated identical win statuses do not
        /// restart its slide animation.
        /// </summary>
        FeatureSignType m_LastFeatureWinState = FeatureSignType.NONE;
        /// <summary>
        /// m_fPlayerCurrentScore is the latest score received, and m_fPlayerTargetScore is the
        /// score already applied to the display. UpdateMyScore copies the first into the second
        /// only when they differ.
        /// </summary>
        private float m_fPlayerTargetScore;
        private float m_fPlayerCurrentScore;
        private float m_fOpponentScore;

        /// <summary>
        /// A value of -1 means no value has been received yet for that spin, time or status.
        /// </summary>
        private int m_iPlayerLeftSpin = -1;
        private int m_iOpponentLeftSpin = -1;
        private int m_iPlayerLeftTime = -1;
        private int m_iOpponentLeftTime = -1;
        private int m_iOpponentGameStatus = -1;
        private int m_iOpponentWinStatus = -1;
        private int m_iRoundNum = 0;
        private bool m_bFinishRound = false;

        private bool m_bIsInitPlayerData = false;
        private bool m_bIsInitOppoData = false;
        public bool IsInitPlayerData { get { return m_bIsInitPlayerData; } }
        public bool IsInitOppoData { get { return m_bIsInitOppoData; } }
        private bool m_bIsPlayerCanCallFinish = false;
        private Coroutine m_WaitAndUpdateScoreCoroutine;

        /// <summary>
        /// The events are static, so every live controller that has run Start receives every sound
        /// request from any score or banner widget.
        /// </summary>
        void RegisterDelegateFuction()
        {
            PKTourContestTopBarScore.PlaySound += PlaySound;
            PKTourContestTopBarAnima.PlaySound += PlaySound;
        }

        void UnregisterDelegateFunction()
        {
            PKTourContestTopBarScore.PlaySound -= PlaySound;
            PKTourContestTopBarAnima.PlaySound -= PlaySound;
        }

        // Use this for initialization
        public void Start()
        {
            RegisterDelegateFuction();

            m_bWinSoundPlaying = false;

            m_fPlayerTargetScore = 0f;
            m_fOpponentScore = 0f;
            m_iPlayerLeftSpin = -1;
            m_iOpponentLeftSpin = -1;
            m_iOpponentGameStatus = -1;
            m_iOpponentWinStatus = -1;
            m_bFinishRound = false;
            m_PKShieldObj.SetActive(false);

            Vector3 lPos = this.transform.localPosition;
            lPos.y = m_TopYPosition;
            this.transform.localPosition = lPos;
            PKTourCtrl.Instance.StartGame(this);
            m_WaitAndUpdateScoreCoroutine = null;
            m_Anchor.enabled = true;
            m_LastFeatureWinState = FeatureSignType.NONE;
            m_bIsPlayerCanCallFinish = false;
            m_bIsSpiningState = false;

            ALLAVEX.MainGameAudioManager.PlayPrewinMusicEvent += OnPreWinSoundPlay;
            ALLAVEX.MainGameAudioManager.StopPrewinMusicEvent += OnPreWinSoundPlayEnd;
            ALLAVEX.PreWinController.s_PlayAudioEvent += OnPreWinSoundPlay;
            ALLAVEX.PreWinController.s_StopAudioEvent += OnPreWinSoundPlayEnd;
        }

        private void OnDestroy()
        {
            UnregisterDelegateFunction();
            m_WaitAndUpdateScoreCoroutine = null;

            ALLAVEX.MainGameAudioManager.PlayPrewinMusicEvent -= OnPreWinSoundPlay;
            ALLAVEX.MainGameAudioManager.StopPrewinMusicEvent -= OnPreWinSoundPlayEnd;
            ALLAVEX.PreWinController.s_PlayAudioEvent -= OnPreWinSoundPlay;
            ALLAVEX.PreWinController.s_StopAudioEvent -= OnPreWinSoundPlayEnd;
        }

        /// <summary>
        /// Forwards to the audio manager with true as the second argument. The same path serves the
        /// static events of the score and banner widgets.
        /// </summary>
        public void PlaySound(int _id,bool isLoop = false)
        {
            m_AudioMgr.PlaySound(_id, true,isLoop);
        }

        public void PlayMusic(int _id , bool isLoop = true)
        {
            m_AudioMgr.PlayMusic(_id, true, isLoop);
        }

        //===wintype interface
        private void UpdateWinNumberInterface(object sender, System.EventArgs e)
        {
            if (m_WaitAndUpdateScoreCoroutine != null)
            {
                StopCoroutine(m_WaitAndUpdateScoreCoroutine);
            }

            m_WaitAndUpdateScoreCoroutine = StartCoroutine(CheckWinShowFinishCoroutine(0.6f));
        }

        /// <summary>
        /// Cancels any pending score-refresh coroutine and applies the latest received player score
        /// right away.
        /// </summary>
        public void ForceUpdateWinNumberEvent()
        {
            if (m_WaitAndUpdateScoreCoroutine != null)
            {
                StopCoroutine(m_WaitAndUpdateScoreCoroutine);
            }
            UpdateMyScore();
        }

        public void ForceUpdateSpinTimes()
        {
            SetMyLeftSpin(m_iPlayerLeftSpin);
        }

        private IEnumerator CheckWinShowFinishCoroutine(float waitTime)
        {
            m_bIsUpdateFinished = false;
            yield return new WaitForSeconds(waitTime);
        }

        /// <summary>
        /// Sets up the round intro. The round number drives the label, the light sprite index, its
        /// scale (values under 10 get 1.1 by 1.1, and the rest get 1.3 by 0.9) and the choice of
        /// intro animation. Only round 10 uses the final-round animation object, and every other
        /// value, including above 10, uses the 1-to-9 one. The spin count is handed to the tutorial
        /// after 5.5 seconds, and music starts after 4 seconds.
        /// </summary>
        public void SetRound(int _roundNum,int _pLeftSpin,string _pName, ThirdPartyType _pTPType, string _pTPID, string _pTPURL, string _pCountry
            , string _oName, ThirdPartyType _oTPType, string _oTPID, string _oTPURL, string _oCountry, bool _isHaveOppo)
        {
            m_RoundLabel.text = _roundNum.ToString();

            m_RoundLightUI.GetComponent<NGUISpriteChange>().ChangeSprite(_roundNum);

            if (_roundNum < 10)
                m_RoundLightUI.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
            else
                m_RoundLightUI.transform.localScale = new Vector3(1.3f, 0.9f, 1f);

            if(_roundNum == 10)
            {
                m_Round1to9AniGO.SetActive(false);
                m_RoundFinalAniGO.SetActive(true);
            }
            else
            {
                m_Round1to9AniGO.SetActive(true);
                m_RoundFinalAniGO.SetActive(false);
            }

            foreach (PKTourContestTopBarAnima _anima in m_TopBarAnima)
            {
                _anima.SetInit(_roundNum, _pName, _pTPType,_pTPID,_pTPURL, _pCountry, _oName,_oTPType, _oTPID, _oTPURL, _oCountry, _isHaveOppo);
            }
            StartCoroutine(TutorialShow(_pLeftSpin));
            StartCoroutine(PlayBattleBGM(_roundNum));
        }

        private IEnumerator TutorialShow(int iLeftSpin)
        {
            yield return new WaitForSeconds(5.5f);
            PKTutorialCtrl.Instance.iSpinTime = iLeftSpin;
            PKTutorialCtrl.Instance.GoToStep((int)PK_TUTORIAL_STEP.FEATURE_GAME_FIRST_START_SPIN);
        }

        /// <summary>
        /// After 4 seconds, the chosen clip is handed to the machine host, if one exists. Game
        /// input is re-enabled and the loading circle hidden even when no clip was found.
        /// </summary>
        private IEnumerator PlayBattleBGM(int round)
        {
            yield return new WaitForSeconds(4f);
            AudioSource _as = ChoiceBattleBGM(round);

            if (_as != null)
                if (MachineHost.MonoRef != null)
                    MachineHost.MonoRef.ChangeSequenceSpinAudio(_as);

            PKTourCtrl.Instance.SetGameInputEnable(true);
            PKTourCtrl.Instance.ShowLoadingCircle(false);
           
        }

        /// <summary>
        /// Called with each opponent update. Score, statuses and left time are always stored, and
        /// the time is shown even when it is -1. Name, picture, country and VIP are applied only on
        /// the first call.
        /// </summary>
        public void SetOpponentTopBarData(string _name, string _country, int _vip, float _winScore, int _gameStatus, int _winStatus, string _thirdPartyID, ThirdPartyType _thirdPartyType, string _strThirdPartyURL, int _leftTime = -1, int _leftSpin = -1, bool _player_can_finish = false)
        {
            m_fOpponentScore = _winScore;
            m_iOpponentGameStatus = _gameStatus;
            m_iOpponentWinStatus = _winStatus;
            m_iOpponentLeftTime = _leftTime;
            UpdateOppoTopBarTime(m_iOpponentLeftTime);
            if (!m_bIsInitOppoData)
            {
                UpdateOppoInfo(_name, _thirdPartyID, _thirdPartyType, _strThirdPartyURL, _country, _vip);
            }

            m_iOpponentLeftSpin = _leftSpin;
            UpdateOppoTopBar();

            m_bIsInitOppoData = true;

            // When the player may finish, the button shows at once, unless a spin is in progress.
            // In that case the flag is kept, and UpdateMyScore shows the button on its next run.
            if (_player_can_finish)
            {
                if(!m_bIsSpiningState)
                {
                    m_LeftTopButton.ShowFinishBtn();
                }     
                else  //如果真在旋轉中，先紀錄起來，等旋轉停止後再show
                {
                    m_bIsPlayerCanCallFinish = true;
                }
            }
        }

        /// <summary>
        /// Time and spin count are optional: negative values, including the -1 defaults, leave the
        /// stored ones untouched.
        /// </summary>
        public void SetMyTopBarData(string _name, string _country, int _vip, float _winScore, string _thirdPartyID, ThirdPartyType _thirdPartyType, string _strThirdPartyURL, int _leftTime = -1, int _leftSpin = -1)
        {
            m_fPlayerCurrentScore = _winScore;
            UpdateMyScore();
            if (_leftTime >= 0)
            {
                m_iPlayerLeftTime = _leftTime;
                UpdateMyScoreTime(m_iPlayerLeftTime);
            }

            if (_leftSpin >= 0)
            {
                m_iPlayerLeftSpin = _leftSpin;
                SetMyLeftSpin(m_iPlayerLeftSpin);
            }

            // On the first call, UpdateMyInfo resets the score widget to zero after UpdateMyScore
            // has already applied the score. SetMyScore then re-applies the applied score so it is
            // not lost.
            if (!m_bIsInitPlayerData)
            {
                UpdateMyInfo(_name, _thirdPartyID, _thirdPartyType, _strThirdPartyURL, _country, _vip);
                SetMyScore(m_fPlayerTargetScore);
            }

            m_bIsInitPlayerData = true;
        }

        public void SyncMyScore(float _score)
        {
            m_fPlayerCurrentScore = _score;
        }

        /// <summary>
        /// Called during a spin, so the spinning state is set first. The float inputs are truncated
        /// to int, so 12.9 seconds becomes 12.
        /// </summary>
        public void SetMyLeftTimeAndSpinTimes(float _leftTime, float _spinTimes)
        {
            m_bIsSpiningState = true;

            int _leftTimeInt = (int)_leftTime;
            int _spinTimesInt = (int)_spinTimes;
            if (_leftTimeInt >= 0)
            {
                // The shown time is replaced only when a positive time is already stored and the
                // new value is more than 5 below it. With 120 stored, 116 is ignored and 114 is
                // shown. A stored -1 is never replaced here.
                if (m_iPlayerLeftTime > 0 && m_iPlayerLeftTime - _leftTimeInt > 5)
                {
                    m_iPlayerLeftTime = _leftTimeInt;
                    UpdateMyScoreTime(m_iPlayerLeftTime);
                }
                
            }

            if (_spinTimesInt >= 0)
            {
                m_iPlayerLeftSpin = _spinTimesInt;
            }

            // The spin display is refreshed with the stored count even when the incoming count was
            // negative and ignored.
            SetMyLeftSpin(m_iPlayerLeftSpin);
        }

        public bool IsPlayerDoneSpining()
        {
            return m_LGameState.IsDoneSpining();
        }
        public bool IsOpponentDoneSpining()
        {
            return m_RGameState.IsDoneSpining();
        }

        public void SetMyLeftTimesUpCallback(PKTourContestTopBarGameState.TimesUpDelegate _delegate)
        {
           m_LGameState.SetTimesUpDelegate(_delegate);
        }

        public void ClickBackToLobbyBtn()
        {
            if (PKTourCtrl.Instance != null)
            {
                PKTourCtrl.Instance.ToPKLobby();
            }
        }

        public void ClickToCalledFinishGame()
        {
            if(PKTourCtrl.Instance != null)
            {
                PKTourCtrl.Instance.ReqCalledFinishGame();
            }
        }

        /// <summary>
        /// The player's final score comes from "player_score". The left side is marked done before
        /// the score is applied.
        /// </summary>
        public void FinishRound(JSON dataJson)
        {
            m_fPlayerCurrentScore = dataJson.ToFloat("player_score");
            m_LGameState.ShowDoneSpinning();            
            UpdateMyScore();

            // The opponent part is handled only when "opponent_user_info" exists and has at least
            // one field. UpdateOppoTopBar runs before m_bFinishRound is updated, so it still
            // applies this message's score unless an earlier message already finished the round.
            if (dataJson.fields.ContainsKey("opponent_user_info"))
            {
                JSON temp = dataJson.ToJSON("opponent_user_info");
                if(temp.fields.Count > 0)
                {
                    m_fOpponentScore = dataJson.ToFloat("opponent_score");
                    UpdateOppoTopBar();
                    bool _opponent_done = dataJson.ToBoolean("opponent_done");
                    // The opponent_done flag is stored first, so the opponent's done sign appears
                    // on the first finish message that reports the opponent as done.
                    m_bFinishRound = _opponent_done;
                    if(m_bFinishRound)
                    {
                        m_RGameState.ShowDoneSpinning();
                    }
                    m_FightingBar.FinishRound(m_bFinishRound);
                }
            }    
            
            // The fireball is hidden at every finish message. Once the fighting bar's round is
            // finished, SetFireBallPosition no longer makes it visible again.
            m_FightingBar.SetFireVisible(false);
        }

        public bool IsMyScoreCountFinish()
        {
            return m_MyScore.IsCountingFinish;
        }

        /// <summary>
        /// After the opponent is reported done, incoming opponent data is still stored but no
        /// longer reaches the score, bar, spin or feature widgets.
        /// </summary>
        private void UpdateOppoTopBar()
        {
            if(!m_bFinishRound)
            {
                SetOppoScore(m_fOpponentScore);
                SetFightingBar(m_fPlayerTargetScore, m_fOpponentScore);
                SetOppoLeftSpin(m_iOpponentLeftSpin);
                SetOppoFeatureState(m_iOpponentGameStatus, m_iOpponentWinStatus);
            }
           
        }

        /// <summary>
        /// The display, the fighting bar and the spinning state change only when the received score
        /// differs from the applied one. Receiving 500 twice updates once, and the second time
        /// leaves m_bIsSpiningState unchanged.
        /// </summary>
        private void UpdateMyScore()
        {
            if (m_fPlayerTargetScore != m_fPlayerCurrentScore)
            {
                m_fPlayerTargetScore = m_fPlayerCurrentScore;
                SetMyScore(m_fPlayerTargetScore);
                SetFightingBar(m_fPlayerTargetScore, m_fOpponentScore);

                m_bIsSpiningState = false;
            }
            // Once the deferred finish flag is set, every later call shows the finish button,
            // whether or not the score changed.
            if(m_bIsPlayerCanCallFinish)
            {
                m_LeftTopButton.ShowFinishBtn();
            }             
        }

        /// <summary>
        /// Scores of zero or below never reach the widget, so it keeps what ResetToZero or an
        /// earlier update left.
        /// </summary>
        private void SetOppoScore(float _oppoScore)
        {
            if (_oppoScore > 0f)
            {
                m_OppoScore.UpdateScore(_oppoScore);
            }
        }

        private void SetMyScore(float _myScore)
        {
            if (_myScore > 0f)
            {
                m_MyScore.UpdateScore(_myScore);
            }
        }

        private void SetOppoLeftSpin(int _oppoLeftSpin)
        {
            m_RGameState.SetLeftSpin(_oppoLeftSpin);
        }

        private void SetMyLeftSpin(int _myLeftSpin)
        {
            m_LGameState.SetLeftSpin(_myLeftSpin);
        }

        /// <summary>
        /// Win sound state: the id and duration are used as configured numbers. m_bWinSoundPlaying
        /// prevents stacking the looping sound.
        /// </summary>
        private bool m_bWinSoundPlaying = false;
        private int m_iWinSoundID = 32;
        private float m_fWinSoundDuration = 5f;

        private bool m_bIsMyLead = false;
        /// <summary>
        /// The widget receives the parameters, but the lead check reads the fields. Every caller
        /// passes those same fields, so the two agree.
        /// </summary>
        private void SetFightingBar(float _myScore, float _oppoScore)
        {
            m_FightingBar.SetFightingBar(_myScore, _oppoScore);

            // The sound starts only on the change into leading. A tie or trailing score clears the
            // lead and stops it. For example, 300 against 200 starts it once, further leading
            // updates do nothing, and 200 against 200 stops it.
            if (m_fPlayerTargetScore > m_fOpponentScore)
            {
                if (!m_bIsMyLead)
                {
                    m_bIsMyLead = true;
                    PlayWinSound();
                }
            }
            else
            {
                m_bIsMyLead = false;
                StopWinSound();
            }
        }

        /// <summary>
        /// Win status 1, 2 and 3 map to big, mega and super win signs. Any other value maps to
        /// NONE, which the feature widget treats as a request to slide out the current sign.
        /// </summary>
        private void SetOppoFeatureState(int _gameStatus, int _winStatus)
        {
            FeatureSignType _tmp = FeatureSignType.NONE;
            if (_winStatus == 1)
            {
                _tmp = FeatureSignType.BIG_WIN;
            }
            else if (_winStatus == 2)
            {
                _tmp = FeatureSignType.MEGA_WIN;
            }
            else if (_winStatus == 3)
            {
                _tmp = FeatureSignType.SUPER_WIN;
            }

            if(m_LastFeatureWinState != _tmp)
            {
                m_OppoFeatureState.SetFeatureSign(_tmp);
                m_LastFeatureWinState = _tmp;
            }

            // Game status 1 shows the free-game sign, and any other value hides it.
            if (_gameStatus == 1)
            {
                m_OppoFeatureState.SetFreeGameSign(true);
            }
            else
            {
                m_OppoFeatureState.SetFreeGameSign(false);
            }
        }

        private void UpdateMyInfo(string _name, string _thirdPartyID, ThirdPartyType _thirdPartyType, string _strThirdPartyURL, string _country, int _vip)
        {
            m_LGameState.SetPlayerData(_name, _thirdPartyID, _thirdPartyType, _strThirdPartyURL, _country, _vip);
            m_MyScore.ResetToZero();
        }

        private void UpdateOppoInfo(string _name, string _thirdPartyID, ThirdPartyType _thirdPartyType, string _strThirdPartyURL, string _country, int _vip)
        {
            m_RGameState.SetPlayerData(_name, _thirdPartyID, _thirdPartyType, _strThirdPartyURL, _country, _vip);
            m_OppoScore.ResetToZero();
        }

        private void UpdateMyScoreTime(int _leftTime)
        {
            m_LGameState.SetLeftTime(_leftTime);
        }

        private void UpdateOppoTopBarTime(int _leftTime)
        {
            m_RGameState.SetLeftTime(_leftTime);
        }

        /// <summary>
        /// Picks a clip by round modulo the list size. With 4 clips, round 10 uses index 2. Each
        /// call creates a new child GameObject carrying an AudioSource with that clip.
        /// </summary>
        private AudioSource ChoiceBattleBGM(int round)
        {
            if (m_BattleBGMList.Count == 0)
                return null;

            int _index = round % m_BattleBGMList.Count;
            if (m_BattleBGMList[_index] == null)
            {
                Debug.LogError("[PKTopBarControl] PK BGM is missing!");
                return null;
            }

            GameObject _go = new GameObject("BattleBGM");
            _go.transform.parent = this.transform;
            _go.AddComponent<AudioSource>();
            _go.GetComponent<AudioSource>().clip = m_BattleBGMList[_index];

            return _go.GetComponent<AudioSource>();
        }

        #region For Spin or sound effect

        /// <summary>
        /// The guard flag makes repeated lead changes within one lead start the loop only once.
        /// </summary>
        private void PlayWinSound()
        {
            if (m_bWinSoundPlaying)
                return;

            m_bWinSoundPlaying = true;

            m_AudioMgr.PlaySound(m_iWinSoundID, true, true);
        }

        /// <summary>
        /// The flag is cleared first. The manager is called with false in the second position only
        /// when it reports this id as playing.
        /// </summary>
        private void StopWinSound()
        {
            m_bWinSoundPlaying = false;

            if (m_AudioMgr.IsSoundPlay(m_iWinSoundID))
                m_AudioMgr.PlaySound(m_iWinSoundID, false);
        }

        private IEnumerator Co_SoundFadeOut(float fDelay)
        {
            yield return new WaitForSeconds(fDelay);
            m_AudioMgr.FadeOutSound(m_iWinSoundID, 0.5f);
            m_bWinSoundPlaying = false;
        }

        // when spinning or autowin, change other win sound ( which after finish sound).
        private void OnPreWinSoundPlay(object sender, System.EventArgs args)
        {
            Debug.Log("[PKTourContestTopBarCtrl] OnPreWinSoundPlay", Debug.PrintLevel.all);
            m_AudioMgr.SetSoundVolume(m_iWinSoundID, 0.5f);
        }

        private void OnPreWinSoundPlayEnd(object sender, System.EventArgs args)
        {
            Debug.Log("[PKTourContestTopBarCtrl] OnPreWinSoundPlayEnd", Debug.PrintLevel.all);
            m_AudioMgr.SetSoundVolume(m_iWinSoundID, 1f);
        }
        #endregion
    }
}
