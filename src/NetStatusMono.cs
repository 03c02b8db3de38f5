/*
 * Shows and hides a network-status overlay made of a background sprite and a group of text labels,
 * each faded by alpha tweens. Start sizes the background for the current language and then hides
 * everything. SetEnable switches the objects on or off outright and also runs the text tweens.
 * ShowNetStatus fades both text and background, activating objects before a fade-in. When no text
 * tweens are assigned, they are looked up under the text root on first use.
 */
using UnityEngine;

public class NetStatusMono : MonoBehaviour  {

	public MultLangBehaviour m_TextLabelRoot;
	public UISprite m_BGSprite;


	public TweenAlpha[] m_TextTweenAlphaAry;
	public TweenAlpha m_BGTweenAlpha;

	/// <summary>
	/// 初始化
	/// </summary>
	public void Start()
	{
		if(m_BGSprite != null)
		{
			// Both Chinese variants get a width of 1000, and every other language gets 1408.
			if(MultLang.NowLangType == MultLang.LangType.zh_Hant)
			{
				m_BGSprite.width = 1000;
			}
			else if(MultLang.NowLangType == MultLang.LangType.zh_Hans)
			{
				m_BGSprite.width = 1000;
			}
			else
			{
				m_BGSprite.width = 1408;	
			}
		}

		// The overlay always starts hidden, whatever its state in the scene.
		SetEnable(false);
	}

	public void SetEnable(bool bIsShow)
	{
		if(m_BGTweenAlpha != null)
		{
			m_BGTweenAlpha.gameObject.SetActive(bIsShow);
		}

		if(m_TextLabelRoot != null)
		{
			m_TextLabelRoot.gameObject.SetActive(bIsShow);
			SetTweenEnable(bIsShow);
		}
	}
	
	/// <summary>
	/// 啟用元件
	/// </summary>
	private void SetTweenEnable(bool bIsShow)
	{
		// An unset or empty array is filled from every TweenAlpha under the text root, inactive
		// ones included, so m_TextLabelRoot must be assigned here.
		if(m_TextTweenAlphaAry == null || m_TextTweenAlphaAry.Length == 0)
		{
			m_TextTweenAlphaAry = m_TextLabelRoot.GetComponentsInChildren<TweenAlpha>(true);
		}

		if(m_TextTweenAlphaAry != null )
		{	
			if(bIsShow)
			{
				m_TextLabelRoot.gameObject.SetActive(true);
			}

			for(int i = 0 ; i < m_TextTweenAlphaAry.Length ; ++i)
			{
				if(bIsShow)
				{
					// Forward fades in and reverse fades out; the objects are activated
					// before the fade-in plays.
					m_TextTweenAlphaAry[i].PlayForward();
				}
				else
				{
					m_TextTweenAlphaAry[i].PlayReverse();
				}
			}
		}
	}
	
	/// <summary>
	/// 顯示網路訊息
	/// </summary>
	public void ShowNetStatus(bool bIsShow)
	{
		// 開啟時間
		SetTweenEnable(bIsShow);

		if(m_BGTweenAlpha != null)
		{
			if(bIsShow)
			{
				m_BGTweenAlpha.gameObject.SetActive(true);
				m_BGTweenAlpha.PlayForward();
			}
			else
			{
				// On hide the background object stays active and only its alpha is reversed.
				m_BGTweenAlpha.PlayReverse();
			}
		}
	}
}
