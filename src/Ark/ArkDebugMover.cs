/*
 * Per-frame touch controls for the ArkDebug text. One finger drags it, two moving fingers pinch to
 * change the font size, four fingers restore the reset position and size, and five fingers toggle
 * visibility.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;


namespace Ark
{
	public class ArkDebugMover : ArkSingletonBehavior<ArkDebugMover> {

		float touchDelta; 
		float speedTouch0; 
		float speedTouch1; 

		public float textMoveSpeed = 0.1f;
		public int textScaleSpeed = 3;
		float intervalSinceLastSwitch;

		/// <summary>
		/// Copied from the ArkDebug statics when the component is created, so later changes to
		/// PosX, PosY or FontSize are not picked up here.
		/// </summary>
		public Vector3 resetPosition = new Vector3(ArkDebug.PosX,ArkDebug.PosY,0);
		public int resetFontSize = ArkDebug.FontSize;
		float minPinchSpeed = 5.0F;
		float varianceInDistances = 1f;
		Vector2 prevDist = new Vector2 (0,0);
		Vector2 curDist = new Vector2 (0,0);

		float minVisbilitySwitchInterval = 0.5f;
		 bool logVisibility
		{
			// Reads and writes ArkDebug.GuiText without a null check; the caller below checks
			// first.
			get { return ArkDebug.GuiText.enabled;}
			set { ArkDebug.GuiText.enabled = value;}
		}


		void Update()	
		{

				// Grows every frame and is zeroed on each toggle, so holding five fingers flips
				// visibility at most once per 0.5 s.
				intervalSinceLastSwitch += Time.deltaTime;
				
				//Single Tap
				if (Input.touchCount == 1)
				{ 
					// The finger's pixel movement is scaled by frame time and textMoveSpeed, e.g.
					// 100 px over 0.02 s gives 2, times 0.1 adds 0.2 to the position.
					var touchDeltaPosition =  Input.touches[0].deltaPosition * Time.deltaTime;
					if (ArkDebug.GuiText != null)
					{
						ArkDebug.GuiText.transform.position += ((Vector3)touchDeltaPosition * textMoveSpeed);
					}
				}
				else if (Input.touchCount == 2)
				{
			
					if (Input.GetTouch(0).phase == TouchPhase.Moved)
					{
						if (Input.GetTouch(1).phase == TouchPhase.Moved)
						{ 
							curDist = Input.GetTouch (0).position - Input.GetTouch (1).position;
							// Rebuilds the two fingers' separation on the previous frame by
							// stepping each position back by its own deltaPosition.
							prevDist = ((Input.GetTouch (0).position - Input.GetTouch (0).deltaPosition) 
								- (Input.GetTouch (1).position - Input.GetTouch (1).deltaPosition));

							touchDelta = curDist.magnitude - prevDist.magnitude;
							speedTouch0 = Input.GetTouch (0).deltaPosition.magnitude / Input.GetTouch (0).deltaTime;
							speedTouch1 = Input.GetTouch (1).deltaPosition.magnitude / Input.GetTouch (1).deltaTime;

							// With varianceInDistances at 1 this shrinks when the gap did not grow
							// (touchDelta <= 0) and grows otherwise, e.g. fingers 3 px further
							// apart give +3 font size; either way one finger must move faster than
							// 5 px/s.
							if ((touchDelta + varianceInDistances <= 1)) 
							{ 
								if ((speedTouch0 > minPinchSpeed) || (speedTouch1 > minPinchSpeed))
								{
									if (ArkDebug.GuiText != null)
									{
										ArkDebug.GuiText.fontSize -= textScaleSpeed;
									}
								}
							}
							if ((touchDelta + varianceInDistances > 1)) 
							{
								if ((speedTouch0 > minPinchSpeed) || (speedTouch1 > minPinchSpeed))
								{
									if (ArkDebug.GuiText != null)
									{
										ArkDebug.GuiText.fontSize += textScaleSpeed;
									}
								}
							}
						}
					}
				}
				else if (Input.touchCount == 4)
				{ 
					if (ArkDebug.GuiText != null)
					{
						ArkDebug.GuiText.transform.localPosition = this.resetPosition;
						ArkDebug.GuiText.GetComponent<GUIText>().fontSize = this.resetFontSize;
					}
				} 
				else if (Input.touchCount == 5) 
				{ 
					if ((intervalSinceLastSwitch > minVisbilitySwitchInterval))
					{	
						intervalSinceLastSwitch = 0f;

						if (ArkDebug.GuiText != null)
						{
							logVisibility = !logVisibility;
						}
					}
				} 
		}
	}
}
