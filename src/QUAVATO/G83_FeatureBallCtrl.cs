/*
 * Moves a ball along quadratic Bezier arcs, each ending in a squash-and-return scale bounce.
 * Jumping makes one arc to a target and calls _onBounce at full squash and _onFinish after the
 * scale returns. FakeJumping chains arcs through a list of points, keeping its progress in the
 * fake fields, and each later hop gets lower, quicker to bounce and slower to fly. Start caches
 * the base and peak scales that every bounce uses.
 */
namespace QUAVATO
{
   using DG.Tweening;
   using System;
   using UnityEngine;
   using SlotGameEx;

   /// <summary>
   /// G83 Feature ball ctrl.
   /// </summary>
   public class G83_FeatureBallCtrl : MonoBehaviour
   {
		/// <summary>
		/// ball animation
		/// </summary>
		[SerializeField]
      private UGUI_Sprite_Animation m_BallAnime;

		/// <summary>
		/// botton scale
		/// </summary>
		[SerializeField]
      private Vector3 m_DeltaBounceScale;

		/// <summary>
		/// ball original scale
		/// </summary>
      private Vector3 m_BallOriginalScale;

		/// <summary>
		/// ball scale
		/// </summary>
      private Vector3 m_BallTransformScale;

		/// <summary>
		/// botton time
		/// </summary>
		[SerializeField]
      private float m_fBounceTime = 0.3f;

		/// <summary>
		/// botton height
		/// </summary>
		[SerializeField]
      private float m_fDeltaY = 200f;

		/// <summary>
		/// ball jumping time
		/// </summary>
		[SerializeField]
      private float m_fFlyTime = 1f;

		#region Fake Jumping

		/// <summary>
		/// State of the chained fake bounce, carried between tween callbacks.
		/// </summary>
		private int m_iFakeIndex = 0;
		private Vector3[] m_FakePos;
		private float m_fFakeDeltaY = 0f;
		private float m_fFakeBounceTime = 0f;
		private float m_fFakeFlyTime = 0f;

		#endregion

		#region MonoBehaviour
		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start()
		{
			// Both scales must be cached before any jump, since the bounce tweens read them.
			m_BallOriginalScale = transform.localScale;
			m_BallTransformScale = m_BallOriginalScale + m_DeltaBounceScale;
		}
		#endregion

		/// <summary>
		/// set the start position
		/// </summary>
		/// <param name="_pos"></param>
		public void SetStartPos(Vector3 _pos)
		{
			transform.localPosition = _pos;
		}

		/// <summary>
		/// jumping
		/// </summary>
		/// <param name="_end">end position</param>
		/// <param name="_onBounce">on bounce callback</param>
		/// <param name="_onFinish">on finish callback</param>
		public void Jumping(Vector3 _end, Action _onBounce, Action _onFinish)
		{
			Vector3 _start = transform.localPosition;
			// The control point lies midway in x and m_fDeltaY above the higher endpoint: start
			// (0,0), end (100,50), delta 200 give (50,250).
			float _maxY = _start.y > _end.y ? _start.y : _end.y;
			_maxY += m_fDeltaY;
			float _midX = (_start.x + _end.x) * 0.5f;

			m_BallAnime.Play();
			Vector3 _midPos = new Vector3(_midX, _maxY);
			SlotAudioManager.Instance.PlayOnce("feature_bounce");
			DOVirtual.Float(0f, 1f, m_fFlyTime, (value) =>
			{
				transform.localPosition = SlotBaseFunc.SquareBezier(value, _start, _midPos, _end);
			})
			.OnComplete(() =>
			{
				m_BallAnime.Stop();
				DOVirtual.Float(0f, 1f, m_fBounceTime, (value) =>
				{
					// Scale grows from original to original plus delta: original (1,1) and delta
					// (0.2,-0.1) end at (1.2,0.9). z is set to 0.
					float _x = value * m_DeltaBounceScale.x + m_BallOriginalScale.x;
					float _y = value * m_DeltaBounceScale.y + m_BallOriginalScale.y;
					transform.localScale = new Vector3(_x, _y);
				})
				.OnComplete(() =>
				{
					// _onBounce fires at full squash, before the scale returns.
					if (_onBounce != null)
					{
						_onBounce();
					}
					// Counts from 0 to -1 from the peak scale, so the scale returns to the
					// original.
					DOVirtual.Float(0f, -1f, m_fBounceTime, (value) =>
					{
						float _x = value * m_DeltaBounceScale.x + m_BallTransformScale.x;
						float _y = value * m_DeltaBounceScale.y + m_BallTransformScale.y;
						transform.localScale = new Vector3(_x, _y);
					}).OnComplete(() =>
					{
						if (_onFinish != null)
						{
							_onFinish();
						}
					});
				});
			});
		}

		/// <summary>
		/// 假的彈跳
		/// </summary>
		/// <param name="_pos"></param>
		/// <param name="_onFinish"></param>
		public void FakeJumping(Vector3[] _pos, Action _onFinish)
		{
			m_iFakeIndex = 0;
			m_FakePos = _pos;
			// The first fake hop keeps full height, half the bounce time and 0.8 of the fly time.
			m_fFakeDeltaY = m_fDeltaY;
			m_fFakeBounceTime = m_fBounceTime * 0.5f;
			m_fFakeFlyTime = m_fFlyTime * 0.8f;
			FakeBounce(_onFinish);
		}

		/// <summary>
		/// 假的彈跳
		/// </summary>
		/// <param name="_onFinish"></param>
		private void FakeBounce(Action _onFinish)
		{
			Vector3 _start = transform.localPosition;
			float _maxY = _start.y > m_FakePos[m_iFakeIndex].y ? _start.y : m_FakePos[m_iFakeIndex].y;
			_maxY += m_fFakeDeltaY;
			float _midX = (_start.x + m_FakePos[m_iFakeIndex].x) * 0.5f;
			Vector3 _midPos = new Vector3(_midX, _maxY);

			m_BallAnime.Play();
			DOVirtual.Float(0f, 1f, m_fFakeFlyTime, (value) =>
			{
				// The index only changes after the whole hop completes, so the target stays fixed
				// during the arc.
				transform.localPosition = SlotBaseFunc.SquareBezier(value, _start, _midPos, m_FakePos[m_iFakeIndex]);
			})
			.OnComplete(() =>
			{
				m_BallAnime.Stop();
				DOVirtual.Float(0f, 1f, m_fFakeBounceTime, (value) =>
				{
					float _x = value * m_DeltaBounceScale.x  + m_BallOriginalScale.x;
					float _y = value * m_DeltaBounceScale.y  + m_BallOriginalScale.y;
					transform.localScale = new Vector3(_x, _y);
				})
				.OnComplete(() =>
				{
					DOVirtual.Float(0f, -1f, m_fFakeBounceTime, (value) =>
					{
						float _x = value * m_DeltaBounceScale.x  + m_BallTransformScale.x;
						float _y = value * m_DeltaBounceScale.y  + m_BallTransformScale.y;
						transform.localScale = new Vector3(_x, _y);
					}).OnComplete(() =>
					{
						// The sound plays only after the first landing.
						if(m_iFakeIndex == 0)
						{
							SlotAudioManager.Instance.PlayOnce("feature_ball_fair");
						}
						m_iFakeIndex++;
						// Each later hop halves height and bounce time and stretches fly time by
						// 1.2: a 1 s fly time gives 0.8, 0.96, 1.152.
						m_fFakeDeltaY *= 0.5f;
						m_fFakeBounceTime *= 0.5f;
						m_fFakeFlyTime *= 1.2f;
						// Recurses through every point; _onFinish runs once, after the last point.
						if(m_iFakeIndex < m_FakePos.Length)
						{
							FakeBounce(_onFinish);
						}
						else
						{
							if (_onFinish != null)
							{
								_onFinish();
							}
						}
					});
				});
			});
		}
   }
}
