/*
 * Shows a value on a level-up box either as a single kept value or as an old-to-new pair. The
 * double overloads format the number with N and the given digit count, then call the string
 * overloads. Each string setter first deactivates each non-null value label, the keep label and
 * every non-null transition object, then passes its strings to SetLabelNum; the old-to-new setter
 * afterwards reactivates the non-null entries of m_OldToNewObjs.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelUpBoxContent : MonoBehaviour
{
    public GameObject m_OldLabel;
    public GameObject m_NewLabel;
    public List<GameObject> m_OldToNewObjs;
    public GameObject m_KeepLabel;

    private void SetAllLabelDeactive()
    {
        if (null != m_OldLabel)
        {
            m_OldLabel.gameObject.SetActive(false);
        }

        if (null != m_NewLabel)
        {
            m_NewLabel.gameObject.SetActive(false);
        }

        if (null != m_OldToNewObjs)
        {
            foreach (var obj in m_OldToNewObjs)
            {
                if (null != obj)
                {
                    obj.gameObject.SetActive(false);
                }
            }
        }

        if (null != m_KeepLabel)
        {
            m_KeepLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// N with a digit count groups thousands and rounds, so 1234.56 with 1 digit becomes 1,234.6
    /// under a culture using commas and periods.
    /// </summary>
    private void SetLabelNum(GameObject labelObj, double dNum, int iDigit)
    {
        SetLabelNum(labelObj, dNum.ToString("N" + iDigit));
    }

    private void SetLabelNum(GameObject labelObj, string sValue)
    {
    }

    public void SetKeepNum(double dNum, int iDigit)
    {
        SetKeepNum(dNum.ToString("N" + iDigit));
    }

    public void SetKeepNum(string sValue)
    {
        SetAllLabelDeactive();
        SetLabelNum(m_KeepLabel, sValue);
    }

    public void SetOldToNewNum(double dOldNum, double dNewNum, int iDigit)
    {
        SetOldToNewNum(dOldNum.ToString("N" + iDigit), dNewNum.ToString("N" + iDigit));
    }

    public void SetOldToNewNum(string sOldNum, string sNewNum)
    {
        SetAllLabelDeactive();
        SetLabelNum(m_OldLabel, sOldNum);
        SetLabelNum(m_NewLabel, sNewNum);

        if (null != m_OldToNewObjs)
        {
            foreach (var obj in m_OldToNewObjs)
            {
                if (null != obj)
                {
                    obj.gameObject.SetActive(true);
                }
            }
        }
    }
}
