/*
 * Plays a feature whose data is a list of lantern entries. PlayFeature turns the entries into
 * G92_LanternData, asks the lantern controller to move them, and keeps IsPlaying true until the
 * controller's move-complete callback runs.
 */
using System.Collections.Generic;
using UnityEngine;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    /// <summary>
    /// 移動到另一個輪軸的提燈
    /// </summary>
    public class G92_FlyFeature : FeatureRemoteEx
    {
        private List<G92_LanternData> m_KillList = new List<G92_LanternData>();

        private void OnDestroy()
        {
            if (G92_GameManager.Instance != null)
            {
                // Clears the callback so the controller does not keep a reference to a destroyed
                // feature.
                G92_GameManager.Instance.LanternsCtrl.Event_MoveComplete = null;
            }
        }

        /// <summary>overwrite FeatureBaseEx.StartFeature</summary>
        public override void StartFeature()
        {

        }

        /// <summary>重寫播放特色</summary>
        /// <param name="DataArg"> 特色給回來的資料 </param>
        /// <param name="ResultAry"> 目前結果 </param>
        public override bool PlayFeature(FeatureData DataArg, List<short[]> ResultAry)
        {
            IsPlaying = true;
            m_Data = DataArg;
            m_KillList.Clear();

            List<object> Ary = (List<object>)DataArg.Value;
            for (int i = 0; i < Ary.Count; i++)
            {
                JSON JsonObj = Ary[i] as JSON;
                G92_LanternData Data = new G92_LanternData(JsonObj);
                m_KillList.Add(Data);
            }

            // The callback is set before MoveLanterns, so a completion raised during that call is
            // still received.
            G92_GameManager.Instance.LanternsCtrl.Event_MoveComplete = OnLanternsMoveComplete;
            G92_GameManager.Instance.LanternsCtrl.MoveLanterns(m_KillList);
            return true;
        }

        /// <summary>overwrite FeatureBaseEx.PlayEnding</summary>
        public override void PlayEnding()
        {

        }

        private void OnLanternsMoveComplete()
        {
            // Unhooks itself so later moves by the controller do not end this feature again.
            G92_GameManager.Instance.LanternsCtrl.Event_MoveComplete = null;
            IsPlaying = false;
        }
    }
}
