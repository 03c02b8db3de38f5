using System;
using System.Collections;
using System.Collections.Generic;
using LanlaRia;
using UnityEngine;
using Xunit;

// The engine stand-in's frame loop and objects are shared state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // The engine stand-in runs first-commit MonoBehaviours: Start, coroutines with waits, Invoke.
    public class EngineTests : IDisposable
    {
        public EngineTests() { EngineHost.Reset(); }
        public void Dispose() { EngineHost.Reset(); }

        [Fact]
        public void CoroutineQueueRunsJobsOneAfterAnotherFromStart()
        {
            var queue = new GameObject("queue").AddComponent<IEnumeraterQueue>();
            var log = new List<string>();
            var at = new Dictionary<string, float>();
            IEnumerator Job(string name, float seconds)
            {
                log.Add(name + " start"); at[name + " start"] = Time.time;
                yield return new WaitForSeconds(seconds);
                log.Add(name + " end"); at[name + " end"] = Time.time;
            }
            Assert.True(queue.Add(Job("a", 1f), null, () => log.Add("a done")));
            Assert.True(queue.Add(Job("b", 0.5f)));
            // The last argument puts this job ahead of those already added, so the log begins with
            // "first" even though it was queued third.
            Assert.True(queue.Add(Job("first", 0f), null, null, true));

            Assert.True(EngineHost.RunUntil(() => log.Count == 7, 600));
            Assert.Equal(new[] { "first start", "first end", "a start", "a end", "a done", "b start", "b end" }, log);
            Assert.True(at["first start"] < 0.05f);
            Assert.InRange(at["a end"] - at["a start"], 1f, 1.05f);
            // b starts one to two tenths of a second after a ends, so the queue leaves a gap
            // between jobs rather than starting the next one on the same frame.
            Assert.InRange(at["b start"] - at["a end"], 0.1f, 0.2f);
        }

        [Fact]
        public void InvokeRepeatingCountsDownToTheTimeout()
        {
            var gift = new GameObject("gift").AddComponent<ShowAvatarGift>();
            float timedOutAt = -1;
            gift.InitShowAvatarGift(1, 3, default(GiftType), 0, g => timedOutAt = Time.time);
            Assert.True(EngineHost.RunUntil(() => timedOutAt >= 0, 600));
            Assert.InRange(timedOutAt, 1.95f, 2.05f);
            EngineHost.RunFrames(120);
            Assert.Equal(0, gift.RemainTime);
        }
    }
}
