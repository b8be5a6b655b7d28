/*
 * Checks MulticlassAsyncTaskSerializer, which runs queued messages one at a time for each key and
 * passes each key's state from one handler call into the next. Messages are keyed by their string,
 * the state starts as an empty list, and the handler appends each message's number. The first A
 * message blocks on a gate, so the test can show B running in the meantime.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.AccessControl.Tools;
using Lantedor.AccessControl.Utils;
using Lantedor.Diagnostics.Logging;
using Xunit;

namespace Tests.AccessManager
{
    /// <summary>041's ordered work per key: each key keeps its order and its own state, and a busy key holds no other.</summary>
    public class PerKeySerializerTests
    {
        [Fact]
        public async Task EachKeyRunsInOrderWithItsOwnStateAndABusyKeyHoldsNoOther()
        {
            var seen = new ConcurrentDictionary<string, ImmutableList<int>>();
            var releaseA = new TaskCompletionSource<bool>();
            var bDone = new TaskCompletionSource<bool>();
            using (var serializer = MulticlassAsyncTaskSerializer<Tuple<string, int>, string, ImmutableList<int>>.Create(
                GlobalLogManager.NullLogger, m => m.Item1, k => TimeSpan.FromSeconds(5), ImmutableList<int>.Empty,
                async (state, m, ct) =>
                {
                    if (m.Item1 == "A" && m.Item2 == 1)
                        await releaseA.Task;
                    var next = state.Add(m.Item2);
                    seen[m.Item1] = next;
                    if (m.Item1 == "B")
                        bDone.TrySetResult(true);
                    return next;
                }))
            {
                serializer.Enqueue(Tuple.Create("A", 1), null);
                serializer.Enqueue(Tuple.Create("A", 2), null);
                serializer.Enqueue(Tuple.Create("B", 7), null);
                serializer.Enqueue(Tuple.Create("A", 3), null);
                // B finishes while A's first message is still blocked, which shows that a busy key
                // holds up no other key.
                await bDone.Task.WithTimeout(TimeSpan.FromSeconds(5), "B while A is busy");
                // No A message has stored state yet, so A's later messages are waiting behind the
                // first one rather than overtaking it.
                Assert.False(seen.ContainsKey("A"));
                releaseA.SetResult(true);
                // The test relies on PingAsync finishing only after every queued message of A and
                // B has run, so that the final states can be read.
                await serializer.PingAsync(new[] { "A", "B" });
                // A's state grew as [1], then [1, 2], then [1, 2, 3], in the order enqueued; B's
                // state is its own [7].
                Assert.Equal(new[] { 1, 2, 3 }, seen["A"]);
                Assert.Equal(new[] { 7 }, seen["B"]);
            }
        }
    }
}
