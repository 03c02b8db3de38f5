/*
 * Sets up the main board view: it builds the GameBoard from parsed space data and places the Token
 * at the current position index. UITesting_Init reads space_list and current_space_index from JSON
 * and feeds them into Init.
 */
using UnityEngine;

namespace Monopoly.MainGame
{
    public class MainGameCtrl : MonoBehaviour
    {
        public GameBoard m_GameBoard;
        public Token m_Token;
        public Dice m_Dice;

        /// <summary>
        /// 只測試本頭，只初始化棋盤和玩家的 Token 所在位置
        /// </summary>
        public void UITesting_Init(JSON _data)
        {
            JSON[] _spaceList = _data.ToArray<JSON>("space_list");
            int _iCurrentIndex = _data.ToInt("current_space_index");
            SpaceInfo[] _spaceInfoAry = new SpaceInfo[_spaceList.Length];

            for (int i = 0; i < _spaceList.Length; i++)
            {
                JSON _spaceJson = _spaceList[i];
                _spaceInfoAry[i] = new SpaceInfo();
                _spaceInfoAry[i].JsonToSpaceInfoParser(_spaceJson);
            }

            Init(_spaceInfoAry, _iCurrentIndex);
        }

        public void Init(SpaceInfo[] _spaceInfoAry, int _posIdx)
        {
            // Without a board or token nothing is initialised and only an error is logged.
            if (m_GameBoard == null || m_Token == null)
            {
                Debug.LogError("[Monopoly] m_GameBoard or m_Token is null.");
                return;
            }

            m_GameBoard.InitBoard(_spaceInfoAry);
            // Hides the feature item on the token's current space; GameBoard ignores index 0 for
            // this call.
            m_GameBoard.SpaceSpecialItemHide(_posIdx);

            // The token gets the board's location transforms and the position index, then its glow
            // is turned on.
            m_Token.InitToken(m_GameBoard.m_SpaceLocationList, _posIdx);
            m_Token.SetGlowActive(true);
        }
    }
}
