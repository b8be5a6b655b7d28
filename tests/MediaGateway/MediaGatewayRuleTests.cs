using System;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Utility;
using Xunit;

namespace Tests.MediaGateway
{
    /// <summary>044's rules run through its own classes: the stream URIs its RTSP interface takes, and its request limiter.</summary>
    public class MediaGatewayRuleTests
    {
        private static readonly Guid Camera = Guid.Parse("5f0a3c1e-7d24-4b6a-9c55-1e2d3f4a5b31");

        [Fact]
        public void A_stream_uri_names_the_camera_and_the_usage_and_carries_its_options_in_the_query()
        {
            var live = new RtspServerUri($"rtsp://127.0.0.1:15554/{Camera}/live");
            Assert.Equal(Camera, live.Camera);
            Assert.Equal(RequestedStreamUsage.Live, live.StreamUsage);
            Assert.False(live.Redirected);
            Assert.Equal(DateTime.MinValue, live.RangeOverride);

            var playback = new RtspServerUri($"/{Camera}/Archiving?redirected=true&range=2026-01-02T03:04:05Z&file=C:%5Cvideo%5Cclip.g64");
            Assert.Equal(RequestedStreamUsage.Archiving, playback.StreamUsage);
            Assert.True(playback.Redirected);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), playback.RangeOverride);
            Assert.Equal(DateTimeKind.Utc, playback.RangeOverride.Kind);
            Assert.Equal(@"C:\video\clip.g64", playback.File);
        }

        [Theory]
        [InlineData("rtsp://127.0.0.1:15554/Lobby/live")]
        [InlineData("rtsp://127.0.0.1:15554/5f0a3c1e-7d24-4b6a-9c55-1e2d3f4a5b31")]
        [InlineData("rtsp://127.0.0.1:15554/5f0a3c1e-7d24-4b6a-9c55-1e2d3f4a5b31/live/trackID=0")]
        [InlineData("rtsp://127.0.0.1:15554/5f0a3c1e-7d24-4b6a-9c55-1e2d3f4a5b31/sideways")]
        public void A_stream_uri_without_a_camera_guid_and_a_known_usage_is_malformed(string uri)
        {
            Assert.Throws<UriFormatException>(() => new RtspServerUri(uri));
        }

        [Fact]
        public void Requests_past_the_throttle_limit_wait_for_a_slot_and_past_the_deny_limit_are_refused()
        {
            var limiter = new ConcurrentCountRequestLimiter(1, 2, TimeSpan.FromSeconds(5));
            int throttled = 0, denied = 0;
            Func<Task> onThrottled = () => { Interlocked.Increment(ref throttled); return Task.CompletedTask; };
            Func<Task> onDenied = () => { Interlocked.Increment(ref denied); return Task.CompletedTask; };

            var first = limiter.TakeOneAsync(onThrottled, onDenied).Result;
            Assert.Equal(0, throttled);

            var second = limiter.TakeOneAsync(onThrottled, onDenied);
            Assert.False(second.Wait(200));
            Assert.Equal(1, throttled);

            var third = limiter.TakeOneAsync(onThrottled, onDenied);
            var refusal = Assert.Throws<AggregateException>(() => third.Wait(2000));
            Assert.IsType<ApplicationException>(refusal.InnerException);
            Assert.Equal(1, denied);

            first.Dispose();
            Assert.True(second.Wait(2000));
            second.Result.Dispose();

            // Both places are free again: one runs at once, the next waits.
            var again = limiter.TakeOneAsync(onThrottled, onDenied).Result;
            again.Dispose();
            Assert.Equal(1, throttled);
            Assert.Equal(1, denied);
        }

        [Fact]
        public void A_throttled_request_that_waits_past_the_timeout_fails_and_gives_its_count_back()
        {
            var limiter = new ConcurrentCountRequestLimiter(1, 2, TimeSpan.FromMilliseconds(200));
            int denied = 0;
            Func<Task> none = () => Task.CompletedTask;
            Func<Task> onDenied = () => { Interlocked.Increment(ref denied); return Task.CompletedTask; };

            var first = limiter.TakeOneAsync(none, onDenied).Result;
            var waiting = limiter.TakeOneAsync(none, onDenied);
            var timeout = Assert.Throws<AggregateException>(() => waiting.Wait(3000));
            Assert.IsType<TimeoutException>(timeout.InnerException);

            // The timed-out request no longer counts: the next one is throttled, not refused.
            // (Its wait for the semaphore is not cancelled, though: when the first request ends,
            // that abandoned wait takes the slot and nothing gives it back, so this one times out too.)
            var next = limiter.TakeOneAsync(none, onDenied);
            Assert.Equal(0, denied);
            first.Dispose();
            Assert.Throws<AggregateException>(() => next.Wait(3000));
            Assert.Equal(0, denied);
        }
    }
}
