/*
 * Shows a treasure-bowl tag texture on an item whose price qualifies and slides it in with a
 * TweenPosition. Check decides visibility from TreasureBowlCtrl. The animation methods turn the
 * tween on only once a texture has been set.
 */
using UnityEngine;
using System.Collections;

public class TreasureBowlTag : MonoBehaviour {


	public UITexture m_TagUITexture = null;
	public TweenPosition m_TP = null;
	
	public bool Check(double _PriceValue)
	{
		// The price qualifies only when the event is live, a positive minimum is set, and the
		// price is strictly above it. With a minimum of 5, a price of 5.01 shows the tag but 5
		// does not. Returning false leaves the tag's current enabled state unchanged.
		if(TreasureBowlCtrl.Instance.IsLive() && TreasureBowlCtrl.Instance.fMinimumQualifyPrice > 0 && TreasureBowlCtrl.Instance.fMinimumQualifyPrice < _PriceValue)
		{
			// The texture is assigned only if none is set, so a tag that already has one keeps it.
			if(m_TagUITexture.mainTexture == null)
			{
				SetTagTexture(TreasureBowlCtrl.Instance.TagPic);
			}
			SetEnable(true);
			return true;
		}
		return false;
	}
	
	public void SetAnimationPosition(Vector3 _FromV3, Vector3 _ToV3)
	{
		m_TP.from = _FromV3;
		m_TP.to = _ToV3;
	}
	
	public void SetAnimationStartTime(float _fDelayTime)
	{
		StartCoroutine(StartAnimation(_fDelayTime));
	}

	public IEnumerator StartAnimation(float _fDelayTime)
	{
		yield return new WaitForSeconds (_fDelayTime);
		// With no texture, the delay passes and the tween stays off.
		if(m_TagUITexture.mainTexture != null)
		{
			m_TP.enabled = true;
		}
	}
	
	public void StartAnimation()
	{
		if(m_TagUITexture.mainTexture != null)
		{
			m_TP.enabled = true;
		}
	}
	
	public void SetTagTexture(Texture _Texture)
	{
		m_TagUITexture.mainTexture = _Texture;
	}
	
	public void SetUIWidgeSize(int _iX, int _iY)
	{
		m_TagUITexture.width = _iX;
		m_TagUITexture.height = _iY;
	}
	
	public void SetEnable(bool _isEnable)
	{
		m_TagUITexture.enabled = _isEnable;
	}
	
	public void SnapByParentScale()
	{
		// Divides the size by the direct parent's scale and truncates to int, so the tag keeps its
		// on-screen size under a scaled parent. For example, width 100 under an x-scale of 2
		// becomes 50.
		int x = (int)(m_TagUITexture.width / this.gameObject.transform.parent.transform.localScale.x);
		int y = (int)(m_TagUITexture.height/ this.gameObject.transform.parent.transform.localScale.y);
		SetUIWidgeSize(x,y);
	}
}
