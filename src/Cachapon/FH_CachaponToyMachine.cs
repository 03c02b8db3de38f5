/*
 * Plain data holders for a cachapon machine. MachineData gathers a machine's controller,
 * identifiers, picture URLs, currency and win list, along with its PriceData options. Each
 * PriceData describes one draw option's count, amount, free count and ready flag.
 */
using System.Collections.Generic;

namespace Cachapon
{
    public class MachineData
    {
        public FH_CachaponMachineCtrl m_MachineCtrl;
        public double m_dCurrencyNum;
        public int m_iBgEffect;
        public bool m_bIsEvent;
        public string m_sMachineID;
        public string m_sPicUrl;
        public string m_sCurrencyPicUrl;
        public string m_sCurrencyType;
        public List<Items.ItemInfo> m_WinList;
        public List<PriceData> m_PriceList;

        /// <summary>
        /// Every string starts empty and both lists start allocated, so readers need no null checks
        /// before filling them.
        /// </summary>
        public MachineData()
        {
            m_MachineCtrl = null;
            m_dCurrencyNum = 0;
            m_iBgEffect = 0;
            m_bIsEvent = false;
            m_sMachineID = string.Empty;
            m_sPicUrl = string.Empty;
            m_sCurrencyPicUrl = string.Empty;
            m_sCurrencyType = string.Empty;
            m_WinList = new List<Items.ItemInfo>();
            m_PriceList = new List<PriceData>();
        }
    }

    public class PriceData
    {
        public double m_dDrawCount;
        public double m_dAmount;
        public double m_dFreeCount;
        public bool m_bIsReady;

        public PriceData()
        {
            m_dDrawCount = 0;
            m_dAmount = 0;
            m_dFreeCount = 0;
            m_bIsReady = false;
        }
    }
}
