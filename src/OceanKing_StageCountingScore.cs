/*
 * Counts a prize up in stages. Each stage moves the label from the previous stage's cap
 * (STAGE_POINT times the bet) to the lower of its own cap and the target, over that stage's
 * interval. Between stages Update is locked for 0.3 s while sounds and the finish animation play.
 * When a stage ends on the target, the count-end sound plays and Finish follows. Create must be
 * called first: it plays the stage-0 sounds and sets iPlayStage to 1, which Update uses as a
 * 1-based stage number.
 */
using UnityEngine;
using OceanKing;
using System.Collections.Generic;


public class OceanKing_StageCountingScore : MonoBehaviour {

	public List<int> STAGE_POINT = new List<int>();
	public List<float> STAGE_TIME_INTERVAL = new List<float>();
	public int iTargetScore;
	public int iShowScore;
	public int iBet;
	public bool bIsFinish;
	float fCurrentStageTime;
	float fTotalTime;//init StartTime

	int iPlayStage;
	bool bIsLock;
	GameObject go;
	int iEndScore;
	public float STOP_COUNTING_TIME;
	bool isOtherPlayer;
	public OceanKing.OceanKing_FeatureKind KillByFeatureType = OceanKing.OceanKing_FeatureKind.NON;

	public ParticleSystem ps1;
	public ParticleSystem ps2;
	public ParticleSystem ps3;

	public void Create(GameObject _go, int _iTargetScore, int _iBet, bool _isOtherPlayer, OceanKing.OceanKing_FeatureKind _KillByFeatureType = OceanKing.OceanKing_FeatureKind.NON)
	{
		iTargetScore = _iTargetScore;		
		iBet = _iBet;		
		go = _go;
		isOtherPlayer = _isOtherPlayer;		
		KillByFeatureType = _KillByFeatureType;

		bIsFinish = false;
		bIsLock = false;
		iPlayStage = 0;		
		fTotalTime = 0;		
		
		PlayLockAudio(iPlayStage);
		PlayCountingAudio(iPlayStage);

		iPlayStage++;//開始第2鍋
	}

	// Use this for initialization
	void Start () {
			
		// Adds every stage interval plus one STOP_COUNTING_TIME per stage: intervals 1 and 1.5
		// with a stop time of 0.3 give 3.1.
		fTotalTime = 0;
		
		for (int i = 0; i < STAGE_TIME_INTERVAL.Count; i++) 
		{
			fTotalTime += STAGE_TIME_INTERVAL[i];
			fTotalTime += STOP_COUNTING_TIME;
		}	
	}
	
	// Update is called once per frame
	void Update () {
		
		if (!bIsLock && !bIsFinish)
		{
			fCurrentStageTime += Time.deltaTime;
			
			// iPlayStage is 1-based here, so index iPlayStage-1 is the running stage.
			if(fCurrentStageTime < STAGE_TIME_INTERVAL[iPlayStage-1])
			{
				// Trace with STAGE_POINT {10,50,200}, bet 5 and target 400. Stage 1 runs 0→50.
				// Stage 2 runs 50→250. Stage 3 starts at 250, and its cap of 1000 is above the
				// target, so it ends at 400.
				int startScore = iPlayStage-1 <= 0 ?  0 : STAGE_POINT[iPlayStage-2] * iBet;
				iEndScore = iTargetScore < STAGE_POINT[iPlayStage-1] * iBet ? iTargetScore : STAGE_POINT[iPlayStage-1] * iBet;
				// The last listed stage always ends at the target, even when the target is above
				// that stage's cap.
				iEndScore = iPlayStage-1 == STAGE_POINT.Count - 1 ? iTargetScore : iEndScore;

				iShowScore = (int)Mathf.Lerp(startScore, iEndScore, (fCurrentStageTime/STAGE_TIME_INTERVAL[iPlayStage-1]) );
				
				//五個字三個字兩個字時，字串長度不同
				UILabel labelText = go.GetComponentInChildren<UILabel>();
				labelText.text = string.Format("{0:N0}", iShowScore);
				float labelLength = labelText.localSize.x;

				// Each particle effect's x scale grows in proportion to the label width, so longer
				// numbers get wider effects.
				ps1.gameObject.transform.localScale = new Vector3(labelLength/105.6f, 1, 1);
				ps2.gameObject.transform.localScale = new Vector3(labelLength/190.2f, 1, 1);
				ps3.gameObject.transform.localScale = new Vector3(labelLength/118.8f, 1, 1);
			}
			else
			{
				//show number
				go.GetComponentInChildren<Animator>().SetBool("TriggerFinish", true);
				go.GetComponentInChildren<UILabel>().text = string.Format("{0:N0}", iEndScore);
				bIsLock = true;
				fCurrentStageTime = 0;
				
				//如果目標分數是停在此階段
				if(Mathf.Abs(iEndScore - iTargetScore) < 0.1f)	//float 相減取絕對值要0.1以下比較準
				{
					//結束
					PlayLockAudio(iPlayStage);
					bIsLock = true;
					iPlayStage = 0;
					fTotalTime = 0;
					Invoke("CountEndAudio", 0.3f);
					Invoke("Finish", 2f);

				}
				else
				{
					//下一鍋
					//鎖起來等結束動畫
					PlayLockAudio(iPlayStage);
					PlayCountingAudio(iPlayStage);
					iPlayStage++;
					Invoke("ReleaseLock", 0.3f);
				}
			}
		}
	}

	/// <summary>
	/// Stages 0 to 3 each map to one sound, with a separate set for other players; any other stage
	/// number plays nothing.
	/// </summary>
	void PlayLockAudio(int iPlayStage)
	{
		if(isOtherPlayer == true)
		{
			if(iPlayStage == 0)
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._enemy_count1_a_other,1f);
			else if(iPlayStage == 1)
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._enemy_count1_b_other,1f);
			else if(iPlayStage == 2)
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._enemy_count1_c_other,1f);
			else if(iPlayStage == 3)
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._29_whale_count1_f_other,1f);
		}
		else
		{
			if(iPlayStage == 0)
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._29_whale_count1_a,1f);
			else if(iPlayStage == 1)
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._29_whale_count1_b,1f);
			else if(iPlayStage == 2)
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._29_whale_count1_c,1f);
			else if(iPlayStage == 3)
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._29_whale_count1_f,1f);
		}
	}

	/// <summary>
	/// Only stages 0 to 2 have a counting sound, so a fourth stage counts silently.
	/// </summary>
	void PlayCountingAudio(int iPlayStage)
	{
		if(isOtherPlayer == true)
		{
			if(iPlayStage == 0)
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._enemy_count_a_other,1f);
			else if(iPlayStage == 1)
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._enemy_count_b_other,1f);
			else if(iPlayStage == 2)
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._enemy_count_c_other,1f);
		}
		else
		{
			if(iPlayStage == 0)
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._28_whale_count_a,1f);
			else if(iPlayStage == 1)
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._28_whale_count_b,1f);
			else if(iPlayStage == 2)
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._28_whale_count_c,1f);
		}
	}

	void ReleaseLock()
	{
		bIsLock = false;
	}

	void CountEndAudio()
	{
		if(isOtherPlayer == true)
		{
			OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._30_whale_countend_other,1f);
		}
		else
		{
			OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._30_whale_countend,1f);
		}
	}

	/// <summary>
	/// Runs 2 s after the final stage; setting bIsFinish stops Update for good.
	/// </summary>
	void Finish()
	{
		bIsLock = false;
		bIsFinish = true;
	}
}
