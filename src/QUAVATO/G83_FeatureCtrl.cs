namespace QUAVATO
{
   using System;
   using System.Collections.Generic;
   using UnityEngine;

   /// <summary>
   /// G83 Feature ctrl.
   /// </summary>
   public class G83_FeatureCtrl : FeatureRemoteEx
   {
		/// <summary>
		/// The total wheel amount.
		/// </summary>
		private const int WheelAmount = 5;

		/// <summary>
		/// The symbol amount of each wheel.
		/// </summary>
		private const int VisibleSymbolAmount = 3;

		/// <summary>
		/// The hidden symbol amount of each wheel.
		/// </summary>
		private const int TopSymbolAmount = 1;

       /// <summary>
       /// wheel
       /// </summary>
       [SerializeField]
       private UGUI_WheelBlockControllerEx m_WheelCtrl;

		/// <summary>
		/// ball
		/// </summary>
		[SerializeField]
       private G83_FeatureBallCtrl m_BallCtrl;

		/// <summary>
		/// change animation
		/// </summary>
		[SerializeField]
       private G83_AnimatorEvent[] m_WildAnimeAry;

		/// <summary>
		/// start position
		/// </summary>
		[SerializeField]
       private Transform m_StartPosition;

		/// <summary>
		/// end position
		/// </summary>
		[SerializeField]
       private Transform m_EndPosition;

		/// <summary>
		/// fake positions
		/// </summary>
		[SerializeField]
		private Transform[] m_FakePosition;

		/// <summary>
		/// ball jumping time
		/// </summary>
		[SerializeField]
       private float m_fBallJumpOnceTime = 2f;

		/// <summary>
		/// change queue
		/// </summary>
		private List<int> m_ChangeQueue;

		#region IRemoteFeature
		/// <summary>
		/// start feature
		/// </summary>
		public override void StartFeature()
		{
		}

		/// <summary>
		/// play ending
		/// </summary>
		public override void PlayEnding()
		{
		}

		/// <summary>
		/// play feature
		/// </summary>
		/// <param name="DataArg"></param>
		/// <param name="ResultAry"></param>
		/// <returns></returns>
		public override bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
		{
			IsPlaying = true;
			m_Data = DataArg;

            m_ChangeQueue = new List<int>();

			// The value is expected to be a list of rows whose cells are numbers; a cell above 0
			// marks a cell that becomes wild.
			System.Collections.IList m_FeatureList = (System.Collections.IList)DataArg.Value;
			if (m_FeatureList == null || m_FeatureList.Count == 0)
			{
				// With no wild cells the ball only makes the decorative bounces and the feature
				// still finishes.
				FakeJump();
				return true;
			}

			for (int i = 0; i < m_FeatureList.Count; i++)
			{
				System.Collections.IList _list = (System.Collections.IList)m_FeatureList[i];
				for (int j = 0; j < _list.Count; j++)
				{
					if (Convert.ToInt16(_list[j]) > 0)
					{
						//會變成狼的位置
						int _index = i * _list.Count + j;
						m_ChangeQueue.Add(_index);
					}
				}
			}
			RandomList(m_ChangeQueue);
			if (m_ChangeQueue.Count == 0)
			{
				FakeJump();
				return true;
			}
         
         m_BallCtrl.SetStartPos(m_StartPosition.localPosition);
			m_BallCtrl.gameObject.SetActive(true);
			// The queue is not empty here, since empty input returned earlier, so
			// BallJumpingProcess can safely take element 0.
			BallJumpingProcess(false);
			SlotAudioManager.Instance.PlayOnce("feature_start");
            return true;
      }

		/// <summary>
		/// ball jumping process
		/// </summary>
		/// <param name="_isEnd">is end jumping</param>
		private void BallJumpingProcess(bool _isEnd)
		{
			if (_isEnd)
			{
				m_BallCtrl.Jumping(m_EndPosition.localPosition, null, () =>
				{
					m_BallCtrl.gameObject.SetActive(false);
                    Finish();
				});
			}
			else
			{
				int _index = m_ChangeQueue[0];
				m_ChangeQueue.RemoveAt(0);
				bool _isFinalWild = false;
				// Whether this is the last target is decided before the jump, so the finish
				// callback then sends the ball to the exit.
				if (m_ChangeQueue.Count == 0)
				{
					_isFinalWild = true;
				}
				// Each target needs a matching entry in m_WildAnimeAry, so the array must cover
				// every flat index.
				m_BallCtrl.Jumping(m_WildAnimeAry[_index].transform.localPosition, () =>
				{
					SlotAudioManager.Instance.PlayOnce("feature_change_wild");
               m_WildAnimeAry[_index].gameObject.SetActive(true);
				} , () =>
				{
					BallJumpingProcess(_isFinalWild);
				});
			}
		}

		/// <summary>
		/// fake jump
		/// </summary>
		private void FakeJump()
		{
			m_BallCtrl.SetStartPos(m_StartPosition.localPosition);
			m_BallCtrl.gameObject.SetActive(true);

			Vector3[] _pos = new Vector3[m_FakePosition.Length];
			for (int i = 0; i < _pos.Length; i++)
			{
				_pos[i] = m_FakePosition[i].localPosition;
			}

			m_BallCtrl.FakeJumping(_pos, () => {
				m_BallCtrl.gameObject.SetActive(false);
				Finish();
			});
		}

		/// <summary>
		/// random the list
		/// </summary>
		/// <param name="_target">target list.</param>
		private void RandomList(List<int> _target)
		{
			for (int i = 0; i < _target.Count; i++)
			{
				// Random.Range with int arguments excludes the upper bound, so the last element is
				// never picked as a swap target.
				int _swapIndex = UnityEngine.Random.Range(0, _target.Count - 1);
				int _tempNumber = _target[i];
				_target[i] = _target[_swapIndex];
				_target[_swapIndex] = _tempNumber;
			}
		}
		#endregion

		#region Event

		/// <summary>
		/// event change wild
		/// </summary>
		/// <param name="_index">index</param>
		private void Event_ChangeWild(int _index)
		{
			// This maps a flat index back to a reel and a row. For example, 7 gives reel 2, row 1.
			int _reelIndex = _index / VisibleSymbolAmount;
			int _symbolIndex = _index % VisibleSymbolAmount;

			// This replaces the cell with a Wild symbol built from fixed constructor values.
			SlotGameEx.SymbolInfomation _info = new SlotGameEx.SymbolInfomation(SlotGameEx.SymbolType.Wild, 11, 1, 0);
         // The +1 skips the hidden top symbol on each reel, matching TopSymbolAmount.
         UGUI_SymbolEx _symbol = m_WheelCtrl.WheelAry[_reelIndex].GetSymbolEx(_symbolIndex + 1);
         _symbol.ChangeSymbol(_info);
		}
		#endregion

		#region MonoBehaviour
		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start()
		{
			for (int i = 0; i < m_WildAnimeAry.Length; i++)
			{
				// Each animation learns its own index, so its event reports the cell it covers.
				m_WildAnimeAry[i].WildIndex = i;
				m_WildAnimeAry[i].Event_FeatureChangeWild += Event_ChangeWild;
			}
		}

		/// <summary>
		/// On destroy.
		/// </summary>
		private void OnDestroy()
		{
			for (int i = 0; i < m_WildAnimeAry.Length; i++)
			{
				m_WildAnimeAry[i].Event_FeatureChangeWild -= Event_ChangeWild;
			}
		}
		#endregion
   }
}
