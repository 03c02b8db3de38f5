/*
 * Puts fish groups on straight paths into the FishCore2D singleton and checks the times derived
 * from them: a path's end time at the core's frame rate, the whole tide's time, and the start and
 * disappear times of the records FishDataGenerator makes. FishPathData.GetFishTideTime gives a
 * whole number: 28 where the latest disappear time is 27, and 15 for the path ending at 14.
 */
using System.Collections.Generic;
using FishCore;
using Xunit;

namespace Game.Tests
{
    // Fish-tide data (src/FishCore): a tide's end time and the fish records built from it.
    public class FishCoreTests
    {
        static FishPath2D LinePath()
        {
            var path = new FishPath2D("a") { curveType = 4 };
            foreach (var x in new[] { 0f, 30f, 60f, 90f }) path.controlPoint.Add(new FishNode2D(x, 0));
            return path;
        }

        [Fact]
        public void TideEndTimeAndFishRecords()
        {
            var core = FishCore2D.getInstance();
            core.Release();
            core = FishCore2D.getInstance();
            var group = new FishGroup2D("g", 1, 3, 2);
            var path = LinePath();
            group.fishPaths.Add(path);
            core.fishGroup.Add(group);

            Assert.Equal(7.333f, path.GetPathAbsoluteEndTime(core.FPS), 3);
            Assert.Equal(27f, core.GetFishTideTime(), 3);

            var data = FishPathData.FishDataGenerator(core);
            Assert.Equal(99, path.path.Count);
            Assert.Equal(15, data.fishDataList.Count);
            var starts = data.fishDataList.ConvertAll(d => d.delayTime);
            starts.Sort();
            // The fifteen starts come in three batches of five, 1 s apart. Each batch begins 9.33
            // s after the one before, which is the path's 7.333 s end time plus 2. The last
            // batch's 19.67 plus 7.333 gives the 27 s tide time.
            Assert.Equal(new[] { 1f, 2f, 3f, 4f, 5f, 10.33f, 11.33f, 12.33f, 13.33f, 14.33f, 19.67f, 20.67f, 21.67f, 22.67f, 23.67f }, starts);
            var ends = data.fishDataList.ConvertAll(d => d.dispearTime);
            ends.Sort();
            Assert.Equal(4.33f, ends[0], 2);
            Assert.Equal(27f, ends[14], 2);
            Assert.Equal(28, FishPathData.GetFishTideTime(data.fishDataList));
            Assert.Equal(15, FishPathData.GetAllFishCount(data.fishDataList)[1]);
        }

        [Fact]
        public void PathRepeatsAndTideTimeFollowTheLastFishOut()
        {
            // A path run three times, 5 s apart: each repeat starts after the previous run and the gap.
            var path = new FishPath2D(30, 1, 2, 1, 0, 3, 5) { curveType = 4, controlPoint = { new FishNode2D(0, 0), new FishNode2D(1, 0) } };
            Assert.Equal(14f, path.GetPathAbsoluteEndTime(30), 3);
            var core = FishCore2D.getInstance();
            core.Release();
            core = FishCore2D.getInstance();
            var group = new FishGroup2D("g", 0, 1, 0);
            group.fishPaths.Add(path);
            core.fishGroup.Add(group);
            core.GetFishTideTime();
            var data = FishPathData.FishDataGenerator(core).fishDataList;
            // Each repeat starts 6 s after the previous one, a 1 s run plus the 5 s gap, so the
            // third run, starting at 13, ends at the asserted 14.
            Assert.Equal(new[] { 1f, 7f, 13f }, data.ConvertAll(d => d.delayTime));
            Assert.Equal(15, FishPathData.GetFishTideTime(data));

            var records = new List<FishPathData> { new FishPathData(1, 0, 0, 1, 10), new FishPathData(1, 5, 0, 1, 8) };
            Assert.Equal(11, FishPathData.GetFishTideTime(records));
        }
    }
}
