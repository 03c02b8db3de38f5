// The lobby's content (what its scene and prefab files hold): the daily bonus window, the beginner's guide and its
// dialog, the rewarded-ad icon, the top bar's profile button and coins, the news window, a machine icon's lock and the lucky-day (birthday) window.
using System;
using System.Collections;
using UnityEngine;
using UObject = UnityEngine.Object;

namespace Start
{
    public static partial class Program
    {
        /// <summary>The daily dice bonus window: the labels of its two multi-language texts (in their language object
        /// lists), the dice button's animator, the head icons' tween, its two gift box prefabs and the tip positions of its 7 days.</summary>
        [Prefab("PopUpMessage/DAILY_BONUS_MESSAGE_VER2")]
        static void DailyBonusWindow(GameObject prefab)
        {
            Component window = prefab.AddComponent(T("DailyBonusVer2MessageWindow"));
            foreach (var (texts, id) in new[] { ((Component)Field(window, "m_BaseAwardMultLang"), "base_award_label"),
                ((Component)Field(Field(window, "m_DailyBonusVer2BottomBar"), "m_CollectAndSkipBtnMultLanLabel"), "CollectAndSkip") })
            {
                Component label = texts.gameObject.AddComponent(T("UILabel"));
                SetField(label, "IsMultLang", true);
                SetField(label, "MultLangID", id);
                ((IList)Field(texts, "m_ObjList")).Add(texts.gameObject);
            }
            object combo = Field(window, "m_DailyBonusVer2LoginCombo");
            ((GameObject)Field(combo, "m_DiceBtn")).AddComponent<Animator>();
            ((Transform)Field(combo, "m_HeadIconParentTform")).gameObject.AddComponent(T("TweenPosition"));
            SetField(window, "m_GiftBoxPrefab", new[] { Resources.Load<GameObject>("GiftBoxSmall"), Resources.Load<GameObject>("GiftBoxBig") });
            SetField(window, "m_fTipPositionAry", new float[7]);
        }

        /// <summary>
        /// The beginner's guides: LobbyIntro, which the lobby's TUTORIAL work starts. Its start window (Next or Skip), then the
        /// special bonus: its info asked for, the arrow on the lobby's special bonus button until it is tapped (claimed: wait
        /// for the coins; the mini game or cooling down: done), then the end (saved as done).
        /// </summary>
        [Holds("BeginnersGuide.BeginnersGuideController")]
        static void BeginnersGuides(Component guides)
        {
            object finish = Step("BGuideStepFinish", "StepLI-Finish"), start = Step("ArrowAndDialogCT", "StepLI-Start"),
                info = Step("SendGetSpBonus", "StepSB-GetInfo"), receive = Step("ArrowAndDialogCT", "StepSB-ReceiveBonus"),
                coins = Step("WaitingCT", "StepSB-CollectCoinWaiting");
            SetField(start, "m_DialogName", "BGuideLobbyIntroStart");
            Next(start, info, finish);
            SetField(info, "m_TransitionNextState", receive);
            SetField(receive, "m_FocusObjectName", "SpecialBonus");
            ((IList)Field(receive, "m_ArrowInfo")).Add(New("BeginnersGuide.ArrowAndDialogCT+Arrow", "IsFollowFocusObject", true));
            Next(receive, coins, finish, finish);
            Next(coins, finish);
            object lobbyIntro = New("BeginnersGuide.BGuideCollectionController", "m_sName", "LobbyIntro", "m_StartStep", start,
                "m_DoneSaveType", Enum.Parse(T("SaveType"), "BEGINNERS_GUIDE_LOBBY_INTRO"));
            foreach (object step in new[] { start, info, receive, coins, finish }) ((IList)Field(lobbyIntro, "m_StepList")).Add(step);
            Array all = Array.CreateInstance(lobbyIntro.GetType(), 1);
            all.SetValue(lobbyIntro, 0);
            SetField(guides, "m_Collections", all);
        }

        /// <summary>A guide step (a ScriptableObject asset of that class), named as the game transits it.</summary>
        static object Step(string type, string name)
        {
            var step = (UObject)Activator.CreateInstance(T("BeginnersGuide." + type));
            step.name = name;
            return step;
        }

        /// <summary>The steps a step goes on to, by the condition it is left with (0, 1, ...).</summary>
        static void Next(object step, params object[] next)
        {
            foreach (object n in next) ((IList)Field(step, "m_NextStepConditionList")).Add(n);
        }

        /// <summary>The guide's start window: its Next and Skip buttons move the start step on.</summary>
        [Prefab("BGuideLobbyIntroStart")]
        static void GuideStartWindow(GameObject prefab)
        {
            SetField(prefab.AddComponent(T("BeginnersGuide.BeginnersGuideDialogButtonAndSkip")), "m_strCurrentStepNameCheck", "StepLI-Start");
        }

        /// <summary>The guide's dark block (a panel with its sprite) and its arrow (a panel).</summary>
        [Prefab("BlackScreenBlock")]
        static void GuideBlock(GameObject prefab)
        {
            prefab.AddComponent(T("UIPanel"));
            prefab.AddComponent(T("UISprite"));
        }

        [Prefab("ArrowPanel")]
        static void GuideArrow(GameObject prefab) { prefab.AddComponent(T("UIPanel")); }

        /// <summary>The lobby's special bonus is what the guide points at.</summary>
        [Holds("SpecialBonusWindow")]
        static void SpecialBonusFocus(Component window)
        {
            SetField(window.gameObject.AddComponent(T("BeginnersGuide.BGuideFocusObj")), "m_sName", "SpecialBonus");
        }

        /// <summary>The lobby holds the rewarded-ad icon's maker, which puts the RewardAdIcon prefab (its icon) in place.</summary>
        [Holds("LobbyHost")]
        static void RewardAdIcon(Component lobby) { NewObject("RewardAdIconMaker", lobby.transform).AddComponent(T("RewardAdIconMaker")); }

        [Prefab("RewardAdIcon")]
        static void RewardAdIconPrefab(GameObject prefab) { prefab.AddComponent(T("RewardAdIconCtrl")); }

        /// <summary>The top bar's player picture: its button opens the player's own profile.</summary>
        [Holds("TopBarMainRoot")]
        static void ProfileButton(Component bar) { NewObject("ProfileButton", bar.transform).AddComponent(T("FH_Profile")); }

        /// <summary>The top bar's coins: its count-up shows whole coins with separators ("111,660", as the other coin labels), the art's
        /// setting. Made here, as the bank's other fields are filled only after this.</summary>
        [Holds("TopBarCoinBank")]
        static void TopBarCoins(Component bank)
        {
            WholeCountUp(bank, null, "m_CoinNumber", "NumberAnimation");
        }

        /// <summary>A label and the count-up that counts on it (a NumberAnimation, or a NumberAnimationCurve: a second), in whole numbers
        /// with separators, on one child of the host's, set in the host's fields named (the label's, the count-up's; either may be null),
        /// unless the host's count-up field (or, with none named, its label field) is set already.</summary>
        static void WholeCountUp(Component host, string labelField, string countField, string countClass = "NumberAnimationCurve")
        {
            if (Field(host, countField ?? labelField) != null) return;
            GameObject child = NewObject(labelField ?? countField, host.transform);
            Component label = child.AddComponent(T("UILabel")), countUp = child.AddComponent(T(countClass));
            bool curve = countClass == "NumberAnimationCurve";
            SetField(countUp, curve ? "m_ActionLabel" : "m_TargetnNumberUI", label);
            if (curve) SetField(countUp, "m_fAnimationTime", 1f);
            SetField(countUp, "m_isInteger", true);
            SetField(countUp, "m_isThousandSeparator", true);
            if (labelField != null) SetField(host, labelField, label);
            if (countField != null) SetField(host, countField, countUp);
        }

        /// <summary>The top bar's gem count: its label's count-up, in whole gems with separators (the code shows gems only through it).</summary>
        [Holds("TopBarManager")]
        static void TopBarGems(Component bar)
        {
            WholeCountUp(bar, "m_GemLabel", null, "NumberAnimation");
        }

        /// <summary>The news (web page) window: its page part, which the windows that open it (the top bar's news, the pass card's
        /// rules, the league's about, an event page's read-more) hand the page's address to.</summary>
        [Prefab("PopUpMessage/NEWS_MESSAGE")]
        static void NewsWindow(GameObject prefab) { Part(prefab, "NewsWeb"); }

        /// <summary>A machine icon's lock: a tap on a locked machine plays its animation (MachineIcon.PlayLockAnimation).</summary>
        [Holds("MachineIcon")]
        static void MachineIconLock(Component icon)
        {
            GameObject lockObj = NewObject("m_LockScaleObj", icon.transform);
            lockObj.AddComponent<Animation>();
            SetField(icon, "m_LockScaleObj", lockObj);
        }

        /// <summary>The lucky-day (birthday) window: its error part on the window itself, and its date picker: a month and a
        /// day wheel (a clipped scroll view each, dragged through its drag part) whose grid centres on labels "-", then
        /// "01".. "12" or "31" (named as their text, as the picker sorts them); the picker's button is the window's send button.</summary>
        [Holds("LuckyDayWindow")]
        static void LuckyDayWindow(Component window)
        {
            window.gameObject.AddComponent(T("LuckyErrorWindow"));
            Component picker = NewObject("m_DayScrollCtrl", window.transform).AddComponent(T("DayScrollCtrl"));
            SetField(window, "m_DayScrollCtrl", picker);
            Component send = NewObject("m_SendLuckyDayBtn", window.transform).AddComponent(T("UIButton"));
            SetField(window, "m_SendLuckyDayBtn", send);
            SetField(picker, "m_Btn", send);
            SetField(picker, "m_DayNotUseObj", NewObject("m_DayNotUseObj", picker.transform));
            foreach (var (part, n) in new[] { ("Month", 12), ("Day", 31) })
            {
                GameObject view = NewObject(part + "ScrollView", picker.transform);
                view.AddComponent(T("UIPanel"));
                Component scroll = view.AddComponent(T("UIScrollView"));
                SetField(scroll, "movement", Enum.Parse(T("UIScrollView+Movement"), "Vertical"));
                SetField(NewObject(part + "Drag", view.transform).AddComponent(T("UIDragScrollView")), "scrollView", scroll);
                GameObject grid = NewObject(part + "Grid", view.transform);
                grid.AddComponent(T("UIWrapContent"));
                SetField(picker, "m_" + part + "ScrollView", scroll);
                SetField(picker, "m_" + part + "Grid", grid.AddComponent(T("UICenterOnChild")));
                for (int i = 0; i <= n; i++)
                {
                    string text = i == 0 ? "-" : i.ToString("00");
                    GameObject label = NewObject(text, grid.transform);
                    label.transform.localPosition = new Vector3(0f, -100f * i, 0f);
                    SetField(label.AddComponent(T("UILabel")), "mText", text);
                    if (i == 0) SetField(picker, "m_" + part + "DefaultObj", label);
                    if (part == "Day" && i == 1) SetField(picker, "m_DayOneObj", label.transform);
                    if (part == "Day" && i >= 30) SetField(picker, i == 30 ? "m_ThirtyObj" : "m_ThirtyOneObj", label);
                }
            }
        }

        /// <summary>The top bar's notice tips at the lobby's idle (by its mail box and event buttons): a gift waiting, a daily
        /// mission's reward waiting or the missions not done; each shows for its time and closes itself.</summary>
        [Prefab("GIFT_NOTICE_POP")]
        static void GiftNoticeTip(GameObject prefab) { prefab.AddComponent(T("GiftNoticePop")); }

        [Prefab("DAILY_MISSION_FINISH_NOTICE_POP")]
        [Prefab("DAILY_MISSION_UNFINISH_NOTICE_POP")]
        static void DailyMissionNoticeTip(GameObject prefab) { prefab.AddComponent(T("SolleZa.EventSystem_DailyMissionNoticePop")); }
    }
}
