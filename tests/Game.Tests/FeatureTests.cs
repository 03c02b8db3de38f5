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
    // The rules under the league's points (the daily-mission page: EventTests).
    public class FeatureTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
        }

        [Fact]
        public void LeaguePointsKeepTheirFractions()
        {
            var json = new JSON();
            // 12.5 and 0.25 are exact in binary, so Assert.Equal can compare the doubles without a
            // tolerance.
            json.serialized = "{\"rank\":4,\"rank_delta\":-1,\"point\":12.5,\"point_delta\":0.25,\"remain_games\":3}";
            var data = new League.LeaguePointRankData(json);
            Assert.Equal(12.5, data.m_dLGPoint);
            Assert.Equal(0.25, data.m_dLGPointDelta);
        }
    }
}
