/*
 * Plays the golden pot's Spine animations: closing before the award alarm when a JPG special game
 * is present, ingots flying in after a jackpot, and level-ups. PlayGetIngots spawns ingots from a
 * pool and adds their count to the pot's experience. After 1.3 s, CheckLevelUp chooses between a
 * level-up animation and the idle of the current level. Completion callbacks on the shared
 * animation controller chain the close into a shake and a level-up into the idle, and each
 * callback clears itself. Tween ids let OnDestroy stop pending flights and the delayed check.
 */
using System;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G82_GoldenPot : MonoBehaviour {
    #region 宣告區
        #region UI元件宣告區
        [SerializeField]private SpineAnimationCtrl m_PotAniCtrl;
        [SerializeField]private GameObject m_ParticleObj;
        /// <summary>大鍋升等所需經驗，格式[等級,累積經驗]</summary>
        [SerializeField]private int[] m_LevelUpMaxExp = new int[2];

        [Header("Fly Ingots")]
        [SerializeField]private SpawnPool m_Pool;
        #endregion
        #region 動態生成相關參數區
        /// <summary>
        /// Id for ingot flight tweens, so OnDestroy can finish them as a group.
        /// </summary>
        private const string c_TweenCoinsFlyKey = "G82_CoinsFlyKey";
        /// <summary>
        /// Id for the delayed level check that PlayGetIngots schedules.
        /// </summary>
        private const string c_TweeDelayProcessKey = "G82_PotDelayProcessKey";
        /// <summary>獲得金磚時大鍋當前等級與累積經驗</summary>
        private int m_PotLevel = 1, m_PotExp;
        /// <summary>依照押注等級於獲得金磚時可獲得金磚數量，格式[1~5押]</summary>
        [SerializeField]private int[] m_FlyIngnotByBetLevel = new int[5];
        #endregion
    #endregion

    #region 基礎function區
        private void Awake() {
            // The particle stays off until the first ingot lands in PlayBonPot.
            m_ParticleObj.SetActive(false);
            AwardControllerEx.s_BeforeDoBingoAlarm += OnCallAlarm;
        }

        private void OnDestroy() {
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnCallAlarm;

            // Flights are completed, so their completion callbacks despawn each ingot. The delayed
            // level check is killed without running. DespawnAll then clears anything left in the
            // pool.
            DOTween.Kill(c_TweenCoinsFlyKey, true);
            DOTween.Kill(c_TweeDelayProcessKey, false);
            m_Pool.DespawnAll();
        }
    #endregion

    #region 需求動態Function區
        /// <summary>播放JP小鍋觸發子彈特色Play Anima</summary>
        public void PlayOpenPotToJP() {
            m_PotAniCtrl.m_sAnimationName = "GoldenPot_Open";
            m_PotAniCtrl.IsLoop = false;
            m_PotAniCtrl.ResetSpineAnima();
        }

        /// <summary>播放關閉大鍋的Spine Play Anima</summary>
        private void PlayClosePot() {
            m_PotAniCtrl.m_sAnimationName = "GoldenPot_Close";
            m_PotAniCtrl.IsLoop = false;
            m_PotAniCtrl.SetCompleteEvent(OnPotCloseComeplete);
            m_PotAniCtrl.ResetSpineAnima();
            PlayClosePotAudio();
        }

        /// <summary>播放飛入大鍋物件後的Spine Play Anima</summary>
        private void PlayBonPot() {
            // Built from the level, e.g. level 2 gives "GoldenPot_Lv02Bon"; every landing ingot
            // calls this, so the animation restarts once per ingot.
            m_PotAniCtrl.m_sAnimationName = "GoldenPot_Lv0" + m_PotLevel + "Bon";
            m_PotAniCtrl.IsLoop = false;
            m_PotAniCtrl.ResetSpineAnima();
            PlyaGetIngotEndAudio();
            m_ParticleObj.SetActive(true);
        }

        /// <summary>播放顫抖大鍋的Spine Play Anima</summary>
        private void PlayShakePot() {
            m_PotAniCtrl.m_sAnimationName = "GoldenPot_Close_Loop";
            m_PotAniCtrl.IsLoop = true;
            m_PotAniCtrl.ResetSpineAnima();
        }

        /// <summary>播放大鍋升級的Spine Play Anima</summary>
        private void PlayPotLevelUp(int NowLevel, int NextLevel) {
            // Not zero-padded, unlike the idle names: 1 to 2 gives "GoldenPot_Lv1to2".
            m_PotAniCtrl.m_sAnimationName = "GoldenPot_Lv" + NowLevel + "to" + NextLevel;
            m_PotAniCtrl.IsLoop = false;
            m_PotAniCtrl.SetCompleteEvent(OnLevelUpComeplete);
            m_PotAniCtrl.ResetSpineAnima();
        }

        /// <summary>大鍋播放當前等級的待機動畫Spine Play Anima</summary>
        private void PlayNowLevelPot() {
            // For example, level 3 gives "GoldenPot_Lv03".
            m_PotAniCtrl.m_sAnimationName = "GoldenPot_Lv0" + m_PotLevel;
            m_PotAniCtrl.IsLoop = true;
            m_PotAniCtrl.ResetSpineAnima();
        }
        #endregion

    #region 外部存取Function區
        /// <summary>當遊戲離開JPSG時，大鍋歸0使用</summary>
        public void RevertToLevel1() {
            m_PotLevel = 1;
            m_PotExp = 0;
            PlayNowLevelPot();
        }

        /// <summary>JP結束後生成金磚坍進大鍋的粒子</summary>
        /// <param name="StartPos">生成位置</param>
        public void PlayGetIngots(Vector3 StartPos) {
            m_ParticleObj.SetActive(false);
            // Golden level 1 reads index 0 of the per-bet-level ingot counts.
            int NowLevelIndex = G82_GameManager.MonoRef.GoldSymbolCtrl.GetCurrentGoldenSymbolLevel - 1;
            for (int i = 0; i < m_FlyIngnotByBetLevel[NowLevelIndex]; i++) {
                // Every ingot flies to a point 25 units above the pot.
                CreateFlyIngot(StartPos, transform.position + new Vector3(0, 25.0f));
            }
            if (m_FlyIngnotByBetLevel[NowLevelIndex] > 0) {
                PlyaGetIngotAudio();
            }
            // Experience adds up across calls and is reset only by RevertToLevel1.
            m_PotExp += m_FlyIngnotByBetLevel[NowLevelIndex];
            // The false argument makes this delay follow Time.timeScale.
            DOVirtual.DelayedCall(1.3f, CheckLevelUp, false).SetId(c_TweeDelayProcessKey);
        }
        #endregion

        /// <summary>判斷大鍋是否可升級並播放升級動畫，不能升等則播放待機狀態的Spine Play Anima</summary>
        private void CheckLevelUp() {
            bool IsCanLevelUp = false;
            // 大於等於最大等級則跳過升級
            if(m_PotLevel < 3 && m_PotExp >= m_LevelUpMaxExp[m_PotLevel]) {
                PlayPotLevelUp(m_PotLevel, m_PotLevel + 1);
                m_PotLevel ++;
                IsCanLevelUp = true;
            }
            if(!IsCanLevelUp) {
                PlayNowLevelPot();
            }
        }

        /// <summary>於JP後金磚坍進大鍋時的生成動態物件並執行動畫Function</summary>
        /// <param name="StartPos">生成位置</param>
        /// <param name="TargetPos">飛行結束的目標位置</param>
        private void CreateFlyIngot(Vector3 StartPos, Vector3 TargetPos) {
            // Nothing is spawned when the pool has no prefab configured.
            if(m_Pool._perPrefabPoolOptions.Count == 0) {
                return;
            }
            if(m_Pool._perPrefabPoolOptions[0].prefab == null) {
                return;
            }
            Transform Obj = m_Pool.Spawn(m_Pool._perPrefabPoolOptions[0].prefab, m_Pool.transform);
            if(Obj != null) {
                Obj.localScale = Vector3.one;
                Obj.position = StartPos;
                // A random delay of 0 to 0.6 s staggers the ingots.
                float Delay = UnityEngine.Random.Range(0f, 0.6f);
                float x = StartPos.x - TargetPos.x;
                float y = TargetPos.y - StartPos.y;
                // x is how far the start lies right of the target; if that is 20 or less (e.g.
                // start.x 100, target.x 90 gives 10), the curve bends to the left by using -150.
                if(x <= 20f) {
                    x = -150f;
                }
                // Control point of the curve: x scaled by 1 to 1.6 and y by 0.5 to 1.2, so each
                // ingot takes a slightly different arc.
                Vector3 MidPoint = StartPos + new Vector3(x * UnityEngine.Random.Range(1f, 1.6f), y * UnityEngine.Random.Range(0.5f, 1.2f), 0);

                // Over 0.8 s, t goes from 0 to 1 and drives a quadratic Bezier from the start,
                // through the control point, to the target.
                DOVirtual.Float(0f, 1f, 0.8f, (t) => {
                    Vector3 pos = SlotBaseFunc.SquareBezier(t, StartPos, MidPoint, TargetPos);
                    Obj.transform.position = pos;
                }).SetEase(Ease.InCubic).SetDelay(Delay).OnComplete(() => {
                    m_Pool.Despawn(Obj);
                    PlayBonPot();
                }).SetAutoKill(true).SetId(c_TweenCoinsFlyKey);
            }
        }

        /// <summary>获奖前检测这个图标有没有出现，有出现则索引对应画面的大鍋关闭，反之不关闭</summary>
        private void OnCallAlarm() {
            // The pot closes only when a JPG special game is present.
            bool IsResult = MainGameHostEx.MonoRef.GetSpecialGameAgent.CheckSpecialGameIsExist((int)SpecialGameTypeEx.JPG);
            
            if(IsResult) {
                PlayClosePot();
            }
        }

        /// <summary>大鍋關閉動畫結束後播放待機動畫</summary>
        /// <param name="AnimName">Spine中的AnimName(不需理會)</param>
        private void OnPotCloseComeplete(string AnimName) {
            // Cleared so that later animations played on the shared controller do not fire this
            // callback again.
            m_PotAniCtrl.SetCompleteEvent(null);
            PlayShakePot();
        }

        /// <summary>大鍋升等動畫結束後播放該等級的待機動畫</summary>
        /// <param name="AnimName">Spine中的AnimName(不需理會)</param>
        private void OnLevelUpComeplete(string AnimName) {
            // Cleared for the same reason as after the close animation.
            m_PotAniCtrl.SetCompleteEvent(null);
            PlayNowLevelPot();
        }

        #region 音效觸發Function區
        /// <summary>播放大鍋關閉音效</summary>
        private void PlayClosePotAudio() {
            SlotAudioManager.Instance.PlayOnce("82_treasurebowl_close", null, true);
        }

        /// <summary>於JP飛入大鍋時播放關鍵音效</summary>
        private void PlyaGetIngotAudio() {
            SlotAudioManager.Instance.PlayOnce("82_wild_fly", null, true);
        }

        /// <summary>於JP最後一顆飛入大鍋後觸發關鍵音效</summary>
        private void PlyaGetIngotEndAudio() {
            SlotAudioManager.Instance.PlayOnce("82_wild_fly_end", null, true);
        }
        #endregion
    }
}
