// Closing a ChannelServiceClient as .NET's ClientBase does: a Close (or Dispose) waits, up to the
// binding's close timeout, for the replies of the asynchronous calls still under way before the
// channel closes. Mono's ClientBase closes at once and the pending call then fails on a disposed
// channel; OnSSIClientAsync disposes each client right after starting its one call.
namespace OnSSIUnitDriver.OnSSIServiceReference {
    using System;
    using System.Threading;
    
    public partial class ChannelServiceClient : IDisposable {
        
        private readonly object pendingCallsLock = new object();
        
        private int pendingCalls;
        
        private void CallStarted() {
            lock (this.pendingCallsLock) {
                this.pendingCalls++;
            }
        }
        
        private void CallEnded() {
            lock (this.pendingCallsLock) {
                this.pendingCalls--;
                Monitor.PulseAll(this.pendingCallsLock);
            }
        }
        
        void IDisposable.Dispose() {
            DateTime deadline = DateTime.UtcNow + this.Endpoint.Binding.CloseTimeout;
            lock (this.pendingCallsLock) {
                while (this.pendingCalls > 0) {
                    TimeSpan left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(this.pendingCallsLock, left)) {
                        break;
                    }
                }
            }
            this.Close();
        }
    }
}
