/*
 * Drives an NGUI button's look from its collider state and press events. It swaps background and
 * foreground sprites, offsets the foreground on press, and darkens the label. A check mode hides
 * the normal foreground and shows the CheckFg label instead. Update spots changes in the
 * collider's enabled state and tweens colours to the enabled or disabled set.
 */
using UnityEngine;

namespace QUAVATO
{
public class UIComboButton : MonoBehaviour
{

	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}
	
	public UISprite targetBG;
	public UISprite targetFG;
	public UIWidget[] targetWidgetAry;
	public UILabelPlus CheckFg;
	
	public UILabel buttonLabel;
	
	public Color targetBGDefaultColor = Color.white;
	public Color targetBGDisabledColor = Color.grey;
	public Color targetFGDefaultColor = Color.white;
	public Color targetFGDisabledColor = Color.grey;
	
	/// <summary>
	/// Enabled means a collider exists and is enabled. The setter stores the opposite value in
	/// bIsEnabledBefore so the next Update sees a mismatch and reapplies the visuals.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			var col = GetComponent<Collider>();
			return col && col.enabled;
		}
		set
		{
			var col = GetComponent<Collider>();
			
			bIsEnabledBefore = !value;
			
			if (!col) return;
			
			if (col.enabled != value) col.enabled = value;
		}
	}
	
	bool bIsEnabledBefore;
	
	/// <summary>
	/// Index 0 holds the normal sprite name and index 2 the pressed one.
	/// </summary>
	public string[] sTargetBGImg = new string[3];
	public string[] sTargetFGImg = new string[3];
	
	public bool bIsFixUiLabelY = false;
	public int iFixUILabelY = 3;
	
	Vector3 oriFGPos = Vector3.zero;
	Vector3 oriFGWPos = Vector3.zero;
	bool bIsCheckMode;
	
	void Start ()
	{
		// Starting mismatched makes the first Update apply the enabled or disabled colours.
		bIsEnabledBefore = !isEnabled;
		
		if (targetFG != null)
			oriFGPos = targetFG.transform.localPosition;
			
		if (CheckFg != null)
			oriFGWPos = CheckFg.transform.localPosition;
			
		if (buttonLabel != null)
		{
			// The label's starting colours are kept as the base that press and disabled darkening
			// subtract from.
			_cLabel = buttonLabel.color;
			_cOutline = buttonLabel.effectColor;
		}
	}
	
	public bool bIsSearch{ get{ return bIsCheckMode; } }
	
	Color _cLabel = default( Color );
	Color _cOutline = default( Color );
	/// <summary>
	/// Alpha is 0, so subtracting only darkens RGB. A white label becomes (0.8, 0.8, 0.8, 1).
	/// </summary>
	Color _cDarkLabel = new Vector4(0.2f, 0.2f, 0.2f, 0);
	Color _cDarkOutline = new Vector4(0.3f, 0.3f, 0.3f, 0);
	
	/// <summary>
	/// Does nothing while the button is disabled.
	/// </summary>
	public virtual void OnPress (bool isPressed)
	{
		int iMovePos = 0;
		if (isEnabled)
		{
			if (targetFG != null)
			{
				if (!bIsCheckMode)
				{
					targetFG.spriteName = isPressed ? sTargetFGImg[2] : sTargetFGImg[0];
					targetFG.MakePixelPerfect();
					
					if (bIsFixUiLabelY)
					{
						// With the offset set to 3, pressing lowers the foreground by 3 and
						// releasing raises it by 3. Press and release must pair up, or the
						// position drifts.
						if (isPressed)
							iMovePos -= iFixUILabelY;
						else
							iMovePos += iFixUILabelY;
							
						targetFG.transform.localPosition = new Vector3(targetFG.transform.localPosition.x, targetFG.transform.localPosition.y + iMovePos, targetFG.transform.localPosition.z);
					}
				}
				else
				{
					// In check mode the normal foreground is hidden and CheckFg takes the press
					// offset and tint.
					targetFG.gameObject.SetActiveRecursively(false);
				}
			}
				
			if (CheckFg != null)
			{
				if (!bIsCheckMode)
				{
					CheckFg.gameObject.SetActiveRecursively(false);
				}
				else if (bIsFixUiLabelY)
				{
					if (isPressed)
					{
						iMovePos -= iFixUILabelY;
						CheckFg.color = Color.yellow;
					}
					else
					{
						iMovePos += iFixUILabelY;
						CheckFg.color = Color.white;
					}
					
					CheckFg.transform.localPosition = new Vector3(CheckFg.transform.localPosition.x, CheckFg.transform.localPosition.y + iMovePos, CheckFg.transform.localPosition.z);
				}
			}
				
			if (targetBG != null)
			{
				targetBG.spriteName = isPressed ? sTargetBGImg[2] : sTargetBGImg[0];
				targetBG.MakePixelPerfect();
			}
								
			if (buttonLabel != null)
			{
				Color c = isPressed ? _cLabel - _cDarkLabel : _cLabel;
				TweenColor.Begin(buttonLabel.gameObject, 0.15f, c);
				
				buttonLabel.effectColor = isPressed ? _cOutline - _cDarkOutline : _cOutline;
			}
			
		}
	}
	
	public void handleFG()
	{
	}
	
	void resetFG()
	{
		if (targetFG != null)
		{
			if (bIsCheckMode)
			{
				if(CheckFg)
					CheckFg.gameObject.SetActiveRecursively(true);
				targetFG.gameObject.SetActiveRecursively(false);
			}
			
			if (targetFG != null)
			{
				targetFG.spriteName = sTargetFGImg[0];
				targetFG.MakePixelPerfect();
			}
		}
	}
	
	void ResetGiftName()
	{
		if (buttonLabel != null)
		{
		}
	}
	
	void SetGiftName(int iToolID)
	{
		if (buttonLabel != null)
		{
		}
	}
	
	void setFG(int iToolID)
	{
		if (targetFG != null)
		{
			if (bIsCheckMode)
			{
				if(CheckFg)
					CheckFg.gameObject.SetActiveRecursively(false);
				targetFG.gameObject.SetActiveRecursively(true);
			}
			
			if (targetFG != null)
			{
				targetFG.spriteName = sTargetFGImg[0];
				targetFG.MakePixelPerfect();
			}
		}
		
		
	}
	
	/// <summary>
	/// Restores the normal sprites. When offsets are enabled it also puts the foregrounds back at
	/// their Start positions, undoing any press shift left unpaired.
	/// </summary>
	void resetButton()
	{
		if (targetBG != null)
		{
			targetBG.spriteName = sTargetBGImg[0];
			targetBG.MakePixelPerfect();
		}
		
		if (targetFG != null)
		{
			if (bIsCheckMode)
			{
				if(CheckFg)
					CheckFg.gameObject.SetActiveRecursively(true);
				
				targetFG.gameObject.SetActiveRecursively(false);
			}
			
			{
				targetFG.spriteName = sTargetFGImg[0];
				targetFG.MakePixelPerfect();
							
				if (bIsFixUiLabelY)
				{
					targetFG.transform.localPosition = oriFGPos;
					
					if (CheckFg != null)
						CheckFg.transform.localPosition = oriFGWPos;
				}
			}
		}
	}
	
	/// <summary>
	/// Runs only on a change of enabled state. It resets the sprites, then tweens every part over
	/// 0.15 s to the matching colour set.
	/// </summary>
	void Update()
	{
		if (bIsEnabledBefore != isEnabled)
		{
			bIsEnabledBefore = isEnabled;
			
			resetButton();
			
			Color bgColor = isEnabled ? targetBGDefaultColor : targetBGDisabledColor;
			Color fgColor = isEnabled ? targetFGDefaultColor : targetFGDisabledColor;
			if(targetBG)
				TweenColor.Begin(targetBG.gameObject, 0.15f, bgColor);
			if(targetFG)
				TweenColor.Begin(targetFG.gameObject, 0.15f, fgColor);
			
			if (targetWidgetAry != null)
			{
				for(int i = 0; i < targetWidgetAry.Length; i++)
				{
					// Fully transparent widgets are skipped, so hidden parts stay hidden.
					if (targetWidgetAry[i].alpha > 0)
						TweenColor.Begin(targetWidgetAry[i].gameObject, 0.15f, fgColor);
				}
			}
			
			if (CheckFg != null)
				TweenColor.Begin(CheckFg.gameObject, 0.15f, fgColor);
			
			if (buttonLabel != null)
			{
				Color c = isEnabled ? _cLabel : _cLabel - _cDarkLabel;
				TweenColor.Begin(buttonLabel.gameObject, 0.15f, c);
				
				buttonLabel.effectColor = isEnabled ? _cOutline : _cOutline - _cDarkOutline;
			}
				
		}
	}
	
	/// <summary>
	/// Shows CheckFg and hides the normal foreground in check mode, and the reverse otherwise.
	/// </summary>
	public void SetCheckMode(bool bIsCheckMode)
	{
		this.bIsCheckMode = bIsCheckMode;
		
		if (CheckFg != null)
			CheckFg.gameObject.SetActiveRecursively(this.bIsCheckMode);
		
		if (targetFG != null)
			targetFG.gameObject.SetActiveRecursively(!this.bIsCheckMode);
	}
}
}
