/*
 * Rolls the number shown in a UI Text on the same GameObject toward a target value over
 * m_dRollingTime seconds. Init reads the label's starting number once. The Set/Add methods then
 * fix a target and call SetIncreaseRate, which stores a per-second rate, the starting value and a
 * reset elapsed time. Each Update recomputes the current value from those three, clamps it at the
 * target, and writes it back to the label. The Now variants skip the rolling and redraw at once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class IG_UNumberAnimation : MonoBehaviour
{
    public string m_sNumDisplayType = "N0";///只顯示整數
    public bool m_bInteger = true;///只顯示整數
    double m_dCurrentNumber;/// 動畫當前的數字；Rolling Display Number

    double m_dTargetNumber;/// 動畫最終顯示的數字

    double m_dRollingTime = 1;/// 動畫時間

    double m_dIncreaseRate;/// (dTargetNumber - dOrgNumber) / dRollingTime; 每秒變化的數字量
    double m_dRollingPassTime;

    double m_dOrgNumber;///起始數字

    /// <summary>
    /// m_dCurrentNumber:動畫當前的數字；Rolling Display Number
    /// </summary>
    public double CurrentNumber
    {
        get
        {
            return m_dCurrentNumber;
        }
    }

    URollingCB m_RollingCB;

    UFinishRollingCB m_FinishRollingCB;

    private Text m_targetUILabel;

    void Start()
    {
        Init();
    }

    protected void Init()
    {
        // The label is looked up only while it is unassigned, so the starting number is parsed
        // once; later calls only redraw. An empty label counts as 0, and double.Parse throws on
        // text that is not a number.
        if(m_targetUILabel == null)
        {
            m_targetUILabel = GetComponent<Text>();

            if(m_targetUILabel != null)
            {
                if(m_targetUILabel.text == string.Empty)
                {
                    m_targetUILabel.text = "0";
                }

                m_dCurrentNumber = double.Parse(m_targetUILabel.text);
                m_dTargetNumber = m_dCurrentNumber;
            }
        }

        SetNumberToUILabel();
    }

    void Update()
    {
        if(m_targetUILabel != null)
        {
            // Nothing runs once the current value has reached the target, so a finished roll costs
            // no work per frame.
            if(m_dCurrentNumber != m_dTargetNumber)
            {
                m_dRollingPassTime += Time.deltaTime;
                if(m_bInteger)
                {
                    // The value comes from the start value plus rate times elapsed time, not by
                    // adding to itself each frame. Example: rolling 0 to 100 over 1 second gives a
                    // rate of 100, so after 0.25 s the value is 0 + (long)25 = 25. The cast
                    // truncates toward zero, so 10 to 0 at 0.25 s gives 10 + (long)(-2.5) = 8.
                    m_dCurrentNumber = m_dOrgNumber + (long) (m_dIncreaseRate * m_dRollingPassTime);
                }
                else
                {
                    m_dCurrentNumber = m_dOrgNumber + (m_dIncreaseRate * m_dRollingPassTime);
                }

                // The sign of the rate tells which side counts as overshooting. Snapping to the
                // exact target ends the roll, and the finish callback runs before the per-frame
                // callback of that same frame.
                if((m_dIncreaseRate > 0 && m_dCurrentNumber >= m_dTargetNumber) ||
                   (m_dIncreaseRate < 0 && m_dCurrentNumber <= m_dTargetNumber))
                {
                    m_dCurrentNumber = m_dTargetNumber;/// 滾動跳動數字，最後跳到原本的目標數字

                    if(m_FinishRollingCB != null)
                    {
                        m_FinishRollingCB();
                    }
                }

                if(m_RollingCB != null)
                {
                    m_RollingCB();
                }

                SetNumberToUILabel();
            }
        }
    }

    public void SetTargetNumber(double dTargetNumber)
    {
        ///保險起見，沒Init，先Init
        if(m_targetUILabel == null)
        {
            Init();
        }

        if(m_bInteger)
        {
            // In integer mode the fraction is dropped before the target is stored, so 12.9 becomes
            // 12 and -12.9 becomes -12.
            dTargetNumber = (long) dTargetNumber;
        }

        m_dTargetNumber = dTargetNumber;

        ///根據實際數字與目標數字 算出每秒數字改變量(m_dIncreaseRate)
        SetIncreaseRate(m_dCurrentNumber, m_dTargetNumber);

        if((m_dIncreaseRate > 0 && m_dTargetNumber < m_dCurrentNumber) || 
            (m_dIncreaseRate < 0 && m_dTargetNumber > m_dCurrentNumber))
        {
            SetTargetNumberNow(dTargetNumber);
            if(m_FinishRollingCB != null)
            {
                m_FinishRollingCB();
            }
        }
    }

    public void SetTargetNumberNow(double dTargetNumber)
    {
        if(m_targetUILabel == null)
        {
            Init();
        }

        if(m_bInteger)
        {
            dTargetNumber = (long) dTargetNumber;
        }

        m_dCurrentNumber = dTargetNumber;
        m_dTargetNumber = dTargetNumber;

        SetIncreaseRate(m_dCurrentNumber, m_dTargetNumber);

        SetNumberToUILabel();
    }

    public void AddTargetNumber(double dAddTargetNumber)
    {
        if(m_targetUILabel == null)
        {
            Init();
        }

        if(m_bInteger)
        {
            dAddTargetNumber = (long) dAddTargetNumber;
        }

        // Only the target moves, so the new roll starts from whatever value is on screen now.
        m_dTargetNumber = m_dTargetNumber + dAddTargetNumber;

        SetIncreaseRate(m_dCurrentNumber, m_dTargetNumber);

        if((m_dIncreaseRate > 0 && m_dTargetNumber < m_dCurrentNumber) ||
            (m_dIncreaseRate < 0 && m_dTargetNumber > m_dCurrentNumber))
        {
            SetTargetNumberNow(m_dTargetNumber);
            if(m_FinishRollingCB != null)
            {
                m_FinishRollingCB();
            }
        }
    }

    public void AddTargetNumberNow(double dAddTargetNumber)
    {
        if(m_targetUILabel == null)
        {
            Init();
        }

        if(m_bInteger)
        {
            dAddTargetNumber = (long) dAddTargetNumber;
        }

        // Both values move by the same amount, so a roll already running keeps its remaining gap
        // while the shown number jumps.
        m_dCurrentNumber = m_dCurrentNumber + dAddTargetNumber;
        m_dTargetNumber = m_dTargetNumber + dAddTargetNumber;

        SetIncreaseRate(m_dCurrentNumber, m_dTargetNumber);
        SetNumberToUILabel();
    }

    /// <summary>
    /// Returns the target, not the value currently shown.
    /// </summary>
    public double GetNumber()
    {
        return m_dTargetNumber;
    }

    private void SetNumberToUILabel()
    {
        if(m_targetUILabel != null)
        {
            // The display format (default "N0") sets the text, so decimals kept in non-integer
            // mode show only if the format includes them.
            m_targetUILabel.text = m_dCurrentNumber.ToString(m_sNumDisplayType);
        }
    }

    private void SetIncreaseRate(double dOrgNumber, double dTargetNumber)
    {
        // A new rate is computed from the full remaining gap on every Set/Add, so each call
        // restarts the timing from zero.
        m_dIncreaseRate = (dTargetNumber - dOrgNumber) / m_dRollingTime;
        m_dRollingPassTime = 0;
        m_dOrgNumber = dOrgNumber;
    }

    public void SetRollingTime(double dRollingTime)
    {
        // Zero or negative times are ignored. The new time only takes effect at the next Set/Add
        // call, which recomputes the rate.
        if(dRollingTime > 0)
        {
            m_dRollingTime = dRollingTime;
        }
    }

    public void ChangeIncreasRate(double mRollingTime)
    {
        // The new end rate comes from the whole target, not the remaining gap. Example: a target
        // of 200 and a time of 2 give 100 per second; a time of 0 or less gives a rate of 0.
        if(m_dTargetNumber == 0)
        {
            return;
        }

        if(mRollingTime > 0)
        {
            m_dRollingTime = mRollingTime;
        }

        double RateOfEnd;
        if(mRollingTime <= 0)
        {
            RateOfEnd = 0.0f;
        }
        else
        {
            RateOfEnd = m_dTargetNumber / m_dRollingTime;
        }
        
        if(m_DoTweenIncreasRate != null)
        {
            if(m_DoTweenIncreasRate.IsPlaying())
            {
                m_DoTweenIncreasRate.Pause();
            }
        }

        // Any running rate tween is paused, not killed, before the rate is eased from its current
        // value to the new one over 0.5 s. Because Update multiplies the rate by the full elapsed
        // time, changing it moves the shown value at once.
        m_DoTweenIncreasRate = DOTween.To(x => m_dIncreaseRate = x, (float) m_dIncreaseRate, (float) RateOfEnd, .5f);
    }

    private Tween m_DoTweenIncreasRate;

    public void SetFinishRollingCB(UFinishRollingCB cb)
    {
        m_FinishRollingCB = cb;
    }

    public void SetRollingCB(URollingCB cb)
    {
        m_RollingCB = cb;
    }
}
