using UnityEngine;

public class RewardAdIconMaker : MonoBehaviour {
	// Use this for initialization
	void Start () {
		CreateRewardAdIcon ();
	}

	private void CreateRewardAdIcon()
	{
		// The "RewardAdIcon" prefab must sit under a Resources folder.
		Object CopyObject = Resources.Load<Object>("RewardAdIcon");
		// Passing false keeps the prefab's local transform values under this parent.
		GameObject target = Instantiate(CopyObject,transform,false) as GameObject;
		target.transform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Filled from the server's "video" entry by RewardAdIconCtrl.
	/// </summary>
	public class RewardAdData
	{
		public bool m_bEnable;//這個icon 是否開啟 顯示
		public double m_dReward;//icon 上放的文字參數
	}
}
