/*
 * Shows win celebrations for a slot award. PlayEffect picks the sound and skip-button handling by
 * win tier, spawns the tier's effect prefab from a pool and starts its number count; when the
 * count finishes, it calls StopEffect. StopEffect ends small wins at once but keeps big-tier
 * effects on screen for m_fBigWinFinishStayDuration before despawning them, and a force-stop event
 * can cut that stay short. Each path ends by raising the static s_FinishEvent. In a special game
 * with loop sounds enabled, a looping special sound and its end sound replace the tiered sounds.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

namespace QUAVATO
{
    public class WinEffectManager : MonoBehaviour
    {
        /// <summary>
        /// Static, so every instance raises the same listeners.
        /// </summary>
        public static System.Action s_FinishEvent;

        [SerializeField]
        private EffectObj[] m_EffectObjAry;
        [SerializeField]
        private SpawnPool m_SpawnPool;

        [SerializeField]
        private float m_fBigWinAnimDuration = 2f;
        [SerializeField]
        private float m_fBigWinFinishStayDuration = 2f;
        [SerializeField]
        private float m_fStopWinSoundDelay;

        /// <summary>
        /// When false, special-game wins use the tiered sounds instead of the special loop.
        /// </summary>
        public bool SpGameWinSoundLoopEnable { set { m_bSpGameWinSoundLoopEnable = value; } }

        //////////////////
        /// private
        //////////////////
        private WinEffectBase m_WinEffectCtrl;
        private SlotGameEx.WinType m_WinType;
        private AudioSource m_PlayingWinSound;

        private bool m_bIsSpecailGame = false;
        private bool m_bSpGameWinSoundLoopEnable = true;

        private Coroutine m_DespawnAllEffectCor;
        /// <summary>
        /// Upper bounds of win odds mapped to sound names, read by GetWinSoundStr; the
        /// float.MaxValue entry gives every odds value below it a sound.
        /// </summary>
        private readonly Dictionary<float, string> m_WinSoundSetDic = new Dictionary<float, string>()
        {
            { 0.5f, "normal_win01" },
            { 1f, "normal_win02" },
            { 2.5f, "normal_win03" },
            { 5f, "normal_win04" },
            { 7.5f, "normal_win05" },
            { 10f, "normal_win06" },
            { 12.5f, "big_win01" },
            { 15f, "big_win02" },
            { 17.5f, "big_win03" },
            { 20f, "big_win04" },
            { 22.5f, "big_win05" },
            { 25f, "big_win06" },
            { 50f, "mega_win" },
            { 100, "super_win" },
            { float.MaxValue, "super_win" },
        };

        public float GetDelayStopEffectDuration()
        {
            return m_fBigWinFinishStayDuration;
        }

        public void PlayEffect(AwardControllerEx.AwardData AwardData)
        {
            m_bIsSpecailGame = AwardData.m_bIsSpecialGame;
            m_WinType = AwardData.m_WinType;
            double dThisWin = AwardData.m_dThisWin;
            double dTotalWin = AwardData.m_dTotalWin;
            float fWinLabelAniTime = AwardData.m_fWinLabelAniTime;
            float fSkipBtnShowDelay = AwardData.m_fSkipBtnShowDelay;
            float fWinOdds = AwardData.m_fWinOdds;
            bool isEnterSpecialGame = AwardData.m_bIsEnterSpecialGame;
            bool haveSpSymobolWin = AwardData.m_bHaveSpSymobolWin;

            // NoneWin matches no case here, so it plays no sound before the early return below.
            switch (m_WinType)
            {
                case SlotGameEx.WinType.NormalWin:
                case SlotGameEx.WinType.LightWin:
                case SlotGameEx.WinType.SmallWin:
                    // Small tiers ignore the incoming label time and count for a fixed 1.5 s.
                    fWinLabelAniTime = 1.5f;

                    PlayWinSoundByMode(fWinOdds);
                    break;

                case SlotGameEx.WinType.BigWin:
                    StartCoroutine(ActiveSkipBtn(true, fSkipBtnShowDelay));

                    PlayWinSoundByMode(fWinOdds);
                    break;

                case SlotGameEx.WinType.MegaWin:
                case SlotGameEx.WinType.SuperWin:
                case SlotGameEx.WinType.GoldenWin:
                    StartCoroutine(ActiveSkipBtn(true, fSkipBtnShowDelay));

                    // Top tiers always use the tiered loop sound, even in a special game.
                    PlayWinSound(fWinOdds);
                    break;
            }

            if (m_WinType == SlotGameEx.WinType.NoneWin) return;

            var _effectObj = GetEffectObj(m_WinType);

            if (_effectObj != null)
            {
                //播放effect(spawn指定要顯示的effect)
                Transform _winEffectTrans = m_SpawnPool.Spawn(_effectObj.m_rootObj, transform);
                // Spawned under this transform at the prefab's local position shifted by the
                // shared screen offset, with the prefab's scale.
                _winEffectTrans.localPosition = _effectObj.m_rootObj.transform.localPosition + (Vector3)(SlotGameEx.SlotGameDataEx.s_ScreenOffsetV2);
                _winEffectTrans.localScale = _effectObj.m_rootObj.transform.localScale;
                m_WinEffectCtrl = _winEffectTrans.gameObject.GetComponent<WinEffectBase>();
                // Hooking the count finish to StopEffect is what ends the effect when the number
                // animation completes.
                m_WinEffectCtrl.Event_WinNumberAnimFinish = OnWinAwardCountFinished;
                // The stay duration is also passed to the effect, and the last flag is true when
                // any special-game condition applies.
                m_WinEffectCtrl.PlayEffect(dThisWin, fWinLabelAniTime, m_fBigWinFinishStayDuration, m_WinType,
                    isEnterSpecialGame || m_bIsSpecailGame || haveSpSymobolWin);
            }

            // Runs even when no effect prefab is configured for the tier.
            if (SlotGDK.Instance.Event_ShowWinEffectTxtAnim != null)
            {
                SlotGDK.Instance.Event_ShowWinEffectTxtAnim(dTotalWin, fWinLabelAniTime);
            }
        }

        public void StopEffect()
        {
            switch (m_WinType)
            {
                case SlotGameEx.WinType.NormalWin:
                case SlotGameEx.WinType.LightWin:
                case SlotGameEx.WinType.SmallWin:
                    // Small tiers finish immediately with no despawn.
                    SendFinishEvent();
                    StopSpecialWinSound();
                    break;

                case SlotGameEx.WinType.BigWin:
                    // The skip button is withdrawn almost at once, while the effect stays for the
                    // configured duration before DespawnAllWinEffect clears the pool.
                    StartCoroutine(ActiveSkipBtn(false, 0.01f));
                    m_DespawnAllEffectCor = StartCoroutine(DespawnAllWinEffect(m_fBigWinFinishStayDuration));

                    // A special-game loop gets its end sound right away; other big-win sounds stop
                    // after m_fStopWinSoundDelay.
                    if (m_bIsSpecailGame && m_bSpGameWinSoundLoopEnable)
                    {
						StopSpecialWinSound();
					}
                    else
                    {
						// Invoke finds the method by name, and OnForceStopBigWinEffect cancels it
						// by the same string, so renaming StopWinSound must update both.
						Invoke("StopWinSound", m_fStopWinSoundDelay);
					}
                    break;

                case SlotGameEx.WinType.MegaWin:
                case SlotGameEx.WinType.SuperWin:
                case SlotGameEx.WinType.GoldenWin:
                    StartCoroutine(ActiveSkipBtn(false, 0.01f));
                    m_DespawnAllEffectCor = StartCoroutine(DespawnAllWinEffect(m_fBigWinFinishStayDuration));
                    Invoke("StopWinSound", m_fStopWinSoundDelay);
                    break;
            }
        }

        /// <summary>
        /// Clears every pooled effect and the sound without raising s_FinishEvent or changing event
        /// subscriptions.
        /// </summary>
        public void ResetWinEffect()
        {
            // 依序KILL每個佔存的umi物件
            m_SpawnPool.DespawnAll();
            StopWinSound();
        }

        private void PlayWinSoundByMode(float fWinOdds)
        {
            // Loops sp_win_loop while a special game runs with loops enabled; otherwise picks the
            // tiered sound by odds.
            if (m_bIsSpecailGame && m_bSpGameWinSoundLoopEnable)
            {
                StopWinSound();
                m_PlayingWinSound = SlotAudioManager.Instance.PlayLoop("sp_win_loop");
            }
            else
            {
                PlayWinSound(fWinOdds);
            }
        }

		private void StopSpecialWinSound()
		{
			// Does nothing outside a special game or when loops are disabled.
			if (m_bIsSpecailGame && m_bSpGameWinSoundLoopEnable)
			{
                StopWinSound();
                m_PlayingWinSound = SlotAudioManager.Instance.PlayOnce("sp_win_end");
			}
		}

        private void SendFinishEvent()
        {
            if (s_FinishEvent != null)
            {
                s_FinishEvent();
            }
        }

        private IEnumerator DespawnAllWinEffect(float fDelay)
        {
            // Subscribed only for the stay, so a force-stop during it ends the effect early.
            SlotGDK.Instance.Event_ForceStopBigWinEffect += OnForceStopBigWinEffect;

            yield return new WaitForSeconds(fDelay);

            // Unsubscribing before despawning keeps a later force-stop from despawning and
            // finishing a second time.
            SlotGDK.Instance.Event_ForceStopBigWinEffect -= OnForceStopBigWinEffect;

            // 依序KILL每個佔存的umi物件
            m_SpawnPool.DespawnAll();
            SendFinishEvent();
        }

        private void OnForceStopBigWinEffect()
        {
            // Removes itself, halts the pending despawn and the delayed sound stop, then does
            // their work at once.
            SlotGDK.Instance.Event_ForceStopBigWinEffect -= OnForceStopBigWinEffect;

            if (m_DespawnAllEffectCor != null) { StopCoroutine(m_DespawnAllEffectCor); }
            CancelInvoke("StopWinSound");
            StopWinSound();
            m_SpawnPool.DespawnAll();
            SendFinishEvent();
        }

        /// <summary>
        /// Subscribes to skip clicks when activating and unsubscribes when deactivating.
        /// </summary>
        private IEnumerator ActiveSkipBtn(bool bActive, float fWaitTime)
        {
            // Both the subscription change and the UI notice wait for fWaitTime.
            yield return new WaitForSeconds(fWaitTime);

            if (bActive)
            {
                SlotGDK.Instance.Event_ClickSkipButton += OnSkipBtnClick;
            }
            else
            {
                SlotGDK.Instance.Event_ClickSkipButton -= OnSkipBtnClick;
            }

            if (SlotGDK.Instance.Event_ActiveSkipBtn != null)
            {
                SlotGDK.Instance.Event_ActiveSkipBtn(bActive);
            }
        }

        private void OnSkipBtnClick()
        {
            // The handler removes itself before skipping, so one click skips once.
            SlotGDK.Instance.Event_ClickSkipButton -= OnSkipBtnClick;
            m_WinEffectCtrl.ForceSkipEffect();
        }

        private EffectObj GetEffectObj(SlotGameEx.WinType type)
        {
            // Returns the first entry with a matching tier, or null when none is configured, in
            // which case nothing is spawned.
            foreach (var effect in m_EffectObjAry)
            {
                if (effect.m_EffectType == type)
                {
                    return effect;
                }
            }

            return null;
        }

        private void PlayWinSound(float fWinOdds)
        {
            // Stops the current sound first so the new win sound replaces it.
            StopWinSound();

            switch (m_WinType)
            {
                case SlotGameEx.WinType.NormalWin:
                case SlotGameEx.WinType.LightWin:
                case SlotGameEx.WinType.SmallWin:
                    m_PlayingWinSound = SlotAudioManager.Instance.PlayOnce(GetWinSoundStr(fWinOdds));
                    break;

                case SlotGameEx.WinType.BigWin:
                case SlotGameEx.WinType.MegaWin:
                case SlotGameEx.WinType.SuperWin:
                case SlotGameEx.WinType.GoldenWin:
                    // Big tiers loop their sound until StopEffect, a force-stop or a reset stops
                    // it.
                    m_PlayingWinSound = SlotAudioManager.Instance.PlayLoop(GetWinSoundStr(fWinOdds));
                    break;
            }
        }

        private void StopWinSound()
        {
            if (m_PlayingWinSound != null)
            {
                SlotAudioManager.Instance.Stop(m_PlayingWinSound);
            }
        }

        private string GetWinSoundStr(float fWinOdds)
        {
            // Returns the first key greater than the odds, in the order the keys are enumerated.
            // In listed order, odds 3 pass 0.5, 1 and 2.5 and return normal_win04, while odds of
            // exactly 5 return normal_win05.
            foreach (var oddLv in m_WinSoundSetDic.Keys)
            {
                if (fWinOdds < oddLv)
                {
                    return m_WinSoundSetDic[oddLv];
                }
            }

            // Reached only when no key exceeds the odds, such as odds of float.MaxValue or NaN.
            return string.Empty;
        }

        private void OnWinAwardCountFinished(WinEffectBase WinEffect)
        {
            StopEffect();
        }

        /// <summary>
        /// Guards against the instance being destroyed mid-stay while still subscribed to the
        /// force-stop or skip event.
        /// </summary>
        private void OnDestroy()
        {
            SlotGDK.Instance.Event_ForceStopBigWinEffect -= OnForceStopBigWinEffect;
            SlotGDK.Instance.Event_ClickSkipButton -= OnSkipBtnClick;
        }

        [System.Serializable]
        private class EffectObj
        {
            public SlotGameEx.WinType m_EffectType;
            public GameObject m_rootObj;
        }
    }
}
