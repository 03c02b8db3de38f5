/*
 * Collects the local positions of the down-bar marker transforms into a GenericGDK.DownBarPosSet.
 */
using UnityEngine;
namespace QUAVATO
{
    /// <summary>
    /// 控制 Down Bar 固定顯示的控制腳本 
    /// * HDR1_Ver.
    /// </summary>
	public class GG_DownBarAnchor : MonoBehaviour 
	{
		public Transform SpinPos;
		public Transform WinNumPos;
		public Transform BetPos;
		public Transform BetDec;
		public Transform BetAdd;

		public GenericGDK.DownBarPosSet BuildAndPassPosSet()
		{
			GenericGDK.DownBarPosSet _result = new GenericGDK.DownBarPosSet(); 

			// A marker that is not assigned is skipped, so its field keeps whatever value the new
			// DownBarPosSet starts with. Each value is localPosition, which is relative to the
			// marker's parent.
			if (SpinPos != null) {
				_result.SpinPos = SpinPos.localPosition;
			}
			if (WinNumPos != null) {
				_result.WinNumberPos = WinNumPos.localPosition;
			}
			if (BetPos != null) {
				_result.BetPos = BetPos.localPosition;
			}
			if (BetDec != null) {
				_result.BetDecPos = BetDec.localPosition;
			}
			if (BetAdd != null) {
				_result.BetAddPos = BetAdd.localPosition;
			}

			return _result;
		}
	}
}
