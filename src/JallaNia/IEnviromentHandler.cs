/*
 * Base MonoBehaviour for the scene's announcement layer: it places banners, effects and warning
 * screens under the canvas found by the SceneCavasRoot tag and plays their sounds through
 * AudioManager. TriggerTitle maps an event name to a banner prefab and either spawns it or queues
 * it. Banners from a set of five prefabs lock the queue through m_IsIdle until their intro
 * animation ends; ResetIdleState then drains waiting titles, and their leave animation ends in
 * ComingUpEnd. The event hooks are virtual so subclasses can replace them, and the background
 * helpers fade or cut between two GameObjects. Start must run first so m_CanvasRoot is set before
 * any spawn callback uses it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    /// <summary>
    /// Subclasses supply Init and may override Start, the event hooks and the background switches;
    /// an override of Start still needs this one to run so m_CanvasRoot and both lists are set up.
    /// </summary>
    public abstract class IEnviromentHandler : MonoBehaviour
    {
        /// <summary>
        /// One pending announcement: the event name handed to the banner's init, the prefab to
        /// spawn, and up to two sounds played once the banner exists.
        /// </summary>
        class ComingUpData
        {
            public string m_AssetName;
            /// <summary>
            /// 顯示Prefab名子
            /// </summary>
            public string m_PrefabName;
            public string m_AudioName        = string.Empty;
            public string m_Audio2Name       = string.Empty;
            public ComingUpData(string AssetName, string PrefabName = "", string Audio = "", string Audio2 = "") {
                m_AssetName    = AssetName;
                // An empty PrefabName falls back to the asset name, e.g. new
                // ComingUpData("FishesComming") spawns the prefab of that same name.
                m_PrefabName   = PrefabName == string.Empty ? AssetName : PrefabName;
                m_AudioName    = Audio;
                m_Audio2Name   = Audio2;
            }
        }

        #region protected variable
        /// <summary>
        /// 場景上CANVAS Root
        /// </summary>
        protected Transform m_CanvasRoot;

        public abstract void Init();
        #endregion

        #region private variable
        /// <summary>
        /// 待執行coming up Object Name
        /// </summary>
        private List<ComingUpData> m_WaitList = new List<ComingUpData>();
        /// <summary>
        /// 過場 物件 清單
        /// </summary>
        private List<GameObject> m_ComingUpObjList = new List<GameObject>();
        /// <summary>
        /// 過場物件Singleton
        /// </summary>
        private bool m_IsIdle = true;
        private static Dictionary<string, int> m_ClassClassByTableNameMapping;
        #endregion

        #region Virtual Function
        /// <summary>
        /// When no object carries the tag, this logs and returns before the lists are cleared, and
        /// m_CanvasRoot stays null, so later banners and effects are parented to the scene root
        /// instead of a canvas.
        /// </summary>
        public virtual void Start() {
            GameObject _Go = GameObject.FindGameObjectWithTag("SceneCavasRoot");
            if (_Go == null) {
                Debug.LogError(" Tag SceneCavasRoot is null !!");
                return;
            }
            m_CanvasRoot = _Go.transform;
            // Resets the banner stack and the wait queue each time Start runs.
            m_ComingUpObjList.Clear();
            m_WaitList.Clear();
        }
        #endregion
        #region Utility
        /// <summary>
        /// Coroutine for StartCoroutine: it waits Time seconds of scaled time, then calls
        /// TriggerTitle.
        /// </summary>
        public IEnumerator TriggerTitleDelay(string AssetName, float Time, string Audio = "") {
            yield return new WaitForSeconds(Time);
            TriggerTitle(AssetName);
        }

        /// <summary>
        /// 顯示過場文字
        /// </summary>
        /// <param name="AssetName"></param>
        public void TriggerTitle(string AssetName, string Audio = "",string Audio2 = "") {
            string _PreName = string.Empty;

            // Maps the event name to a banner prefab. The twister events and the five water-drop
            // items share one special-fish banner; the treasure, cake-fish, king-entrance and
            // fire-storm events each get their own; any other name is used as the prefab name
            // itself, e.g. "FishesComming" spawns "FishesComming".
            switch (AssetName) {
                case "Specal_Swril":
                case "TWISTER_OCTOPUS":
                case "TWISTER_GURNARD":
                case "TWIST_NEMO":
                case "TWIST_PUFFER_FISH":
                case "TWIST_SNAIL_FISH":
                case "TWIST_LOBSTER":
                case "TWIST_ANGLER_FISH":
                #region 水滴道具
                case "Specal_Lighting":
                case "Specal_Drill":
                case "Specal_Bomb":
                case "Specal_Laser":
                case "Specal_Wheel":
                #endregion //水滴道具
                    _PreName = "SpecalFishComingUp";
                    break;
                case "Specal_TreasureBowl":
                    _PreName = "ComingUp_TREASURE";
                    break;
                case "Specal_CakeFish":
                    _PreName = "CakeFishComing";
                    break;
                case "HUMPBACK_WHALE_ENTER":
                case "KING_LOBSTER_ENTER":
                    _PreName = "SKingComingUpPrefab";
                    break;
                case "Specal_FireStorm":
                    _PreName = "ComingUp_FireStorm";
                    break;
                default:
                    _PreName = AssetName;
                    break;
            }

            ComingUpData _Data = new ComingUpData(AssetName, _PreName , Audio, Audio2);
            // While a stacked banner is still in its intro, every new title waits in m_WaitList in
            // arrival order, including plain titles that would not lock the queue themselves.
            if (m_IsIdle) {
                SpawnNewComingUpObj(_Data);
            } else {
                m_WaitList.Add(_Data);
            }
        }

        /// <summary>
        /// 解開鎖
        /// </summary>
        public void ResetIdleState() {
            // Called when a banner's intro animation ends; it starts queued titles in order until
            // one of them locks the queue again.
            m_IsIdle = true;
            // The loop stops at the first stacked banner, because that banner sets m_IsIdle to
            // false; plain titles ahead of it spawn immediately. Example: a queue of
            // FishesComming, Specal_Bomb, Specal_CakeFish spawns the first two and leaves the
            // cake-fish title waiting for the next intro end.
            while (m_IsIdle && m_WaitList.Count > 0) {
                ComingUpData _Next = m_WaitList[0];
                m_WaitList.RemoveAt(0);
                // Locks before the async spawn returns so newer titles keep their place in the queue.
                m_IsIdle = !IsQueuedPrefab(_Next.m_PrefabName);
                SpawnNewComingUpObj(_Next);
            }
        }

        /// <summary>
        /// Holds the same five prefab names that SpawnNewComingUpObj treats as stacked banners; if
        /// the two sets differ, the queue lock and the banner setup stop matching.
        /// </summary>
        private static bool IsQueuedPrefab(string prefabName) {
            return prefabName.Equals("CakeFishComing")
                || prefabName.Equals("SpecalFishComingUp")
                || prefabName.Equals("ComingUp_TREASURE")
                || prefabName.Equals("SKingComingUpPrefab")
                || prefabName.Equals("ComingUp_FireStorm");
        }

        /// <summary>
        /// Leave-animation handler for stacked banners. An object missing from m_ComingUpObjList is
        /// ignored, so a repeat call for the same banner does nothing; otherwise Destory is called
        /// on its BossComingUpManager, if it has one, and the entry is removed from the stack.
        /// </summary>
        public void ComingUpEnd(GameObject comingUpObj) {
            int _Index = m_ComingUpObjList.IndexOf(comingUpObj);
            if (_Index == -1) {
                return;
            }
            var _comingUpManager =  comingUpObj.GetComponent<BossComingUpManager>();

            if (_comingUpManager) {
                _comingUpManager.Destory();
            }

            m_ComingUpObjList.RemoveAt(_Index);
        }

        /// <summary>
        /// 利用 clone Object Add gameState
        /// </summary>
        /// <param name="data"></param>
        private void SpawnNewComingUpObj(ComingUpData data) {
            // Spawning is asynchronous, so all setup runs in this callback; a null result skips
            // everything, including both sounds.
            SourceManager.Instance.SpawnTriggerTitle(data.m_PrefabName, (GameObject _TitlePrefab) => {
                if (_TitlePrefab != null) {
                    _TitlePrefab.transform.SetParent(m_CanvasRoot);
                    _TitlePrefab.transform.ResetLocal();
                    // Moving it to the last sibling draws the new banner above earlier canvas
                    // children.
                    _TitlePrefab.transform.SetAsLastSibling();
                    _TitlePrefab.name = data.m_PrefabName;
                    // Only these five prefabs join the stack, lock the queue and hook the
                    // animation events; other titles are just placed and given their sounds.
                    if (data.m_PrefabName.Equals("CakeFishComing") 
                        || data.m_PrefabName.Equals("SpecalFishComingUp") 
                        || data.m_PrefabName.Equals("ComingUp_TREASURE") 
                        || data.m_PrefabName.Equals("SKingComingUpPrefab") 
                        || data.m_PrefabName.Equals("ComingUp_FireStorm")) {
                        // If an older banner is still on screen, its IsMove animator flag is set,
                        // and the new banner becomes the last entry in the stack.
                        if (m_ComingUpObjList.Count != 0) {
                            var _PreCoMinup = m_ComingUpObjList[m_ComingUpObjList.Count - 1].GetComponent<ComingUpBase>();
                            _PreCoMinup.m_Animator.SetBool("IsMove", true);
                        }
                        // The instance takes the local position stored on the prefab asset instead
                        // of the one left after ResetLocal.
                        GameObject _Prefab1 = SourceManager.Instance.GetPrefab(data.m_PrefabName);
                        _TitlePrefab.transform.localPosition = _Prefab1.transform.localPosition;

                        ComingUpBase comingUpScript = _TitlePrefab.GetComponentInChildren<ComingUpBase>();
                        comingUpScript.init(data.m_AssetName);
                        // The intro end hands control back to ResetIdleState to release the queue,
                        // and the leave end removes the banner through ComingUpEnd.
                        comingUpScript.OnIntoAnimEnd += ResetIdleState;
                        comingUpScript.OnLeaveAnimEnd += ComingUpEnd;
                        // The stack stores the GameObject that holds ComingUpBase, which can be a
                        // child of the spawned root; ComingUpEnd looks entries up by this same
                        // reference.
                        m_ComingUpObjList.Add(comingUpScript.gameObject);
                        // Setting the lock here also covers banners spawned directly from
                        // TriggerTitle while idle, not only those started by ResetIdleState.
                        m_IsIdle = false;
                    }
                    if (!string.IsNullOrEmpty(data.m_AudioName)) {
                        TriggerAudio(data.m_AudioName);
                    }
                    if (!string.IsNullOrEmpty(data.m_Audio2Name)) {
                        TriggerAudio(data.m_Audio2Name);
                    }
                }
            });
        }

        /// <summary>
        /// Coroutine: waits Time seconds of scaled time, then spawns the effect with its sound.
        /// </summary>
        public IEnumerator TriggerEffectDelay(string AssetName, float Time, string Audio = "") {
            yield return new WaitForSeconds(Time);
            TriggerEffect(AssetName, Audio);
        }

        /// <summary>
        /// 顯示特效
        /// </summary>
        /// <param name="AssetName"></param>
        public void TriggerEffect(string AssetName, string Audio = "") {
			// Each effect goes under the canvas and is handed back to SourceManager for despawn
			// after a fixed 5 seconds, whatever the clip length.
			SourceManager.Instance.SpawnEffect(AssetName, (GameObject _FX) => {
                if (_FX != null) {
                    _FX.transform.SetParent(m_CanvasRoot);
                    _FX.transform.ResetLocal();

                    float Duration = 5f;
                    SourceManager.Instance.EffectDespawn(_FX, Duration);

                    if (!string.IsNullOrEmpty(Audio)) {
                        TriggerAudio(Audio);
                    }
                }
            });
        }

        /// <summary>
        /// 畫面顯示警示
        /// </summary>
        public void TriggerAlarm(float Duration) {
			// The warning screen is stretched over the whole canvas by zeroing both RectTransform
			// offsets, and it is despawned after Duration seconds.
			SourceManager.Instance.SpawnEffect("TacoWarningLight", (GameObject _RedScreen) => {
				if (_RedScreen !=  null) {
                    // The looping call sound is stopped 3.5 seconds before the screen ends; e.g. a
                    // Duration of 8 stops it after 4.5 seconds.
                    TriggerAudio("03_Kingoctopus_call", Duration - 3.5f);
                    _RedScreen.transform.SetParent(m_CanvasRoot);
                    _RedScreen.transform.ResetLocal();
                    _RedScreen.transform.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                    _RedScreen.transform.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                    SourceManager.Instance.EffectDespawn(_RedScreen, Duration);
                }
            });
        }

        public IEnumerator TriggerAudioDelay(string AudioName, float Time) {
            yield return new WaitForSeconds(Time);
            TriggerAudio(AudioName);
        }

        /// <summary>
        /// 播放音效
        /// </summary>
        /// <param name="AudioName"></param>
        public void TriggerAudio(string AudioName) {
            AudioManager.Instance.PlayOneShot(AudioName);
        }

        /// <summary>
        /// 播放BGM
        /// </summary>
        /// <param name="BgmName"></param>
        public void SwitchBGM(string BgmName) {
            AudioManager.Instance.SwitchBGM(BgmName,1f,true);
		}

        /// <summary>
        /// Timed overload: starts AudioName through PlaySound with its flag set, and a DOTween
        /// delayed call stops that same sound after Duration seconds.
        /// </summary>
        public void TriggerAudio(string AudioName, float Duration) {
            AudioManager.Instance.PlaySound(AudioName,true);

            DOVirtual.DelayedCall(Duration, () => {
                AudioManager.Instance.StopSound(AudioName);
            });
        }


        /// <summary>
        /// 大王的進場
        /// </summary>
        /// <param name="kingID"></param>
        public virtual void OnOceanKingEnter(FishRules.EFishEventType kingID) {
        }

        /// <summary>
        /// 大王的離開
        /// </summary>
        /// <param name="kingID"></param>
        public virtual void OnOceanKingLeave(FishRules.EFishEventType kingID) {
        }

        /// <summary>
        /// Boss 登場
        /// </summary>
        /// <param name="BossName"></param>
        public virtual void OnBossEnter(string BossName) {
            // The boss name becomes the title name, so unless it matches a special case in
            // TriggerTitle, a prefab of the same name is spawned.
            TriggerTitle(BossName, "announce_boss");
        }

        /// <summary>
        /// 魚群進場
        /// </summary>
        public virtual void OnFishWaveEnter() {
            // The title appears at once, and the bubble effect with its sound follows 1.5 seconds
            // later.
            TriggerTitle("FishesComming");
            StartCoroutine(TriggerEffectDelay("BubbleTurnEffect", 1.5f,"bg_switch"));
        }

        /// <summary>
        /// 魚海進場
        /// </summary>
        public virtual void OnFishArmyEnter(int type) {
            // The banner, its sound and its timed despawn all run inside the spawn callback, while
            // the wave background coroutine below starts at once whether or not the effect loads.
            SourceManager.Instance.SpawnEffect("HugeFishes_Coming", (GameObject _HugeFishes_Coming) => {
                if (_HugeFishes_Coming != null) {
                    TriggerAudio("FishTideComing");

                    _HugeFishes_Coming.transform.SetParent(m_CanvasRoot);
                    _HugeFishes_Coming.transform.ResetLocal();
                    // 切換不同語系顯示
                    bool _IsExist = false;
                    // Only the child of Text named after the current language is shown; if none
                    // matches, the child at index 3 is shown instead, so Text needs at least four
                    // children.
                    var trans = _HugeFishes_Coming.transform.Find("Text");
                    for (int i = 0; i < trans.childCount; i++) {
                        if (trans.GetChild(i).name == LanguageManager.Instance.GetLanguage()) {
                            _IsExist = true;
                            trans.GetChild(i).gameObject.SetActive(true);
                            continue;
                        }
                        trans.GetChild(i).gameObject.SetActive(false);
                    }

                    if (!_IsExist) {
                        trans.transform.GetChild(3).gameObject.SetActive(true);
                    }

                    // 2021.01.20 修正時間 剛好播放完畢
                    SourceManager.Instance.EffectDespawn(_HugeFishes_Coming, 6.5f);
                }
            });

           // In this base class SwitchWaveBackGround yields once and changes nothing; a visible
           // wave comes only from a subclass override.
           var coro = SwitchWaveBackGround(1.8f, 0.6f);
            StartCoroutine(coro);
        }

        public virtual void OnFireStormEnter() {
            SourceManager.Instance.SpawnEffect("ComingUp_FireStorm_new", (GameObject _ComingUp_FireStorm) => {
                if (_ComingUp_FireStorm != null) {
                    TriggerAudio("FireStormComming");

                    _ComingUp_FireStorm.transform.SetParent(m_CanvasRoot);
                    _ComingUp_FireStorm.transform.ResetLocal();
                    // 切換不同語系顯示
                    bool _IsExist = false;
                    // Uses the same language pick as OnFishArmyEnter, but over the root's direct
                    // children, with index 2 as the fallback.
                    for (int i = 0; i < _ComingUp_FireStorm.transform.childCount; i++) {
                        if (_ComingUp_FireStorm.transform.GetChild(i).name == LanguageManager.Instance.GetLanguage()) {
                            _IsExist = true;
                            _ComingUp_FireStorm.transform.GetChild(i).gameObject.SetActive(true);
                            continue;
                        }
                        _ComingUp_FireStorm.transform.GetChild(i).gameObject.SetActive(false);
                    }

                    if (!_IsExist) {
                        _ComingUp_FireStorm.transform.GetChild(2).gameObject.SetActive(true);
                    }

                    // 2021.01.20 修正時間 剛好播放完畢
                    SourceManager.Instance.EffectDespawn(_ComingUp_FireStorm, 3.6f);
                }
            });
        }
        /// <summary>
        /// No language switch here; the effect is placed on the canvas and despawned after 3.6
        /// seconds.
        /// </summary>
        public virtual void OnGoldenToadEnter() {
            SourceManager.Instance.SpawnEffect("GoldenToad_Coming", (GameObject GoldenToad_Coming) => {
                if (GoldenToad_Coming != null) {
                    TriggerAudio("GoldenToad_Coming");
                    GoldenToad_Coming.transform.SetParent(m_CanvasRoot);
                    GoldenToad_Coming.transform.ResetLocal();
                    // 2021.01.20 修正時間 剛好播放完畢
                    SourceManager.Instance.EffectDespawn(GoldenToad_Coming, 3.6f);
                }
            });
        }
        /// <summary>
        /// Twister 進場
        /// </summary>
        /// <param name="FishEvent"></param>
        public virtual void OnTwisterEnter(string FishEvent) {
            // Twister names listed in TriggerTitle get the special-fish banner; any other name
            // spawns a prefab of that name.
            TriggerTitle(FishEvent, "announce_special_fish");
        }

        /// <summary>
        /// 閃電 進場
        /// </summary>
        public virtual void OnThunderEnter() {
            // This hook and the following item, treasure and cake-fish hooks each pass a fixed
            // name that TriggerTitle maps to a stacked banner, all with the same announcement
            // sound.
            TriggerTitle("Specal_Lighting", "announce_special_fish");
        }

        /// <summary>
        /// 鑽頭進場
        /// </summary>
        public virtual void OnDrillCrabEnter() {
            TriggerTitle("Specal_Drill", "announce_special_fish");
		}

        /// <summary>
        /// 炸彈進場
        /// </summary>
		public virtual void OnBombCrabEnter() {
            TriggerTitle("Specal_Bomb", "announce_special_fish");
		}

        /// <summary>
        /// 雷射進場
        /// </summary>
        public virtual void OnLaserCrabEnter() {
            TriggerTitle("Specal_Laser", "announce_special_fish");
        }

        /// <summary>
        /// 陀螺進場
        /// </summary>
        public virtual void OnWheelCrabEnter() {
            TriggerTitle("Specal_Wheel", "announce_special_fish");
        }

        /// <summary>
        /// 寶箱載具進場
        /// </summary>
        public virtual void OnTreasureBowlEnter() {
            TriggerTitle("Specal_TreasureBowl", "announce_special_fish");
        }
        /// <summary>
        /// 奶油魚(蛋糕進場)
        /// </summary>
        public virtual void OnCakeFishEnter() {
            TriggerTitle("Specal_CakeFish", "announce_special_fish");
        }

        public virtual void OnFireStormFishEnter() {
            // The fire-storm title banner appears only when IsFireStorm is true for the main
            // player's seat; in every other case the volcano effect from OnFireStormEnter plays
            // instead.
            if (ValriZo.GameClient.Instance.getSkillSystem().IsFireStorm(ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat())) {
                TriggerTitle("Specal_FireStorm", "announce_special_fish");

            }
            else {
                // 播放火山出現動畫
                OnFireStormEnter();
            }
        }

        /// <summary>
        /// 武空魚
        /// </summary>
        public virtual void OnWukonEnter() {

        }

        /// <summary>
        /// 換背景 水晶灘
        /// </summary>
        /// <param name="bgname"></param>
        public virtual void OnChangeBG(int bgname) {

        }

        /// <summary>
        /// 更換大王過完場背景
        /// </summary>
        /// <param name="bgname"></param>
        public virtual void OnChangeKingBG(int bgname) {

        }

        /// <summary>
        /// 魚全部離開
        /// </summary>
        public virtual void OnFishLeave() {
            FishMaintainer.Instance.FishesLeave();
        }

        /// <summary>
        /// 換背景
        /// </summary>
        public virtual void SwitchBackGround(GameObject Enter, float EnterTime, GameObject Leave, float LeaveTime, string BGM = "") {
            // Sprite cross-fade: Enter is activated and each of its SpriteRenderers fades to full
            // alpha over EnterTime, while Leave's renderers fade out over LeaveTime.
            Enter.SetActive(true);
            SpriteRenderer[] _EnterBGs = Enter.GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < _EnterBGs.Length; i++) {
                // Each fade starts from the renderer's current alpha, so Enter shows a visible
                // fade-in only if an earlier switch left it transparent.
                _EnterBGs[i].DOFade(1.0f, EnterTime);
            }

            SpriteRenderer[] _LeaveBGs = Leave.GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < _LeaveBGs.Length; i++) {
                // Every leaving renderer's tween deactivates Leave when it completes, so the first
                // one to finish hides the whole tree; if Leave has no renderers, it stays active.
                _LeaveBGs[i].DOFade(0f, LeaveTime).OnComplete(() => {
                    Leave.SetActive(false);
                });
            }

            if (!string.IsNullOrEmpty(BGM)) {
                SwitchBGM(BGM);
            }
        }

        /// <summary>
        /// 換背景
        /// </summary>
        public virtual IEnumerator SwitchBackGroundImage(GameObject Enter, GameObject Leave, float rate, float intervalTime, string BGM = "") {
            // UI version for Image trees: Enter's images are first made fully transparent, keeping
            // their RGB.
            Image[] _EnterBGs = Enter.GetComponentsInChildren<Image>();
            for (int i = 0; i < _EnterBGs.Length; i++) {
                _EnterBGs[i].color = new Color(_EnterBGs[i].color.r, _EnterBGs[i].color.g, _EnterBGs[i].color.b, 0.0f);
            }

            // Enter is switched off for one frame and back on before both fades run over
            // intervalTime.
            Enter.SetActive(false);
            yield return null;
            Enter.SetActive(true);

            Image[] _LeaveBGs = Leave.GetComponentsInChildren<Image>();
            // Leave is forced active so its fade-out can be seen even if it was hidden.
            Leave.SetActive(true);
            for (int i = 0; i < _EnterBGs.Length; i++) {
                _EnterBGs[i].DOFade(1.0f, intervalTime);
            }

            for (int i = 0; i < _LeaveBGs.Length; i++) {
                _LeaveBGs[i].DOFade(0f, intervalTime).OnComplete(() => {
                    // The activeInHierarchy check makes the repeated completion callbacks harmless
                    // once the first one has hidden Leave.
                    if (Leave.activeInHierarchy) {
                        Leave.SetActive(false);
                    }
                });
            }

            if (!string.IsNullOrEmpty(BGM)) {
                SwitchBGM(BGM);
            }
        }

        /// <summary>
        /// 大魚入侵
        /// </summary>
        /// <param name="waitTime">播放波動效果等待時間</param>
        /// <param name="waveSpeed">波動動畫播放時間</param>
        public virtual IEnumerator SwitchWaveBackGround( float waitTime, float waveSpeed) {
            // The base version ends after a single step with no visual change.
            yield return false;
        }

        /// <summary>
        /// 利用Mask切畫面
        /// </summary>
        /// <param name="standStageBackGround"></param>
        /// <param name="maskIn"></param>
        /// <param name="imageIn"></param>
        /// <param name="maskOut"></param>
        /// <param name="imageOut"></param>
        /// <param name="waitTime"></param>
        /// <param name="waveSpeed"></param>
        /// <returns></returns>
        public virtual IEnumerator SwitchWaveBackGroundWithMask(RectTransform standStageBackGround, RectTransform maskIn, RectTransform imageIn, RectTransform maskOut, RectTransform imageOut,RectTransform wave, float waitTime, float waveSpeed) {
            // Waits in unscaled real time: the wave sound starts 0.5 seconds before the mask
            // effect, e.g. a waitTime of 1.8 plays the sound at 1.3 seconds and starts the effect
            // at 1.8 seconds; below 0.5 the first wait ends at once.
            yield return new WaitForSecondsRealtime(waitTime - 0.5f);
            TriggerAudio("FishTideWave");
            yield return new WaitForSecondsRealtime(0.5f);

            // 2021.02.24 在此做每幀更新套件
            MaskMoveEffect maskEffect = gameObject.GetComponent<MaskMoveEffect>();
            // MaskMoveEffect is added on first use and reused after that; each call re-enables it
            // and re-initialises it with the given rects and waveSpeed.
            if (maskEffect == null) {
                maskEffect = gameObject.AddComponent<MaskMoveEffect>();
            }
            maskEffect.enabled = true;
            maskEffect.Init( standStageBackGround,  maskIn,  imageIn,  maskOut,  imageOut,  wave,  waveSpeed);
            yield return true;
        }
        
        /// <summary>
        /// 換背景
        /// </summary>
        public virtual void SwitchBackGroundImmediately(GameObject Enter, GameObject Leave, string BGM = "") {
            // Instant cut: Enter's sprites are set fully opaque and Leave's fully transparent
            // before Leave is hidden, so a later SwitchBackGround starts each side from the
            // matching alpha.
            Enter.SetActive(true);

            SpriteRenderer[] _EnterBGs = Enter.GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < _EnterBGs.Length; i++) {
                _EnterBGs[i].SetAlpha(1.0f);
            }

            SpriteRenderer[] _LeaveBGs = Leave.GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < _LeaveBGs.Length; i++) {
                _LeaveBGs[i].SetAlpha(0);
            }

            Leave.SetActive(false);

            if (!string.IsNullOrEmpty(BGM)) {
                SwitchBGM(BGM);
            }
        }

        public virtual void OnJoinTable() {
        }
        #endregion
    }
}
