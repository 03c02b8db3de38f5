/*
 * Animates collected mahjong tiles and shows the collection panel. CollectMoveController spawns a
 * CollectMove prefab at a start point and fills the tile's first two movement tracks. CollectMove
 * then plays each track in turn and destroys itself. CollectPanel forwards reset, ready checks,
 * additions and effect shutdowns to each SuitCollect in its array by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace MiniJPGame
{
	public class CollectMove : MonoBehaviour
	{
		public Mahjong m_mahjong;

		public void Move()
		{
			StartCoroutine(StartMoving());
		}

		/// <summary>
		/// Calls MovingAction for each track index, waiting that track's duration before the next.
		/// After a final 1 second pause it destroys the whole spawned object. For example,
		/// durations 0.5 and 0.8 give a 2.3 second lifetime.
		/// </summary>
		private IEnumerator StartMoving()
		{
			for(int i = 0; i < m_mahjong.m_MovingTrackList.Count; i++)
			{
				MovingTrack _mt = m_mahjong.m_MovingTrackList[i];
				
				m_mahjong.MovingAction(i);
				
				yield return new WaitForSeconds(_mt.duration);
			}
			
			yield return new WaitForSeconds(1f);
			
			Destroy(gameObject);
		}
	}

	public class CollectMoveController : MonoBehaviour
	{
		public GameObject m_CollectMovePrefab;

		public void CreateCollectMove (Vector3 _startPos, Vector3 _endPos, Mahjong.Suit _suit)
		{
			GameObject _goCollectMove = GameObject.Instantiate(m_CollectMovePrefab);
			// The object is parented before its local position is set, so _startPos is read in
			// this controller's local space.
			_goCollectMove.transform.parent = this.transform;
			_goCollectMove.transform.localPosition = _startPos;
			_goCollectMove.transform.localScale = Vector3.one;
			
			CollectMove _collectMove = _goCollectMove.GetComponent<CollectMove>();
			
			Mahjong _mahjong = _collectMove.m_mahjong;
			Vector3 _controlPoint = _startPos;
			Vector3 _bonusPoint = _endPos;
			_mahjong.SetSymbol((int)_suit);
			// Track 0 starts and ends at the start point, so the tile holds in place for that
			// track's duration; track 1 then carries it from start to end. The prefab's Mahjong
			// needs at least two tracks.
			_mahjong.m_MovingTrackList[0].track.SetStartControlPoint(_controlPoint);
			_mahjong.m_MovingTrackList[0].track.SetEndControlPoint(_controlPoint);
			_mahjong.m_MovingTrackList[1].track.SetStartControlPoint(_controlPoint);
			_mahjong.m_MovingTrackList[1].track.SetEndControlPoint(_bonusPoint);
			
			_collectMove.Move();
		}
	}
	
	public class CollectPanel : MonoBehaviour
	{
		public SuitCollect[] m_SuitCollectAry;
		public TweenPosition m_tpPanelEnterAnima;
		public UILabel m_IngotLabel;
		public UILabel m_FuBonusLabel;
		private AudioCtrlManager m_audioMgr;
		
		public void Awake ()
		{
			m_tpPanelEnterAnima.ResetToBeginning(true);
		}

		public void ResetData (AudioCtrlManager _audioMgr)
		{
			m_audioMgr = _audioMgr;
			
			m_tpPanelEnterAnima.ResetToBeginning(true);
			
			for (int i = 0; i < m_SuitCollectAry.Length; i++)
			{
				m_SuitCollectAry[i].InitCollect(m_audioMgr, i);
			}
		}

		/// <summary>
		/// Returns true as soon as any one suit collector is ready, and false for an empty array.
		/// </summary>
		public bool IsReady ()
		{
			for (int i = 0; i < m_SuitCollectAry.Length; i++)
			{
				bool _isReady = m_SuitCollectAry[i].IsReady();
				
				if (_isReady) return true;
			}
			
			return false;
		}

		public void EnterScene (double ingotBonus, double fuBonus)
		{
			m_tpPanelEnterAnima.ResetToBeginning(true);
			m_tpPanelEnterAnima.PlayForward();
			// N0 rounds to whole numbers with group separators, e.g. 1234567.6 shows as 1,234,568
			// under an English culture.
			m_IngotLabel.text = ingotBonus.ToString("N0");
			m_FuBonusLabel.text = fuBonus.ToString("N0");
		}
		
		public Vector3 AddSuitCollect (int _idx, float _delayTime, bool _isFinish)
		{
			Vector3 _pos = Vector3.zero;

			// An out-of-range index adds nothing and returns Vector3.zero, but a finishing call
			// still closes the other suits' ready effects.
			if (_idx < m_SuitCollectAry.Length)
			{
				_pos = m_SuitCollectAry[_idx].AddCollect(_delayTime);
			}
			
			if (_isFinish)
			{
				for (int i = 0; i < m_SuitCollectAry.Length; i++)
				{
					if(i != _idx)
						m_SuitCollectAry[i].CloseReadyEffect(_delayTime);
				}
			}
			
			return _pos;
		}
		
		public void CloseAllEffect ()
		{
			for(int i = 0; i < m_SuitCollectAry.Length; i++)
			{
				m_SuitCollectAry[i].CloseAllEffect();
			}
		}
	}
	
	[Serializable]
	public class CollectTile
	{
		public GameObject Dark;
		public GameObject Light;
	}
}
