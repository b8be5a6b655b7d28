/*
 * Checks CircuitBreaker, which wraps an action so that after a failure it refuses later calls
 * until a reset time has passed. Also checks ActionHysteresisComponent, which merges a burst of
 * requests into a single run of its action.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Lantedor.AccessControl.Utils;
using Xunit;

namespace Tests.AccessManager
{
    /// <summary>041's back-off and debounce rules.</summary>
    public class BreakerAndHysteresisTests
    {
        [Fact]
        public void AFailureTripsTheBreakerUntilTheResetTimeHasGoneBy()
        {
            var tried = new List<int>();
            var refused = new List<int>();
            var errors = 0;
            var action = CircuitBreaker.Create<int>(n => { tried.Add(n); if (n == 1) throw new InvalidOperationException(); },
                TimeSpan.FromSeconds(2), e => errors++, refused.Add);
            // Call 1 throws, which opens the breaker. Call 2 goes to the refused callback, and the
            // error handler runs once. Call 3 comes after 2.5 s, past the 2 s reset, so it runs
            // again.
            action(1);
            action(2);
            Thread.Sleep(2500);
            action(3);
            Assert.Equal(new[] { 1, 3 }, tried);
            Assert.Equal(new[] { 2 }, refused);
            Assert.Equal(1, errors);
        }

        [Fact]
        public void ABurstOfRequestsRunsTheActionOnceWithThemMerged()
        {
            var runs = new BlockingCollection<List<int>>();
            // The fold starts from an empty list and copies it for each request, so the burst 1,
            // 2, 3, 4 becomes one list [1, 2, 3, 4]. The 1.5 s wait that follows expects no second
            // run.
            using (var hysteresis = new ActionHysteresisComponent<int, List<int>>("test", null, runs.Add,
                TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(5), (all, n) => new List<int>(all) { n }, new List<int>()))
            {
                for (int i = 1; i <= 4; i++)
                    hysteresis.Act(i);
                Assert.True(runs.TryTake(out var merged, 5000));
                Assert.Equal(new[] { 1, 2, 3, 4 }, merged);
                Assert.False(runs.TryTake(out _, 1500));
            }
        }
    }
}
