// The client class and completion arguments of the channel service proxy that Reference.cs
// names but does not hold, in the generated style (event-based asynchronous pattern over
// ClientBase<IChannelService>).
namespace OnSSIUnitDriver.OnSSIServiceReference {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class LoginCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public LoginCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public LoginResponse Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((LoginResponse)(this.results[0]));
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class LogoutCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public LogoutCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public ServiceResponse Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((ServiceResponse)(this.results[0]));
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class HeartbeatCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public HeartbeatCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public HeartbeatResponse Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((HeartbeatResponse)(this.results[0]));
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetChannelsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetChannelsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public GetChannelsResponse Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((GetChannelsResponse)(this.results[0]));
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class SubscribeChannelCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public SubscribeChannelCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SubscribeChannelResponse Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((SubscribeChannelResponse)(this.results[0]));
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class UnsubscribeChannelCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public UnsubscribeChannelCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public ServiceResponse Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((ServiceResponse)(this.results[0]));
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ChannelServiceClient : System.ServiceModel.ClientBase<IChannelService>, IChannelService {
        private BeginOperationDelegate onBeginLoginDelegate;
        
        private EndOperationDelegate onEndLoginDelegate;
        
        private System.Threading.SendOrPostCallback onLoginCompletedDelegate;
        
        private BeginOperationDelegate onBeginLogoutDelegate;
        
        private EndOperationDelegate onEndLogoutDelegate;
        
        private System.Threading.SendOrPostCallback onLogoutCompletedDelegate;
        
        private BeginOperationDelegate onBeginHeartbeatDelegate;
        
        private EndOperationDelegate onEndHeartbeatDelegate;
        
        private System.Threading.SendOrPostCallback onHeartbeatCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetChannelsDelegate;
        
        private EndOperationDelegate onEndGetChannelsDelegate;
        
        private System.Threading.SendOrPostCallback onGetChannelsCompletedDelegate;
        
        private BeginOperationDelegate onBeginSubscribeChannelDelegate;
        
        private EndOperationDelegate onEndSubscribeChannelDelegate;
        
        private System.Threading.SendOrPostCallback onSubscribeChannelCompletedDelegate;
        
        private BeginOperationDelegate onBeginUnsubscribeChannelDelegate;
        
        private EndOperationDelegate onEndUnsubscribeChannelDelegate;
        
        private System.Threading.SendOrPostCallback onUnsubscribeChannelCompletedDelegate;
        
        public ChannelServiceClient() {
        }
        
        public ChannelServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<LoginCompletedEventArgs> LoginCompleted;
        
        public event System.EventHandler<LogoutCompletedEventArgs> LogoutCompleted;
        
        public event System.EventHandler<HeartbeatCompletedEventArgs> HeartbeatCompleted;
        
        public event System.EventHandler<GetChannelsCompletedEventArgs> GetChannelsCompleted;
        
        public event System.EventHandler<SubscribeChannelCompletedEventArgs> SubscribeChannelCompleted;
        
        public event System.EventHandler<UnsubscribeChannelCompletedEventArgs> UnsubscribeChannelCompleted;
        
        public LoginResponse Login(LoginRequest credentials) {
            return base.Channel.Login(credentials);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginLogin(LoginRequest credentials, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLogin(credentials, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public LoginResponse EndLogin(System.IAsyncResult result) {
            return base.Channel.EndLogin(result);
        }
        
        private System.IAsyncResult OnBeginLogin(object[] inValues, System.AsyncCallback callback, object asyncState) {
            LoginRequest credentials = ((LoginRequest)(inValues[0]));
            return this.BeginLogin(credentials, callback, asyncState);
        }
        
        private object[] OnEndLogin(System.IAsyncResult result) {
            LoginResponse retVal;
            try {
                retVal = this.EndLogin(result);
            }
            finally {
                this.CallEnded();
            }
            return new object[] {
                    retVal};
        }
        
        private void OnLoginCompleted(object state) {
            if ((this.LoginCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.LoginCompleted(this, new LoginCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LoginAsync(LoginRequest credentials) {
            this.LoginAsync(credentials, null);
        }
        
        public void LoginAsync(LoginRequest credentials, object userState) {
            if ((this.onBeginLoginDelegate == null)) {
                this.onBeginLoginDelegate = new BeginOperationDelegate(this.OnBeginLogin);
            }
            if ((this.onEndLoginDelegate == null)) {
                this.onEndLoginDelegate = new EndOperationDelegate(this.OnEndLogin);
            }
            if ((this.onLoginCompletedDelegate == null)) {
                this.onLoginCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLoginCompleted);
            }
            this.CallStarted();
            try {
                base.InvokeAsync(this.onBeginLoginDelegate, new object[] {
                        credentials}, this.onEndLoginDelegate, this.onLoginCompletedDelegate, userState);
            }
            catch {
                this.CallEnded();
                throw;
            }
        }
        
        public ServiceResponse Logout(string sessionToken) {
            return base.Channel.Logout(sessionToken);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginLogout(string sessionToken, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLogout(sessionToken, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public ServiceResponse EndLogout(System.IAsyncResult result) {
            return base.Channel.EndLogout(result);
        }
        
        private System.IAsyncResult OnBeginLogout(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string sessionToken = ((string)(inValues[0]));
            return this.BeginLogout(sessionToken, callback, asyncState);
        }
        
        private object[] OnEndLogout(System.IAsyncResult result) {
            ServiceResponse retVal;
            try {
                retVal = this.EndLogout(result);
            }
            finally {
                this.CallEnded();
            }
            return new object[] {
                    retVal};
        }
        
        private void OnLogoutCompleted(object state) {
            if ((this.LogoutCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.LogoutCompleted(this, new LogoutCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LogoutAsync(string sessionToken) {
            this.LogoutAsync(sessionToken, null);
        }
        
        public void LogoutAsync(string sessionToken, object userState) {
            if ((this.onBeginLogoutDelegate == null)) {
                this.onBeginLogoutDelegate = new BeginOperationDelegate(this.OnBeginLogout);
            }
            if ((this.onEndLogoutDelegate == null)) {
                this.onEndLogoutDelegate = new EndOperationDelegate(this.OnEndLogout);
            }
            if ((this.onLogoutCompletedDelegate == null)) {
                this.onLogoutCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLogoutCompleted);
            }
            this.CallStarted();
            try {
                base.InvokeAsync(this.onBeginLogoutDelegate, new object[] {
                        sessionToken}, this.onEndLogoutDelegate, this.onLogoutCompletedDelegate, userState);
            }
            catch {
                this.CallEnded();
                throw;
            }
        }
        
        public HeartbeatResponse Heartbeat(string sessionToken) {
            return base.Channel.Heartbeat(sessionToken);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginHeartbeat(string sessionToken, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginHeartbeat(sessionToken, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public HeartbeatResponse EndHeartbeat(System.IAsyncResult result) {
            return base.Channel.EndHeartbeat(result);
        }
        
        private System.IAsyncResult OnBeginHeartbeat(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string sessionToken = ((string)(inValues[0]));
            return this.BeginHeartbeat(sessionToken, callback, asyncState);
        }
        
        private object[] OnEndHeartbeat(System.IAsyncResult result) {
            HeartbeatResponse retVal;
            try {
                retVal = this.EndHeartbeat(result);
            }
            finally {
                this.CallEnded();
            }
            return new object[] {
                    retVal};
        }
        
        private void OnHeartbeatCompleted(object state) {
            if ((this.HeartbeatCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.HeartbeatCompleted(this, new HeartbeatCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void HeartbeatAsync(string sessionToken) {
            this.HeartbeatAsync(sessionToken, null);
        }
        
        public void HeartbeatAsync(string sessionToken, object userState) {
            if ((this.onBeginHeartbeatDelegate == null)) {
                this.onBeginHeartbeatDelegate = new BeginOperationDelegate(this.OnBeginHeartbeat);
            }
            if ((this.onEndHeartbeatDelegate == null)) {
                this.onEndHeartbeatDelegate = new EndOperationDelegate(this.OnEndHeartbeat);
            }
            if ((this.onHeartbeatCompletedDelegate == null)) {
                this.onHeartbeatCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnHeartbeatCompleted);
            }
            this.CallStarted();
            try {
                base.InvokeAsync(this.onBeginHeartbeatDelegate, new object[] {
                        sessionToken}, this.onEndHeartbeatDelegate, this.onHeartbeatCompletedDelegate, userState);
            }
            catch {
                this.CallEnded();
                throw;
            }
        }
        
        public GetChannelsResponse GetChannels(string sessionToken) {
            return base.Channel.GetChannels(sessionToken);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetChannels(string sessionToken, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetChannels(sessionToken, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetChannelsResponse EndGetChannels(System.IAsyncResult result) {
            return base.Channel.EndGetChannels(result);
        }
        
        private System.IAsyncResult OnBeginGetChannels(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string sessionToken = ((string)(inValues[0]));
            return this.BeginGetChannels(sessionToken, callback, asyncState);
        }
        
        private object[] OnEndGetChannels(System.IAsyncResult result) {
            GetChannelsResponse retVal;
            try {
                retVal = this.EndGetChannels(result);
            }
            finally {
                this.CallEnded();
            }
            return new object[] {
                    retVal};
        }
        
        private void OnGetChannelsCompleted(object state) {
            if ((this.GetChannelsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetChannelsCompleted(this, new GetChannelsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetChannelsAsync(string sessionToken) {
            this.GetChannelsAsync(sessionToken, null);
        }
        
        public void GetChannelsAsync(string sessionToken, object userState) {
            if ((this.onBeginGetChannelsDelegate == null)) {
                this.onBeginGetChannelsDelegate = new BeginOperationDelegate(this.OnBeginGetChannels);
            }
            if ((this.onEndGetChannelsDelegate == null)) {
                this.onEndGetChannelsDelegate = new EndOperationDelegate(this.OnEndGetChannels);
            }
            if ((this.onGetChannelsCompletedDelegate == null)) {
                this.onGetChannelsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetChannelsCompleted);
            }
            this.CallStarted();
            try {
                base.InvokeAsync(this.onBeginGetChannelsDelegate, new object[] {
                        sessionToken}, this.onEndGetChannelsDelegate, this.onGetChannelsCompletedDelegate, userState);
            }
            catch {
                this.CallEnded();
                throw;
            }
        }
        
        public SubscribeChannelResponse SubscribeChannel(ChannelRequest channelRequest) {
            return base.Channel.SubscribeChannel(channelRequest);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSubscribeChannel(ChannelRequest channelRequest, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSubscribeChannel(channelRequest, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SubscribeChannelResponse EndSubscribeChannel(System.IAsyncResult result) {
            return base.Channel.EndSubscribeChannel(result);
        }
        
        private System.IAsyncResult OnBeginSubscribeChannel(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ChannelRequest channelRequest = ((ChannelRequest)(inValues[0]));
            return this.BeginSubscribeChannel(channelRequest, callback, asyncState);
        }
        
        private object[] OnEndSubscribeChannel(System.IAsyncResult result) {
            SubscribeChannelResponse retVal;
            try {
                retVal = this.EndSubscribeChannel(result);
            }
            finally {
                this.CallEnded();
            }
            return new object[] {
                    retVal};
        }
        
        private void OnSubscribeChannelCompleted(object state) {
            if ((this.SubscribeChannelCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SubscribeChannelCompleted(this, new SubscribeChannelCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SubscribeChannelAsync(ChannelRequest channelRequest) {
            this.SubscribeChannelAsync(channelRequest, null);
        }
        
        public void SubscribeChannelAsync(ChannelRequest channelRequest, object userState) {
            if ((this.onBeginSubscribeChannelDelegate == null)) {
                this.onBeginSubscribeChannelDelegate = new BeginOperationDelegate(this.OnBeginSubscribeChannel);
            }
            if ((this.onEndSubscribeChannelDelegate == null)) {
                this.onEndSubscribeChannelDelegate = new EndOperationDelegate(this.OnEndSubscribeChannel);
            }
            if ((this.onSubscribeChannelCompletedDelegate == null)) {
                this.onSubscribeChannelCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSubscribeChannelCompleted);
            }
            this.CallStarted();
            try {
                base.InvokeAsync(this.onBeginSubscribeChannelDelegate, new object[] {
                        channelRequest}, this.onEndSubscribeChannelDelegate, this.onSubscribeChannelCompletedDelegate, userState);
            }
            catch {
                this.CallEnded();
                throw;
            }
        }
        
        public ServiceResponse UnsubscribeChannel(ChannelRequest channelRequest) {
            return base.Channel.UnsubscribeChannel(channelRequest);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginUnsubscribeChannel(ChannelRequest channelRequest, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUnsubscribeChannel(channelRequest, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public ServiceResponse EndUnsubscribeChannel(System.IAsyncResult result) {
            return base.Channel.EndUnsubscribeChannel(result);
        }
        
        private System.IAsyncResult OnBeginUnsubscribeChannel(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ChannelRequest channelRequest = ((ChannelRequest)(inValues[0]));
            return this.BeginUnsubscribeChannel(channelRequest, callback, asyncState);
        }
        
        private object[] OnEndUnsubscribeChannel(System.IAsyncResult result) {
            ServiceResponse retVal;
            try {
                retVal = this.EndUnsubscribeChannel(result);
            }
            finally {
                this.CallEnded();
            }
            return new object[] {
                    retVal};
        }
        
        private void OnUnsubscribeChannelCompleted(object state) {
            if ((this.UnsubscribeChannelCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UnsubscribeChannelCompleted(this, new UnsubscribeChannelCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UnsubscribeChannelAsync(ChannelRequest channelRequest) {
            this.UnsubscribeChannelAsync(channelRequest, null);
        }
        
        public void UnsubscribeChannelAsync(ChannelRequest channelRequest, object userState) {
            if ((this.onBeginUnsubscribeChannelDelegate == null)) {
                this.onBeginUnsubscribeChannelDelegate = new BeginOperationDelegate(this.OnBeginUnsubscribeChannel);
            }
            if ((this.onEndUnsubscribeChannelDelegate == null)) {
                this.onEndUnsubscribeChannelDelegate = new EndOperationDelegate(this.OnEndUnsubscribeChannel);
            }
            if ((this.onUnsubscribeChannelCompletedDelegate == null)) {
                this.onUnsubscribeChannelCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUnsubscribeChannelCompleted);
            }
            this.CallStarted();
            try {
                base.InvokeAsync(this.onBeginUnsubscribeChannelDelegate, new object[] {
                        channelRequest}, this.onEndUnsubscribeChannelDelegate, this.onUnsubscribeChannelCompletedDelegate, userState);
            }
            catch {
                this.CallEnded();
                throw;
            }
        }
    }
}
