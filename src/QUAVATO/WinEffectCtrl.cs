/*
 * Win display whose behaviour depends on the win type. PlayEffect can raise chosen UI objects
 * above the platform UI by adding a UIPanel, and schedules a parked object to move into view after
 * a delay. For normal, light and small wins it reports the finish after a short delay, and light
 * and small wins also show a random title. For big wins and above it animates the win label and
 * lets Update report when the label finishes. It also listens to SlotGDK for win text to show and
 * for a finish signal that ends the effect. m_bFinishReported keeps StopEffect from raising the
 * finish event a second time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    public class WinEffectCtrl : WinEffectBase
    {
        [Serializable]
        class DelayToShowObj
        {
            public GameObject m_RootObj;
            public float m_fDelay;
        }

        [SerializeField]
        DelayToShowObj m_DelayToShowObj;
        
        [SerializeField]
        Text m_WinAssignText;
        [SerializeField]
        NGUISpriteChange m_GarbageTitle_NGUI;
        [SerializeField]
        private GameObject[] m_GarbageTitle_UGUI;

        public ParticleSystemRenderer m_CoinParticleRender;

        // Avoid to cover system logo and lock lv while winning
        [SerializeField]
        private GameObject[] m_CanCoverDynamicUIObj;

        private bool m_bCheckWinAnim;

        private Coroutine m_StopEffectCor;

        private bool m_bFinishReported;

		void Awake()
		{
			if(m_DelayToShowObj.m_RootObj != null)
			{
				// Parked far below the view until ActiveDelayToShowObj moves it back to the
				// origin.
				m_DelayToShowObj.m_RootObj.transform.localPosition = new Vector3(0f, -10000f, 0f);
			}

            if (m_GarbageTitle_NGUI == null)
                m_GarbageTitle_NGUI = GetComponentInChildren<NGUISpriteChange>();
			
		}
		protected override void CustomEnable()
        {
            SlotGDK.Instance.Event_AssignWinEffectText += OnAssignWinText;
            m_bCheckWinAnim = false;

            // 反向展開全部的垃圾稱號
            if (m_GarbageTitle_UGUI != null)
            {
                // All titles start hidden, so the single SetActive(true) in PlayEffect leaves one
                // visible title.
                for (int i = 0; i < m_GarbageTitle_UGUI.Length; i++)
                    m_GarbageTitle_UGUI[i].SetActive(false);
            }

        }
        protected override void CustomDisable()
        {
            // Only the text handler is removed here. The finish handler is removed by StopEffect
            // or CustomDestroy.
            SlotGDK.Instance.Event_AssignWinEffectText -= OnAssignWinText;
        }
        protected override void CustomDestroy()
        {
            SlotGDK.Instance.Event_AssignWinEffectText -= OnAssignWinText;
            SlotGDK.Instance.Event_AssignWinEffectTextFinish -= OnAssignWinTextFinish;
        }

        void Update()
        {
            // Polls the label only while a big-win animation is being watched, reports once and
            // then clears the flag.
            if (m_bCheckWinAnim && m_WinLabel != null && m_WinLabel.IsFinishAnim == true)
            {
                if (Event_WinNumberAnimFinish != null)
                    Event_WinNumberAnimFinish(this);

                m_bCheckWinAnim = false;
                m_bFinishReported = true;

            }
        }

        public override void PlayEffect(double dWinNum, float fWinLabelAniTime, float fDelayStopEffectDuration, SlotGameEx.WinType winType, bool bIsSpecialMode)
        {
            m_bFinishReported = false;

            //===動態慾蓋過其他平台物件
            if (CustomSettingData.s_PlatformUIDepthSettingData.m_iDepth >= 0 && (int)winType >= (int)CustomSettingData.s_PlatformUIDepthSettingData.m_TriggerWinTypeAbove && m_CanCoverDynamicUIObj != null)
            {
                for (int i = 0; i < m_CanCoverDynamicUIObj.Length; i++)
                {
                    GameObject g = m_CanCoverDynamicUIObj[i];
                    var panel = g.AddComponent<UIPanel>();
                    panel.depth = CustomSettingData.s_PlatformUIDepthSettingData.m_iDepth;
                }
            }

			if(m_DelayToShowObj.m_RootObj != null)
			{
				StartCoroutine(ActiveDelayToShowObj(m_DelayToShowObj.m_fDelay));
			}

            switch (winType)
            {
                case SlotGameEx.WinType.NormalWin:
                    // Outside special mode the finish is reported after 0.001 s, which is about
                    // the next frame. In special mode it waits the label animation time.
                    m_StopEffectCor = StartCoroutine(DoStopEffect(bIsSpecialMode ? fWinLabelAniTime : 0.001f));
                    break;
                case SlotGameEx.WinType.LightWin:
                case SlotGameEx.WinType.SmallWin:
                    if (m_GarbageTitle_NGUI != null)
                        m_GarbageTitle_NGUI.ChangeSprite(GetGarbageTitle(m_GarbageTitle_NGUI.m_sprites.Count));

                    // UI 垃圾稱號
                    if (m_GarbageTitle_UGUI != null && m_GarbageTitle_UGUI.Length > 0)
                    {
                        m_GarbageTitle_UGUI[GetGarbageTitle(m_GarbageTitle_UGUI.Length)].SetActive(true); // 亂數展示
                    }

                    m_StopEffectCor = StartCoroutine(DoStopEffect(bIsSpecialMode ? fWinLabelAniTime : 0.001f));
                    break;
                case SlotGameEx.WinType.BigWin:
                case SlotGameEx.WinType.MegaWin:
                case SlotGameEx.WinType.SuperWin:
                case SlotGameEx.WinType.GoldenWin:
                    if (m_WinLabel != null)
                    {
                        m_WinLabel.currentNumber = 0;
                        m_WinLabel.totalAnimationTime = fWinLabelAniTime;
                        m_WinLabel.SetTargetNumberAnimation(dWinNum, false);
                        m_WinLabel.IsFinishAnim = false;
                        m_bCheckWinAnim = true;
                    }

                    break;
            }

            // Subscribed again on every play. StopEffect removes it, so one SlotGDK finish signal
            // ends this effect once.
            SlotGDK.Instance.Event_AssignWinEffectTextFinish += OnAssignWinTextFinish;

            if (m_CoinParticleRender != null)
            {
                if(CustomSettingData.s_CoinParticleSettingData.m_Mat != null)
                {
                    m_CoinParticleRender.material = CustomSettingData.s_CoinParticleSettingData.m_Mat;
                }

                m_CoinParticleRender.gameObject.GetComponent<ParticleSystem>().startSize = CustomSettingData.s_CoinParticleSettingData.m_fStartSizeMax;
            }
        }

        public override void StopEffect()
        {
            // The base version is not called, so no delayed CustomPrepareDisableShow step runs
            // here.
            SlotGDK.Instance.Event_AssignWinEffectTextFinish -= OnAssignWinTextFinish;

            if (m_StopEffectCor != null)
                StopCoroutine(m_StopEffectCor);

            if (!m_bFinishReported && Event_WinNumberAnimFinish != null)
                Event_WinNumberAnimFinish(this);

            m_bFinishReported = true;
            m_bCheckWinAnim = false;
        }

        System.Collections.IEnumerator DoStopEffect(float fDelay)
        {
            yield return new WaitForSeconds(fDelay);

            if (Event_WinNumberAnimFinish != null)
                Event_WinNumberAnimFinish(this);
            m_bFinishReported = true;
        }

        IEnumerator ActiveDelayToShowObj(float fDelay)
        {
            yield return new WaitForSeconds(fDelay);
            m_DelayToShowObj.m_RootObj.transform.localPosition = Vector3.zero;
        }
        
        int GetGarbageTitle(int SpriteCount)
        {
            Guid _newGuid = Guid.NewGuid();
            // Reseeds Unity's global random generator from a new Guid's hash before each pick,
            // which also changes the sequence other Random users see afterwards. Range with int
            // bounds excludes the upper bound, so a count of 4 yields 0 to 3.
            UnityEngine.Random.InitState(_newGuid.GetHashCode());

            return UnityEngine.Random.Range(0, SpriteCount);
        }
        
        protected override void OnAssignWinText(double win)
        {
            // N0 formats with group separators and no decimals; for example, 12345.6 shows as
            // 12,346 under a culture that uses commas.
            if (m_WinAssignText != null)
                m_WinAssignText.text = win.ToString("N0");
        }

        protected void OnAssignWinTextFinish()
        {
            StopEffect();
        }
    }
}
