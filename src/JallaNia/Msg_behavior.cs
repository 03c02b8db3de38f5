/*
 * Opens and closes a popup window with an optional scale-in animation. ShowWindow and CloseWindow
 * toggle the window and its background through initBG. initBG hooks the CloseButton once and, when
 * needTween is set, resets the scale to zero so that FixedUpdate can grow the window along the
 * first WindowActionCurve until MaxTime.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace JallaNia
{
	public class Msg_behavior : MonoBehaviour
	{
		public GameObject msgWindow;
		public GameObject BgImage;
		private GameObject RawBgImage;

		/// <summary>
		/// 開啟或關閉自動開關動畫
		/// </summary>
		private bool IsTweenOpen = false;
		[SerializeField] private float frame = 0;
		public float MaxTime;
		[SerializeField]
		public List<AnimationCurve> WindowActionCurve = new List<AnimationCurve>();
		private AnimationCurve actionCurve = new AnimationCurve();
		public bool needTween = true;

		private bool hasaddlistener;

		private void FixedUpdate()
		{
			// open window auto action  panel
			if (needTween && IsTweenOpen)
			{
				TweenOpen();
			}
		}

		void Start()
		{
		}

		private void OnValidate()
		{
			// Whenever the component is validated in the editor, msgWindow is reset to this
			// component's own GameObject.
			msgWindow = this.gameObject;
		}


		public void CloseWindow(GameObject btn = null)
		{
			msgWindow.SetActive(false);
			initBG(false);
		}
		public void ShowWindow(GameObject btn = null)
		{
			msgWindow.SetActive(true);
			initBG(true);
		}

		public void initBG(bool isopen)
		{
			string wname = msgWindow.transform.root.name;
			string BGName = wname + "/PopWindow/";
			string wPath = wname;
			
			// If CloseButton is missing, Find returns null and GetComponent throws, and the catch
			// lets the background and tween setup still run.
			try
			{
				Button closebtn = msgWindow.transform.Find("CloseButton").GetComponent<Button>();
				// The flag keeps repeated opens from stacking duplicate click listeners.
				if(!hasaddlistener)
				{
					closebtn.onClick.AddListener((() => { _OnClick(msgWindow.transform.Find("CloseButton").gameObject); }));
					hasaddlistener = true;
				}
			}
			catch (System.Exception)
			{
            }

			BgImage.SetActive(isopen);
			//ON/OFF動畫效果
			frame = 0;
			IsTweenOpen = isopen;
			if (needTween)
			{
				msgWindow.transform.localScale = Vector3.zero;
			}
		}

		private void _OnClick(GameObject a)
		{
			CloseWindow(a);
		}

		public void SetTweenActive(bool isopen)
		{
			IsTweenOpen = isopen;
		}
		// 伸縮動畫控制
		public void TweenOpen()
		{
			actionCurve = WindowActionCurve[0];
			// Scale follows the curve value at the elapsed time, so a curve reaching 1 at MaxTime
			// ends at full size, and frame advances by the fixed step on each call.
			msgWindow.transform.localScale = Vector3.one * actionCurve.Evaluate(frame);

			frame += Time.fixedDeltaTime;
			//scale window

			if (!IsTweenOpen)
			{
				IsTweenOpen = true;
			}
			else if (frame >= MaxTime)
			{
				IsTweenOpen = false;
				frame = 0;
			}
		}

		public void EnableCloseBtn(bool open)
		{
			try
			{
				msgWindow.transform.Find("CloseButton").gameObject.SetActive(open);
			}
			catch (System.Exception)
			{
			}
		}
	}
}
