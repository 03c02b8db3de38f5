/*
 * Shows both PK players' remaining time and their end-of-game state. Start subscribes GetTime to
 * the PK system's remain-time event. Each message holds entries "0" and "1", each with a time and
 * a score. A time of 0 or more shows a clock that counts down locally, -1 marks the side as done,
 * and -2 shows it as waiting. A done side is removed and its score shown only once. Each side's
 * countdown coroutine is replaced on every update, and OnDestroy removes the subscription.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    using ValriZo;

    public class FishPK_TimeLeft : MonoBehaviour
    {
        public Text m_UserTime;
        public Text m_OppTime;
        public GameObject m_UserDone;
        public GameObject m_OppDone;
        public GameObject m_UserBullet;
        public GameObject m_OppBullet;
        public GameObject m_UserWaiting;
        public GameObject m_OppWaiting;
        public GameObject m_UserClock;
        public GameObject m_OppClock;
        Coroutine MyTime = null;
        Coroutine OppTime = null;

        public GameObject m_LDoneHint;
        public GameObject m_RDoneHint;
        public GameObject m_LWaitHint;
        public GameObject m_RWaitHint;
        public Sprite[] m_DonePlayerWord;
        /// <summary>
        /// Holds the done-hint sprite, chosen once in Start from the current language.
        /// </summary>
        Sprite _Done;
        /// <summary>
        /// Both times start at -2, which matches the waiting state.
        /// </summary>
        int i_LeftTime = -2;
        int i_RightTime = -2;
        /// <summary>
        /// Ensure that removing a player and showing the score happen once per side, even when -1
        /// arrives repeatedly.
        /// </summary>
        bool b_IsLeftDone = false;
        bool b_IsRightDone = false;
        public FishPK_TopBar m_PkTopBar;

        void Start()
        {
            GameClient.Instance.getPKGameSystem().Event_RemainTime += GetTime;
            b_IsLeftDone = false;
            b_IsRightDone = false;
            // Index 0 is used for every language other than CHT and CHS, so m_DonePlayerWord needs
            // three entries.
            _Done = m_DonePlayerWord[0];
            switch (LanguageManager.Instance.GetLanguage())
            {
                case "CHT":
                    _Done = m_DonePlayerWord[1]; break;
                case "CHS":
                    _Done = m_DonePlayerWord[2]; break;
            }
        }

        void GetTime(JSON data)
        {
            JSON _LeftData = data.ToJSON("0");
            JSON _RightData = data.ToJSON("1");
            i_LeftTime = _LeftData.ToInt("time");
            i_RightTime = _RightData.ToInt("time");
            double _LeftScore = _LeftData.ToDouble("score");
            double _RightScore = _RightData.ToDouble("score");

            if (i_LeftTime >= 0)
            {
                m_UserDone.SetActive(false);
                m_UserWaiting.SetActive(false);
                m_UserClock.SetActive(true);
                m_UserBullet.SetActive(true);
                // For 125 seconds, minute is 2 and seconds is 5, giving "02:05"; the % 60 on
                // minutes wraps at an hour, so 3725 also shows "02:05".
                int minute = (i_LeftTime / 60) % 60;
                int seconds = i_LeftTime % 60;
                m_UserTime.text = minute.ToString("D2") + ":" + seconds.ToString("D2");
                // Stops the previous countdown so that only one coroutine writes this text.
                if(MyTime!=null)
                    StopCoroutine(MyTime);
                MyTime = StartCoroutine(MyTimeCount(i_LeftTime));
            }
            else if (i_LeftTime == -1)
            {
                m_UserDone.SetActive(true);
                m_UserBullet.SetActive(false);
                m_UserWaiting.SetActive(false);
                m_UserClock.SetActive(false);

                if (!b_IsLeftDone)
                {
                    // Seat 0 is removed from the weapon, UI and player systems, and its final
                    // score is then displayed.
                    WeaponManager.Instance.PlayerLeft(0);
                    PlayerUIManager.Instance.PlayerLeft(0);
                    GameClient.Instance.getPlayerSystem().removePlayer(0);
                    PlayerUIManager.Instance.GetPlayerUICtrl(0).UpdateMoneyText(_LeftScore, true);
                    m_PkTopBar.ShowScoreResultParticle(_LeftScore, 0);
                    b_IsLeftDone = true;
                }

                // The done hint is refreshed on every -1 message, not only the first.
                m_LDoneHint.SetActive(true);
                m_LDoneHint.GetComponent<Image>().sprite = _Done;
                m_LWaitHint.SetActive(false);
            }
            else if (i_LeftTime == -2)
            {
                // Only -2 shows waiting; any other negative value leaves this side's display
                // unchanged.
                m_UserDone.SetActive(false);
                m_UserWaiting.SetActive(true);
                m_UserClock.SetActive(false);
                m_UserBullet.SetActive(false);
            }

            if (i_RightTime >= 0)
            {
                m_OppBullet.SetActive(true);
                m_OppClock.SetActive(true);
                m_OppDone.SetActive(false);
                m_OppWaiting.SetActive(false);
                int minute = (i_RightTime / 60) % 60;
                int seconds = i_RightTime % 60;
                m_OppTime.text = minute.ToString("D2") + ":" + seconds.ToString("D2");
                if (OppTime != null)
                    StopCoroutine(OppTime);
                OppTime = StartCoroutine(OppTimeCount(i_RightTime));
            }
            else if (i_RightTime == -1)
            {
                m_OppBullet.SetActive(false);
                m_OppDone.SetActive(true);
                m_OppClock.SetActive(false);
                m_OppWaiting.SetActive(false);

                if (!b_IsRightDone)
                {
                    WeaponManager.Instance.PlayerLeft(1);
                    PlayerUIManager.Instance.PlayerLeft(1);
                    GameClient.Instance.getPlayerSystem().removePlayer(1);
                    PlayerUIManager.Instance.GetPlayerUICtrl(1).UpdateMoneyText(_RightScore, true);
                    m_PkTopBar.ShowScoreResultParticle(_RightScore, 1);
                    b_IsRightDone = true;
                }

                m_RDoneHint.SetActive(true);
                m_RDoneHint.GetComponent<Image>().sprite = _Done;
                m_RWaitHint.SetActive(false);
            }
            else if (i_RightTime == -2)
            {
                m_OppBullet.SetActive(false);
                m_OppDone.SetActive(false);
                m_OppClock.SetActive(false);
                m_OppWaiting.SetActive(true);
            }
        }

        IEnumerator MyTimeCount(int sum)
        {
            // Each second lowers and redraws the time, so 10 shows "00:09" after one second and
            // stops at "00:00"; a sum of 0 or less never updates the text.
            int _temp = sum;

            while (_temp > 0)
            {
                yield return new WaitForSeconds(1);
                _temp -= 1;
                int minute = (_temp / 60) % 60;
                int seconds = _temp % 60;
                m_UserTime.text = minute.ToString("D2") + ":" + seconds.ToString("D2");
            }
        }

        IEnumerator OppTimeCount(int sum)
        {
            // Mirrors MyTimeCount for the opponent's text.
            int _temp = sum;

            while (_temp > 0)
            {
                yield return new WaitForSeconds(1);
                _temp -= 1;
                int minute = (_temp / 60) % 60;
                int seconds = _temp % 60;
                m_OppTime.text = minute.ToString("D2") + ":" + seconds.ToString("D2");
            }
        }

        private void OnDestroy()
        {
            // Without this removal, the event would keep calling GetTime on a destroyed component.
            GameClient.Instance.getPKGameSystem().Event_RemainTime -= GetTime;
        }
    }
}
