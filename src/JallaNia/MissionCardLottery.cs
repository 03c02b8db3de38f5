/*
 * Runs the mission reward card draw. SetRewardData is subscribed to the mission system's reward
 * event and loads the server's reward and the candidate rewards onto the cards. The A_ methods
 * step the main animator through dealing, flipping, stacking and showing the cards by setting its
 * Lottery integer. The player picks a card, or a random one is picked after ten seconds.
 * ChangeTrueCard then reshuffles the candidates but forces the server's reward into the picked
 * slot, and the other cards fly away. OnClickGetRewardBtn grants the reward on click or after
 * another ten seconds, and ResetAllState restores the cards and hides the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JallaNia
{
    public class MissionCardLottery : MonoBehaviour
    {
        public Animator m_Animator;
        public Animator[] m_CardAnimator;

        public Button[] m_CardsBtn;
        public Image[] m_CardsImageBG;

        public Image[] m_CardsImage;
        public Text[] m_CardsImageText;

        public GameObject m_RewardBtn;

        public Text m_TimerCount;

        public GameObject m_Mask;

        public Text m_Collect;

        /// <summary>
        /// Taken from the same GameObject in Start. Its SpriteDic supplies the icon for each reward
        /// name.
        /// </summary>
        private SpritesBundle m_SpritesBundle;

        /// <summary>
        /// Count and name of the reward the server actually granted. These, not the card lists,
        /// decide what OnClickGetRewardBtn pays out.
        /// </summary>
        private int i_RewardNum;
        private string s_RewardName = string.Empty;
        private int i_ChoiceNumber;

        /// <summary>
        /// Parallel arrays of candidate counts and names, where index i describes card i.
        /// ChangeTrueCard always swaps both arrays together so each pair stays aligned.
        /// </summary>
        int[] m_RewardNumList;
        string[] m_RewardNameList;

        /// <summary>
        /// True while the player may still choose. ShowWaitCardAnimation checks it so delayed hint
        /// animations don't start after a choice.
        /// </summary>
        private bool b_CardChoiceEnable;
        private int i_PlayerChoiceNum;
        /// <summary>
        /// Seconds allowed both for picking a card and for claiming the reward before it happens
        /// automatically.
        /// </summary>
        private float m_MAX_WAIT_PLAYER_TIME = 10; //最大等待玩是有所動作時間

        /// <summary>
        /// Holds the running timeout and countdown coroutines so a click can stop them. Both fields
        /// are reassigned for the claim phase.
        /// </summary>
        private Coroutine WaitPlayerClick; // 等玩者動作協程
        private Coroutine ChoiceCardTime; // 自選卡牌倒數協程

        void Start()
        {
            m_Collect.text = LanguageManager.Instance.GetStaticString("COLLECT");
            m_SpritesBundle = GetComponent<SpritesBundle>();
            // Subscribed here and removed in OnDestroy, so the mission system doesn't keep calling
            // into a destroyed object.
            ValriZo.GameClient.Instance.getMissionSystem().Event_MissionReward += SetRewardData;
        }

        void OnDestroy()
        {
            ValriZo.GameClient.Instance.getMissionSystem().Event_MissionReward -= SetRewardData;
            m_SpritesBundle = null;
        }

        private void SetRewardData(JSON _data)
        {
            //管理者送
            m_Mask.SetActive(true);
            // The server's actual reward. The two lists below only supply the candidates printed
            // on the cards.
            s_RewardName = _data.ToString("mission_rewards");
            i_RewardNum = _data.ToInt("mission_rewards_count");

            m_RewardNumList = _data.ToArray<int>("mission_rewards_count_list");
            m_RewardNameList = _data.ToArray<string>("mission_rewards_list");

            // 把正確的值放進卡牌中
            for (int i = 0; i < m_CardsImageText.Length; i++)
            {
                // Indexes the count list by card-text slot, so the server list needs at least as
                // many entries as there are card texts.
                m_CardsImageText[i].text = m_RewardNumList[i].ToString("N0");
                if (s_RewardName==m_RewardNumList[i].ToString())
                {
                    i_ChoiceNumber = i;
                }
            }

            // A name without a case here leaves that card's previous sprite in place.
            for (int i = 0; i < m_RewardNameList.Length; i++)
            {
                switch(m_RewardNameList[i])
                {
                    case "money":
                        m_CardsImage[i].sprite = m_SpritesBundle.SpriteDic["CoinICON"];
                        break;
                    case "freeze":
                        m_CardsImage[i].sprite = m_SpritesBundle.SpriteDic["FreezeICON"];
                        break;
                    case "lock":
                        m_CardsImage[i].sprite = m_SpritesBundle.SpriteDic["LockICON"];
                        break;
                    case "violent":
                        m_CardsImage[i].sprite = m_SpritesBundle.SpriteDic["ViolentICON"];
                        break;
                    case "summon":
                        m_CardsImage[i].sprite = m_SpritesBundle.SpriteDic["SummonICON"];
                        break;
                }
            }
        }

        /// <summary>
        /// Lottery values set in this class: 1 deal, 2 stack, 3 show the cards, 4 reward claimed, 5
        /// reset.
        /// </summary>
        public void A_Licensing() //發牌
        {
            AudioManager.Instance.PlaySound("mission_poker_1");
            m_Animator.SetInteger("Lottery", 1);
        }
        public void A_CardOpen() //翻牌
        {
            // All cards go to state 0, then to state 1 with idle off after 0.5 s. After 1.5 s the
            // stacking step starts through A_CardCombine, so the flip sequence needs no further
            // call.
            for (int i = 0; i < m_CardAnimator.Length; i++)
            {
                m_CardAnimator[i].SetInteger("CardState", 0);
            }
            DOVirtual.DelayedCall(0.5f, () =>
            {
                for (int i = 0; i < m_CardAnimator.Length; i++)
                {
                    m_CardAnimator[i].SetInteger("CardState", 1);
                    m_CardAnimator[i].SetBool("CardIdle", false);
                }
            });
            DOVirtual.DelayedCall(1.5f, () =>
            {
                AudioManager.Instance.PlaySound("mission_poker_2");	//翻牌
                A_CardCombine();
            });
        }
        public void A_CardCombine() //牌堆
        {
            AudioManager.Instance.PlaySound("mission_poker_3");
            m_Animator.SetInteger("Lottery", 2);
        }
        public void A_ShowCard() //6牌
        {
            m_Animator.SetInteger("Lottery", 3);
            // Choice opens here. Each card gets a staggered hint animation while the ten-second
            // auto-pick and the on-screen countdown run in parallel.
            b_CardChoiceEnable = true;

            for (int i = 0; i < m_CardsBtn.Length; i++)
            {
                StartCoroutine(ShowWaitCardAnimation(i));
                m_CardsBtn[i].enabled = true;
            }

            m_TimerCount.gameObject.SetActive(true); //自選倒數
            WaitPlayerClick = StartCoroutine(AutoChoiceCardTime());
            ChoiceCardTime = StartCoroutine(Countdown());
        }

        void A_CardIdle()
        {
            for (int i = 0; i < m_CardAnimator.Length; i++)
            {
                // Card i turns idle after i/2 seconds; card 3, for example, waits 1.5 s, giving a
                // staggered wave.
                StartCoroutine(WaitCardIdleTime(i));
            }
        }

        /// <summary>
        /// Shared by a player click and the auto-pick. Num is the card index, 0 to 5 when picked
        /// randomly.
        /// </summary>
        public void OnClickCardBtn(int Num)
        {
            AudioManager.Instance.PlaySound("mission_poker_4");
            i_PlayerChoiceNum = Num;
            b_CardChoiceEnable = false; //關閉翻牌動作
            // When reached from AutoChoiceCardTime, this stops that same coroutine, which is
            // already at its last step.
            StopCoroutine(WaitPlayerClick); //關閉Btn倒數
            StopCoroutine(ChoiceCardTime); //關閉自選倒數

            m_TimerCount.gameObject.SetActive(false);

            for (int i = 0; i < m_CardsBtn.Length; i++)
            {
                m_CardsBtn[i].enabled = false;
                // Cancels any hint animation that ShowWaitCardAnimation has started.
                m_CardAnimator[i].SetBool("CardCloseChoice", false);
            }

            // Rewrites the card contents before the flip so the picked card shows the server's
            // reward.
            ChangeTrueCard(Num);
            m_CardAnimator[Num].SetInteger("CardState", 0);

            // After 1.5 s the picked card goes to state 3 and the rest to state 2. At 3.5 s the
            // others leave the screen and the claim phase starts.
            DOVirtual.DelayedCall(1.5f, () =>
            {
                AudioManager.Instance.PlaySound("mission_poker_5");	//選牌
                m_CardAnimator[Num].SetInteger("CardState", 3);
                for (int i = 0; i < m_CardAnimator.Length; i++)
                {
                    if (i != Num)
                        m_CardAnimator[i].SetInteger("CardState", 2);
                }
            });
            DOVirtual.DelayedCall(3.5f, () =>
            {
                for (int i = 0; i < m_CardAnimator.Length; i++)
                {
                    if (i != Num)
                    {
                        // Unpicked cards with an even index slide to y 200 and odd ones to y -200,
                        // fading over 0.5 s. The image and text fade along with the background.
                        if (i % 2 == 0)
                        {
                            m_CardsImageBG[i].gameObject.transform.DOLocalMove(new Vector3(0f, 200f, 0f), 0.5f);
                            m_CardsImageBG[i].gameObject.transform.GetComponent<Graphic>().CrossFadeAlpha(0f, 0.5f, false);
                            m_CardsImage[i].gameObject.transform.GetComponent<Graphic>().CrossFadeAlpha(0f, 0.5f, false);
                            m_CardsImageText[i].gameObject.transform.GetComponent<Graphic>().CrossFadeAlpha(0f, 0.5f, false);
                        }
                        else
                        {
                            m_CardsImageBG[i].gameObject.transform.DOLocalMove(new Vector3(0f, -200f, 0f), 0.5f);
                            m_CardsImageBG[i].gameObject.transform.GetComponent<Graphic>().CrossFadeAlpha(0f, 0.5f, false);
                            m_CardsImage[i].gameObject.transform.GetComponent<Graphic>().CrossFadeAlpha(0f, 0.5f, false);
                            m_CardsImageText[i].gameObject.transform.GetComponent<Graphic>().CrossFadeAlpha(0f, 0.5f, false);
                        }
                    }
                }
                // Moves the picked background along X to the negative of its holder's local X. A
                // holder at x=300, for example, sends it to -300, cancelling the holder's offset.
                m_CardsImageBG[Num].gameObject.transform.DOLocalMoveX(-m_CardAnimator[Num].transform.parent.localPosition.x, 0.5f);
                m_Animator.SetTrigger("LotteryReward");
                AudioManager.Instance.PlaySound("mission_poker_6");	//選牌
                m_RewardBtn.SetActive(true);
                m_RewardBtn.transform.DOScale(Vector3.one,0.7f);
                m_TimerCount.gameObject.SetActive(true);
                // The claim phase reuses the same coroutine fields, so OnClickGetRewardBtn stops
                // these.
                WaitPlayerClick = StartCoroutine(AutoReward());
                ChoiceCardTime = StartCoroutine(Countdown());
            });
        }

        /// <summary>
        /// 重新洗排像卡，將正確答案塞入正確牌位
        /// </summary>
        /// <param name="Num"></param>
        void ChangeTrueCard(int Num)
        {
            // 文字部分
            System.Random rand = new System.Random(System.Guid.NewGuid().GetHashCode());
            // Makes 500 random swaps among indices 0 to 5, moving names and counts together. The
            // fixed range means both lists need at least six entries.
            for (int i = 0; i < 500; i++)
            {
                int Target_01 = rand.Next(0, 6);
                int Target_02 = rand.Next(0, 6);

                int Temp_Num = m_RewardNumList[Target_01];
                string Temp_Name = m_RewardNameList[Target_01];

                m_RewardNumList[Target_01] = m_RewardNumList[Target_02];
                m_RewardNameList[Target_01] = m_RewardNameList[Target_02];

                m_RewardNumList[Target_02] = Temp_Num;
                m_RewardNameList[Target_02] = Temp_Name;
            }


            // 把正確答案塞入正確牌位
            for (int i = 0; i < m_RewardNumList.Length; i++)
            {
                // Finds the pair equal to the server's count and name and swaps it into slot Num.
                // If it sat before Num, the check matches again at Num and swaps it with itself.
                // If nothing matches, no slot changes.
                if(m_RewardNumList[i] == i_RewardNum && m_RewardNameList[i] == s_RewardName)
                {
                    m_RewardNumList[i] = m_RewardNumList[Num];
                    m_RewardNameList[i] = m_RewardNameList[Num];

                    m_RewardNumList[Num] = i_RewardNum;
                    m_RewardNameList[Num] = s_RewardName;
                }
            }
            // 把牌洗想後塞上去
            for (int i = 0; i < m_RewardNumList.Length; i++)
            {
                // Re-renders every card from the shuffled lists, using the same name-to-icon
                // mapping as SetRewardData.
                m_CardsImageText[i].text = m_RewardNumList[i].ToString("N0");
                switch (m_RewardNameList[i])
                {
                    case "money":
                        m_CardsImage[i].sprite = m_SpritesBundle.SpriteDic["CoinICON"];
                        break;
                    case "freeze":
                        m_CardsImage[i].sprite = m_SpritesBundle.SpriteDic["FreezeICON"];
                        break;
                    case "lock":
                        m_CardsImage[i].sprite = m_SpritesBundle.SpriteDic["LockICON"];
                        break;
                    case "violent":
                        m_CardsImage[i].sprite = m_SpritesBundle.SpriteDic["ViolentICON"];
                        break;
                    case "summon":
                        m_CardsImage[i].sprite = m_SpritesBundle.SpriteDic["SummonICON"];
                        break;
                }
            }
        }



        public void OnClickGetRewardBtn() //點選頒獎
        {
            m_RewardBtn.SetActive(false);
            StopCoroutine(WaitPlayerClick); //關閉Btn倒數
            StopCoroutine(ChoiceCardTime); //關閉自選倒數
            m_TimerCount.gameObject.SetActive(false);

            // Auto shooting is turned back on as the reward is granted.
            WeaponManager.Instance.m_bPauseAutoShoot = false;
            ValriZo.Player mainPlayer = ValriZo.GameClient.Instance.getGameSystem().getMainPlayer();
            Dictionary<int, int> buyDic = new Dictionary<int, int>();
            // Money goes to the HUD coin display after a 0.5 s delay. Each item reward maps its
            // name to its own item id, drops that many items at the main player's seat and
            // refreshes roulette data. A name with no case grants nothing here.
            switch (s_RewardName)
            {
                case "money":
                    PlayerUIManager.Instance.DoDelayHUDCoin(i_RewardNum, mainPlayer.seat, 0.5f);
                    break;
                case "freeze":
                    buyDic.Add(30003, i_RewardNum);
                    DropItemManager.Instance.BuyItemDrop(buyDic, mainPlayer.seat);
                    BuyCtrl.Instance.GetFishHunterMissionRouletteData();
                    break;
                case "lock":
                    buyDic.Add(30001, i_RewardNum);
                    DropItemManager.Instance.BuyItemDrop(buyDic, mainPlayer.seat);
                    BuyCtrl.Instance.GetFishHunterMissionRouletteData();
                    break;
                case "violent":
                    buyDic.Add(30002, i_RewardNum);
                    DropItemManager.Instance.BuyItemDrop(buyDic, mainPlayer.seat);
                    BuyCtrl.Instance.GetFishHunterMissionRouletteData();
                    break;
                case "summon":
                    buyDic.Add(30004, i_RewardNum);
                    DropItemManager.Instance.BuyItemDrop(buyDic, mainPlayer.seat);
                    BuyCtrl.Instance.GetFishHunterMissionRouletteData();
                    break;
            }
            buyDic.Clear();
            // Tells the server the reward is finished, through the mission system's
            // mission_rewards_finish message.
            ValriZo.GameClient.Instance.getMissionSystem().GetReward();

            m_Animator.SetTrigger("LotteryReward");
            m_Animator.SetInteger("Lottery", 4);
        }

        public void ResetAllState()
        {
            // The panel leaves the screen at once, while the deactivation waits 1.5 s below.
            transform.localPosition = new Vector3(90000, 90000, 0);//解決滑鼠一直出現問題
            m_Animator.SetInteger("Lottery", 5);
            // Shrinks the reward button to zero over 0.7 s so that the scale-up in OnClickCardBtn
            // starts from nothing next time.
            m_RewardBtn.transform.DOScale(Vector3.zero,0.7f);
            m_RewardBtn.SetActive(true);
            m_Mask.SetActive(false);
            for (int i = 0; i < m_CardAnimator.Length; i++)
            {
                // Puts back the position and alpha changed when the cards flew away. A zero-length
                // fade restores the alpha immediately.
                m_CardsImageBG[i].gameObject.transform.localPosition = Vector3.zero;
                m_CardsImageBG[i].gameObject.transform.GetComponent<Graphic>().CrossFadeAlpha(1f, 0f, false);
                m_CardsImage[i].gameObject.transform.GetComponent<Graphic>().CrossFadeAlpha(1f, 0f, false);
                m_CardsImageText[i].gameObject.transform.GetComponent<Graphic>().CrossFadeAlpha(1f, 0f, false);
            }
            DOVirtual.DelayedCall(1.5f,delegate
            {
                //關閉自己
                gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// t serves both as the card index and, halved, as the delay in seconds.
        /// </summary>
        IEnumerator WaitCardIdleTime(float t)
        {
            yield return new WaitForSeconds(t / 2);
            m_CardAnimator[(int)t].SetBool("CardIdle", true);
        }

        IEnumerator ShowWaitCardAnimation(float t)
        {
            // Card t waits t+1 seconds, so card 0 waits 1 s and card 5 waits 6 s. The hint is
            // skipped if a card was chosen meanwhile.
            int wait_t = (int)t + 1;
            yield return new WaitForSeconds(wait_t);
            if (b_CardChoiceEnable)
            {
                m_CardAnimator[(int)t].SetBool("CardCloseChoice", true);
            }
        }

        IEnumerator AutoChoiceCardTime()
        {
            yield return new WaitForSeconds(m_MAX_WAIT_PLAYER_TIME);
            // Picks any of the six indices with equal chance and handles it as if that card were
            // clicked.
            System.Random rnd = new System.Random(System.Guid.NewGuid().GetHashCode());
            var _temp = rnd.Next(0, 6);
            OnClickCardBtn(_temp);
        }

        IEnumerator AutoReward()
        {
            // Claims the reward if the button wasn't clicked within ten seconds.
            yield return new WaitForSeconds(m_MAX_WAIT_PLAYER_TIME);
            OnClickGetRewardBtn();
        }

        IEnumerator Countdown()
        {
            // Shows whole seconds from 10 down to 0, one step per second, ending after ten steps.
            // The timeout coroutine started alongside fires at about the same moment.
            float _Time = m_MAX_WAIT_PLAYER_TIME;
            m_TimerCount.text = _Time.ToString();

            while (_Time > 0)
            {
                yield return new WaitForSeconds(1);
                _Time--;
                m_TimerCount.text = _Time.ToString();
            }
        }
    }
}
