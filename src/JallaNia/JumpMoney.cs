/*
 * Floating win counter for a captured fish. Init records the win, seat and pull-back slot, picks
 * one to three counting stages from the fish's double-fish range and the odds, chooses a font by
 * seat and feature flag, then starts three coroutines. ScrollMoney tweens the shown amount through
 * each stage, PlayScrollMoneyAudio plays matching count sounds for the main player or for others,
 * and CancelSelf despawns the object after stayTime and releases its pull-back slot. SetValue and
 * onCompleted are the tween's update and completion hooks that write the text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ValriZo;

namespace JallaNia {
    /// <summary>
    /// 倍率有可能有兩條或三條見循 加成結算公總
    /// </summary>
    public class JumpMoney : MonoBehaviour {
        [SerializeField]
        private Font m_myFont;

        [SerializeField]
        private Font m_otherFont;

        [SerializeField]
        private Font m_featureFont;

        /// <summary>
        /// 顯示贏獲金錢
        /// </summary>
        public Text m_MoneyText;

        /// <summary>
        /// 當前金錢
        /// </summary>
        private double m_CurrentMoney;

        /// <summary>
        /// 總贏得金錢
        /// </summary>
        private double m_win;

        /// <summary>
        /// 跳次數
        /// </summary>
        private int m_count;

        /// <summary>
        /// 關卡判斷值
        /// </summary>
        private int m_GateMonet = 10;

        /// <summary>
        /// 下上 注
        /// </summary>
        private double m_bet;

        /// <summary>
        /// 跳分數
        /// </summary>
        private double m_JumpMoney;

        /// <summary>
        /// 國王蟹的seat
        /// </summary>
        private int m_seat;

        /// <summary>
        /// Jump Money End 
        /// </summary>
        /// <param name="PullBackPosIndex"></param>
        public delegate void OnJumpMoneyEnd(int PullBackPosIndex);
        public OnJumpMoneyEnd OnJumpMoneyEndEvent;

        /// <summary>
        /// Index into ShowAwardsManager.m_PullBackFishPosList whose counter CancelSelf decrements
        /// once; -1 means no slot is held.
        /// </summary>
        private int m_PullBackPosIndex;

        /// <summary>
        ///  double fish表 表對應fish range
        /// </summary>
        private int[] m_FishRange;

        /// <summary>
        /// 跳分速度
        /// </summary>
        public float jumpSpeed = 1;

        /// <summary>
        /// 水晶球 跳分速度
        /// </summary>
        public float quickJumpSpeed = 0.5f;

        /// <summary>
        /// Sets every field the coroutines read before starting them, so it must be called once per
        /// spawn; m_CurrentMoney restarts from 0 each time.
        /// </summary>
        public void Init(double win, int odds, int kind, Vector3 pos, int seat, float stayTime,int pullbackPos, bool isDoubleFish = true, bool isFeature = false, bool isQuickJump = false) {
            m_CurrentMoney = 0;
            m_MoneyText.text = "0";
            m_MoneyText.enabled = true;
            m_win = win;
            m_seat = seat;
            // 填上撈取回來倍率
            m_PullBackPosIndex = pullbackPos;

            // 取得double fish range
            m_FishRange = Global.Instance.GetDoubleFishRange((UnitySteer2D.Behaviors.Fish2D.enumFishKind)kind);

            // 跳次數
            // 確認這條魚是否為 特殊魚 三段跳 或是 無自動開槍 沒有三段跳
            if (isDoubleFish && !isQuickJump) {
                // Two thresholds from the range set the stage count: with a range of {20, 50},
                // odds 80 gives 3 stages, odds 30 gives 2 and odds 10 gives 1; odds equal to a
                // threshold stay in the lower band. Quick jumps and non-double fish always use one
                // stage.
                if (odds > m_FishRange[1]) {
                    m_count = 3;
                }
                else if (odds > m_FishRange[0]) {
                    m_count = 2;
                }
                else {
                    m_count = 1;
                }
            }
            else {
                m_count = 1;
            }
            
            transform.position = pos;

            // 因為單價是不固定的 因此這裡再算一次 單價 Add Support 3 jump money
            m_bet = m_win / odds;

            #region 字型特規
            // Other players' counters get the other font and are shrunk by 10%; isFeature matters
            // only for the main player's seat.
            if (m_seat != GameClient.Instance.getGameSystem().getMainPlayerSeat()) {

                m_MoneyText.font = m_otherFont;
                transform.localScale *= 0.9f;
            }
            else if (isFeature) {
                m_MoneyText.font = m_featureFont;

            }
            else {
                m_MoneyText.font = m_myFont;
            }
            #endregion

            StartCoroutine(ScrollMoney(isQuickJump));
            StartCoroutine(PlayScrollMoneyAudio());

            // Three-stage counters pass true, so CancelSelf hides the text and waits one extra
            // second before despawning.
            StartCoroutine(CancelSelf(stayTime, m_count == 3));
        }

        /// <summary>
        /// 跳數
        /// </summary>
        /// <returns></returns>
        private IEnumerator ScrollMoney( bool isQuickJump = false) {
            m_JumpMoney = 0;
            WaitForSeconds seds = new WaitForSeconds(0.5f);
            if (!isQuickJump) {

                // Each stage except the last tweens up to range[i] times bet, and the last goes to
                // the exact win; e.g. range {20, 50}, bet 50 and win 4000 show 1,000, then 2,500,
                // then 4,000, each over jumpSpeed seconds with a 0.5-second pause after.
                for (int i = 0; i < m_count; i++) {
                    if (i + 1 == m_count) {
                        // 如果是最後一次才回填總錢
                        m_JumpMoney = m_win;
                    }
                    else {
                        // 下註*表格的倍率
                        m_JumpMoney = m_FishRange[i] * m_bet;
                    }
                    // 數字跳字串
                    yield return DOTween.To(() => m_CurrentMoney,
                        x => m_CurrentMoney = x,
                        m_JumpMoney,
                        jumpSpeed
                        ).OnUpdate(SetValue).OnComplete(onCompleted).WaitForCompletion();
                    yield return seds;
                }
            }
            else {
                // A quick jump goes straight to the full win in quickJumpSpeed seconds.
                m_JumpMoney = m_win;
                yield return DOTween.To(() => m_CurrentMoney,
                    x => m_CurrentMoney = x,
                    m_JumpMoney,
                    quickJumpSpeed
                    ).OnUpdate(SetValue).OnComplete(onCompleted).WaitForCompletion();
                yield return seds;
            }
        }

        private IEnumerator PlayScrollMoneyAudio() {
            GameSystem GameSystem = GameClient.Instance.getGameSystem();
            WaitForSeconds seds_1 = new WaitForSeconds(1f);
            WaitForSeconds seds_2 = new WaitForSeconds(1.6f);
            // One pass per stage, 1.6 seconds apart: stage i plays the count sound and stage sound
            // for its index, using the other-player set when the seat is not the main player's. If
            // AudioManager.Instance is null, no sounds play and the loop finishes without waiting.
            for (int i = 0; i < m_count; i++) {
                string jumpSoundName = string.Empty;
                string nodeSoundName = string.Empty;
                if (AudioManager.Instance != null) {
                    // 2021.01.24 Set Sound
                    if (GameSystem.getMainPlayerSeat() != m_seat) {
                        if (i + 1 == 1) {
                            jumpSoundName = "enemy count_a_other";
                            nodeSoundName = "enemy count1_a_other";
                        }
                        if (i + 1 == 2) {
                            jumpSoundName = "enemy count_b_other";
                            nodeSoundName = "enemy count1_b_other";
                        }
                        if (i + 1 == 3) {
                            jumpSoundName = "enemy count_c_other";
                            nodeSoundName = "enemy count1_c_other";
                        }
                    }
                    else {
                        if (i + 1 == 1) {
                            jumpSoundName = "28_whale_count_a";
                            nodeSoundName = "29_whale_count1_a~1";
                        }
                        if (i + 1 == 2) {
                            jumpSoundName = "28_whale_count_b~1";
                            nodeSoundName = "29_whale_count1_b~1";
                        }
                        if (i + 1 == 3) {
                            jumpSoundName = "28_whale_count_c";
                            nodeSoundName = "29_whale_count1_c";
                        }
                    }
                    // 先播放 數字跳字串
                    AudioManager.Instance.PlayOneShot(jumpSoundName);

                    // 然後再播倍率音效
                    AudioManager.Instance.PlayOneShot(nodeSoundName);
                    // 播放倍率音效
                    if (i + 1 == m_count) {
                        // 取得數字跳音效長度
                        float DelayTime = AudioManager.Instance.GetSoundLength(jumpSoundName);
                        // On the last stage, the coroutine first waits for the length of that
                        // stage's count sound.
                        WaitForSeconds _secd = new WaitForSeconds(DelayTime);

                        yield return _secd;

                        // A main-player count with three stages gets one more stage sound and an
                        // extra second before the end sound.
                        if (i == 2 && GameSystem.getMainPlayerSeat() == m_seat) {
                            nodeSoundName = "29_whale_count1_f";
                            AudioManager.Instance.PlayOneShot(nodeSoundName);
                            yield return seds_1;
                        }

                        if (GameSystem.getMainPlayerSeat() != m_seat) {
                            jumpSoundName = "30_whale_countend_other";
                        }
                        else {
                            jumpSoundName = "30_whale_countend";
                        }

                        AudioManager.Instance.PlayOneShot(jumpSoundName);

                    }
                    yield return seds_2;
                }
            }
        }

        /// <summary>
        /// 數字顯示金錢
        /// </summary>
        public void SetValue() {
            // Tween update hook: shows the running value with group separators and no decimals in
            // the current culture, e.g. 2500.4 as "2,500" where commas group digits.
            if (m_MoneyText != null)
                m_MoneyText.text = m_CurrentMoney.ToString("N0");
            else
                Debug.LogError("m_MoneyText null");
        }

        /// <summary>
        /// 顯示單次跳分結束
        /// </summary>
        public void onCompleted() {
            if (m_MoneyText != null) {
                // Snaps the text to the stage target, then pops the counter to scale 1.1 almost at
                // once and eases it to 0.7 over 0.25 seconds.
                m_MoneyText.text = m_JumpMoney.ToString("N0");
                transform.DOScale(1.1f, 0.01f).OnComplete(() => {
                    transform.DOScale(0.7f, 0.25f).SetEase(Ease.Linear);
                });
            }
        }

        /// <summary>
        /// 自我銷毀
        /// </summary>
        /// <param name="cancelTime"></param>
        /// <returns></returns>
        private IEnumerator CancelSelf(float cancelTime,bool Is3Count = false) {
            // Starts from Init, so stayTime counts from the start of the count, not from its end.
            WaitForSeconds _cancelTime = new WaitForSeconds(cancelTime);
            yield return _cancelTime;
            if (Is3Count) {
                m_MoneyText.enabled = false;
                WaitForSeconds secd = new WaitForSeconds(1f);
                yield return secd;
            }
            // The object is returned to SourceManager before the slot is released; resetting the
            // slot to -1 means it is decremented only once.
            SourceManager.Instance.EffectDespawn(gameObject, false);

            // 如果有申請要做顯示倍率的回調 這裡就要清除一次
            if (m_PullBackPosIndex != -1) {
                ShowAwardsManager.Instance.m_PullBackFishPosList[m_PullBackPosIndex]--;
                m_PullBackPosIndex = -1;
            }
        }
    }
}
