/*
 * Extends the match-3 host for this game by tying a feature controller into its lifecycle and
 * music. The controller is initialized after the base init, and recovery restores its level and
 * count before the base recovery runs. After each MG_FALL and MG_SPIN step, the parsed feature
 * data is handed to it. When the platform award ends, the host runs the controller's level-up
 * sequence, then replays main-game music chosen by the current level and moves the state machine
 * on. Music reuses the playing AudioSource when the clip is unchanged and only fades its volume.
 */
using UnityEngine;
using DG.Tweening;
using ALLAVEX;
using QUAVATO.GenericGameDataSet;

namespace QUAVATO
{
    /// <summary> Game94 遊戲主機 </summary>
    public class G94_GameHost : Match3GameHost
    {
        /// <summary> FeatureCtrl </summary>
        [SerializeField] private G94_FeatureCtrl m_FeatureCtrl = default;
        /// <summary> MainGame BGM Key List (依FG Level選用) </summary>
        [SerializeField] private string[] m_MG_BGM_KeyList = default;

        /// <summary> 遊戲初始化方法 </summary>
        protected override void Init()
        {
            base.Init();
            // FeatureCtrl初始化
            m_FeatureCtrl.Init();
        }

        /// <summary> 共用的遊戲復原方法 </summary>
        /// <param name="_args"> 遊戲復原拋送物件 </param>
        protected override void CommonRecovery(M3G_StartGameArgs _args)
        {
            // The cast expects the protocol processor to have built a G94_StartGameArgs; any other
            // subtype throws InvalidCastException. The feature controller gets the recovered level
            // and count before base.CommonRecovery runs.
            G94_StartGameArgs _data = (G94_StartGameArgs)_args;
            // 進行FeatureCtrl復原
            m_FeatureCtrl.Recovery(_data.FeatureLevel, _data.FeatureCount);
            // 呼叫父類別復原方法
            base.CommonRecovery(_args);
        }

        #region 遊戲狀態流程 一般遊戲段

        /// <summary> 發送封包取得結果資料階段使用的狀態方法 </summary>
        protected override void SendCmdWaitResultStatus()
        {
            // Auto時 如果剛有特徵獎 二次作倒數條關閉處理(因若剛好是最後一大盤結束時 倒數條會錯誤顯示開啟中 此為補正用)
            m_FeatureCtrl.StopWheelEffect();
            // 呼叫父類別的SendCmdWaitResultStatus
            base.SendCmdWaitResultStatus();
        }

        /// <summary> MG_FALL階段使用的方法 </summary>
        /// <param name="_args"> 一般遊戲資料拋送物件 </param>
        protected override void Status_MG_FALL(M3G_GameProcessArgs _args)
        {
            // 呼叫父類別的Status_MG_FALL階段
            base.Status_MG_FALL(_args);
            // The same cast rule holds here, and the feature data is applied only after the base
            // fall step has run.
            G94_GameProcessArgs _argsValue = (G94_GameProcessArgs)_args;
            // 設定特徵資料
            m_FeatureCtrl.SetFeatureData(_argsValue.FeatureData);
        }

        /// <summary> MG_SPIN階段使用的方法 </summary>
        /// <param name="_args"> 一般遊戲資料拋送物件 </param>
        protected override void Status_MG_SPIN(M3G_GameProcessArgs _args)
        {
            // 呼叫父類別的Status_MG_SPIN
            base.Status_MG_SPIN(_args);
            G94_GameProcessArgs _argsValue = (G94_GameProcessArgs)_args;
            // 設定特徵資料
            m_FeatureCtrl.SetFeatureData(_argsValue.FeatureData);
        }
        #endregion

        #region 遊戲狀態流程 獎項計算段

        /// <summary>
        /// 【Step 5-3】 平台演出結束呼叫的方法
        /// </summary>
        protected override void PlatformAwardEndEvent()
        {
            // The callback is cleared so this handler runs once per award display.
            m_AwardCtrl.Event_PlatformAwardEnd = null;
            // 如果有平台演出跳過鈕倒數顯示
            if (m_DelayShowSkipBtn != null)
            {
                // The pending skip-button coroutine is stopped so the button can't appear after
                // the award has already ended.
                StopCoroutine(m_DelayShowSkipBtn);
                m_DelayShowSkipBtn = null;
            }
            // 進行FG Level上升流程處理
            m_FeatureCtrl.FeatureUpLevelProcess(() =>
            {
                // This runs only when the level-up sequence calls back, so the track picked
                // matches the level after any increase.
                PlayMainGameBGM();
                // 下一個階段
                SwitchNextStatus();
            });
        }
        #endregion

        /// <summary> 執行PlayerTimeProcess階段使用的方法 </summary>
        protected override void PlatformTimeStatus()
        {
            // 改變WheelBlockWrap大小
            m_FeatureCtrl.ChangeWheelBlockSize();
            // The wheel block is resized before the base platform-time step runs.
            base.PlatformTimeStatus();
        }

        /// <summary> 遊戲BGM處理 </summary>
        protected override void PlayMainGameBGM(float _volume = 1)
        {
            // 依feature等級切換BGM
            string _bgm = m_MG_BGM_KeyList[m_FeatureCtrl.CurrentLevel - 1];
            // The key is m_MG_BGM_KeyList[CurrentLevel - 1], so level 1 uses entry 0 and level 3
            // uses entry 2; the list needs one key per reachable level. The clip is fetched only
            // to compare it with the one already playing.
            AudioClip _clip = SlotAudioManager.Instance.m_CommonAudioDic[_bgm];
            if (m_MG_BGM == null)
            {
                // With no source yet, start a loop of the level's track at the requested volume.
                m_MG_BGM = SlotAudioManager.Instance.PlayLoop(_bgm);
                m_MG_BGM.volume = _volume;
            }
            else
            {
                // BGM不相同時切換BGM
                if (m_MG_BGM.clip != _clip)
                {
                    // A different clip means the level's track changed: the old source is stopped
                    // and a new loop starts at the requested volume at once, with no fade.
                    SlotAudioManager.Instance.Stop(m_MG_BGM);
                    m_MG_BGM = null;
                    m_MG_BGM = SlotAudioManager.Instance.PlayLoop(_bgm);
                    m_MG_BGM.volume = _volume;
                }
                else
                {
                    // On the same track, only fade from the current volume to the requested one
                    // over m_fTweenBGMTime, with no restart.
                    SlotAudioManager.Instance.VolumeMoveTowards(m_MG_BGM, m_MG_BGM.volume, _volume, m_fTweenBGMTime);
                }
            }
        }
    }
}
