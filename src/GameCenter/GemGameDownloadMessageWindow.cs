/*
 * A popup offers to download a game. On confirmation it queues the download and switches each
 * matching entrance item from its download tip to its progress bar. Start confirms at once without
 * waiting for a click when Ark.ArkLog.GetNetwork() returns 2. _sGemGameName must be set before
 * Start or a click, since it is the game id being matched.
 */
using UnityEngine;

namespace GameCenter 
{
	public class GemGameDownloadMessageWindow : PopUpMessageBase 
	{
		private string m_sGemGameName;

        public string _sGemGameName
        {
            get { return m_sGemGameName; }
            set { m_sGemGameName = value; }
        }
	
		void Start () 
		{
			ShowBlackScreenBlock(true);
			SortPanelDepth();
			if(Ark.ArkLog.GetNetwork() == 2)
			{
				ClickCollectButton();
			}
		}

		public void ClickCollectButton()
		{
			GameDownloadManager.Instance.AddDownload(_sGemGameName);
			EntranceItem[] entranceAry = GameCenterManager.Instance.m_EntranceCtrl.GetEntranceAry();
			for (int i = 0; i < entranceAry.Length; i++)
			{
				if (entranceAry[i].m_EntranceData.m_sGameID == _sGemGameName)
				{
					entranceAry[i].SetDownloadBarVisible(true);
					entranceAry[i].SetDownloadTipVisible(false);
				}
			}
			PopUpMessageCtrl.DestroyPopUpMessageMult(gameObject);

		}

		public void ClickCancelButton()
		{
			PopUpMessageCtrl.DestroyPopUpMessageMult(gameObject);
		}
	
	}

}
