/*
 * Animates the number on a UILabel from a start value to a target over a set time, with an
 * AnimationCurve shaping progress. The Play overloads set the range and enable the component.
 * Update then advances a 0-to-1 progress value, writes the formatted number and, once progress
 * reaches 1, disables itself and invokes OnFinaction. SetNumber shows a value at once and stops
 * instead. CheckValue disables the component when the time is not positive or no label is set.
 */
using System;
using UnityEngine.Events;
using UnityEngine;

public class NumberAnimationCurve : MonoBehaviour
{
	public Action OnFinaction = null;

	public float m_fAnimationTime;
	public UILabel m_ActionLabel;
	public double m_dForm;
	public double m_dTo;
	public AnimationCurve m_AnimationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));

	public Boolean m_isInteger = false;
	public Boolean m_isThousandSeparator = false;
	public int m_iDecimals = 0;

	float m_fCurrent;
	float m_fRealAnimationTime;
	double m_dDistance;
	double m_dCurrentNumber;
	
	private bool m_isUsingMultLang = false;
	public bool isUsingMultLang
	{
		set
		{
			m_isUsingMultLang = value;
		}
	}

	void Start()
	{
		if (false == CheckValue())
		{
			this.enabled = false;
			return;
		}
		
		// Stored as a reciprocal so each step adds deltaTime divided by the duration: 2 seconds at
		// 0.02 per frame gives 0.01, reaching 1 after 100 steps.
		m_fRealAnimationTime = 1 / m_fAnimationTime;
		m_dDistance = m_dTo - m_dForm;
	}

	float m_fGap = 0f;
	public float Gap
	{
		set
		{
			m_fGap = value;
		}
	}

	public void SetNumber(double dNumber)
	{
		m_dForm = m_dTo = m_dCurrentNumber = dNumber;
		m_dDistance = 0;
		m_ActionLabel.text = GetNumerStr(dNumber);
		this.enabled = false;
	}

	public void Play(bool _isReset = true)
	{
		// Passing false keeps the current progress and resumes from there.
		if(_isReset)
			m_fCurrent = 0f;

		if (false == CheckValue())
		{
			this.enabled = false;
			return;
		}
		
		this.enabled = true;
	}

	public void Play(double _fForm, double _fTo)
	{
		m_dForm = _fForm;
		m_dTo = _fTo;
		m_dDistance = m_dTo - m_dForm;
		
		m_fCurrent = 0f;
		if (false == CheckValue())
		{
			this.enabled = false;
			return;
		}

		this.enabled = true;
	}

	public void Play(double _dTo)
	{
		// Starts from the last value shown, so a running animation continues toward the new
		// target.
		m_dForm = m_dCurrentNumber;
		m_dTo = _dTo;
		m_dDistance = m_dTo - m_dForm;

		Play(m_dForm, m_dTo);
	}

	public void SetAnimationTime(float fAnimationTime)
	{
		m_fAnimationTime = fAnimationTime;
		m_fRealAnimationTime = 1 / m_fAnimationTime;
	}
	
	public double GetNowNumber
	{
		get
		{
			return m_dForm + m_dDistance * m_AnimationCurve.Evaluate(m_fCurrent);
		}
	}

	float m_fCounter = 0f;

	void Update()
	{
		m_fCounter += Time.deltaTime;

		// Progress only moves on frames where the counter passes the gap, and then only by that
		// frame's deltaTime, so a gap lengthens the whole animation.
		if (m_fCounter > m_fGap)
		{
			m_fCounter = 0f;
			m_fCurrent += 1 * Time.deltaTime * m_fRealAnimationTime;
			double dValue = m_dForm + m_dDistance * m_AnimationCurve.Evaluate(m_fCurrent);
			string sString = GetNumerStr(dValue);

			m_dCurrentNumber = dValue;

			if (m_isUsingMultLang)
			{
				m_ActionLabel.text = sString;
			}
			else
			{
				m_ActionLabel.text = sString;
			}

			if (m_fCurrent >= 1)
			{
				this.enabled = false;
				if (OnFinaction != null)
					OnFinaction();
			}
		}
	}

	string GetNumerStr(double dValue)
	{
		string sString = string.Empty;
		if (m_isInteger && m_isThousandSeparator)
		{
			// N0 rounds to a whole number with group separators, e.g. 1234.6 becomes 1,235 in an
			// English culture.
			sString = dValue.ToString("N0");
		}
		else if (m_isInteger && m_isThousandSeparator == false)
		{
			sString = dValue.ToString("0");
		}
		else if (m_isThousandSeparator && m_isInteger == false)
		{
			sString = dValue.ToString("N" + m_iDecimals);
		}
		else
		{
			sString = dValue.ToString("F" + m_iDecimals);
		}

		return sString;
	}

	bool CheckValue()
	{
		if (m_fAnimationTime <= 0)
			return false;

		if (m_ActionLabel == null)
			return false;

		return true;
	}
}
