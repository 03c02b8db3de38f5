/*
 * Moves a tooth object toward y = -140 at its own x while a chosen wheel sits below y = 0, and
 * destroys the object 0.8 seconds after Start.
 */
using UnityEngine;

namespace QUAVATO
{
	public class G100_DestroyToothAnime : MonoBehaviour 
	{
		public int m_FGFakeSymbolWheelIndex=0;

		[SerializeField]
		private Transform[] m_WheelMoveTform;
		private Vector2 m_TargetCurrentTform;
		[SerializeField]
		private float m_fToothMoveSpeed=12f;


		void Start () 
		{
			m_TargetCurrentTform = new Vector2(transform.position.x,-140.0f);
			Destroy(gameObject, 0.8f);
		}

		public void SetWheelMovePosition(Transform[] _pos)
		{
			m_WheelMoveTform = _pos;
		}

		void FixedUpdate () 
		{
			// 濾掉立刻轉盤的move
			if (m_WheelMoveTform[m_FGFakeSymbolWheelIndex].position.y < 0)
			{
				// Each physics step moves it 12 units, with no time scaling. The else branch
				// passes 0, so the tooth stays where it is.
				transform.position = Vector2.MoveTowards(transform.position, m_TargetCurrentTform, m_fToothMoveSpeed);
			}
			else
			{
				transform.position = Vector2.MoveTowards(transform.position, m_TargetCurrentTform, 0);
			}
		}
	}
}
