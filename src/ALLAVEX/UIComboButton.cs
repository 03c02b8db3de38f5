/*
 * Drives a button's look from its collider's enabled flag and from press events. A press swaps the
 * background and foreground to their pressed sprites, can shift the foreground or check label
 * vertically, and darkens the labels. Enable changes are detected by polling in Update, which
 * resets the sprites and tweens every part to its enabled or disabled color. Check mode shows the
 * CheckFg label in place of the targetFG sprite. handleFG sets the button text to a localized gift
 * title chosen by the props type held in GameData.
 */
using UnityEngine;

namespace ALLAVEX
{
public class UIComboButton : MonoBehaviour {

	/// <summary>
	/// Holds the last collider state Update saw; storing the opposite of the current state forces
	/// Update to restyle on the next frame.
	/// </summary>
	private bool bIsEnabledBefore = true;
	public Color targetBGDefaultColor = Color.white;
	public Color targetBGDisabledColor = Color.grey;
	public Color targetFGDefaultColor = Color.white;
	public Color targetFGDisabledColor = Color.grey;

	public UISprite targetBG;
	public UISprite targetFG;
	public UIWidget[] targetWidgetAry;
	public UILabel CheckFg;
	public UILabel buttonLabel;
	public UILabel[] buttonSubLabel;
	/// <summary>
	/// Sprite names by state: index 0 is normal and index 2 is pressed.
	/// </summary>
	public string[] sTargetBGImg = new string[3];
	public string[] sTargetFGImg = new string[3];
	
	
	private Color _cLabel;
	private Color _cOutline;
	/// <summary>
	/// These are subtracted from the label and outline colors to darken them; their alpha is 0, so
	/// transparency is unchanged.
	/// </summary>
	private Color _cDarkLabel = new Vector4( 0.2f, 0.2f, 0.2f, 0 );
	private Color _cDarkOutline = new Vector4( 0.3f, 0.3f, 0.3f, 0 );
	
	public bool bIsFixUiLabelY=false;
	public int iFixUILabelY = 3;
	private bool bIsCheckMode = false;

	private Vector3 oriFGPos = Vector3.zero;
	private Vector3 oriFGWPos = Vector3.zero;

	public bool isEnabled
	{
		get
		{
			// Without a collider the button reads as disabled.
			Collider c = GetComponent<Collider>();
			return c && c.enabled;
		}
		set
		{
			Collider c = GetComponent<Collider>();
			
			// Storing the opposite value makes Update restyle even when the collider already
			// matched value or is missing.
			bIsEnabledBefore = !value;
			
			if (!c) return;
			if (c.enabled != value) c.enabled = value;
		}
	}

	void Start()
	{
		// Forces one restyle on the first Update.
		bIsEnabledBefore = !isEnabled;
		if ( targetFG != null ){
			oriFGPos = targetFG.transform.localPosition;
		}
		if ( CheckFg != null ){
			oriFGWPos = CheckFg.transform.localPosition;
		}
		
		if( buttonLabel != null )
		{
			// Pressed and disabled colors are derived from these captured values, so later edits
			// to the label's colors are not picked up.
			_cLabel = buttonLabel.color;
			_cOutline = buttonLabel.effectColor;
		}
	}
	
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}
	
	public virtual void OnPress (bool isPressed)
	{
		// The offset is local to each call: a press moves the part down by iFixUILabelY and a
		// release moves it back up, so with 3 a press takes y from 10 to 7 and the release returns
		// it to 10. Only one of targetFG and CheckFg moves per call, depending on check mode.
		int fixFgPos = 0;
		if ( isEnabled )
		{
			Debug.Log("OnPress( " + isPressed + " )", Debug.PrintLevel.all);
			if ( targetFG != null )
			{
				if ( !bIsCheckMode ){
					targetFG.spriteName = isPressed ? sTargetFGImg[2] : sTargetFGImg[0];
					targetFG.MakePixelPerfect();
					if ( bIsFixUiLabelY ){
						if ( isPressed )
							fixFgPos -= iFixUILabelY;
						else
							fixFgPos += iFixUILabelY;	
						targetFG.transform.localPosition = new Vector3( targetFG.transform.localPosition.x, 
						                                                targetFG.transform.localPosition.y + fixFgPos, 
						                                                targetFG.transform.localPosition.z );
					}
	
				}else{
					// In check mode the sprite foreground is hidden and the CheckFg label moves
					// instead.
					targetFG.gameObject.SetActiveRecursively( false );
				}
			}
			
			if ( CheckFg != null ){
				if ( !bIsCheckMode ){
					CheckFg.gameObject.SetActiveRecursively( false );
				}else{
					if ( bIsFixUiLabelY ){
						if ( isPressed ){
							fixFgPos -= iFixUILabelY;
							CheckFg.color = Color.yellow;							
						}else{
							fixFgPos += iFixUILabelY;
							CheckFg.color = Color.white;
						}
						CheckFg.transform.localPosition = new Vector3( CheckFg.transform.localPosition.x, 
						                                               CheckFg.transform.localPosition.y + fixFgPos, 
						                                               CheckFg.transform.localPosition.z );
					}
				}
				
			}
			
			if( targetBG != null )
			{
				targetBG.spriteName = isPressed ? sTargetBGImg[2] : sTargetBGImg[0];
				targetBG.MakePixelPerfect();
			}
			
			if( buttonLabel != null )
			{
				// With a white label, a press tweens the color over 0.15 s to (0.8, 0.8, 0.8, 1).
				Color c = isPressed ? _cLabel - _cDarkLabel : _cLabel;
				TweenColor.Begin( buttonLabel.gameObject, 0.15f, c );
				buttonLabel.effectColor = isPressed ? _cOutline - _cDarkOutline : _cOutline;
			}
			
			if(buttonSubLabel!=null && buttonSubLabel.Length>0)
			{
				for(int i=0;i<buttonSubLabel.Length;i++)
				{
					UILabel ui=buttonSubLabel[i];
					// Sub-labels reuse the colors captured from buttonLabel in Start, not their
					// own; without buttonLabel those stay at the default Color.
					Color c = isPressed ? _cLabel - _cDarkLabel : _cLabel;
					TweenColor.Begin( ui.gameObject, 0.15f, c );
					ui.effectColor = isPressed ? _cOutline - _cDarkOutline : _cOutline;
				}
			}
		}
	}
	
	/// <summary>
	/// The Default type shows title entry 0; any other type shows the entry at its value plus 1, so
	/// type 2 shows entry 3.
	/// </summary>
	public void handleFG(){
		PropsInfo.PropsType propsIdex = GameData.Instance.getPropsIndex();
		Debug.Log("handleFG + " + propsIdex, Debug.PrintLevel.all);
		if ( propsIdex == PropsInfo.PropsType.Default ){
			ResetGiftName();
		}else{
			SetGiftName( (int)propsIdex );
		}
	}
	
	private void resetFG(){
		if  ( targetFG != null ){
			if ( bIsCheckMode ){
				if ( CheckFg != null ){
					CheckFg.gameObject.SetActiveRecursively( true );
				}
				targetFG.gameObject.SetActiveRecursively( false );
			}
			// The foreground falls back to the original box images, which the next press or reset
			// will use.
			sTargetFGImg[0] = PropsInfo.sOriBoxImg[0];
			sTargetFGImg[1] = PropsInfo.sOriBoxImg[1];
			sTargetFGImg[2] = PropsInfo.sOriBoxImg[2];
			if ( targetFG != null ){
				targetFG.spriteName = sTargetFGImg[0];
				targetFG.MakePixelPerfect();
			}
		}
	}
	
	private void ResetGiftName(){
		if( buttonLabel != null )
			buttonLabel.text = MultLang.GetText( PropsInfo.sPropsTitleMulangIndex[0] ); 
	}
	
	private void SetGiftName( int iToolID ){
		if( buttonLabel != null )
			buttonLabel.text = MultLang.GetText( PropsInfo.sPropsTitleMulangIndex[(iToolID+1)] );
	}
	
	private void setFG( int iToolID ){
		if  ( targetFG != null ){
			if ( bIsCheckMode ){
				if ( CheckFg != null ){
					CheckFg.gameObject.SetActiveRecursively( false );
				}
				targetFG.gameObject.SetActiveRecursively( true );
			}
			// The tool ID selects a row of PropsInfo.sPropsImg that holds three state images.
			sTargetFGImg[0] = PropsInfo.sPropsImg[ iToolID, 0 ];
			sTargetFGImg[1] = PropsInfo.sPropsImg[ iToolID, 1 ];
			sTargetFGImg[2] = PropsInfo.sPropsImg[ iToolID, 2 ];
			if ( targetFG != null ){
				targetFG.spriteName = sTargetFGImg[0];
				targetFG.MakePixelPerfect();
			}
		}
	}
	
	/// <summary>
	/// Puts both sprites back to their normal image and, when the Y fix is on, snaps the foreground
	/// and the check label back to their Start positions, clearing any press offset still applied.
	/// </summary>
	private void resetButton(){        
		if ( targetBG != null ){
			targetBG.spriteName = sTargetBGImg[0];
			targetBG.MakePixelPerfect();
		}
		  
        if ( targetFG != null ){
			if ( bIsCheckMode ){
				if ( CheckFg != null ){
	            	CheckFg.gameObject.SetActiveRecursively( true );                        
				}
				targetFG.gameObject.SetActiveRecursively( false );
			}
           
            targetFG.spriteName = sTargetFGImg[0];
            
            targetFG.MakePixelPerfect();
        	if ( bIsFixUiLabelY ){
				targetFG.transform.localPosition = oriFGPos;
				if( CheckFg != null ){
					CheckFg.transform.localPosition = oriFGWPos;
				}
			}
        }
	}
	

	void Update()
	{
		// Polled every frame; the restyle below runs only when the collider state changes.
		if( bIsEnabledBefore != isEnabled )
		{
			bIsEnabledBefore = isEnabled;
			
			resetButton();

			Color co_BG = isEnabled ? targetBGDefaultColor : targetBGDisabledColor;
			Color co_FG = isEnabled ? targetFGDefaultColor : targetFGDisabledColor;
			
			if( targetBG != null )
			{
				TweenColor.Begin( targetBG.gameObject, 0.15f, co_BG );
			}
			
			if( targetFG != null )
			{
				TweenColor.Begin( targetFG.gameObject, 0.15f, co_FG );
			}
			if ( targetWidgetAry != null ){
			 	for ( int i = 0, max = targetWidgetAry.Length; i < max; ++i ){
					// Fully transparent widgets are skipped, so the tween's alpha does not make
					// them visible.
					if ( targetWidgetAry[i].alpha > 0 ){
						TweenColor.Begin( targetWidgetAry[i].gameObject, 0.15f, co_FG );
					}
				}
			}
            if ( CheckFg != null )
            {
                TweenColor.Begin( CheckFg.gameObject, 0.15f, co_FG );
            }
			
			if( buttonLabel != null )
			{
				Color c = isEnabled ? _cLabel : _cLabel - _cDarkLabel;
				TweenColor.Begin( buttonLabel.gameObject, 0.15f, c );
				buttonLabel.effectColor = isEnabled ? _cOutline : _cOutline - _cDarkOutline;
			}
			
			if(buttonSubLabel!=null && buttonSubLabel.Length>0)
			{
				for(int i=0;i<buttonSubLabel.Length;i++)
				{
					UILabel ui=buttonSubLabel[i];
					Color c = isEnabled ? _cLabel : _cLabel - _cDarkLabel;
					TweenColor.Begin( ui.gameObject, 0.15f, c );
					ui.effectColor = isEnabled ? _cOutline : _cOutline - _cDarkOutline;
				}
			}
		}
	}
	
	/// <summary>
	/// Shows exactly one foreground: the CheckFg label in check mode, otherwise the targetFG
	/// sprite.
	/// </summary>
	public void SetCheckMode( bool bIsCheckMode ){
		this.bIsCheckMode = bIsCheckMode;
		if ( CheckFg != null ){
			CheckFg.gameObject.SetActiveRecursively( this.bIsCheckMode );
		}
		if ( targetFG != null ){
			targetFG.gameObject.SetActiveRecursively( !(this.bIsCheckMode) );
		}
	}
	
}
}
