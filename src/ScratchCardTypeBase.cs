using UnityEngine;

//刮刮卡類型基底
public abstract class ScratchCardTypeBase : MonoBehaviour {
    /// <summary>
    /// 收到獎卡資料　int[] friut+score, bool bingo
    /// </summary>
    /// <param name="_DataJson">Data json.</param>
    public abstract void ReceiveNumberData(JSON _DataJson);
	/// <summary>
	/// Shows all winning spots at once, with no animation or sound.
	/// </summary>
	public abstract void ShowBingo();
	/// <summary>
	/// The callback fires after the whole bingo sequence ends.
	/// </summary>
	public abstract void ShowBingoAnima(System.Action _CallBack = null);
	public abstract void HideBingo();
}
