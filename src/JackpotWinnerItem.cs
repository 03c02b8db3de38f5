/*
 * Shows one jackpot winner: name, flag, reward, VIP sprite, and a distinct background for the
 * latest winner. When OpenInfo is called it reports the winner's user id through
 * HeadBtnClickEvent. Init fills the row and marks it initialized, UnInit clears the texts and that
 * mark, and OnEnable reloads the picture only for an initialized row.
 */
using UnityEngine;

public class JackpotWinnerItem : MonoBehaviour {
	
	private string UserID;
	private string FBID;
	private bool _IsInited;
	
	public UILabel NameLabel;
    
	public UILabel RewardLabel;
	public UILabelPlus RewardShadowLabel;

	public UISprite m_GameIconSprite;
	public UILabel m_GameIconNameLabel;

	public UISprite m_FlagSprite;

	public UserFBPic m_UserHeadPic;

	public NGUISpriteChange m_VipSprite; //Winner VIP Lv Sprite

	//Winner Bg
	public NGUISpriteChange m_WinnerBG;

	/// <summary>
	/// Head button click event.
	/// </summary>
	public delegate void HeadBtnClick(string strUserID);
	public HeadBtnClick HeadBtnClickEvent;

	public bool IsInited
	{
		get{return _IsInited;}
	}

    void Awake()
    {
		_IsInited = false;
    }
	
    void OnEnable()
    {
		if( _IsInited )
		{
            ReloadUserPic();
        }
    }
	
    public void Init(JackpotWinnerData data)
    {
		// A null data object leaves the row and its initialized state untouched.
		if( data == null )
			return;
		
		UserID = data.UserID;
		FBID = data.FBID;
		//show "user " first+last name
		NameLabel.text = data.UserName; 

		if (m_FlagSprite != null)
		{
			m_FlagSprite.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(data.Country);
		}

		RewardLabel.text = BaseFunc.RoundDownToPositiveIntStrWithComma(data.RewardAmount);
		//also show reward
		if (RewardShadowLabel != null)
		{
			// The shadow label copies the already formatted text, so both layers match.
			RewardShadowLabel.text = RewardLabel.text;
		}

		//JackpotWinner's VIP Logic
		if (m_VipSprite != null)
		{
            m_VipSprite.ChangeSprite(data.Vip);
		}

		//Winner Bg
		if (m_WinnerBG != null)
		{
			// Sprite 0 marks the latest winner, and sprite 1 is used for all others.
			if (data.isLastWinner)
			{
				m_WinnerBG.ChangeSprite(0);
			}
			else
			{
				m_WinnerBG.ChangeSprite(1);
			}
		}
		
		_IsInited = true;
	}
	
	public void UnInit()
	{
		// Only texts and ids are cleared. The flag, VIP and background sprites keep their last
		// values.
		UserID = string.Empty;
		//show "user " first+last name and reward
		NameLabel.text = string.Empty;
		RewardLabel.text = string.Empty;
		if (RewardShadowLabel != null)
		{
			RewardShadowLabel.text = string.Empty;
		}
		FBID = string.Empty;
		
		_IsInited = false;
	}
	
	public void ReloadUserPic()
	{
		Debug.Log("Set Winner Picture = " + UserID + " | FB ID = " + FBID, Debug.PrintLevel.all); 
    }

	/// <summary>
	/// when button click event, call this function.
	/// </summary>
	public void OpenInfo()
	{
		// After UnInit the id is empty, so clicking does nothing.
		if (HeadBtnClickEvent != null && !string.IsNullOrEmpty(UserID))
		{
			HeadBtnClickEvent(UserID);
		}
	}

    void OnDestroy()
    {

    }
}
