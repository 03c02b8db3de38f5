/*
 * Runs the gold reel feature for one result. The feature data is read as a list of indices and
 * handed to the gold effect. Each finished effect preparation turns on a real gold reel, and
 * completion of all effects finishes the feature. The two effect events are subscribed in
 * PlayFeature and removed in PlayEnding and OnDestroy, so a repeated play does not stack handlers.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G77_GoldReelFeature : FeatureRemoteEx
    {
        #region Controller
        [Header("Controller")]
        [SerializeField]
        private G77_SymbolShowCtrl m_SymbolShowCtrl;
        [SerializeField]
        private G77_GoldFeatureEffectCtrl m_EffectCtrl;
        [SerializeField]
        private G77_GoldReelsCtrl m_GoldReelCtrl;
        #endregion


        private void OnDestroy()
        {
            m_EffectCtrl.Event_EffectEffectPrepareEnd -= OnFeatureEffectPrepareEnd;
            m_EffectCtrl.Event_EffectAllFinished -= OnFeatureEffectComplete;
        }

        public override void StartFeature()
        {
            m_SymbolShowCtrl.HideAllAnimaPrefab();
        }

        public override bool PlayFeature(FeatureData DataArg, List<short[]> ResultAry)
        {
            IsPlaying = true;

            m_Data = DataArg;

            // 攔取獎勵資料
            IList SymbolJsonAry = (IList)DataArg.Value;
            int ListCount = SymbolJsonAry.Count;
            int[] SymbolIndex = new int[ListCount];

            for(int i = 0; i < ListCount; ++i)
            {
                // Convert.ToInt32 accepts any numeric JSON value type, such as long or double, and
                // turns it into an int.
                SymbolIndex[i] = Convert.ToInt32(SymbolJsonAry[i]);
            }

            // 等待金輪特效準備結束
            m_EffectCtrl.Event_EffectEffectPrepareEnd += OnFeatureEffectPrepareEnd;

            // 等待金輪特效結束
            m_EffectCtrl.Event_EffectAllFinished += OnFeatureEffectComplete;

            // 金輪特效
            m_EffectCtrl.ShowEffect(SymbolIndex);

            // 設定可以Spin
            SlotGDK.Instance.Event_ActiveSpinBtn.Invoke(true);

            return true;
        }
        
        public override void PlayEnding()
        {
            m_EffectCtrl.Event_EffectEffectPrepareEnd -= OnFeatureEffectPrepareEnd;
            m_EffectCtrl.Event_EffectAllFinished -= OnFeatureEffectComplete;
        }

        private void OnFeatureEffectPrepareEnd(int EffectIndex)
        {
            // The effect index is offset by one to pick the reel, so effect 0 shows the real gold
            // reel on reel 1.
            m_GoldReelCtrl.ShowRealGoldReel(EffectIndex + 1);
        }

        private void OnFeatureEffectComplete()
        {
            Finish();
        }
    }
}
