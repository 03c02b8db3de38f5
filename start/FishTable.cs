// The fish table scene's content beyond the seats and the sea (see Fish.cs): what the table's panels hold.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UObject = UnityEngine.Object;

namespace Start
{
    public static partial class Program
    {
        // The table's panels (scene objects of the FishHunter scene, besides Fish.cs's): the system message banner,
        // the skill bar, the drops (which hold the skill bar for the skills' icons), the jackpot banner, the daily ranking,
        // the in-game sale's button, the level-up (its poll and its popup's place) and the rookie room's guide dialogue.
        static readonly string[] TablePanels = { "JallaNia.SystemMsgManager", "JallaNia.SkillUIManager", "JallaNia.DropItemManager",
            "JallaNia.JackpotManager", "JallaNia.DailyRankManager", "JallaNia.FishHunterInGameSaleButton", "JallaNia.PlayerLvUp", "JallaNia.ShowAwardsUI",
            "JallaNia.RookieDialogue" };
        // The gun skins the gun shop lists (the server's skins; 50001 and 50002 are the gun table's normal guns).
        static readonly int[] GunSkins = { 50001, 50002, 50003 };
        // The emoji packs whose stickers the seats' sticker menus hold (the server's packs), six stickers each.
        static readonly string[] StickerPacks = { "fish", "vip" };

        /// <summary>The fish game's static text table (the table's, the duel's and the tutorial's LanguageManager): the texts by
        /// key, in English (Resources/MultLang/FishStatic_en.json).</summary>
        [Holds("JallaNia.LanguageManager")]
        static void FishTexts(Component language) { SetField(language, "m_StaticStringTable", Resources.Load<TextAsset>("MultLang/FishStatic_en")); }

        /// <summary>The system message banner: the message, its background picture and its text (laid out on screen: rect transforms).</summary>
        [Holds("JallaNia.SystemMsgManager")]
        static void MessageBanner(Component banner)
        {
            GameObject msg = NewObject("m_Msg", banner.transform);
            SetField(banner, "m_Msg", msg);
            SetField(banner, "m_MsgBg", NewObject("m_MsgBg", msg.transform).AddComponent<RectTransform>().gameObject.AddComponent<Image>());
            SetField(banner, "m_MsgContent", NewObject("m_MsgContent", msg.transform).AddComponent<RectTransform>().gameObject.AddComponent<Text>());
        }

        /// <summary>The in-game sale's button (a tap opens the fish flash sale): its gift and its text root, which holds the countdown;
        /// both hidden until the sale's info shows them.</summary>
        [Holds("JallaNia.FishHunterInGameSaleButton")]
        static void InGameSaleButton(Component button)
        {
            GameObject gift = NewObject("m_NormalGift", button.transform), text = NewObject("m_TextRoot", button.transform);
            SetField(button, "m_NormalGift", gift);
            SetField(button, "m_TextRoot", text);
            SetField(button, "m_CountDownText", NewObject("m_CountDownText", text.transform).AddComponent<Text>());
            gift.SetActive(false);
            text.SetActive(false);
        }

        /// <summary>
        /// The skill bar: the right group's icons (lock, violent, thunder, triple thunder) under the bar, the left
        /// group's (summon, freeze) under its SkillToolLeft, each naming its skill (the bar's fields of the icons
        /// refer to them).
        /// </summary>
        [Holds("JallaNia.SkillUIManager")]
        static void SkillBar(Component bar)
        {
            GameObject left = NewObject("SkillToolLeft", bar.transform);
            SetField(bar, "SkillToolLeft", left);
            foreach (string skill in new[] { "Lock", "Violent", "Thunder", "ThunderTwo", "Summon", "Freeze" })
            {
                Component icon = NewObject(skill, skill == "Summon" || skill == "Freeze" ? left.transform : bar.transform).AddComponent(T("JallaNia.SkillIcon"));
                SetField(icon, "IconID", Enum.Parse(T("JallaNia.ESkillType"), skill));
                SetField(bar, "_" + skill, icon);
                Fill(icon, 1);
            }
        }

        /// <summary>A skill icon's price tag is a picture (its colour greys out a VIP-locked skill).</summary>
        [Holds("JallaNia.SkillIcon")]
        static void SkillIconTag(Component icon)
        {
            SetField(icon, "m_DimondObject", NewObject("m_DimondObject", icon.transform).AddComponent<Image>().gameObject);
        }

        /// <summary>A skill's prefab in the table's bundle ("Skill_" and the skill: the skill bar's six) carries the skill's class ("Skill" and the skill).</summary>
        [Prefab("games:Skill_Lock"), Prefab("games:Skill_Violent"), Prefab("games:Skill_Thunder"), Prefab("games:Skill_ThunderTwo"), Prefab("games:Skill_Summon"), Prefab("games:Skill_Freeze")]
        static void BarSkill(GameObject prefab) { prefab.AddComponent(T("JallaNia.Skill" + prefab.name.Substring("Skill_".Length))); }

        [Prefab("games:Skill_Ts_skc_electric")]
        static void ElectricCard(GameObject prefab) { prefab.AddComponent(T("JallaNia.Skc_SkillElectric")); }

        /// <summary>
        /// The electric cannon (gun 55001 of the gun table, the electric weapon card's gun): its five level effects (SS to C),
        /// the gun's animator, and its beam: a bullet whose box reaches up the table from the gun (the fish in it are hit).
        /// </summary>
        [Prefab("games:GunElectric")]
        static void ElectricGun(GameObject prefab)
        {
            Component gun = prefab.AddComponent(T("JallaNia.GunElectricManager"));
            SetField(gun, "m_SkcGunEffect", Enumerable.Range(0, 5).Select(i => NewObject("Effect" + i, prefab.transform)).ToArray());
            NewObject("Gun", prefab.transform).AddComponent<Animator>();
            GameObject beam = NewObject("Beam", prefab.transform);
            Component bullet = beam.AddComponent(T("JallaNia.BulletElectric"));
            var box = beam.AddComponent<BoxCollider2D>();
            box.size = new Vector2(400, 1400);
            box.offset = Vector2.zero;
            SetField(bullet, "m_Bound", box);
            SetField(NewObject("Container", prefab.transform).AddComponent(T("JallaNia.BulletElectricContainer")), "m_BulletElectric", bullet);
        }

        /// <summary>The violent skill's cannons (guns 51001 and 51002 of the gun table: the normal guns' violent forms) carry the violent gun's class.</summary>
        [Prefab("games:GunViolent001"), Prefab("games:GunViolent002")]
        static void ViolentGun(GameObject prefab) { prefab.AddComponent(T("JallaNia.GunViolentManager")); }

        /// <summary>The violent cannons' bullets (the gun table's 51001 and 51002 rows name them) carry the violent bullet's class.</summary>
        [Prefab("games:Bullet_GunViolent001"), Prefab("games:Bullet_GunViolent002")]
        static void ViolentBullet(GameObject prefab) { prefab.AddComponent(T("JallaNia.BulletViolent")); }

        /// <summary>A weapon card's win board (the table's bundle): on screen (a rect transform), carrying the weapon card board's class.</summary>
        [Prefab("games:WeaponDeclare")]
        static void WeaponCardBoard(GameObject prefab)
        {
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent(T("JallaNia.WeaponCardDeclaredBoard"));
        }

        /// <summary>A win counted into a seat's coins, flying up from it (the table's bundle): a text with the fonts it picks from.</summary>
        [Prefab("games:AddMoneyText")]
        static void SeatWinText(GameObject prefab)
        {
            prefab.AddComponent<Text>();
            Component text = prefab.AddComponent(T("JallaNia.AddMoneyText"));
            foreach (string font in new[] { "MyFont", "OtherFont", "FeatureFont" }) SetField(text, font, new Font());
        }

        /// <summary>
        /// A seat's electric cannon card panel (shown while the card is equipped): its shoot and close buttons and the bet
        /// text they fire at (no animator: the panel shows at once).
        /// </summary>
        [Holds("JallaNia.PlayerUICtrl")]
        static void ElectricCardPanel(Component seat)
        {
            Component panel = NewObject("m_WeaponCardUI_electric", seat.transform).AddComponent(T("JallaNia.WeaponCardUI_Electric"));
            foreach (string button in new[] { "m_BtnShoot", "m_BtnClose" }) SetField(panel, button, NewObject(button, panel.transform).AddComponent<Button>());
            SetField(panel, "m_SelfBetText", NewObject("m_SelfBetText", panel.transform).AddComponent<Text>());
            Fill(panel, FillDepth + 1); // its texts and lists (no more objects)
            SetField(seat, "m_WeaponCardUI_electric", panel);
        }

        /// <summary>A skill's sign, one picture per language the skill picks (CHT, CHS, others, JP).</summary>
        [Holds("JallaNia.SkillLock", "JallaNia.SkillViolent", "JallaNia.SkillThunder", "JallaNia.SkillSummon", "JallaNia.SkillFreeze")]
        static void SkillSigns(Component skill)
        {
            foreach (string signs in new[] { "LockLangSprite", "ThunderLangSprite", "m_MultLangSignSprite", "FreezeLangSprite" })
                if (FieldOf(skill.GetType(), signs) != null) SetField(skill, signs, new Sprite[4]);
        }

        /// <summary>
        /// A catch's win, shown where the fish died: a text in a font, with its fade animator, carrying the award text's class
        /// (the table's bundle) with its fonts (the player's own wins, other players', feature kills).
        /// </summary>
        [Prefab("games:AwardMoneyText")]
        static void AwardText(GameObject prefab)
        {
            prefab.AddComponent<Text>().font = new Font();
            prefab.AddComponent<Animator>();
            Component text = prefab.AddComponent(T("JallaNia.AwardMoneyText"));
            foreach (string font in new[] { "m_myFont", "m_otherFont", "m_featureFont" }) SetField(text, font, new Font());
        }

        /// <summary>The gems a seat pays or gets, jumping out of it (the table's bundle): a text carrying the gem text's class.</summary>
        [Prefab("games:AddGemText")]
        static void SeatGemText(GameObject prefab) { prefab.AddComponent<Text>(); prefab.AddComponent(T("JallaNia.AddGemText")); }

        /// <summary>The thunder skills' beam on the seat's gun (the table's bundle): a child carrying the beam's class, with the beam it stretches.</summary>
        [Prefab("games:Thunder_WeaponEffect"), Prefab("games:ThunderTwo_WeaponEffect")]
        static void ThunderBeam(GameObject prefab)
        {
            Component line = NewObject("Line", prefab.transform).AddComponent(T("JallaNia.SkillThunderLine"));
            SetField(line, "m_FromObj", NewObject("m_FromObj", line.transform));
        }

        /// <summary>The freeze's ice flower on a frozen fish (the table's bundle): a picture (the freeze sizes its flowers by its area).</summary>
        [Prefab("games:IceFlowerEffect")]
        static void IceFlower(GameObject prefab) { NewObject("Ice", prefab.transform).AddComponent<SpriteRenderer>(); }

        /// <summary>A dropped coin (the drops' coin prefab): the coin it shows, with its bounce animator.</summary>
        [Holds("JallaNia.ShowDropCoin")]
        static void DropCoin(Component coin) { NewObject("Coin", coin.transform).AddComponent<Animator>(); }

        /// <summary>The flames on a fish a weapon card's shot kills (the table's bundle).</summary>
        [Prefab("games:FireExplosionEffect")]
        static void FishFlames(GameObject prefab) { prefab.AddComponent(T("JallaNia.FishBurnEffect")); }

        /// <summary>The rookie room's guide dialogue: its parts, hidden (scaled to zero) until it shows them; its finish texts (the
        /// player's and a VIP's) and its sale text, each a text of the game's language with the level ({0}) in it.</summary>
        [Holds("JallaNia.RookieDialogue")]
        static void RookieGuide(Component dialogue)
        {
            foreach (string part in new[] { "m_LisaPic", "m_TalkFrame", "m_FinishDialogueBtn", "m_SaleDialogueBtn", "m_UIMask", "m_ButtonText" })
                SetField(dialogue, part, NewObject(part, dialogue.transform));
            foreach (string field in new[] { "m_FinishDialogueText", "m_FinishVipDialogueText", "m_SaleDialogueText" })
            {
                GameObject text = NewObject(field, dialogue.transform), en = NewObject("EN", text.transform);
                en.AddComponent<Text>().text = field == "m_SaleDialogueText" ? "Items open at level {0}." : "Well done! You reached level {0}: on to the normal room.";
                SetField(text.AddComponent(T("JallaNia.FishMultiLang")), "m_Lang", new[] { en });
                SetField(dialogue, field, text);
            }
            foreach (Transform part in dialogue.transform) part.localScale = Vector3.zero;
        }

        /// <summary>The table's level-up popup (the table's bundle; ShowAwardsUI spawns it): the levels, reward, bets and bonus, the
        /// collect countdown, its animator (on the popup, whose clip events it calls).</summary>
        [Prefab("games:InGameLVUP")]
        static void LevelUpPopup(GameObject prefab)
        {
            prefab.AddComponent<RectTransform>();
            Component popup = prefab.AddComponent(T("JallaNia.InGameLevelUp"));
            foreach (string text in new[] { "m_OriginalLevelText", "m_LevelText", "m_RewardText", "m_CurrentBetText", "m_OriginalBetText", "m_SpecialBonusText", "m_CoolDownText" })
                SetField(popup, text, NewObject(text, prefab.transform).AddComponent<RectTransform>().gameObject.AddComponent<Text>());
            Animator animator = prefab.AddComponent<Animator>();
            animator.SetTransition("Celloct", "Collect"); // the collect's trigger; its clip's end drops the reward and puts the popup away
            ClipEvent(animator, "Collect", "CollectAnimationOver");
            SetField(popup, "m_Animator", animator);
        }

        /// <summary>What the table preloads before it opens (its fish: the one the run's server puts on the table).</summary>
        [Holds("JallaNia.EffectPreloadHandler")]
        static void TablePreload(Component preload) { ((System.Collections.Generic.List<string>)Field(preload, "m_PreloadFish")).Add("Gurnard"); }

        /// <summary>
        /// The jackpot banner: its winner list ("Open": a grid and the first winner's box), the "Msg" notes ("warning",
        /// "normal", each with its "Text") and the rookie room's "BoxCollider".
        /// </summary>
        [Holds("JallaNia.JackpotManager")]
        static void JackpotBanner(Component jp)
        {
            GameObject open = NewObject("Open", jp.transform);
            open.AddComponent<RectTransform>();
            NewObject("Grid", open.transform).AddComponent<GridLayoutGroup>();
            Fill(NewObject("First", open.transform).AddComponent(T("JallaNia.JackpotListBox")), 1);
            SetField(jp, "m_Openview", open);
            GameObject msg = NewObject("Msg", jp.transform);
            foreach (string note in new[] { "warning", "normal" }) NewObject("Text", NewObject(note, msg.transform).transform).AddComponent<Text>();
            NewObject("BoxCollider", jp.transform);
        }

        /// <summary>The table jackpot's award board (the table's bundle; JackpotManager spawns it for the winner): its animator, whose
        /// finish (IsFinished, set by the collect button) ends on OnDragonBoardFinished, the won coins' text, the collect button and the
        /// coin drop.</summary>
        [Prefab("games:JACKPOT")]
        static void JackpotAwardBoard(GameObject prefab)
        {
            prefab.AddComponent<RectTransform>();
            Animator board = prefab.AddComponent<Animator>();
            board.SetTransition("IsFinished", "Finish");
            ClipEvent(board, "Finish", "OnDragonBoardFinished");
            Fill(prefab.AddComponent(T("JallaNia.JackpotWinner")), 0);
        }

        /// <summary>
        /// The daily ranking: its panel (shown by the first page), the top three rows and the player's own, the now and
        /// last tabs (each with its "Image"), a picture per language (EN, CHT, CHS, JP) of each tab and time label.
        /// </summary>
        [Holds("JallaNia.DailyRankManager")]
        static void DailyRanking(Component rank)
        {
            GameObject panel = NewObject("m_DailyRankUIObj", rank.transform);
            panel.SetActive(false);
            SetField(rank, "m_DailyRankUIObj", panel);
            Array top = Array.CreateInstance(T("JallaNia.DailyRankObj"), 3);
            for (int i = 0; i < top.Length; i++) top.SetValue(RankRow(rank, "m_LeaderTopThree" + i), i);
            SetField(rank, "m_LeaderTopThree", top);
            SetField(rank, "m_MyRankObj", RankRow(rank, "m_MyRankObj"));
            foreach (string tab in new[] { "m_NowImage", "m_LastImage" }) SetField(rank, tab, Tab(rank, tab));
            foreach (string tab in new[] { "m_NowButton", "m_LastButton" }) SetField(rank, tab, Tab(rank, tab).AddComponent<Button>());
            foreach (string langs in new[] { "m_Now_dLangSprite", "m_NowLangSprite", "m_Last_dLangSprite", "m_LastLangSprite", "m_TimeLeftLangSprite" }) SetField(rank, langs, new Sprite[4]);
        }

        static Component RankRow(Component rank, string name)
        {
            Component row = NewObject(name, rank.transform).AddComponent(T("JallaNia.DailyRankObj"));
            Fill(row, 1);
            return row;
        }

        static GameObject Tab(Component rank, string name)
        {
            GameObject tab = NewObject(name, rank.transform);
            NewObject("Image", tab.transform).AddComponent<Image>();
            return tab;
        }

        /// <summary>
        /// A seat's sticker menu (its StickerManager): a sticker slot for each of the packs' stickers, the shown sticker, the
        /// sticker button with its cooldown picture, and the emoji packs' sticker pictures ("pack_00i"), for the seat.
        /// </summary>
        [Holds("JallaNia.PlayerUICtrl")]
        static void StickerMenu(Component seat)
        {
            GameObject menu = NewObject("m_StickerMenu", seat.transform);
            SetField(seat, "m_StickerMenu", menu);
            Component stickers = menu.AddComponent(T("JallaNia.StickerManager"));
            SetField(stickers, "stickerList", Enumerable.Range(0, StickerPacks.Length * 6).Select(i => NewObject("Sticker" + i, menu.transform).AddComponent<Image>().gameObject).ToArray());
            SetField(stickers, "m_stircker", NewObject("m_stircker", menu.transform).AddComponent<Image>().gameObject);
            Image button = NewObject("m_StickerBtnImg", menu.transform).AddComponent<Image>();
            button.gameObject.AddComponent<Button>();
            SetField(stickers, "m_StickerBtnImg", button);
            var bundle = menu.AddComponent<SpritesBundle>();
            foreach (string pack in StickerPacks)
                for (int i = 0; i < 6; i++)
                {
                    Sprite sticker = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                    sticker.name = pack + "_00" + i;
                    bundle.SpriteDic[sticker.name] = sticker;
                }
            SetField(stickers, "m_SpritesBundle", bundle);
            SetField(stickers, "m_PlayerUICtrl", seat);
            Fill(stickers, 1);
        }

        /// <summary>The table's gun shop (the tool panel's change-gun button opens it): a panel carrying ChangeGunUIManager.</summary>
        [Holds("JallaNia.PlayerUIManager")]
        static void GunShop(Component ui)
        {
            Component shop = NewObject("m_ChangeWeaponUI", ui.transform).AddComponent(T("JallaNia.ChangeGunUIManager"));
            SetField(ui, "m_ChangeWeaponUI", shop.gameObject);
            Fill(shop, 1);
        }

        /// <summary>The player board a jackpot winners' row opens (laid out on screen: a rect transform, as the rows are; its texts),
        /// hidden until shown.</summary>
        [Holds("JallaNia.PlayerUIManager")]
        static void PlayerBoard(Component ui)
        {
            Component board = OwnPart(ui, "m_FreePlayerProfile");
            board.gameObject.AddComponent<RectTransform>();
            board.gameObject.SetActive(false);
        }

        [Holds("JallaNia.JackpotListBox")]
        static void WinnerRow(Component row) { row.gameObject.AddComponent<RectTransform>(); }

        /// <summary>The tool panel (its buttons and their texts slide in and out: laid out on screen, rect transforms; its
        /// arrow fades with the panel's alpha toggle, whose pictures here are none) and the activity mission panel.</summary>
        [Holds("JallaNia.TogglePosition")]
        static void ToolPanel(Component panel)
        {
            panel.gameObject.AddComponent<RectTransform>();
            Component fade = panel.gameObject.AddComponent(T("JallaNia.ToggleAlpha"));
            SetField(fade, "m_TargetFadeIn", new Image[0]);
            SetField(fade, "m_TargetFadeOut", new Image[0]);
            SetField(panel, "UIToolTextObj", NewObject("UIToolTextObj", panel.transform).AddComponent<RectTransform>().gameObject);
            // The activity mission panel it closes (and which switches its icon on and off): linked back to the tool panel, its
            // reward cell a prefab.
            Component mission = NewObject("m_ActivityMission", panel.transform).AddComponent(T("JallaNia.ActivityMissionManager"));
            SetField(panel, "m_ActivityMission", mission);
            SetField(mission, "m_TogglePosition", panel);
            SetField(mission, "m_RewardItemPrefab", Template("start-part/" + mission.GetInstanceID() + "/m_RewardItemPrefab", "JallaNia.ActivityMissionRewardItem").gameObject);
            Fill(mission, 1);
        }

        /// <summary>The drops' item pictures, by name (the activity mission panel's reward cells show them).</summary>
        [Holds("JallaNia.DropItemManager")]
        static void ItemPictures(Component drops)
        {
            SetField(drops, "m_ItemSprites", new[] { "Coin", "Gem", "Ticket" }.Select(n =>
            {
                Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                sprite.name = n;
                return sprite;
            }).ToArray());
        }

        /// <summary>
        /// The gun shop's list: one entry per gun skin, named by its gun id, with its time-left text, its "for ever"
        /// label, its equipped mark and background; a name label per gun; a picture per gun.
        /// </summary>
        [Holds("JallaNia.ChangeGunUIManager")]
        static void GunShopList(Component shop)
        {
            GameObject list = NewObject("GunListRoot", shop.transform), names = NewObject("MainGunTextRoot", shop.transform);
            foreach (int gun in GunSkins)
            {
                GameObject entry = NewObject(gun.ToString(), list.transform);
                NewObject("LeftTimeText", entry.transform).AddComponent<Text>();
                foreach (string part in new[] { "PermanentText", "Icon_E", "BG_Equip" }) NewObject(part, entry.transform);
                NewObject(gun.ToString(), names.transform);
            }
            SetField(shop, "GunListRoot", list);
            SetField(shop, "MainGunTextRoot", names);
            SetField(shop, "GunImageList", new Sprite[GunSkins.Length]);
        }

        /// <summary>A weapon card tier's button: the frame around its count (sized to the count's digits: a rect transform).</summary>
        [Holds("JallaNia.WeaponCardTierBtn")]
        static void CardTier(Component tier)
        {
            SetField(tier, "m_WC_Frame", NewObject("m_WC_Frame", tier.transform).AddComponent<RectTransform>().gameObject);
        }

        // ---- the fish lobby's bet window (FH_SELECT_BET_MESSAGE): a room's bets, one button each ----

        /// <summary>
        /// The bet window: its bet button prefab (copied once per bet into the button list) and the winner list's
        /// scroll view and bar (the window's arrows follow them).
        /// </summary>
        [Holds("FishHunterEnterGameCtrl")]
        static void BetWindow(Component window)
        {
            SetField(window, "m_ButtonBoxPrefab", Prefab("FishHunter/BetButtonBox", "BetBtnBoxCtrl").gameObject);
            GameObject winners = NewObject("m_WinnerListObj", window.transform);
            winners.AddComponent<UIScrollView>();
            winners.AddComponent<UIProgressBar>();
            SetField(window, "m_WinnerListObj", winners);
        }

        /// <summary>A bet button's looks, one per kind of button (BetBtnBoxCtrl.BtnType, in that order): its bet label and root.</summary>
        [Holds("BetBtnBoxCtrl")]
        static void BetButton(Component button)
        {
            var looks = (System.Collections.IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(T("BetBtnBoxCtrl+BetBtnSetting")));
            foreach (object kind in Enum.GetValues(T("BetBtnBoxCtrl+BtnType")))
            {
                GameObject root = NewObject(kind.ToString(), button.transform);
                looks.Add(New("BetBtnBoxCtrl+BetBtnSetting", "m_ButtonType", kind, "m_BtnRoot", root, "m_BetNumber", NewObject("m_BetNumber", root.transform).AddComponent<UILabel>()));
            }
            SetField(button, "m_BtnSettingList", looks);
        }

        /// <summary>The fish lobby's bet window is up (after a room tile's tap): tap the lowest bet the player may take.</summary>
        static bool ChooseBet()
        {
            Component bet = null;
            if (!Frames("bet window", () => (bet = UObject.FindObjectsOfType(T("BetBtnBoxCtrl")).Cast<Component>()
                .Where(b => Field(b, "m_BoxCtrlData") is object d && Field(d, "ButtonBoxType").ToString().StartsWith("UNLOCK") && (int)Field(b, "m_BetValue") > 0)
                .OrderBy(b => (int)Field(b, "m_BetValue")).FirstOrDefault()) != null)) return false;
            Say("tap the bet " + Field(bet, "m_BetValue"));
            Call(bet, "ButtonEvent");
            return true;
        }

        // ---- the offline tutorial (the fish lobby's tutorial board loads it; GameLogic_Lobby.TutorialScene) ----

        /// <summary>
        /// The tutorial's scene: its parts (UI, fish, weapon, dialogue) and FH_TutorialManager, which finds them, the
        /// loading page it lifts, the pointer and the texts.
        /// </summary>
        [Scene("FH_Tutorial")]
        static void TutorialScene()
        {
            Build("FH_Tutorial", new[] { "JallaNia.SceneLoading", "JallaNia.InputController", "JallaNia.LanguageManager", "JallaNia.FH_TutorialUI",
                "JallaNia.FH_TutorialFish", "JallaNia.FH_TutorialWeapon", "JallaNia.FH_TutorialDialogue", "JallaNia.FH_TutorialManager" });
        }

        /// <summary>The fish game's way back to the fish lobby (SourceManager sends the player on from it): an empty scene.</summary>
        [Scene("Transition")]
        static void TransitionScene() { Build("Transition", new string[0]); }

        /// <summary>
        /// The tutorial's UI: the menu's info button, the fake bet's two effects, the two quest boards with their
        /// animators and text, the three coins, the help's page, the buttons it switches (lock target, true bet, skill),
        /// the won money's text and the shoot point (the turtle's shot button).
        /// </summary>
        [Holds("JallaNia.FH_TutorialUI")]
        static void TutorialUI(Component ui)
        {
            SetField(ui, "m_MenuBtnAry", new[] { NewObject("InfoBtn", ui.transform).AddComponent<Button>() });
            SetField(ui, "m_FakeBetEffect", Slots(ui, "m_FakeBetEffect", 2));
            SetField(ui, "m_QuestBoard", Slots(ui, "m_QuestBoard", 2));
            SetField(ui, "m_QuestAnimator", Slots(ui, "m_QuestAnimator", 2).Select(o => o.AddComponent<Animator>()).ToArray());
            SetField(ui, "m_QuestText", new[] { NewObject("m_QuestText", ui.transform).AddComponent<Text>() });
            SetField(ui, "m_CoinObj", Slots(ui, "m_CoinObj", 3));
            SetField(ui, "m_PageGobjList", new System.Collections.Generic.List<GameObject> { NewObject("InfoPage", ui.transform) });
            foreach (string button in new[] { "m_LockTigger", "m_TrueBet", "m_SkillBtn" }) SetField(ui, button, NewObject(button, ui.transform).AddComponent<Button>().gameObject);
            SetField(ui, "m_AddMoney", NewObject("m_AddMoney", ui.transform).AddComponent<Text>().gameObject);
            GameObject shoot = NewObject("m_ShootPoint", ui.transform); // the shot's button: hidden until the lesson asks for the shot (step 6)
            shoot.AddComponent<Button>();
            shoot.SetActive(false);
            SetField(ui, "m_ShootPoint", shoot);
        }

        static GameObject[] Slots(Component c, string name, int n) { return Enumerable.Range(0, n).Select(i => NewObject(name + i, c.transform)).ToArray(); }

        /// <summary>The tutorial's fish: one sea turtle, two golden sharks and where the sharks swim to.</summary>
        [Holds("JallaNia.FH_TutorialFish")]
        static void TutorialFish(Component fish)
        {
            SetField(fish, "SeaTurtle", Slots(fish, "SeaTurtle", 1));
            SetField(fish, "GoldenShark", Slots(fish, "GoldenShark", 2));
            SetField(fish, "p_SharkPos", new Vector3[2]);
        }

        /// <summary>
        /// The tutorial's gun: the two sharks' lock marks (flickering, where the sharks are) and the locked volley's 20
        /// bullets (copies of the tutorial's bullet).
        /// </summary>
        [Holds("JallaNia.FH_TutorialWeapon")]
        static void TutorialWeapon(Component weapon)
        {
            for (int i = 1; i <= 2; i++)
            {
                GameObject mark = NewObject("m_SharkPivot0" + i, weapon.transform);
                mark.AddComponent(T("SpriteFlicker"));
                mark.transform.localPosition = new Vector3(100 * (i - 1), 100, 0);
                SetField(weapon, "m_SharkPivot0" + i, mark.transform);
            }
            GameObject bullet = Prefab("FH_TutorialBullet", "JallaNia.FH_TutorialBullet").gameObject;
            SetField(weapon, "LockBulletList", Enumerable.Range(0, 20).Select(i => UObject.Instantiate(bullet, weapon.transform)).ToArray());
        }

        /// <summary>The tutorial's dialogue: the lock sign's picture and its five multi-lock pictures.</summary>
        [Holds("JallaNia.FH_TutorialDialogue")]
        static void TutorialDialogue(Component dialogue)
        {
            SetField(dialogue, "m_LockSignSp", NewObject("m_LockSignSp", dialogue.transform).AddComponent<SpriteRenderer>().gameObject);
            SetField(dialogue, "m_MulitLockSign", new Sprite[5]);
        }
    }
}
