/*
 * Counts a score label up from zero to a target over a set time, keeping the label row roughly
 * centred. After a two-second pause it sets the child Animator's "isEnd" flag. Create must run
 * first to set the target and duration and reset the state; Update then advances the count each
 * frame until it finishes.
 */
using UnityEngine;
using OceanKing;


public class OceanKing_CountingScore : MonoBehaviour {
	public int iTargetScore;
	public float fTotalTime;
	public bool bIsFinish;
	public int iShowScore;
	float fCurrentTime;
	bool bIsFinishFadeOut;
	GameObject targetGameobject;
	float SIGN_FADE_OUT_TIME;

	public UILabel ui_score;
	public UISprite ui_win_text;
	public void Create(int _iTargetScore, float _fTotalTime)
	{
		iTargetScore = _iTargetScore;
		fTotalTime = _fTotalTime;
		bIsFinish = false;
		iShowScore = 0;
		fCurrentTime = 0;
		SIGN_FADE_OUT_TIME = 10f;

		ui_score.text = "0";

		GetComponentInChildren<Animator>().SetBool("isEnd", false);
	}

	// Use this for initialization
	void Start () {
		bIsFinishFadeOut = false;
	}
	
	// Update is called once per frame
	void Update () {

		if(!bIsFinish)
		{		
			fCurrentTime += Time.deltaTime;
			
			if(fCurrentTime < fTotalTime)
			{
				// The value is a linear interpolation by the elapsed fraction, truncated to int: a
				// target of 1000 over 2 s shows 250 at 0.5 s.
				iShowScore = (int)Mathf.Lerp(0,iTargetScore, (fCurrentTime/fTotalTime));
				
				ui_score.text = string.Format("{0:N0}", iShowScore);
				//置中
				float ui1Pos = 24f;
				float ui2RealWidth = ui_score.printedSize.x;
				float ui3RealWidth = ui_win_text.width;
				float ui_scale = 1;
				// Moves this transform left by half the combined width of the fixed 24 offset, the
				// printed score and the win sprite.
				float totalWidth = (ui1Pos + ui2RealWidth + ui3RealWidth) * ui_scale;
				float halfWidth  = totalWidth/2;
				Vector3 pos = transform.localPosition;
				transform.localPosition = new Vector3(-halfWidth, pos.y, pos.z);
			}
			else
			{
				// Writes the exact target here, since the interpolation above never reaches a
				// fraction of 1.
				ui_score.text = string.Format("{0:N0}", iTargetScore);
				bIsFinish = true;
				Invoke("TriggerFinishFadeOut", 2f);
				
			}
		}
	}
	
	public void TriggerFinishFadeOut()
	{
		GetComponentInChildren<Animator>().SetBool("isEnd", true);
	}
}
