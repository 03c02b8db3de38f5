/*
 * Base class for one prize cell on the board. Every visual hook is a virtual method that does
 * nothing, and GetRewardType returns an empty string, so subclasses override only what they
 * display.
 */
using UnityEngine;

/// <summary>
/// class LittleMarioGameSingleBlockBase.
/// 單項小瑪莉獎項的基底
/// </summary>
public class LittleMarioGameSingleBlockBase : MonoBehaviour
{
    #region Functions
    public virtual void SetUI(LittleMarioGameCtrlV2.TablePrizeData _Data)
    {
        //Do noting
    }

    /// <summary>
    /// Ignores a null transform and calls SetActive only when activeInHierarchy differs. Because of
    /// this, a child under an inactive parent still receives SetActive(true).
    /// </summary>
    protected void SetActive(Transform _Tf, bool _isActive)
    {
        if (_Tf == null || _Tf.gameObject == null)
        {
            return;
        }
        if (_Tf.gameObject.activeInHierarchy != _isActive)
        {
            _Tf.gameObject.SetActive(_isActive);
        }
    }

    public virtual void SetLight(bool _isLight)
    {
    }

    public virtual void SetTail(bool _isEnable, float _fAlpha)
    {
    }

    public virtual void SetHit(bool _isHit)
    {
    }

    public virtual void DemoLight(bool _isLight)
    {
    }

    public virtual string GetRewardType()
    {
        return string.Empty;
    }

    public virtual void SetBiggestBg()
    {
    }
    #endregion Functions
}
