/*
 * On the first enable only, fills the bet info texts with each bet line value from the bet
 * controller times m_Cost. "N0" formats the result as a whole number with group separators, so 100
 * becomes 8,800. ValueAry needs at least as many entries as m_TextAry.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G77_InfoBet : MonoBehaviour
    {
        [SerializeField]
        private UGUI_GameInfoPage m_InfoPage;
        [SerializeField]
        private G77_BetCtrl m_BetCtrl;
        [SerializeField]
        private Text[] m_TextAry;
        private int m_TextAryLength;

        [SerializeField]
        private int m_Cost = 88;

        private bool m_IsInited;

        private void Awake()
        {
            m_TextAryLength = m_TextAry.Length;
            m_IsInited = false;
        }

        private void OnEnable()
        {
            if(!m_IsInited)
            {
                Show(m_BetCtrl.GetBetLineAry());
            }

            m_IsInited = true;
        }

        public void Show(double[] ValueAry)
        {
            for(int i = 0; i < m_TextAryLength; i ++)
            {
                m_TextAry[i].text = (ValueAry[i] * m_Cost).ToString("N0"); 
            }
        }
    }
}
