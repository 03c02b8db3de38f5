/*
 * Turns award, level-up and leave-table events into on-screen effects. Start finds the UI camera,
 * works out the UI view bounds, asks for the sprite bundle through a callback, and then hooks
 * handlers to ShowAwardsManager, PlayerLvUp and the two game systems. OnDestroy unhooks the same
 * handlers. The award and level-up handlers ask SourceManager to spawn a named effect and set it
 * up in the spawn callback. WorldToUI turns main-camera world points into UI-camera points for
 * them. Multi-hit and boss awards first wait Delay seconds in a coroutine, and a seat's declared
 * boards are found among this object's children when that seat leaves.
 */
using ValriZo;
using EntityLibrary;
using System.Collections;
using static UnitySteer2D.Behaviors.Fish2D;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    /// <summary>
    /// Scene UI hub: subscribes to award events and spawns reward effects converted from world to
    /// UI coordinates.
    /// </summary>
    public class ShowAwardsUI : MonoBehaviour
    {
        /// <summary>
        /// Set in Start from ShowAwardsManager.Instance. If it is null, no award events are hooked
        /// and KillSpecialDeclared only logs an error instead of clearing that seat's dragon ball.
        /// </summary>
        private ShowAwardsManager m_ShowAwardsmanager;

        /// <summary>
        /// Target camera for every WorldToUI conversion and the source of m_UIBounds. It is looked
        /// up by tag only when nothing was assigned before Start.
        /// </summary>
        private Camera m_UICamera;

        /// <summary>
        /// Filled on the first WorldToUI call from Camera.main and reused after that.
        /// </summary>
        private Camera m_MainCamera;

        /// <summary>
        /// Null until the load callback in Start runs, and set back to null in OnDestroy.
        /// GetSpecialFishSprite reads it with no check.
        /// </summary>
        private SpritesBundle m_SpritesBundle;

        /// <summary>
        /// Overwritten in each ShowNormalAwards spawn callback, so it holds the font of the latest
        /// award text when CorrectUIPos measures with it.
        /// </summary>
        private Font _font;

        /// <summary>
        /// Visible area of the UI camera, set by BoundInit in Start. CorrectUIPos keeps award text
        /// positions inside it.
        /// </summary>
        public Bounds m_UIBounds;

        private SourceManager m_SourceManager;

        /// <summary>
        /// Parent for the level-up effect spawned by ShowPlayerUpdateReward.
        /// </summary>
        public Transform m_ShowAwardUp;

        [SerializeField]
        private Transform AddMoneyTextRoot;

        public void Start()
        {
            // If no object has the CanvasCamera tag, the lookup gives null and the GetComponent
            // call fails with a null reference.
            if (m_UICamera == null)
            {
                m_UICamera = GameObject.FindGameObjectWithTag("CanvasCamera").GetComponent<Camera>();
            }
            // This requires m_UICamera to be set first, since the bounds come from that camera's
            // view.
            BoundInit();
            if (m_SourceManager == null)
            {
                m_SourceManager = SourceManager.Instance;
            }
            if (m_SpritesBundle == null)
            {
                // The sprite bundle loads through a callback. GetSpecialFishSprite fails if it is
                // called before the bundle arrives.
                m_SourceManager.Load("games", "SmallAwardWordsBundle", delegate(Object asset)
                {
                    // The cast uses as, so a loaded asset that is not a GameObject leaves
                    // bundleObject null and the next line throws.
                    GameObject bundleObject = asset as GameObject;
                    m_SpritesBundle = bundleObject.GetComponent<SpritesBundle>();
                });
            }
            // All six award events are hooked only in the else branch, so a missing manager also
            // leaves the level-up event unhooked.
            m_ShowAwardsmanager = ShowAwardsManager.Instance;
            if (m_ShowAwardsmanager == null)
            {
                Debug.LogError("m_displayawardmanager is null");
            }
            else
            {
                m_ShowAwardsmanager.ShowNormalEvent += ShowNormalAwards;
                m_ShowAwardsmanager.ShowMultipleHitEvent += ShowMultipleHitAwards;
                m_ShowAwardsmanager.ShowBossEvent += ShowBossAwards;
                m_ShowAwardsmanager.ShowJumpMoneyLocalEvent += ShowJumpMoneyLocalPos;
                m_ShowAwardsmanager.ShowJumpMoneyEvent += ShowJumpMoney;
                m_ShowAwardsmanager.CreateSpecialDeclaredEvent += ShowSpecialDeclared;
                if (PlayerLvUp.Instance != null)
                {
                    PlayerLvUp.Instance.OnPlayerLevelUpEvent += ShowPlayerUpdateReward;
                }
            }
            // Leaving a table clears that seat's declared boards, so they do not outlive the
            // player.
            GameSystem gameSystem = GameClient.Instance.getGameSystem();
            FishPK_GameSystem pKGameSystem = GameClient.Instance.getPKGameSystem();
            if (gameSystem != null)
            {
                // The two game systems are hooked separately, so each one only clears its own kind
                // of declared board.
                gameSystem.OnLeaveTableAction += OnLeaveTable;
            }
            if (pKGameSystem != null)
            {
                pKGameSystem.OnLeaveTableAction += OnPKLeaveTable;
            }
        }

        private void OnLeaveTable(int Seat)
        {
            KillSpecialDeclared(Seat);
        }

        private void OnPKLeaveTable(int Seat)
        {
            KillPKSpecialDeclared(Seat);
        }

        private void BoundInit()
        {
            m_UIBounds = BoundCalculater.CalculateViewBound(m_UICamera);
        }

        /// <summary>
        /// This mirrors Start. m_ShowAwardsmanager is checked for null here, as in Start.
        /// </summary>
        private void OnDestroy()
        {
            if (m_ShowAwardsmanager != null)
            {
                m_ShowAwardsmanager.ShowNormalEvent -= ShowNormalAwards;
                m_ShowAwardsmanager.ShowMultipleHitEvent -= ShowMultipleHitAwards;
                m_ShowAwardsmanager.ShowBossEvent -= ShowBossAwards;
                m_ShowAwardsmanager.ShowJumpMoneyLocalEvent -= ShowJumpMoneyLocalPos;
                m_ShowAwardsmanager.ShowJumpMoneyEvent -= ShowJumpMoney;
                m_ShowAwardsmanager.CreateSpecialDeclaredEvent -= ShowSpecialDeclared;
            }
            if (PlayerLvUp.Instance != null)
            {
                PlayerLvUp.Instance.OnPlayerLevelUpEvent -= ShowPlayerUpdateReward;
            }
            GameSystem gameSystem = GameClient.Instance.getGameSystem();
            if (gameSystem != null)
            {
                gameSystem.OnLeaveTableAction -= OnLeaveTable;
            }
            FishPK_GameSystem pKGameSystem = GameClient.Instance.getPKGameSystem();
            if (pKGameSystem != null)
            {
                pKGameSystem.OnLeaveTableAction -= OnPKLeaveTable;
            }
            // Dropping the reference means a late sprite request after destruction fails instead
            // of using a stale bundle.
            m_SpritesBundle = null;
        }

        /// <summary>
        /// Type is cast to uint for the template lookup, so a negative Type wraps to a large value.
        /// For example, a picture name "Pic" with language "DE" tries "Pic_DE" first and then
        /// "Pic_EN".
        /// </summary>
        public Sprite GetSpecialFishSprite(int Type)
        {
            string awardPicName = TableManager.GetFishAwardTemplate((uint)Type).AwardPicName;
            string fallbackKey = awardPicName;
            // The sprite key is the picture name plus "_" plus the language. If that key is
            // missing, the "_EN" key is used, and a missing "_EN" key throws KeyNotFoundException.
            awardPicName = awardPicName + "_" + LanguageManager.Instance.GetLanguage();
            if (m_SpritesBundle.SpriteDic.ContainsKey(awardPicName))
            {
                return m_SpritesBundle.SpriteDic[awardPicName];
            }
            fallbackKey += "_EN";
            return m_SpritesBundle.SpriteDic[fallbackKey];
        }

        /// <summary>
        /// The effect spawns at the world position pos, but init gets the UI-space point after
        /// CorrectUIPos clamps it. The width estimate uses win.ToString(), so a win of 1234.5 is
        /// measured as six characters.
        /// </summary>
        public void ShowNormalAwards(double win, Vector3 pos, bool isOtherPlayer, bool IsFeatureKill = false, bool IsMoneyFlyEffect = false, float StayTime = 0.5f)
        {
            // AddMoneyTextRoot is chosen when set. Unity's overloaded != also treats a destroyed
            // object as null here.
            Transform parent = (!(AddMoneyTextRoot != null)) ? base.transform : AddMoneyTextRoot;
            m_SourceManager.SpawnEffect("AwardMoneyText", pos, base.transform.rotation, delegate(GameObject textObject)
            {
                // The spawned text's font is cached so that CorrectUIPos can measure glyph widths.
                _font = textObject.GetComponent<Text>().font;
                AwardMoneyText awardMoneyText = textObject.GetComponent<AwardMoneyText>();
                awardMoneyText.SetFeatureKill(IsFeatureKill);
                awardMoneyText.SetStayTime(StayTime);
                // This must run after _font is set above, because CorrectUIPos reads _font to
                // measure the text.
                awardMoneyText.init(win, CorrectUIPos(WorldToUI(pos), win.ToString()), isOtherPlayer, null);
                if (IsMoneyFlyEffect)
                {
                    awardMoneyText.SetFlyUp();
                }
            }, parent);
        }

        /// <summary>
        /// Shifts a label so its estimated width stays inside the UI bounds. For example, a text
        /// 100 wide centred 30 from the right edge moves left until its half-width of 50 fits.
        /// </summary>
        private Vector3 CorrectUIPos(Vector3 _Pos, string _text)
        {
            Vector3 result = _Pos;
            float textWidth = 0f;
            // Width is the sum of glyph advances. Characters with no glyph info add the advance of
            // a default CharacterInfo.
            for (int i = 0; i < _text.Length; i++)
            {
                CharacterInfo info;
                _font.GetCharacterInfo(_text[i], out info);
                textWidth += (float)info.advance;
            }
            // Example: a width of 90 gives a half-width of 45, so a centre x of 20 with a min.x of
            // 0 moves to x = 45.
            float halfWidth = textWidth / 2f;
            // Only one horizontal side is corrected. A text wider than the bounds is pinned to the
            // right edge.
            if (_Pos.x + halfWidth > m_UIBounds.max.x)
            {
                result = new Vector3(m_UIBounds.max.x - halfWidth, result.y, result.z);
            }
            else if (_Pos.x - halfWidth < m_UIBounds.min.x)
            {
                result = new Vector3(m_UIBounds.min.x + halfWidth, result.y, result.z);
            }
            // Y is clamped at its centre point, not at the text height.
            if (_Pos.y > m_UIBounds.max.y)
            {
                result = new Vector3(result.x, m_UIBounds.max.y, result.z);
            }
            else if (_Pos.y < m_UIBounds.min.y)
            {
                result = new Vector3(result.x, m_UIBounds.min.y, result.z);
            }
            return result;
        }

        /// <summary>
        /// Returns at once. The effect appears after Delay seconds, and the coroutine stops if this
        /// object is destroyed or disabled first.
        /// </summary>
        public void ShowMultipleHitAwards(double win, int count, float Delay, int SeatID)
        {
            StartCoroutine(DelayMultipleHitShow(win, count, Delay, SeatID));
        }

        private IEnumerator DelayMultipleHitShow(double win, int count, float Delay, int SeatID)
        {
            yield return new WaitForSeconds(Delay);
            // Looked up for both local and other players, because OtherHitsPos below is also used
            // as the target position in both cases.
            PlayerUICtrl playerUI = PlayerUIManager.Instance.GetPlayerUICtrl(SeatID);
            // The local player's award appears large at the world origin. Other players get a
            // half-size copy at their seat.
            bool IsOther = SeatID != GameClient.Instance.getGameSystem().getMainPlayerSeat();
            Vector2 UIZeroPos = WorldToUI(Vector3.zero);
            // For the local player, the UI point of the world origin is used with z forced to 0.
            // Other players use their seat's OtherHitsPos as it stands.
            Vector3 AwardPos = (!IsOther) ? new Vector3(UIZeroPos.x, UIZeroPos.y, 0f) : playerUI.OtherHitsPos.transform.position;
            Vector3 AwardScale = (!IsOther) ? (Vector3.one * 1.3f) : new Vector3(0.5f, 0.5f, 0.5f);
            // Spawned at the world origin under this object. The real position comes later through
            // init.
            SourceManager.Instance.SpawnEffect("2HITS", Vector3.zero, base.transform.rotation, delegate(GameObject hitsEffect)
            {
                if (hitsEffect == null)
                {
                    Debug.LogError("MegaAwardPrefab = null");
                }
                else
                {
                    // The root scale is reset so that only AwardScale on the child decides the
                    // displayed size, 1.3 for the local player and 0.5 for others.
                    hitsEffect.transform.localScale = Vector3.one;
                    ShowAwardHits hits = hitsEffect.GetComponentInChildren<ShowAwardHits>();
                    if (hits == null)
                    {
                        Debug.LogError("MegaAwardPrefab.GetComponentInChildren<ShowAwardHits>() fail");
                    }
                    else
                    {
                        // Two hits use award template 1001, and any other count uses 1008.
                        int awardType = (count != 2) ? 1008 : 1001;
                        hits.SetHitsText(count);
                        hits.SetAmazingTextImage(GetSpecialFishSprite(awardType));
                        // The target is the seat's OtherHitsPos even for the local player.
                        hits.SetTargetPosition(playerUI.OtherHitsPos.transform.position);
                        hits.transform.localScale = AwardScale;
                        hits.init(win, AwardPos, IsOther, hitsEffect);
                    }
                }
            }, base.transform);
        }

        public void ShowBossAwards(int BossFishType, float Delay, int SeatID, bool IsFeatuerKill = false)
        {
            // Same delayed pattern as ShowMultipleHitAwards, but for the boss award prefab.
            StartCoroutine(DelayBossShow(BossFishType, Delay, SeatID, IsFeatuerKill));
        }

        private IEnumerator DelayBossShow(int BossFishType, float Delay, int SeatID, bool IsFeatuerKill)
        {
            yield return new WaitForSeconds(Delay);
            bool IsOther = SeatID != GameClient.Instance.getGameSystem().getMainPlayerSeat();
            Vector2 UIZeroPos = WorldToUI(Vector3.zero);
            // Same placement rule as the multi-hit award: the UI origin for the local player, the
            // seat's OtherHitsPos for others.
            Vector3 AwardPos = (!IsOther) ? new Vector3(UIZeroPos.x, UIZeroPos.y, 0f) : PlayerUIManager.Instance.GetPlayerUICtrl(SeatID).OtherHitsPos.transform.position;
            Vector3 AwardScale = (!IsOther) ? (Vector3.one * 1.3f) : new Vector3(0.5f, 0.5f, 0.5f);
            SourceManager.Instance.SpawnEffect("SmallKingAwardPrefab", Vector3.zero, base.transform.rotation, delegate(GameObject bossEffect)
            {
                if (bossEffect == null)
                {
                    Debug.LogError("SmallKingAwardPrefab = null");
                }
                else
                {
                    bossEffect.transform.localScale = Vector3.one;
                    ShowAwardBoss bossAward = bossEffect.GetComponentInChildren<ShowAwardBoss>();
                    if (bossAward == null)
                    {
                        Debug.LogError("SmallKingAwardPrefab.GetComponentInChildren<ShowAwardBoss>() fail");
                    }
                    else
                    {
                        bossAward.SetIsfeatureKill(IsFeatuerKill);
                        // BossFishType is cast straight to enumFishType, with no range check here.
                        bossAward.SetBossImage((enumFishType)BossFishType);
                        bossAward.SetTargetPosition(PlayerUIManager.Instance.GetPlayerUICtrl(SeatID).OtherHitsPos.transform.position);
                        bossAward.transform.localScale = AwardScale;
                        bossAward.init(AwardPos, IsOther);
                    }
                }
            }, base.transform);
        }

        /// <summary>
        /// Takes an object made elsewhere as a child, centred on this object. Being a child is what
        /// lets KillSpecialDeclared and KillPKSpecialDeclared find its board later.
        /// </summary>
        private void ShowSpecialDeclared(int Seat, GameObject Obj)
        {
            Obj.transform.SetParent(base.transform);
            Obj.transform.localPosition = new Vector3(0f, 0f);
            Obj.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        private void KillSpecialDeclared(int SeatID)
        {
            // GetComponentsInChildren without includeInactive skips boards on inactive objects, so
            // only active boards of the seat are killed.
            PlayerDeclaredBoard[] boards = GetComponentsInChildren<PlayerDeclaredBoard>();
            foreach (PlayerDeclaredBoard playerDeclaredBoard in boards)
            {
                if (playerDeclaredBoard.SeatID == SeatID)
                {
                    playerDeclaredBoard.Kill();
                }
            }
            if (m_ShowAwardsmanager != null)
            {
                m_ShowAwardsmanager.KillDragonBall(SeatID);
            }
            else
            {
                Debug.LogError("m_displayawardmanager is null");
            }
        }

        /// <summary>
        /// Unlike KillSpecialDeclared, this only kills the boards and does not tell the manager.
        /// </summary>
        private void KillPKSpecialDeclared(int SeatID)
        {
            FishPK_PlayerDeclaredBoard[] boards = GetComponentsInChildren<FishPK_PlayerDeclaredBoard>();
            foreach (FishPK_PlayerDeclaredBoard fishPK_PlayerDeclaredBoard in boards)
            {
                if (fishPK_PlayerDeclaredBoard.SeatID == SeatID)
                {
                    fishPK_PlayerDeclaredBoard.Kill();
                }
            }
        }

        /// <summary>
        /// When MainGameHandler.Instance is null, nothing is spawned and the call does nothing.
        /// </summary>
        public void ShowJumpMoney(double win, int odds, int kind, int _index, int seat, float stayTime, int pullbackPos, bool isDoubleFish = true, bool IsFeatureKill = false, bool isQuickJump = false)
        {
            // Seats above 1 are treated as the opposite side, which flips the pull-back positions.
            bool isOppo = GameClient.Instance.getGameSystem().getMainPlayerSeat() > 1;
            if (!(MainGameHandler.Instance == null))
            {
                // A pullbackPos of -1 picks the seat's general pull-back point instead of a
                // numbered slot.
                Vector2 uiPos = (pullbackPos != -1) ? MainGameHandler.Instance.GetFishPullbackPos(seat, pullbackPos, isOppo) : MainGameHandler.Instance.GetOtherPullBackPos(seat, true, isOppo);
                // Stacks are offset 30.732 vertically per index around index 2. Index 0 sits
                // 61.464 below and index 4 sits 61.464 above.
                Vector3 pos = WorldToUI(uiPos) + new Vector2(0f, 30.732f * (float)(_index - 2));
                m_SourceManager.SpawnEffect("JumpMoney", pos, base.transform.rotation, delegate(GameObject jumpMoneyObject)
                {
                    // Sibling order follows pullbackPos, so stacks draw in slot order. Slot 3
                    // always goes on top.
                    if (pullbackPos == 3)
                    {
                        jumpMoneyObject.transform.SetAsLastSibling();
                    }
                    else
                    {
                        // A pullbackPos of -1 would be passed through here as the sibling index.
                        jumpMoneyObject.transform.SetSiblingIndex(pullbackPos);
                    }
                    JumpMoney jumpMoney = jumpMoneyObject.GetComponent<JumpMoney>();
                    // pos is already in UI space when passed here, the same point used to spawn
                    // the effect.
                    jumpMoney.Init(win, odds, kind, pos, seat, stayTime, pullbackPos, isDoubleFish, IsFeatureKill, isQuickJump);
                }, base.transform);
            }
        }

        /// <summary>
        /// Unlike ShowJumpMoney, the position comes straight from the caller, no index offset or
        /// sibling order is applied, and MainGameHandler is not needed.
        /// </summary>
        public void ShowJumpMoneyLocalPos(double win, int odds, int kind, int _index, int seat, float stayTime, Vector3 _pos, bool isDoubleFish = true, bool IsFeatureKill = false, bool isQuickJump = false)
        {
            Debug.LogError("ShowJumpMoneyLocalPos");
            Vector3 pos = WorldToUI(_pos);
            m_SourceManager.SpawnEffect("JumpMoney", pos, base.transform.rotation, delegate(GameObject jumpMoneyObject)
            {
                JumpMoney jumpMoney = jumpMoneyObject.GetComponent<JumpMoney>();
                // The local-position variant always passes slot 0 as the pull-back position.
                jumpMoney.Init(win, odds, kind, pos, seat, stayTime, 0, isDoubleFish, IsFeatureKill, isQuickJump);
            }, base.transform);
        }

        /// <summary>
        /// Returns a Vector2, so the converted z is lost. Callers that widen it to a Vector3 get z
        /// = 0.
        /// </summary>
        public Vector2 WorldToUI(Vector3 player_Pos)
        {
            if (m_MainCamera == null)
            {
                m_MainCamera = Camera.main;
            }
            // m_MainCamera is resolved lazily, because Camera.main may not exist until the scene
            // is loaded.
            return m_MainCamera.TransPosition(player_Pos, m_UICamera);
        }

        /// <summary>
        /// Spawned under m_ShowAwardUp, and the callback then sets its local position to zero,
        /// which centres it on that parent.
        /// </summary>
        public void ShowPlayerUpdateReward(PlayerUpData _data)
        {
            SourceManager.Instance.SpawnEffect("InGameLVUP", Vector3.zero, base.transform.rotation, delegate(GameObject levelUpEffect)
            {
                InGameLevelUp inGameLevelUp = null;
                if (levelUpEffect == null)
                {
                    Debug.LogError("InGameLevelUp = null");
                }
                else
                {
                    levelUpEffect.transform.localPosition = Vector3.zero;
                    inGameLevelUp = levelUpEffect.GetComponentInChildren<InGameLevelUp>();
                    if (inGameLevelUp == null)
                    {
                        Debug.LogError("InGameLevelUp fail");
                    }
                    else
                    {
                        inGameLevelUp.SetPlayerLvUpData(_data);
                    }
                }
            }, m_ShowAwardUp);
        }
    }
}
