/*
 * Holds plain data records for fishing boat missions: a common record that is embedded in both a
 * normal-boat record and a VIP-boat record. Each constructor and its ClearData set the same
 * sentinel values (-1 for counts, time and status, empty strings, zero, false). A cleared instance
 * therefore reads like a fresh one. The wrapper classes reset through the existing common record
 * in place rather than replacing it.
 */
namespace FH_FishBoat
{
    public class BoatCommonData
    {
        public string m_sBoatID;
        public string m_sBoatName;
        public string m_sRewardID;
        public double m_dLeftTime;
        public int m_iBoatSkin;
        public int m_iStatus;
        public bool m_bActive;
        public FH_FishBoatMissionBoard m_BoardItem;

        public BoatCommonData()
        {
            this.m_sBoatID = string.Empty;
            this.m_sBoatName = string.Empty;
            this.m_sRewardID = string.Empty;
            this.m_iBoatSkin = 0;
            // -1 for time and status is the starting value that ClearData restores.
            this.m_dLeftTime = -1;
            this.m_iStatus = -1;
            this.m_bActive = false;
            this.m_BoardItem = null;
        }

        /// <summary>
        /// This resets the same fields as the constructor except m_BoardItem, which keeps whatever
        /// board reference it held.
        /// </summary>
        public void ClearData()
        {
            this.m_sBoatID = string.Empty;
            this.m_sBoatName = string.Empty;
            this.m_sRewardID = string.Empty;
            this.m_iBoatSkin = 0;
            this.m_dLeftTime = -1;
            this.m_iStatus = -1;
            this.m_bActive = false;
        }
    }

    public class NormalBoatData
    {
        public BoatCommonData m_CommonData;
        public string m_sMissionType;
        public int m_iMissionAmount;
        public int m_iMissionPlayerCount;

        public NormalBoatData()
        {
            this.m_CommonData = new BoatCommonData();
            this.m_sMissionType = string.Empty;
            this.m_iMissionAmount = -1;
            this.m_iMissionPlayerCount = -1;
        }

        public void ClearData()
        {
            // This clears the existing common instance in place, so any other holder of that
            // reference sees the reset values.
            this.m_CommonData.ClearData();
            this.m_sMissionType = string.Empty;
            this.m_iMissionAmount = -1;
            this.m_iMissionPlayerCount = -1;
        }

    }

    public class VIPBoatData
    {
        public BoatCommonData m_CommonData;
        public int m_iTotlaRewardTimes;
        public int m_iCurrenRewardTimes;
        public ProductInfo m_ProductInfo;

        public VIPBoatData()
        {
            this.m_CommonData = new BoatCommonData();
            this.m_iTotlaRewardTimes = -1;
            this.m_iCurrenRewardTimes = -1;
            // The product object is allocated once here; ClearData resets its fields rather than
            // creating a new one.
            this.m_ProductInfo = new ProductInfo();
        }

        public void ClearData()
        {
            this.m_CommonData.ClearData();
            this.m_iTotlaRewardTimes = -1;
            this.m_iCurrenRewardTimes = -1;
            // This resets the product field by field, so the same ProductInfo instance stays
            // referenced after clearing.
            this.m_ProductInfo.m_sPayID = string.Empty;
            this.m_ProductInfo.m_sProductID = string.Empty;
            this.m_ProductInfo.m_dPrice = 0;
            this.m_ProductInfo.m_dLocalPrice = 0;
            this.m_ProductInfo.m_sCurrencyName = string.Empty;
            this.m_ProductInfo.m_sLocalCurrencyName = string.Empty;
            this.m_ProductInfo.m_sFlashSaleID = string.Empty;
            this.m_ProductInfo.m_EventType = ProductInfo.EventKind.None;
        }
    }
}
