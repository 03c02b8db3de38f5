// What the piggy-bank / activity-mission wheel window holds (PopUpMessage/PIGGY_BANK_ROULETTE_MESSAGE, PiggyBankRouletteMono,
// opened when an activity mission's collect reply says is_roulette): the panel it sorts, its light wheel (RouletteWheelMono), eight segments (the
// server's wheel map) each with its colour sprites, multiplier labels, dark overlay, light and hit effect, and its tempo
// stages (frames between steps, steps). See Scenes.cs.
using System.Collections;
using UnityEngine;

namespace Start
{
    public static partial class Program
    {
        [Holds("PiggyBankRouletteMono")]
        static void PiggyWheelWindow(Component window)
        {
            IList panels = (IList)System.Activator.CreateInstance(FieldOf(window.GetType(), "m_UIPanelSortList").FieldType);
            panels.Add(NewObject("Panel", window.transform).AddComponent(T("UIPanel")));
            SetField(window, "m_UIPanelSortList", panels);
        }

        [Holds("RouletteWheelMono")]
        static void RouletteLightWheel(Component wheel)
        {
            IList triangles = (IList)System.Activator.CreateInstance(FieldOf(wheel.GetType(), "m_TriangleList").FieldType);
            for (int i = 0; i < WheelSegments; i++)
            {
                Component triangle = NewObject("Triangle" + i, wheel.transform).AddComponent(T("RouletteTriangleMono"));
                Inner(triangle, "m_ColorLight", "UISprite", "NGUISpriteChange");
                var sprites = (System.Collections.Generic.List<string>)Field(Field(triangle, "m_ColorLight"), "m_sprites");
                foreach (string color in new[] { "blue", "green", "purple", "red", "yellow", "white" }) sprites.Add("segment_" + color);
                Fill(triangle, 1);
                triangles.Add(triangle);
            }
            SetField(wheel, "m_TriangleList", triangles);
            SetField(wheel, "m_iIntervalList", new System.Collections.Generic.List<int> { 1, 4, 10 });
            SetField(wheel, "m_iStepNumList", new System.Collections.Generic.List<int> { 8, 4, 2 });
        }
    }
}
