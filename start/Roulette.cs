// What the shop's lucky wheel window holds (PopUpMessage/NEW_ROULETTE_MESSAGE, RouletteMono, shown after a shop purchase
// that offers it): its three default backgrounds and its fortune wheel, eight segments (the server's wheel map), each with
// its colour sprite sets, multiplier label and dark overlay. See Scenes.cs.
using System;
using System.Collections;
using UnityEngine;

namespace Start
{
    public static partial class Program
    {
        const int WheelSegments = 8;

        [Holds("RouletteMono")]
        static void RouletteWindow(Component window)
        {
            SetField(window, "m_BGTexture", new Texture[3]); // Scroll, Dragon, None
            IList panels = (IList)Activator.CreateInstance(FieldOf(window.GetType(), "m_UIPanelSortList").FieldType);
            panels.Add(NewObject("Panel", window.transform).AddComponent(T("UIPanel"))); // the panel it sorts
            SetField(window, "m_UIPanelSortList", panels);
            Inner(window, "m_Wheel", "FortuneWheel.FortuneWheelCtrl");
            Component ctrl = (Component)Field(window, "m_Wheel");
            Inner(ctrl, "m_Wheel", "FortuneWheel.Wheel");
            Component wheel = (Component)Field(ctrl, "m_Wheel");
            SetField(wheel, "m_iSegmentsCount", WheelSegments);
            Array segments = Array.CreateInstance(T("FortuneWheel.Segment"), WheelSegments);
            for (int i = 0; i < segments.Length; i++)
            {
                Component segment = NewObject("Segment" + i, wheel.transform).AddComponent(T("FortuneWheel.Segment"));
                Inner(segment, "m_BGSpriteChange", "UISprite", "NGUISpriteChange");
                var sprites = (System.Collections.Generic.List<string>)Field(Field(segment, "m_BGSpriteChange"), "m_sprites");
                for (int s = 0; s < 12; s++) sprites.Add("segment" + s); // dotted 0-5, plain 6-11
                Inner(segment, "m_MultiplyLabel", "UILabel");
                Inner(segment, "m_DarkSprite", "UISprite");
                segments.SetValue(segment, i);
            }
            SetField(wheel, "m_SegmentAry", segments);
            Fill(ctrl, 0);
        }
    }
}
