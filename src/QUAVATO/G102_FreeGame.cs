using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// The free game's side of the coin collect: it is handed the coin grid when the free game
    /// triggers and is brought back once the coin bar has finished counting.
    /// </summary>
    public class G102_FreeGame : MonoBehaviour
    {
        [SerializeField] private GameObject m_FreeGameRoot;

        /// <summary>Coin positions (wheel by row) that triggered the free game.</summary>
        [System.NonSerialized] public short[][] m_CoinPosition;
        /// <summary>True while the main game's coin bar counts and the free game waits.</summary>
        [System.NonSerialized] public bool m_bWaitCoinCollect;

        public void GetCoinPosition(short[][] _coinResult)
        {
            m_CoinPosition = new short[_coinResult.Length][];
            for (int i = 0; i < _coinResult.Length; i++)
            {
                m_CoinPosition[i] = (short[])_coinResult[i].Clone();
            }
            m_bWaitCoinCollect = true;
        }

        /// <summary>Back from the coin collect; _bCollected is true when the coins flew to the bar.</summary>
        public void BackFreeGame(bool _bCollected)
        {
            m_bWaitCoinCollect = false;
            if (m_FreeGameRoot != null)
            {
                m_FreeGameRoot.SetActive(true);
            }
        }
    }
}
