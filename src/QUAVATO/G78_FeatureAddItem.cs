/*
 * Handles a feature that grants an item. PlayFeature reads item and arg from the feature's JSON
 * value, passes them to m_FeatureGameCtrl as a G78_FeatureItemInfo and ends at once, so IsPlaying
 * is true only from StartFeature until PlayFeature.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G78_FeatureAddItem : FeatureRemoteEx
    {
        [SerializeField]
        private G78_FeatureGameCtrl m_FeatureGameCtrl;
        [SerializeField]
        private G78_FeatureBar m_FeatureBar;
        public override void StartFeature()
        {
            IsPlaying = true;
        }

        public override bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
        {
            m_Data = DataArg;
            JSON Itemdata = (JSON)DataArg.Value;
            // Enum.ToObject does not check the integer, so an unlisted item number becomes an
            // undefined enum value.
            G78_FeatureItemInfo ItemInfo = new G78_FeatureItemInfo((G78_FeatureItemKind)System.Enum.ToObject(typeof(G78_FeatureItemKind), Itemdata.ToInt("item")), Itemdata.ToDouble("arg"));
            m_FeatureGameCtrl.AddItemInfo(ItemInfo);
            PlayEnding();
            return true;
        }
        public override void PlayEnding()
        {
            IsPlaying = false;
        }
    }
}
