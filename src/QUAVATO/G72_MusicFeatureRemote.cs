/*
 * Runs the feature-award sequence on the reels. PlayFeature reads a center cell and a per-wheel
 * hit grid from the feature JSON, plays the reveal animation on the center and lays a looping wild
 * effect over each other hit cell. When that animation ends, the center effect appears and plays
 * its change. When the change finishes, all symbol sprites are re-enabled, every pooled effect is
 * despawned and Finish is called.
 */
using QUAVATO;
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
	/// <summary>
	/// 特色獎 遙控器
	/// </summary>
	public class G72_MusicFeatureRemote : FeatureRemoteEx
	{
		[SerializeField]
		private GameObject m_TargetFeatureSym;
		[SerializeField]
		private UIMultiAtlasAnimation m_TargetFeatureAni;
		/// <summary>
		/// WildSymbol的pool
		/// </summary>
		[SerializeField]
		private SpawnPool m_Pool;
		[SerializeField]
		private WheelBlockControllerEx m_WheelCtrl;
		/// <summary>
		/// 揭曉連線圖示管理
		/// </summary>
		[SerializeField]
		private G72_SymbolShowCtrl m_SymbolShowCtrl;
		/// <summary>
		/// Effect over the center cell. ShowFeatureSym creates it scaled to zero, and
		/// OnFeatureSymAniFinished reveals it and subscribes to it.
		/// </summary>
		private G72_ChangeWildEffectCtrl m_TargetFeatureWildCtrl;

		private class SymbolPosData
		{
			public int WheelIndex;
			public int SymbolVisIndex;
		}

		#region MonoBehaviour function
		private void Awake()
		{
			Init();
		}

		private void OnDestroy()
		{
			if (m_TargetFeatureWildCtrl != null)
			{
				m_TargetFeatureWildCtrl.Event_AllFinished -= OnFeatureWildChangeFinished;
				m_TargetFeatureAni.Event_PlayFinished -= OnFeatureSymAniFinished;
				m_TargetFeatureWildCtrl = null;
			}

			m_Pool.DespawnAll();
		}
		#endregion

		#region FeatureRemoteEx 實作
		/// <summary>
		/// 隱藏各個 UI 元件
		/// </summary>
		public void Init()
		{
			HideFeatureSym();

			m_TargetFeatureAni.Event_PlayFinished += OnFeatureSymAniFinished;
		}
		
		/// <summary>
		/// 開始 feature
		/// </summary>
		public override void StartFeature()
		{
			IsPlaying = true;
			SlotGDK.Instance.Event_ActiveSpinBtn.Invoke(true);
		}

		/// <summary>
		/// 播放feature中symbol的animation
		/// </summary>
		public override bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
		{
			m_Data = DataArg;
			JSON valueJson = DataArg.Value as JSON;

			// This is the number of symbols above the visible window on the first wheel, and it is
			// used for all five wheels. Grid rows in key "1" get it added to become sorted
			// indices, while center y already includes it.
			int outSideOffset = m_WheelCtrl.WheelAry[0].OutOfTopSymbolAmount;
			JSON centerPos = valueJson.ToJSON("0");
			int centerX = centerPos.ToInt("x");
			int centerY = centerPos.ToInt("y");
			// Example: with an offset of 1 and a center y of 2, the center is grid row 1.
			int centerSortedIndex = centerY - outSideOffset;

			ShowFeatureSym(centerX, centerY);
			JSON resultInfo = valueJson.ToJSON("1");
			SymbolEx targetSym = null;
			for (int i = 0; i < 5; i++)
			{
				string wheelKey = i.ToString();
				short[] symNumbers = resultInfo.ToArray<short>(wheelKey);
				for (int sort_i = 0; sort_i < 3; sort_i++)
				{
					if (symNumbers[sort_i] == 1)
					{
						targetSym = m_WheelCtrl.GetTargetSymbolBySortedIndex(i, sort_i + outSideOffset);

						// The center already got its effect in ShowFeatureSym, so it is skipped
						// here to avoid a second one. It still gets the result info below.
						if (i != centerX || sort_i != centerSortedIndex)
						{
							//在原位創造wildSym 播放永續效果
							G72_ChangeWildEffectCtrl wild = CreateChangeWildPrefabs(targetSym);
							wild.PlayLoop();
						}

						//設定返回值資訊
						m_WheelCtrl.SetTargetSymbolInfo(i, sort_i, 1);
						m_SymbolShowCtrl.SetTargetSymbolShowInfo(i, sort_i + outSideOffset, targetSym);
					}
				}
			}
			
			return true;
		}

		/// <summary>
		/// feature结束 播放固定 End 動畫
		/// </summary>
		public override void PlayEnding()
		{
			//不播放END動畫
		}
		#endregion

		#region function

		/// <summary>
		/// 讓中心圖像保持隱藏
		/// </summary>
		private void HideFeatureSym()
		{
			// Parks the center graphic far off to the side at local x 50000 until ShowFeatureSym
			// moves it onto a symbol.
			m_TargetFeatureSym.transform.localPosition = new Vector3(50000, 0, 0);
		}

		/// <summary>
		/// 播放揭曉中心圖像
		/// </summary>
		private void ShowFeatureSym(int WheelIndex, int SymbolSortedIndex)
		{
			SymbolEx targetSym = m_WheelCtrl.GetTargetSymbolBySortedIndex(WheelIndex, SymbolSortedIndex);
			m_TargetFeatureWildCtrl = CreateChangeWildPrefabs(targetSym);
			// Zero scale keeps the effect invisible while the center animation plays.
			m_TargetFeatureWildCtrl.transform.localScale = new Vector3(0, 0, 0);

			m_TargetFeatureSym.transform.position = targetSym.transform.position;
			
			m_TargetFeatureAni.Play(true);
			m_SymbolShowCtrl.HideTargetAnimaPrefab(WheelIndex, SymbolSortedIndex);
			PlayFeatureSymPlayAudio();
		}

		/// <summary>
		/// 在指定位置創造一個增加飛輪Wild的prefab動畫元件
		/// </summary>
		/// <param name="TargetSym"></param>
		private G72_ChangeWildEffectCtrl CreateChangeWildPrefabs(SymbolEx TargetSym)
		{
			Transform wild = m_Pool.Spawn(m_Pool._perPrefabPoolOptions[0].prefab,
				TargetSym.transform.position, TargetSym.transform.rotation, m_Pool.transform);
			G72_ChangeWildEffectCtrl wildCtrl = wild.GetComponent<G72_ChangeWildEffectCtrl>();
			wildCtrl.ChangeSprite(TargetSym.SpriteName);
			// Removes any handler left on a reused pooled instance. Only the center effect is
			// subscribed, so the other effects never run the finish step.
			wildCtrl.Event_AllFinished -= OnFeatureWildChangeFinished;
			// The symbol's own sprite stays hidden under the effect until
			// OnFeatureWildChangeFinished turns every sprite back on.
			TargetSym.SetSpriteEnable(false);
			return wildCtrl;
		}

		/// <summary>
		/// 中心模式特效結束播放亮白光特效
		/// </summary>
		/// <param name="Ani"></param>
		private void OnFeatureSymAniFinished(UIMultiAtlasAnimation Ani)
		{
			m_TargetFeatureWildCtrl.transform.localScale = new Vector3(1, 1, 1);
			m_TargetFeatureWildCtrl.PlayChange();
			m_TargetFeatureWildCtrl.Event_AllFinished += OnFeatureWildChangeFinished;

			HideFeatureSym();
			PlayChangeWildAudio();
		}

		private void OnFeatureWildChangeFinished()
		{
			m_TargetFeatureWildCtrl.Event_AllFinished -= OnFeatureWildChangeFinished;

			//重置 symbolSprite
			for (int i = 0; i < m_WheelCtrl.WheelAmount; i++)
			{
				for(int j = 0; j < m_WheelCtrl.WheelAry[i].SymbolAmount; j++)
				{
					SymbolEx targetSym = m_WheelCtrl.GetTargetSymbolBySortedIndex(i, j);
					targetSym.SetSpriteEnable(true);
				}
			}

			// Despawns the center effect and the looping effects together before Finish.
			m_Pool.DespawnAll();

			Finish();
		}
		/// <summary>
		/// 播放特色獎中心圖示出現音效
		/// </summary>
		private void PlayFeatureSymPlayAudio()
		{
			SlotAudioManager.Instance.PlayOnce("72_feature_show");
		}
		/// <summary>
		/// 播放變換wild音效
		/// </summary>
		private void PlayChangeWildAudio()
		{
			SlotAudioManager.Instance.PlayOnce("72_feature_wild");
		}
		#endregion
	}
}
