/*
 * Runs the king-octopus table environment: it switches between a normal and a boss background,
 * plays the octopus arrival effect, shakes the camera and sets the game's BGM name. Boss entry and
 * exit arrive through OnOceanKingEnter and OnOceanKingLeave, while InitBG and the SyncKingTaco
 * event set the starting state without transitions. m_RotateTime is shared by all of these and
 * Update: a positive value is the next time the boss background turns a quarter turn, and -1 stops
 * the turning. Once SyncKingTaco has run, later InitBG calls leave the background alone.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ValriZo;

namespace JallaNia
{
    //大董環境
    public class EliteEnviromentHandler : IEnviromentHandler
    {
        [SerializeField]
        private GameObject m_NormalBG;
        [SerializeField]
        private GameObject m_BossBG;
        [SerializeField]
        private GameObject m_BossTaco;
        [SerializeField]
        private GameObject[] m_DecorationObject;

        [SerializeField]
        private float CameraShackStreng = 5;
        [SerializeField]
        private float CameraShackTime = 3;
        [SerializeField]
        private float m_EnterKingBGTime = 5;
        [SerializeField]
        private float m_LeaveKingBGTime = 3;
        [SerializeField]
        private float m_EnterNormalBGTime = 5;
        [SerializeField]
        private float m_TitleDelay = 3;
        [SerializeField]
        private float m_LeaveKingBGDelayTime = 2;
        [SerializeField]
        private float m_RedScreenTime = 1;
        [SerializeField]
        private float m_DeclareWaitTime = 1.5f;
        [SerializeField]
        private float m_DeclareTime = 4;
        /// <summary>
        /// Next rotation time in Time.time seconds; -1 disables rotation.
        /// </summary>
        private float m_RotateTime = -1;
        [SerializeField]
        private float m_RotateSpeed = 1.5f;
        [SerializeField]
        private float m_RotateGap = 11;

        [SerializeField]
        private string m_CurrentBGSound = string.Empty;

        private Camera m_MainCamera;

        private bool m_IsInitKingtaco = false; //是否有同步加入就有皇冠章魚過

        public override void Init()
        {
            // Subscribes before InitBG runs; the matching unsubscribe is in OnDestroy.
            ValriZo.Global.Instance.GameClient().getFishSystem().SyncKingTaco += SyncKingTaco;
            InitBG();
        }

        public override void OnOceanKingEnter(FishRules.EFishEventType KingType)
        {
            Debug.LogError("OnOceanKingEnter");
            //如果玩家偵數比較高而且有魚群的話 剔除魚群
            StartCoroutine(UnitySteer2D.Behaviors.FishMaintainer.Instance.ForceLeaveOceanKing());



            TriggerAlarm(m_RedScreenTime);

            //隱藏裝飾物件
            for (int i = 0; i < m_DecorationObject.Length; i++)
            {
                m_DecorationObject[i].SetActive(false);
            }

            // Everything in this callback waits m_DeclareWaitTime (1.5 s by default) after the red
            // alarm starts.
            DOVirtual.DelayedCall(m_DeclareWaitTime, () =>
            {
                //出現預備動畫
                SourceManager.Instance.SpawnEffect("OctopusBoss_Coming", _Coming =>
                {

                    if (_Coming != null)
                    {
                        TriggerAudio("04_Kingoctopus_Arrive");

                        _Coming.transform.SetParent(m_CanvasRoot);
                        _Coming.transform.ResetLocal();
                        // The arrival effect is returned to the pool after m_DeclareTime seconds.
                        SourceManager.Instance.EffectDespawn(_Coming, m_DeclareTime, true);
                    }
                });

                //震動
                if (!DG.Tweening.DOTween.IsTweening(GetType().Name))
                {
                    // The shake runs only when no tween with this class name as id is active;
                    // camera and this transform both shake for CameraShackTime and each resets its
                    // rotation when done.
                    Vector3 _Streng = new Vector3(0, 0, CameraShackStreng);
                    if (m_MainCamera == null)
                    {
                        m_MainCamera = Camera.main;
                    }
                    m_MainCamera.DOShakeRotation(CameraShackTime, _Streng).OnComplete(UnityExtensionMethods.ResetMainCameraRotation);
                    base.transform.DOShakeRotation(CameraShackTime, _Streng).OnComplete(() => base.transform.localRotation = Quaternion.identity);
                }

                //變換背景
                SwitchBackGround(m_BossBG, m_EnterKingBGTime, m_NormalBG, m_EnterNormalBGTime, "02_Kingoctopus_BGM");

                // Stores the BGM name in the shared game info, matching the sound passed to
                // SwitchBackGround just above.
                ValriZo.GameClient.Instance.getGameSystem().GameInfo().BGM = "02_Kingoctopus_BGM";


                // Decorations come back, fully opaque, once the boss background has finished
                // entering.
                DOVirtual.DelayedCall(m_EnterKingBGTime, () =>
                {
                    //顯示裝飾物件
                    for (int i = 0; i < m_DecorationObject.Length; i++)
                    {
                        m_DecorationObject[i].SetActive(true);
                        m_DecorationObject[i].GetComponent<SpriteRenderer>().SetAlpha(1);
                    }
                });

                //轉動背景
                m_BossBG.transform.localRotation = Quaternion.identity;
                // Example with defaults: an enter event at time 100 reaches here at 101.5, so the
                // first quarter turn starts at 112.5.
                m_RotateTime = Time.time + m_RotateGap;


            });

        }

        public override void OnOceanKingLeave(FishRules.EFishEventType KingType)
        {
            Debug.LogError("OnOceanKingLeave");
            // Stops rotation at once, before the delayed background switch.
            m_RotateTime = -1;
            //如果玩家偵數比較高而且有魚群的話 剔除魚群
            StartCoroutine(UnitySteer2D.Behaviors.FishMaintainer.Instance.ForceLeaveOceanKing());

            if (m_BossTaco != null)
            {
                SpriteRenderer[] _SpriteRenderer = m_BossTaco.GetComponentsInChildren<SpriteRenderer>();
                for (int i = 0; i < _SpriteRenderer.Length; i++)
                {
                    // Fades the boss figure's sprites over m_LeaveKingBGTime while the background
                    // switch waits m_LeaveKingBGDelayTime.
                    _SpriteRenderer[i].DOFade(0, m_LeaveKingBGTime);
                }
            }

            DOVirtual.DelayedCall(m_LeaveKingBGDelayTime, () =>
            {
                //如果玩家偵數比較高而且有魚群的話 剔除魚群
                UnitySteer2D.Behaviors.FishMaintainer.Instance.ForceLeaveOceanKingImmediately();
                //變換背景
                SwitchBackGround(m_NormalBG, m_EnterNormalBGTime, m_BossBG, m_LeaveKingBGTime, "01_Kingoctopus_BGM");
                ValriZo.GameClient.Instance.getGameSystem().GameInfo().BGM = "01_Kingoctopus_BGM";
            });
        }

        void Update()
        {
            // Each time the scheduled moment passes, one rotation tween starts and the next is
            // scheduled m_RotateGap seconds later.
            if (m_RotateTime > 0 && Time.time > m_RotateTime)
            {
                RotateBossBG();
                m_RotateTime = Time.time + m_RotateGap;
            }


        }

        void RotateBossBG()
        {

            Vector3 _EulerAngles = m_BossBG.transform.localEulerAngles;

            // Adds 90 degrees to the current z angle; the tween runs m_RotateSpeed seconds, so
            // with defaults the background turns for 1.5 s and rests for the remainder of each 11
            // s gap.
            _EulerAngles.z += 90;

            m_BossBG.transform.DOLocalRotate(_EulerAngles, m_RotateSpeed).SetEase(Ease.InOutQuint);

        }

        void OnDestroy()
        {
            ValriZo.Global.Instance.GameClient().getFishSystem().SyncKingTaco -= SyncKingTaco;
        }

        public override void OnJoinTable()
        {
            InitBG();
        }

        void InitBG()
        {
            // SceneID 1003 marks a king-octopus round already in progress when the table is
            // joined.
            int _NowBG = ValriZo.GameClient.Instance.getGameSystem().GameInfo().SceneID; ;

            // Skipped after SyncKingTaco has set the state, so a later join does not override the
            // synced background.
            if (!m_IsInitKingtaco)
            {
                if (_NowBG == 1003) //國王章魚局
                {
                    m_CurrentBGSound = "02_Kingoctopus_BGM";
                    SwitchBackGroundImmediately(m_BossBG, m_NormalBG, m_CurrentBGSound);
                    //轉動背景
                    m_BossBG.transform.localRotation = Quaternion.identity;
                    m_RotateTime = Time.time + m_RotateGap;
                }
                else
                {
                    m_CurrentBGSound = "01_Kingoctopus_BGM";
                    m_RotateTime = -1;
                    SwitchBackGroundImmediately(m_NormalBG, m_BossBG, m_CurrentBGSound);
                }

                ValriZo.GameClient.Instance.getGameSystem().GameInfo().BGM = m_CurrentBGSound;
            }
        }

        void SyncKingTaco(bool IsKingTaco = false)
        {
            // Marks the sync so InitBG no longer changes the background.
            m_IsInitKingtaco = true;

            if (IsKingTaco)
            {
                m_CurrentBGSound = "02_Kingoctopus_BGM";
                SwitchBackGroundImmediately(m_BossBG, m_NormalBG, m_CurrentBGSound);
                //轉動背景
                m_BossBG.transform.localRotation = Quaternion.identity;
                m_RotateTime = Time.time + m_RotateGap;
            }
            else
            {
                m_CurrentBGSound = "01_Kingoctopus_BGM";
                m_RotateTime = -1;
                SwitchBackGroundImmediately(m_NormalBG, m_BossBG, m_CurrentBGSound);
            }

            ValriZo.GameClient.Instance.getGameSystem().GameInfo().BGM = m_CurrentBGSound;
        }
    }
}
