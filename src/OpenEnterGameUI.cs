/*
 * Creates a new copy of the UI prefab under m_TargetObj on each OpenUI call. The copy is placed at
 * the local position m_Position and scaled from zero to full size over m_fAppearTime with an
 * ease-out tween.
 */
using UnityEngine;

public class OpenEnterGameUI : MonoBehaviour
{
	#region RESOURCE REFERENCE

	[SerializeField]
	private GameObject	m_UIPrefab;
	[SerializeField]
	private GameObject	m_TargetObj;
	[SerializeField]
	private Vector3		m_Position			= new Vector3( 0f, 0f, 0f );
	[SerializeField]
	private float		m_fAppearTime		= 0.2f;	//上升时间

	#endregion

	#region MONOBEHAVIOUR METHOD

	// ================================================================================
	// PUBLIC 'MONOBEHAVIOUR LIKE' METHOD
	// ================================================================================

	public void						OpenUI()
	{
		GameObject popUpWindow = Instantiate(m_UIPrefab , m_TargetObj.transform.position, Quaternion.identity) as GameObject;
		popUpWindow.transform.parent	= m_TargetObj.transform;	//设定父物件
		// Starting at zero scale makes the window pop in through the tween instead of appearing at
		// full size.
		popUpWindow.transform.localScale	= Vector3.zero;	//重置比例
		popUpWindow.transform.localPosition	= m_Position;	//重置位置

		TweenScale windowTween = TweenScale.Begin(popUpWindow, m_fAppearTime, Vector3.one);//执行动画
		windowTween.method = UITweener.Method.EaseOut;
	}
	#endregion
}
