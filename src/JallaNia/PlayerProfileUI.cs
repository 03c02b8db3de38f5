using System;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    /// <summary>
    /// A player's profile board at the table: name, coins and gems of a seat or of any player,
    /// shown at a position; Event_CloseProfile tells the user id of the board that closed.
    /// </summary>
    public class PlayerProfileUI : MonoBehaviour
    {
        [SerializeField] Text m_NameText;
        [SerializeField] Text m_MoneyText;
        [SerializeField] Text m_GemText;
        [SerializeField] GameObject m_OtherPlayerButtons;

        public event Action<string> Event_CloseProfile;
        public string PlayerID { get; private set; }

        /// <summary>The board of seat's player.</summary>
        public void Show(int seat)
        {
            ValriZo.Player player = ValriZo.GameClient.Instance.getPlayerSystem().getPlayer(seat);
            if (player != null)
            {
                Fill(player);
            }
            gameObject.SetActive(true);
        }

        /// <summary>The board of player at position under parent; isOther shows the buttons for other players.</summary>
        public void Show(ValriZo.Player player, Vector3 position, Transform parent, bool isOther)
        {
            transform.SetParent(parent, true);
            transform.position = position;
            Fill(player);
            if (m_OtherPlayerButtons != null)
            {
                m_OtherPlayerButtons.SetActive(isOther);
            }
            gameObject.SetActive(true);
        }

        /// <summary>The board of a player known only by user id (from the lobby's lists).</summary>
        public void ShowFromLobby(int userID, Vector3 position, Transform parent)
        {
            transform.SetParent(parent, true);
            transform.position = position;
            PlayerID = userID.ToString();
            gameObject.SetActive(true);
            // The lobby server's display info of that user (as ProfileMessageCtrl asks it) fills the name, coins and gems.
            JSON request = new JSON();
            request["user_id"] = PlayerID;
            NetCnct.Instance.SendCmd(CMD.GET_USER_DISPLAY_INFO, request, ReceiveUserDisplay, CmdData.LEVEL.NOMRAL);
        }

        void ReceiveUserDisplay(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
        {
            if (status != Ark.ArkClient.ResultStatus.SUCCESS || cmdData == null || !cmdData.fields.ContainsKey("data"))
            {
                return;
            }
            JSON data = (JSON)cmdData["data"];
            if (m_NameText != null)
            {
                m_NameText.text = data.ToString("nickname");
            }
            SetUIMoney(data.ToDouble("coin"));
            SetUIGem(data.ToInt("gem"));
        }

        public void Hide()
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            gameObject.SetActive(false);
            if (Event_CloseProfile != null)
            {
                Event_CloseProfile(PlayerID);
            }
            PlayerID = null; // a closed board is no open board (PlayerUIManager.CheckPlayerInfoOpened)
        }

        public void SetUIMoney(double money)
        {
            if (m_MoneyText != null)
            {
                m_MoneyText.text = money.ToString("N0");
            }
        }

        public void SetUIGem(int gem)
        {
            if (m_GemText != null)
            {
                m_GemText.text = gem.ToString("N0");
            }
        }

        void Fill(ValriZo.Player player)
        {
            PlayerID = player.id.ToString();
            if (m_NameText != null)
            {
                m_NameText.text = player.name;
            }
            SetUIMoney(player.coin);
            SetUIGem(player.gem);
        }
    }
}
