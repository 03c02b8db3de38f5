/*
 * Message window that shows one of several status pages, picked by the "status" value in its data:
 * an app update prompt, a game download question, a download progress page or a finished page. Yes
 * and No act according to the current status. ReceiveDownloadProgress advances a progress bar and
 * an "n/total" counter through the game IDs read on open.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace PKTournament {
    public class PKTourUpdateMsg : PKTourMsgBase {
        public enum Status {
            AppUpdate = 0,
            AskGameDownload,
            GameDownloadProc,
            GameDownloadFinish
        }

        public GameObject[] m_StatusPages;
        Status m_Status;

        private List<int> m_DownloadGameIdList;
        /// <summary>
        /// Used only as the list's starting capacity; more IDs than this are still accepted.
        /// </summary>
        int m_MaxDownloadCnt = 11;
        bool m_IsDownloadDone = false;
        int m_NowDownloadCnt = 0;
        public UISprite m_DownloadProgress;
        public UILabel m_DownloadLabel;

        void Start () {
        }

        public override void OnOpenWindowEvent ( ) {
            Init ( m_data );
        }

        void Init( JSON data ) {
            m_Status    = (Status) m_data.ToInt ( "status" );
            // When the page array has fewer entries than the status value, an error is logged and
            // no page is switched or activated.
            if( m_StatusPages.Length < (int)m_Status ) {
                Debug.LogError ( "Status Page Setup not current!" );
                return;
            }

            switch( m_Status ) {
                case Status.AppUpdate:
                    break;
                case Status.AskGameDownload:

                    m_NowDownloadCnt = 0;
                    // The ID list is reused between opens: created on first use and cleared
                    // afterwards.
                    if (m_DownloadGameIdList == null) {
                        m_DownloadGameIdList = new List<int>(m_MaxDownloadCnt);
                    }
                    else {
                        m_DownloadGameIdList.Clear();
                    }

                    if (m_data.fields.ContainsKey("game_id_list")) {
                        m_DownloadGameIdList.AddRange(m_data.ToArray<int>("game_id_list"));
                    }

                    // With no IDs to download, the window closes straight away and the page is
                    // never switched.
                    if(m_DownloadGameIdList.Count == 0) {
                        OnClose();
                        return;
                    }

                    // The counter is 1-based and names the game in progress, so three IDs start at
                    // "1/3".
                    m_NowDownloadCnt = 1;
                    m_DownloadLabel.text = m_NowDownloadCnt.ToString() + "/" + m_DownloadGameIdList.Count.ToString();
                    m_DownloadProgress.fillAmount = 0.0f;
                    break;
                case Status.GameDownloadProc:
                    break;
                case Status.GameDownloadFinish:
                    break;
                default:
                    break;
            }

            ChangeState ( m_Status );
            this.gameObject.SetActive ( true );
        }

        public void Yes ( ) {
            switch( m_Status ) {
                case Status.AppUpdate:
                    Application.OpenURL ( GetUpdateURL () );
                    OnClose ();
                    break;
                case Status.AskGameDownload:
                    StartGameDownload ();
                    break;

                    //======================================
                    // 以下情況不會執行
                    //======================================
                case Status.GameDownloadProc:
                    break;
                case Status.GameDownloadFinish:
                    OnClose ();
                    break;
                default:
                    break;
            }
        }

        public void No ( ) {
            OnClose ();
        }

        /// <summary>
        /// Activates only the page whose index equals the status value and deactivates all the
        /// others.
        /// </summary>
        void ChangeState( Status status) {
            m_Status = status;

            for( int i = 0; i < m_StatusPages.Length; i++ ) {
                if( i == (int)status ) {
                    m_StatusPages [ i ].SetActive ( true );
                }
                else {
                    m_StatusPages [ i ].SetActive ( false );
                }
            }
        }

        string GetUpdateURL () {
            string updateUrl    = StatusCtrl.MonoRef.m_sUpdateURL;

            return updateUrl;
        }

        /// <summary>
        /// Only switches to the progress page; the bar and counter then move through
        /// ReceiveDownloadProgress.
        /// </summary>
        void StartGameDownload( ) {
            ChangeState ( Status.GameDownloadProc );
        }

        /// <summary>
        /// Ignores IDs not in the list. Type 1 carries a float fraction in Args for the bar. Type 2
        /// marks one game done: with three IDs, completions at counts 1 and 2 reset the bar and
        /// move the label to "2/3" and "3/3", and the completion at count 3 switches to the
        /// finished page. Any other type is logged as an error.
        /// </summary>
        void ReceiveDownloadProgress(int nType, int gameID, System.Object Args =  null) {
            if(m_DownloadGameIdList.Count > 0 && m_DownloadGameIdList.Contains(gameID)) {
                if(nType == 1 ) {
                    m_DownloadProgress.fillAmount = (float)(Args);
                }
                else if(nType == 2 ) {
                    if(m_DownloadGameIdList.Count == m_NowDownloadCnt) {
                        ChangeState(Status.GameDownloadFinish);
                    }
                    else {
                        m_DownloadProgress.fillAmount = 0.0f;
                        m_NowDownloadCnt++;
                        m_DownloadLabel.text = m_NowDownloadCnt.ToString() + "/" + m_DownloadGameIdList.Count.ToString();
                    }
                }
                else {
                    Debug.LogError("Download Error:" + nType);
                }
            }
        }
    }
}
