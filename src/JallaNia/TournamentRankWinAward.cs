/*
 * Shows the end-of-tournament award popup and pays out the prize. onSettle reads the contest
 * number, coin prize, balance and top list from the settle JSON. It then switches between the win
 * and no-win boards, loads winner names and pictures, and picks a localized title. OnClick stops
 * the celebration sound, adds the prize through the player system and hides the popup. The
 * coin-drop effect waits for the player system's refresh event.
 */
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using System;
namespace JallaNia
{
    public class TournamentRankWinAward : MonoBehaviour
    {
        #region SerializeField
        [SerializeField]
        private Text m_WinCoinNumber;
        [SerializeField]
        private Text m_ContestTxt;
        [SerializeField]
        private Image[] m_RankPic;
        [SerializeField]
        private Text[] m_RankName;
        [SerializeField]
        private GameObject m_WinBoard;
        [SerializeField]
        private GameObject m_NoWinBoard;

		//錦標賽獎勵 - 翻譯字集
		[SerializeField]
		private Sprite[] m_TitleLang;
		//錦標賽獎勵 - 翻譯後顯示圖片
		[SerializeField]
		private Image m_TitleSprite;
		//錦標賽獎勵 - 恭喜恭喜
		[SerializeField]
		private Text m_WinText;
		//錦標賽獎勵 - 未得獎
		[SerializeField]
		private Text m_NoWinText;
		#endregion
		public System.Action OnClickBtnEvent;

        private bool m_IsGeting;
        private int m_WinCoin;
        private double m_PlayerScore;

        public void onSettle(JSON data)
        {
            m_ContestTxt.text = "No." + data.ToString("contest_sn");
            m_WinCoin = data.ToInt("coin_prize");

            // A prize of zero or less shows the no-win board instead.
            if (m_WinCoin > 0)
            {
                m_NoWinBoard.SetActive(false);
                m_WinBoard.SetActive(true);
                m_WinCoinNumber.text = m_WinCoin.ToString("N0");
            }
            else {
                m_NoWinBoard.SetActive(true);
                m_WinBoard.SetActive(false);
            }

            m_PlayerScore = data.ToDouble("balance");
            AudioManager.Instance.PlaySound(LoadingUI_AudioManager.MainAudio.Congra_Champagne_v02.ToString());
            JSON[] winner = data.ToArray<JSON>("top_list");
            // m_RankName and m_RankPic need at least as many entries as top_list, since each
            // winner indexes both arrays.
            for (int i = 0; i < winner.Length; i++)
            {



                m_RankName[i].text = winner[i].ToString("nickname");
                // A per-iteration copy is captured because the asynchronous picture callback may
                // run after the loop has moved i on.
                int _index = i;
                if (winner[i].ToJSON("third_party_info").ToString("type") == "facebook")
                {
                    PlayerUIManager.Instance.GetFBSprite(winner[i].ToJSON("third_party_info").ToString("id"), (Sprite s, string bid) => {
                        GameObject.DestroyImmediate(m_RankPic[_index].material.mainTexture);
                        m_RankPic[_index].sprite = s;
                    });
                }
                else {
                    m_RankPic[_index].sprite = PlayerUIManager.Instance.m_defaultPic;
                }


            }

			//根據語系顯示錦標賽獎勵標題
			if (LanguageManager.Instance.GetLanguage() == "CHT")
			{
                // m_TitleLang holds the CHT title at index 0, the CHS title at 1, and the fallback
                // for every other language at 2.
                m_TitleSprite.sprite = m_TitleLang[0];
			}
			else if (LanguageManager.Instance.GetLanguage() == "CHS")
			{
				m_TitleSprite.sprite = m_TitleLang[1];
			}
			else 
			{
				m_TitleSprite.sprite = m_TitleLang[2];
			}



			// Both texts are formatted with the rank as the single argument. SetNativeSize below
			// then resizes the title image to the chosen sprite.
			string fixWinawardString = String.Format(LanguageManager.Instance.GetStaticString("TOUR_WIN_AWARD"), data.ToString("rank"));
			m_WinText.text = fixWinawardString;

			string fixNowinString = String.Format(LanguageManager.Instance.GetStaticString("TOUR_NO_WIN"), data.ToString("rank"));
			m_NoWinText.text = fixNowinString;


			m_TitleSprite.SetNativeSize();
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        public void OnClick()
        {
            // Repeated clicks are ignored while m_IsGeting is set; the refresh callback clears it.
            if (m_IsGeting)
            {
                return;
            }

            // 停止撒錢音性
            AudioManager.Instance.StopSound("Congra_Champagne_v02");

            // The handler is subscribed before ReflashCoin so the refresh this call triggers is
            // caught, and it unsubscribes itself on its first call.
            GameClient.Instance.getPlayerSystem().OnReFlashEvent += onReflashCoinCB;
            GameClient.Instance.getGameSystem().AddMoneyToList(m_WinCoin);
            GameClient.Instance.getPlayerSystem().ReflashCoin(PlayerSystem.ReflashType.TournamentRank, m_WinCoin);

            gameObject.SetActive(false);

            if (OnClickBtnEvent != null)
            {
                OnClickBtnEvent();
            }
        }

        private void onReflashCoinCB(double coin, double gem, int vip_level)
        {
            GameClient.Instance.getPlayerSystem().OnReFlashEvent -= onReflashCoinCB;
            if (m_WinCoin != 0)
            {
                // Coins drop at the main player's seat only after the refreshed balance arrives.
                DropItemManager.Instance.DropCoins(1000, m_WinCoin, 0, GameClient.Instance.getGameSystem().getMainPlayerSeat(), Vector3.zero);
            }
            m_IsGeting = false;
        }
    }





}
