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
    // Jobs 18-19: the daily-mission event page, and the rules under the fortune wheel, the monopoly board
    // and the league's points.
    public class FeatureTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
        }

        // Replies can wait on a busy thread pool; network waits allow about 20 s.
        static bool Wait(Func<bool> done) => TestHost.Wait(done, 20000);

        /// <summary>The program's own login (device), through NetCnct to the server stand-in.</summary>
        StandInServer.Player Login()
        {
            return TestHost.LogIn(server, "features-device");
        }

        static JSON Send(CMD cmd, JSON data)
        {
            JSON reply = null;
            NetCnct.Instance.SendCmd(cmd, data, (t, s, d, sn, w, e) => reply = d ?? new JSON());
            Assert.True(Wait(() => reply != null));
            return reply.ToJSON("data");
        }

        [Fact]
        public void DailyMissionRewardIsCollectedOnceItsMissionIsDone()
        {
            StandInServer.Player player = Login();
            EventSystemCtrl events = EventSystemCtrl.Instance;
            events.Clean();
            bool? menu = null;
            JSON page = null;
            events.m_OnGetEventPanelInfoCallback = ok => menu = ok;
            events.m_OnGetSpecialEventInfoCallback = d => page = d;
            events.SendGetEventPanelInfo();
            Assert.True(Wait(() => menu != null));
            Assert.True(menu);
            Assert.Equal("daily_mission", events.EventMenuDataList[0].sCmd);

            Func<DailyMissionRewardData> firstReward = () =>
            {
                page = null;
                events.SendGetSpecialEventInfo(events.EventMenuDataList[0].sCmd);
                Assert.True(Wait(() => page != null));
                Assert.Equal("DailyMission", page.ToString("page"));
                return new DailyMissionRewardData(page.ToArray<JSON>("reward_list")[0]);
            };
            var mission = new EventSystem_DailyMissionCtrl();
            DailyMissionRewardData collected = null;
            JSON delta = null;
            bool answered = false;
            Action<int> collect = no =>
            {
                answered = false;
                mission.m_OnCollectDailyMissionReward = (r, d) => { collected = r; delta = d; answered = true; };
                mission.SendCollectDailyMissionReward(no, "daily_mission");
                Assert.True(Wait(() => answered));
            };

            // Not earned yet: the server refuses and the page's listener gets nothing.
            Assert.Equal(DailyMissionRewardData.Status.CAN_NOT_COLLECT, firstReward()._Status);
            collect(1);
            Assert.Null(collected);

            // Five spins finish the first mission; the reward can be collected, once.
            for (int i = 0; i < 5; i++) Send(CMD.SPIN, new JSON());
            Assert.Equal(DailyMissionRewardData.Status.CAN_COLLECT, firstReward()._Status);
            double before = player.Coin;
            collect(1);
            Assert.Equal(DailyMissionRewardData.Status.COLLECTED, collected._Status);
            Assert.Equal(5000, delta.ToJSON("delta_balance").ToDouble("coin"));
            Assert.Equal(before + 5000, player.Coin);
            collect(1);
            Assert.Null(collected);
            Assert.Equal(DailyMissionRewardData.Status.COLLECTED, firstReward()._Status);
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
