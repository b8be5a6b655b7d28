/*
 * Checks the thread pools, the WithTimeout task extension and a message-based service that keeps
 * state. The pool tests queue delegates and count what runs at once or what reaches
 * UnhandledException. The service test defines Counter, whose Handle overloads each fold one
 * message type into an int state. It posts a sequence that ends with a Read, which sends the state
 * back through its TaskCompletionSource.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.AccessControl.Tools;
using Lantedor.AccessControl.Utils;
using Xunit;

namespace Tests.AccessManager
{
    /// <summary>041's rules: a pool's parallelism limit, work-item failures reaching
    /// UnhandledException, timeouts, and the actor folding messages into its state in order.</summary>
    public class ActorAndThreadPoolTests
    {
        [Fact]
        public async Task MaxParallelismHoldsAsyncItemsToTheLimit()
        {
            // Four items are queued against a limit of two, and each waits on gate. Without the
            // limit all four would run at once and peak would reach 4.
            var pool = new NetDelegatedThreadPool("test").WithMaxParallelism(2);
            int running = 0, peak = 0;
            var gate = new TaskCompletionSource<bool>();
            var done = new CountdownEvent(4);
            for (int i = 0; i < 4; i++)
                pool.QueueWorkItem(async () =>
                {
                    var now = Interlocked.Increment(ref running);
                    // The lock makes the read, compare and write of peak one step; Interlocked
                    // covers only running.
                    lock (done) peak = Math.Max(peak, now);
                    await gate.Task;
                    Interlocked.Decrement(ref running);
                    done.Signal();
                });
            // The one-second pause gives the pool time to start every item it would start before
            // peak is checked.
            await Task.Delay(1000);
            Assert.Equal(2, peak);
            // Releasing the gate lets the first two items finish and the other two start. Peak is
            // checked again to show that those two never ran beside the first pair.
            gate.SetResult(true);
            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(2, peak);
        }

        [Fact]
        public void ExceptionOfAnItemOnALimitedOrBoundedPoolReachesUnhandledException()
        {
            var seen = new BlockingCollection<Exception>();
            var limited = new NetDelegatedThreadPool("test").WithMaxParallelism(1);
            limited.UnhandledException += seen.Add;
            // The cast picks the Action overload of QueueWorkItem rather than the async one.
            limited.QueueWorkItem((Action)(() => throw new InvalidOperationException("limited")));
            using (var bounded = new LantedorBoundedThreadPool(1, "test"))
            {
                bounded.UnhandledException += seen.Add;
                bounded.QueueWorkItem((Action)(() => throw new InvalidOperationException("bounded")));
                // The two pools run independently, so the order of arrival is not fixed; the
                // messages are sorted before they are compared.
                Assert.True(seen.TryTake(out var first, 5000));
                Assert.True(seen.TryTake(out var second, 5000));
                Assert.Equal(new[] { "bounded", "limited" }, new[] { first.Message, second.Message }.OrderBy());
            }
        }

        [Fact]
        public void ExceptionOfAnAsyncItemOnABoundedPoolReachesUnhandledException()
        {
            var seen = new BlockingCollection<Exception>();
            using (var bounded = new LantedorBoundedThreadPool(1, "test"))
            {
                bounded.UnhandledException += seen.Add;
                // Task.Yield makes the throw happen after the first await, so the returned task
                // carries the fault instead of the call throwing. The pool must observe that task
                // to report the fault.
                bounded.QueueWorkItem(async () => { await Task.Yield(); throw new InvalidOperationException("async"); });
                Assert.True(seen.TryTake(out var exception, 5000));
                Assert.Equal("async", exception.Message);
            }
        }

        [Fact]
        public async Task WithTimeoutOfATaskWithoutResultRethrowsItsFault()
        {
            var failed = Task.FromException(new InvalidOperationException("failed"));
            // The task has already failed, so WithTimeout must throw the task's own
            // InvalidOperationException rather than a TimeoutException.
            var thrown = await Assert.ThrowsAsync<InvalidOperationException>(() => failed.WithTimeout(TimeSpan.FromSeconds(5), "failed"));
            Assert.Equal("failed", thrown.Message);
        }

        [Fact]
        public async Task WithTimeoutThrowsWhenTheTaskIsLateAndGivesTheResultOtherwise()
        {
            // A task that takes 5 s against a 50 ms limit must throw TimeoutException, and a task
            // that is already complete must give its value, 7.
            await Assert.ThrowsAsync<TimeoutException>(() => Task.Delay(5000).ContinueWith(_ => 1).WithTimeout(TimeSpan.FromMilliseconds(50), "late"));
            Assert.Equal(7, await Task.FromResult(7).WithTimeout(TimeSpan.FromSeconds(5), "fast"));
        }

        private interface ICounterMessage { }
        private class Add : ICounterMessage { public int N; }
        private class Fail : ICounterMessage { }
        private class Read : ICounterMessage { public TaskCompletionSource<int> Reply = new TaskCompletionSource<int>(); }

        /// <summary>
        /// The generic arguments name the message interface, the int state and the three message
        /// types. The test relies on the base passing each posted message to the Handle overload
        /// for its type.
        /// </summary>
        private class Counter : StatefulMessageBasedServiceAutoDispatch<ICounterMessage, int, Add, Fail, Read>
        {
            /// <summary>
            /// The state starts at 0, and the counter has its own pool.
            /// </summary>
            public Counter() : base("counter", 0, new NetDelegatedThreadPool("counter")) { }
            protected override Task<int> Handle(int state, Add message) => Task.FromResult(state + message.N);
            /// <summary>
            /// Throws instead of returning a task. The test expects this to leave the state as it
            /// was and the later messages still to be handled.
            /// </summary>
            protected override Task<int> Handle(int state, Fail message) => throw new InvalidOperationException("fail");
            /// <summary>
            /// Read answers through its reply source and returns the state unchanged.
            /// </summary>
            protected override Task<int> Handle(int state, Read message) { message.Reply.SetResult(state); return Task.FromResult(state); }
        }

        [Fact]
        public async Task AFailingMessageLeavesTheStateOfTheOthers()
        {
            var counter = new Counter();
            var read = new Read();
            counter.Post(new Add { N = 2 });
            counter.Post(new Fail());
            counter.Post(new Add { N = 3 });
            counter.Post(read);
            // 0 + 2 + 3 = 5, so the failed message between the two adds neither resets the state
            // nor stops the queue.
            Assert.Equal(5, await read.Reply.Task.WithTimeout(TimeSpan.FromSeconds(5), "read"));
        }
    }

    internal static class OrderExtensions
    {
        /// <summary>
        /// Sorts the array in place with the default comparer and returns that same array, so the
        /// test can compare the messages in a fixed order.
        /// </summary>
        public static string[] OrderBy(this string[] xs) { Array.Sort(xs); return xs; }
    }
}
