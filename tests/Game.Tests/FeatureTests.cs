using System;
using System.Collections.Generic;
using Ark;
using FortuneWheel;
using GameServer;
using SolleZa;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The rules under the fortune wheel, the monopoly board and the league's points (the daily-mission page: EventTests).
    public class FeatureTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
        }

        /// <summary>Spins to the target and runs frames until the wheel stops; returns the frames taken.</summary>
        static int SpinTo(FortuneWheel.Wheel wheel, int target)
        {
            bool done = false;
            wheel.RegisterResultCallbackFunction(() => done = true);
            wheel.ResetWheel();
            wheel.Spin(target);
            int frames = 0;
            Assert.True(EngineHost.RunUntil(() => { frames++; return done; }, 5000));
            return frames;
        }

        /// <summary>A live copy of the layered gift's wheel (eight segments), as the start's content gives it.</summary>
        static FortuneWheel.Wheel NewWheel()
        {
            var prefab = Resources.Load<GameObject>("PopUpMessage/FH_MULT_GIFT").GetComponentInChildren<FortuneWheel.Wheel>(true);
            return UnityEngine.Object.Instantiate(prefab.gameObject).GetComponent<FortuneWheel.Wheel>();
        }

        [Fact]
        public void WheelStopsOnTheTargetSegmentEverySpinInTheSameTime()
        {
            // Eight segments of 45 degrees: segment t stops at t * 45 degrees; a second spin takes as long as a first one.
            FortuneWheel.Wheel wheel = NewWheel();
            SpinTo(wheel, 3);
            Assert.Equal(135f, wheel.transform.localEulerAngles.z, 1);
            int second = SpinTo(wheel, 0);
            Assert.Equal(0f, Mathf.DeltaAngle(0f, wheel.transform.localEulerAngles.z), 1);
            Assert.Equal(SpinTo(NewWheel(), 0), second);
        }

        [Fact]
        public void MonopolyTokenIndexWrapsAroundTheBoard()
        {
            // The monopoly page's token on its board of 20 spaces, as the start's content gives them.
            var page = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Event_Monopoly")).GetComponent<Monopoly.EventSystem_MonopolyWindow>();
            var token = page.m_MainGameCtrl.m_Token;
            token.InitToken(page.m_MainGameCtrl.m_GameBoard.m_SpaceLocationList, 0);
            Assert.Equal(0, token.GetIndexNormalized(20));
            Assert.Equal(3, token.GetIndexNormalized(23));
            Assert.Equal(19, token.GetIndexNormalized(-1));
            Assert.Equal(0, token.GetIndexNormalized(-20));
        }

        [Fact]
        public void LeaguePointsKeepTheirFractions()
        {
            var json = new JSON();
            json.serialized = "{\"rank\":4,\"rank_delta\":-1,\"point\":12.5,\"point_delta\":0.25,\"remain_games\":3}";
            var data = new League.LeaguePointRankData(json);
            Assert.Equal(12.5, data.m_dLGPoint);
            Assert.Equal(0.25, data.m_dLGPointDelta);
        }
    }
}
