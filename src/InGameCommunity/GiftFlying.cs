/*
 * Flies a gift icon from one point to another along a three-point curved path while a TweenScale
 * plays over the same duration, then deactivates the object. Init must run before Move, because it
 * creates the waypoint transforms that each Move call repositions.
 */
using UnityEngine;

namespace InGameCommunity
{
	public class GiftFlying : MonoBehaviour 
	{
		[SerializeField] private UISprite m_GiftSprite;
		public float m_fSameSideBias;

		private Transform[] m_Path;

		/// <summary>
		/// Creates three empty waypoint objects under _parent for the start, middle and end of the
		/// path.
		/// </summary>
		public void Init(Transform _parent)
		{
			m_Path = new Transform[3];
			m_Path[0] = new GameObject().transform;
			m_Path[0].parent = _parent;
			m_Path[1] = new GameObject().transform;
			m_Path[1].parent = _parent;
			m_Path[2] = new GameObject().transform;
			m_Path[2].parent = _parent;
		}

		public void Move(int _giftID, Vector3 _from, Vector3 _to, float _time)
		{
			SetGift(_giftID);

			// The middle waypoint starts at the midpoint. When both ends share an x sign, it is
			// pulled toward x = 0 by m_fSameSideBias, e.g. from.x 200 and to.x 100 give 150, and a
			// bias of 50 makes it 100. Mathf.Sign counts zero as positive.
			Vector3 _dest = (_from + _to) / 2;

			if (Mathf.Sign(_from.x) == Mathf.Sign(_to.x))
			{
				if (Mathf.Sign(_from.x) > 0)
				{
					_dest.x -= m_fSameSideBias;
				}
				else
				{
					_dest.x += m_fSameSideBias;
				}
			}
			gameObject.SetActive(true);
			gameObject.transform.localPosition = _from;
			m_Path[0].localPosition = _from;
			m_Path[1].localPosition = _dest;
			m_Path[2].localPosition = _to;
			// iTween moves linearly through the waypoints over _time, ignoring the time scale, and
			// calls MoveFinish on this object at the end.
			iTween.MoveTo(gameObject, iTween.Hash(
				"path", m_Path, 
				"easeType", iTween.EaseType.linear, 
				"loopType", iTween.LoopType.none, 
				"delay", 0.0f, 
				"ignoretimescale", true, 
				"time", _time, 
				"onComplete", "MoveFinish",
				"onCompleteTarget", gameObject, 
				"onCompleteParams", gameObject.name));
			TweenScale _ts = GetComponent<TweenScale>();
			_ts.duration = _time;
			// Resetting first restarts the scale from its start value on every flight.
			_ts.ResetToBeginning(true);
			_ts.PlayForward();
		}
		
		public void MoveFinish()
		{
			gameObject.SetActive(false);
		}

		public void SetGift(int _iGiftID)
		{
			TableController _tableCtrl = InGameRoomSystem.Instance.GetTableController();
			GiftData _gift = _tableCtrl.GetGiftData(_iGiftID);
			// An unknown gift id leaves the previous sprite in place.
			if (_gift != null)
			{
				_gift.SetGiftIcon(m_GiftSprite, true, true);
			}
		}
	}
}
