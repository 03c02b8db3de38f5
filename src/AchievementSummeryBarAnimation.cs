/*
 * Animates a UISprite's fill amount from a current value toward a target in fixed steps driven by
 * InvokeRepeating, and slides an optional particle transform along the filled edge. The
 * SetFillAmount overloads rebase values by a minimum so the bar shows (value - min) / (max - min),
 * work out a per-tick step from the update rate and total time, and restart the repeating
 * UpdateFill. Each tick, UpdateFill advances m_dCurrentValue, clamps it at the target, writes the
 * fill and moves the particle. Animation only starts while m_isAutoUpdate is on; otherwise the
 * target setters just store values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementSummeryBarAnimation : MonoBehaviour {

	#region
	public Transform m_UIRoot;
	public UISprite m_FrontSprite;
	public bool m_isAutoUpdate;
	public Transform m_ParticleObject;
	public UILabel m_ProgressLabel;
	#endregion

	#region
	/// <summary>
	/// Seconds an animation takes; the overloads with a time argument overwrite it, so later calls
	/// that use the stored time reuse the last time given, including the second leg of a refill.
	/// </summary>
	public double m_dTotalAnimationTime = 2;
	/// <summary>
	/// UpdateFill ticks per second; the gap between ticks is 1 / m_dUpdateFPS seconds, e.g. 5 gives
	/// 0.2 s.
	/// </summary>
	public double m_dUpdateFPS = 5;	
	#endregion

	/// <summary>
	/// Only x changes per tick; y and z are copied from the particle's starting position in Init.
	/// </summary>
	private Vector3 m_MoveParticleV3 = new Vector3(0, 0, 0);

	#region
	/// <summary>
	/// The rebasing overloads store current, target and max minus m_dMinValue, so 0 means empty and
	/// m_dMaxValue means full.
	/// </summary>
	private double m_dMinValue;
	private double m_dCurrentValue;
	private double m_dTargetValue;
	private double m_dMaxValue;
	private double m_dNextMaxValue;
	/// <summary>
	/// Amount added to m_dCurrentValue on each tick; its sign sets the direction.
	/// </summary>
	private double m_dUpdateValue;	
	#endregion	

	private float m_dFillPercen;

	#region - ( AnimatonTime + UpdateFPS )
	/// <summary>
	/// Planned tick count (fps × time, truncated) and ticks done so far; only the continue mode of
	/// SetFillAmount uses their difference, and m_iNowCountTime returns to 0 when an animation
	/// reaches its target.
	/// </summary>
	private int m_iTotalCountTime;
	private int m_iNowCountTime;	
	#endregion

	/// <summary>
	/// Current value in the rebased scale, as UpdateFill last left it.
	/// </summary>
	public double dCurrentValue {
		get {
			return m_dCurrentValue;
		}
	}

	public void SetAutoUpdate(bool _isOn)
	{
		m_isAutoUpdate = _isOn;
	}

	public void SetFpsAndTotalTime(float _fFps,float _fTotalTime)
	{
		m_dUpdateFPS = _fFps;
		m_dTotalAnimationTime = _fTotalTime;
	}

	#region -
	/// <summary>
	/// 裝原 FillAmount
	/// </summary>
	/// <param name="_fFillAmount"></param>
	public void SetFillAmount(double _fFillAmount)
	{
		// Out-of-range values are logged and ignored, leaving any running animation untouched.
		if (_fFillAmount > 1 || _fFillAmount < 0)
		{
			Debug.LogError("FillAmount need 0 ~ 1");
			return;
		}
		// Stops the animation first so the next tick cannot overwrite the direct value;
		// m_dCurrentValue is not changed.
		CancelInvoke("UpdateFill");
		m_FrontSprite.fillAmount = (float)_fFillAmount;
	}

	/// <summary>
	/// 裝原 FillAmount
	/// </summary>
	/// <param name="_dCurrentValue"></param>
	/// <param name="_dMaxValue"></param>
	public void SetCurrentValueAndMaxValue(double _dCurrentValue, double _dMaxValue)
	{
		// Stores raw values, without rebasing and without starting an animation.
		m_dCurrentValue = _dCurrentValue;
		m_dMaxValue = _dMaxValue;
	}

	/// <summary>
	/// 裝原 FillAmount
	/// </summary>
	/// <param name="_fCurrent"></param>
	public void SetCurrentNumber(double _fCurrent)
	{
		m_dCurrentValue = _fCurrent;
	}
	/// <summary>
	/// 裝原 FillAmount
	/// </summary>
	/// <param name="_fTarget"></param>
	public void SetTargetNumber(double _fTarget)
	{
		m_dTargetValue = _fTarget;
	}

	/// <summary>
	/// 裝原 FillAmount
	/// </summary>
	/// <param name="_dTarget"></param>
	public void SetFillAmountWithTarget(double _dTarget)
	{
		// Negative targets are clamped to 0; the max stays as set by an earlier call.
		if (_dTarget < 0)
		{
			_dTarget = 0;
		}
		m_dTargetValue = _dTarget;
		if (m_isAutoUpdate)
		{
			
			float fPerTime = 1 / (float)m_dUpdateFPS;
			// Step = distance × tick length / total time: current 0, target 50, 5 fps and 2 s give
			// 50 × 0.2 / 2 = 5 per tick, so ten ticks.
			m_dUpdateValue = ((m_dTargetValue - m_dCurrentValue) * (double)fPerTime / m_dTotalAnimationTime);
			CancelInvoke("UpdateFill");
			InvokeRepeating("UpdateFill", fPerTime, fPerTime);
			
		}
	}

	public void SetFillAmount(double _dCurrentValue, double _dMaxValue)
	{
		// A zero max would divide by zero, so the call does nothing; a current above max is capped
		// so the fill stays at most 1. This overload does not cancel UpdateFill.
		if (_dMaxValue == 0)
		{
			return;
		}

		if (_dCurrentValue > _dMaxValue)
		{
			_dCurrentValue = _dMaxValue;
		}

		double _dFillAmount = _dCurrentValue / _dMaxValue;
		m_FrontSprite.fillAmount = (float)_dFillAmount;
	}

	/// <summary>
	/// 以 Min,Max 數值，進行百分比換算
	/// </summary>
	/// <param name="_dMinValue"></param>
	/// <param name="_dCurrentValue"></param>
	/// <param name="_dTargetValue"></param>
	/// <param name="_dMaxValue"></param>
	public void SetFillAmount(double _dMinValue, double _dCurrentValue, double _dTargetValue, double _dMaxValue)
	{
		SetFillAmount(_dMinValue,_dCurrentValue,_dTargetValue,_dMaxValue,m_dTotalAnimationTime);
	}

	/// <summary>
	/// 已進度持續往上累加。
	/// </summary>
	/// <param name="_dMinValue"></param>
	/// <param name="_dTargetValue"></param>
	/// <param name="_dMaxValue"></param>
	public void SetFillAmountContinue(double _dMinValue, double _dTargetValue, double _dMaxValue)
	{
		CancelInvoke("UpdateFill");
		
		m_dMinValue = _dMinValue;
		
		// Target and max are rebased by the new minimum while m_dCurrentValue is left as it is, so
		// the bar carries on from where the last animation stopped.
		m_dTargetValue = _dTargetValue - _dMinValue;
		m_dMaxValue = _dMaxValue - _dMinValue;
		if (m_isAutoUpdate)
		{
			
			float fPerTime = 1 / (float)m_dUpdateFPS;
			m_dUpdateValue = ((m_dTargetValue - m_dCurrentValue) * (double)fPerTime / m_dTotalAnimationTime);
			InvokeRepeating("UpdateFill", fPerTime, fPerTime);
			
		}
	}

	/// <summary>
	/// 以 Min,Max 數值，進行百分比換算
	/// </summary>
	/// <param name="_dMinValue"></param>
	/// <param name="_dCurrentValue"></param>
	/// <param name="_dTargetValue"></param>
	/// <param name="_dMaxValue"></param>
	public void SetFillAmount(double _dMinValue, double _dCurrentValue, double _dTargetValue, double _dMaxValue, double _dUpdateTime, bool _isContinue = false)
	{
		
		m_dMinValue = _dMinValue;
		m_dCurrentValue = _dCurrentValue - _dMinValue;
		m_dTargetValue = _dTargetValue - _dMinValue;
		m_dMaxValue = _dMaxValue - _dMinValue;

		m_dTotalAnimationTime = _dUpdateTime;
		// Truncated tick count: 5 fps × 1.5 s gives 7.
		m_iTotalCountTime = (int)(m_dUpdateFPS * m_dTotalAnimationTime);

		if (m_isAutoUpdate)
		{

			float fPerTime = 1 / (float)m_dUpdateFPS;
			if (!_isContinue)
			{
				m_dUpdateValue = ((m_dTargetValue - m_dCurrentValue) * (double)fPerTime / m_dTotalAnimationTime);
			}
			else
			{
				// Spreads the remaining distance over the ticks left in the planned count: 10
				// planned, 4 done and a distance of 30 give 5 per tick.
				m_dUpdateValue = (m_dTargetValue - m_dCurrentValue) / (double)(m_iTotalCountTime - m_iNowCountTime);
			}
			CancelInvoke("UpdateFill");

			InvokeRepeating("UpdateFill", fPerTime, fPerTime);
			
		}
	}

	/// <summary>
	/// 為了像是在跑滿後，累加到對應位置，所以 dTargetValue 必須在 dMaxValue --> dNextMaxValue 之間
	/// </summary>
	/// <param name="_dMinValue"></param>
	/// <param name="_dCurrentValue"></param>
	/// <param name="_dTargetValue"></param>
	/// <param name="_dMaxValue"></param>
	/// <param name="_dNextMaxValue"></param>
	public void SetFillAmountAndRefillWhenFull(double _dMinValue, double _dCurrentValue, double _dTargetValue, double _dMaxValue, double _dNextMaxValue)
	{
		// A target beyond max first fills the bar to full, then restarts it with max as the new
		// minimum and climbs toward the target under nextMax.
		if (_dTargetValue >= _dMaxValue && _dTargetValue <= _dNextMaxValue)
		{
			// 依照比例換算時間
			double dUpdateTimeBefore = (_dMaxValue - _dCurrentValue) * m_dTotalAnimationTime / (_dTargetValue - _dCurrentValue);
			// Worked split: current 20, max 100, target 140 and 2 s total give 80 × 2 / 120 ≈ 1.33
			// s to fill and 40 × 2 / 120 ≈ 0.67 s after.
			double dUpdateTimeAfter = (_dTargetValue - _dMaxValue) * m_dTotalAnimationTime / (_dTargetValue - _dCurrentValue);

			// The first leg targets max itself, so UpdateFill clamps current to max and the fill
			// lands on exactly 1, which ReFillAmonut waits for.
			SetFillAmount(_dMinValue, _dCurrentValue, _dMaxValue, _dMaxValue, dUpdateTimeBefore);
			StartCoroutine(ReFillAmonut(_dMaxValue, _dMaxValue, _dTargetValue, _dNextMaxValue, dUpdateTimeAfter));
		}
		else if (_dTargetValue < _dMaxValue)
		{
			// Uses the stored total time, with no split.
			SetFillAmount(_dMinValue, _dCurrentValue, _dTargetValue, _dMaxValue);
		}
		else
		{
			// A target above nextMax is only logged.
			Debug.LogError("Data Error: _dMinValue: " + _dMinValue + ", _dCurrentValue: " + _dCurrentValue + ", _dTargetValue: " + _dTargetValue + ", _dMaxValue: " + _dMaxValue + ", _dNextMaxValue: " + _dNextMaxValue);
		}
	}

	IEnumerator ReFillAmonut(double _dMinValue, double _dCurrentValue, double _dTargetValue, double _dMaxValue, double _dUpdateTime)
	{
		// Polls once per frame until the first leg has filled the bar.
		while (m_FrontSprite.fillAmount < 1)
		{
			yield return null;
		}
		SetFillAmount(_dMinValue, _dCurrentValue, _dTargetValue, _dMaxValue, _dUpdateTime);
	}
	#endregion

	void Start()
	{
		Init();
	}
	private void Init()
	{
		if (m_ParticleObject != null)
		{
			// Keeps the particle's starting height and depth so MoveParticleEffect only moves it
			// along x.
			m_MoveParticleV3.y = m_ParticleObject.localPosition.y;
			m_MoveParticleV3.z = m_ParticleObject.localPosition.z;
		}
	}

	#region
	private void UpdateFill()
	{
		m_dCurrentValue += m_dUpdateValue;
		m_iNowCountTime++;

		// Stops once current reaches or passes the target in the step's direction; a zero step
		// meets the check on the first tick.
		if ((m_dCurrentValue >= m_dTargetValue && m_dUpdateValue >= 0) || (m_dCurrentValue <= m_dTargetValue && m_dUpdateValue <= 0))
		{
			// Clamping removes overshoot from the last step so the bar lands exactly on the
			// target.
			m_dCurrentValue = m_dTargetValue;
			CancelInvoke("UpdateFill");

			m_iNowCountTime = 0;
		}

		if (m_dUpdateValue > 0)
		{
			m_FrontSprite.fillAmount = (float)m_dCurrentValue / (float)m_dMaxValue;
		}
		else
		{
			// A step of zero or less uses the absolute ratio.
			m_FrontSprite.fillAmount = Mathf.Abs(((float)m_dCurrentValue / (float)m_dMaxValue));
		}

		MoveParticleEffect();
	}
	#endregion
	private void MoveParticleEffect()
	{
		if (m_ParticleObject == null)
		{
			return;
		}
		float fX = m_FrontSprite.localSize.x * m_FrontSprite.fillAmount;
		// The particle sits 10 units left of the fill edge but never left of the label width plus
		// 15: at sprite width 400, fill 0.5 gives 190, while fill 0.1 gives 30, below a label
		// width of 60, so x becomes 75.
		m_MoveParticleV3.x = (fX - 10) < m_ProgressLabel.width ? m_ProgressLabel.width + 15 : fX - 10;
		m_ParticleObject.localPosition = m_MoveParticleV3;
	}
}
