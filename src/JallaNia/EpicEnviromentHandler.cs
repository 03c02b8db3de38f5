/*
 * Runs the king-anglerfish environment: on the king's entry it raises an alarm, shows a delayed
 * title, starts the background scrollers, fades in a mask and switches to the boss background; on
 * leave it reverses these. The mask's alpha also follows king spawn and despawn events from
 * FishMaintainer, but only while m_bOceanKingLeave is false, so the leave fade is not overridden.
 * InitBG sets the same state without transitions, choosing by whether the scene ID is positive.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    //微光仙境
    public class EpicEnviromentHandler : IEnviromentHandler
    {
        [SerializeField]
        private GameObject m_NormalBG;
        [SerializeField]
        private GameObject m_BossBG;
        [SerializeField]
        private SpriteRenderer m_Mask;
        [SerializeField]
        private float CameraShackStreng = 5;
        [SerializeField]
        private float CameraShackTime = 3;
        [SerializeField]
        private float m_EnterKingBGTime = 5;
        [SerializeField]
        private float m_LeaveKingBGTime = 5;
        [SerializeField]
        private float m_EnterNormalBGTime = 5;
        [SerializeField]
        private float m_TitleDelay = 3;

        /// <summary>
        /// Not serialized and not reassigned in this class, so the alarm lasts nine seconds.
        /// </summary>
        private float m_RedScreenTime = 9;

        private BGScroller[] m_BGScrollers;
        private FishMaintainer m_FishMaintainer;

        private bool m_bOceanKingLeave;
        void Awake()
        {
            // Scrollers are collected once here; ones added later are not played or stopped.
            m_BGScrollers = GetComponentsInChildren<BGScroller>();
        }

        public override void Init()
        {
            m_FishMaintainer = FishMaintainer.Instance;
            InitBG();
            if (m_FishMaintainer != null)
            {
                // Spawn and despawn both route to one handler, which recomputes the alpha from
                // HaveKingAngler rather than from the event.
                m_FishMaintainer.OceanKingSpawnedEvent += OnOceanKingChanged;
                m_FishMaintainer.OceanKingDespawnedEvent += OnOceanKingChanged;
            }
            else
            {
                Debug.LogError("EpicEnviromentHandler Init FishMaintainer is null");
            }
        }

        public override void OnOceanKingEnter(FishRules.EFishEventType KingType)
        {
            m_bOceanKingLeave = false;
            TriggerAlarm(m_RedScreenTime);
            StartCoroutine(TriggerTitleDelay("KingAnglerFishTitle",m_TitleDelay, "announce_king"));
            for (int i = 0; i < m_BGScrollers.Length; i++)
            {
                m_BGScrollers[i].Play();
            }

            // The mask starts fully transparent and fades to opaque over two seconds; the tween id
            // is the mask itself, so OnOceanKingChanged can kill it.
            SetMaskAlpha(0);
            if (m_Mask != null)
            {
                m_Mask.sortingLayerName = "Feature_front";
                m_Mask.DOFade(1, 2).SetId(m_Mask);
            }

            SwitchBackGround(m_BossBG, m_EnterKingBGTime, m_NormalBG, m_EnterNormalBGTime, "09_bg5");
        }

        public override void OnOceanKingLeave(FishRules.EFishEventType KingType)
        {
            // Set first so king spawn and despawn events during the fade-out no longer touch the
            // mask.
            m_bOceanKingLeave = true;
            SwitchBackGround(m_NormalBG, m_EnterNormalBGTime, m_BossBG, m_LeaveKingBGTime, "09_bg4");
            for (int i = 0; i < m_BGScrollers.Length; i++)
            {
                m_BGScrollers[i].Stop();
            }

            if (m_Mask != null)
            {
                m_Mask.DOFade(0, 2).SetId(m_Mask);
            }
        }

        public override void OnFishWaveEnter()
        {
            base.OnFishWaveEnter();
            if (m_Mask!=null)
            {
                if(m_Mask.color.a>1f)
                {
                    SetMaskAlpha(0);
                }
            }
        }

        public void OnOceanKingChanged(Fish2D King)
        {
            if (m_Mask == null)
            {
                return;
            }

            if (!m_bOceanKingLeave)
            {
                // Stops any running fade so it cannot overwrite the value set below.
                DG.Tweening.DOTween.Kill(m_Mask);
                // Example: while a king anglerfish is present the mask is hidden (alpha 0);
                // otherwise it is 0.8.
                float _Alpha = m_FishMaintainer.HaveKingAngler() ? 0 : 0.8f;
                SetMaskAlpha(_Alpha);
            }
        }

        void SetMaskAlpha(float alpha)
        {
            // Color is a struct, so it is copied, changed and written back.
            Color _Color = m_Mask.color;
            _Color.a = alpha;
            m_Mask.color = _Color;
        }

        public void OnDestroy()
        {
            if (m_FishMaintainer != null)
            {
                m_FishMaintainer.OceanKingSpawnedEvent -= OnOceanKingChanged;
                m_FishMaintainer.OceanKingDespawnedEvent -= OnOceanKingChanged;
            }
        }


        public override void OnJoinTable()
        {
            InitBG();
        }

        void InitBG()
        {
            // Any positive SceneID is treated as a boss round; zero or negative keeps the normal
            // background.
            int _Hp_Mul = ValriZo.GameClient.Instance.getGameSystem().GameInfo().SceneID; ;
            Debug.Log(GetType().Name + " Init On SceneID:" + _Hp_Mul,Debug.PrintLevel.all);
            SetMaskAlpha(0);
            if (_Hp_Mul > 0)
            {
                for (int i = 0; i < m_BGScrollers.Length; i++)
                {
                    m_BGScrollers[i].Play();
                }
                SwitchBackGroundImmediately(m_BossBG, m_NormalBG, "09_bg5");

                // Uses m_FishMaintainer, which is only set in Init; without it the mask stays
                // hidden.
                float _Alpha = (m_FishMaintainer == null || m_FishMaintainer.HaveKingAngler()) ? 0 : 0.8f;
                SetMaskAlpha(_Alpha);

            }
            else
            {
                SwitchBackGroundImmediately(m_NormalBG, m_BossBG, "09_bg4");

            }
        }
    }
}
