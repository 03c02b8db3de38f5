/*
 * Shows a tip bubble while the object is pressed. On press, the frame sprite is sized to the label
 * plus padding and the tween root scales between two vectors. On release, the tween is disabled
 * and the scale snaps back. The BoxCollider is what lets NGUI deliver OnPress.
 */
using UnityEngine;

/// <summary>
/// Bubble可以顯示 詳細敘述
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class BubbleTips : MonoBehaviour {

    #region 公開變數
    //框框
    [SerializeField]
    private UISprite m_BgFrame;        
    //文字
    [SerializeField]
    private UILabel m_ValueLabel;
    //tween root
    [SerializeField]
    private Transform m_TweenRoot;
    //bubble tips弄出來大小
    [SerializeField]
    private Vector3 m_TweenScaleFromParms;
    [SerializeField]
    private Vector3 m_TweenScaleToParms;

    [SerializeField]
    private float m_TweenDuration;
    
    //框在的大小
    public int m_iWidthOfFrameBoard;
    public int m_iHeightOfFrameBoard;
    #endregion

    void Start()
    {
		// The bubble starts hidden at zero scale until the first press.
		m_TweenRoot.localScale = Vector3.zero;
    }

	/// <summary>
    /// 偵測Press
    /// </summary>
    /// <param name="press"></param>
    private void OnPress(bool press)
    {
        Debug.Log("BubbleTips", Debug.PrintLevel.all);
        if (press)
        {
			//擴增frame bubble的大小
			m_BgFrame.width = m_iWidthOfFrameBoard + m_ValueLabel.width;
			// The frame is padding plus label size: for example, 20 + 100 gives a frame 120 wide.
			m_BgFrame.height = m_iHeightOfFrameBoard + m_ValueLabel.height;

			//開始 tween
			TweenScale _TweenScale = TweenScale.Begin(m_TweenRoot.gameObject, m_TweenDuration, m_TweenScaleToParms);
			// Setting from after Begin makes every press start from m_TweenScaleFromParms rather
			// than from the current scale.
			_TweenScale.from = m_TweenScaleFromParms;    
        }

        else
        {
			TweenScale _RunningTween = m_TweenRoot.GetComponent<TweenScale>();
			if (_RunningTween != null) _RunningTween.enabled = false;
			m_TweenRoot.localScale = m_TweenScaleFromParms;		
        }
    }

}
