/*
 * Makes reels spin on strips of one symbol. PlayFeature takes the symbol id from the feature data,
 * fills a three-entry fake strip with it, subscribes to effect and wheel events, and starts the
 * effect. When each effect part finishes preparing, wheel EffectIndex + 1 saves its fake strip and
 * switches to the single-symbol one. When all wheels stop, the saved strips are restored; when the
 * effect ends, Finish is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
	public class G77_AllWildsFeature : FeatureRemoteEx
	{
		[Header("Controller")]
		[SerializeField] private G77_SymbolShowCtrl m_SymbolShowCtrl;
		[SerializeField] private G77_GoldFeatureEffectCtrl m_EffectCtrl;
		[SerializeField] private UGUI_WheelBlockControllerEx m_WheelCtrl;

		private SlotGameEx.SymbolInfomation[] m_SymInfoAry;
		private List<SlotGameEx.SymbolInfomation>[] m_OriginFakeAry;

		private void Awake()
		{
			Init();
		}

		private void OnDestroy()
		{
			m_WheelCtrl.Event_Finished -= OnAllWheelsStopped;
			m_EffectCtrl.Event_EffectEffectPrepareEnd -= OnFeatureEffectPrepareEnd;
			m_EffectCtrl.Event_EffectAllFinished -= OnFeatureEffectComplete;
		}

		public void Init()
		{
			// The sizes are fixed: three fake entries, and m_OriginFakeAry is indexed by wheel, so
			// no more than five wheels fit.
			m_SymInfoAry = new SlotGameEx.SymbolInfomation[3];
			m_OriginFakeAry = new List<SlotGameEx.SymbolInfomation>[5];
		}

		public override void StartFeature() //特色效果開始
		{
			IsPlaying = true;
		}

		public override bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry) //各輪帶效果
		{
			m_Data = DataArg;

			// Defaults to 1; the last positive id in the list wins. For example, [0, 7, 0] gives 7
			// and [0, 0] keeps 1.
			int tSymID = 1;
			IList tIDlist = (IList)DataArg.Value;
			int tCount = tIDlist.Count;
			int[] tOriginID = new int[tCount];

			for (int i = 0; i < tCount; i++)
			{
				tOriginID[i] = Convert.ToInt32(tIDlist[i]);
				if (tOriginID[i] > 0)
				{
					tSymID = tOriginID[i];
				}
			}

			for (int i = 0; i < 3; i++)
			{
				m_SymInfoAry[i] = m_WheelCtrl.GetSymbolInfo((short)tSymID);
			}

			// These are added on every PlayFeature call. PlayEnding removes the two effect
			// handlers, OnAllWheelsStopped removes itself, and OnDestroy removes all three.
			m_WheelCtrl.Event_Finished += OnAllWheelsStopped;
			m_EffectCtrl.Event_EffectEffectPrepareEnd += OnFeatureEffectPrepareEnd;
			m_EffectCtrl.Event_EffectAllFinished += OnFeatureEffectComplete;

			m_EffectCtrl.ShowEffect(tOriginID);

			return true;
		}

		public override void PlayEnding() //美術效果開始結束
		{
			m_EffectCtrl.Event_EffectEffectPrepareEnd -= OnFeatureEffectPrepareEnd;
			m_EffectCtrl.Event_EffectAllFinished -= OnFeatureEffectComplete;
		}

		private void OnFeatureEffectPrepareEnd(int EffectIndex)
		{
			// Effect index 0 maps to wheel 1.
			int tWheelIndex = EffectIndex + 1;
			m_OriginFakeAry[tWheelIndex] = m_WheelCtrl.WheelAry[tWheelIndex].GetFakeWheelSymbolAry();
			m_WheelCtrl.WheelAry[tWheelIndex].SetFakeWheelSymbolAry(m_SymInfoAry);
		}

		private void OnFeatureEffectComplete()
		{
			Finish();
		}

		private void OnAllWheelsStopped(int CtrlIndex)
		{
			m_WheelCtrl.Event_Finished -= OnAllWheelsStopped;

			for (int i = 0; i < m_WheelCtrl.WheelAmount; i++)
			{
				if (m_OriginFakeAry[i] != null)
				{
					m_WheelCtrl.WheelAry[i].SetFakeWheelSymbolAry(m_OriginFakeAry[i].ToArray());
				}

				// Cleared so that a later stop restores nothing a second time.
				m_OriginFakeAry[i] = null;
			}
		}
	}
}
