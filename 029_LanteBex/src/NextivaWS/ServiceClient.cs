namespace NextivaWS
{
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public partial class ServiceClient : System.ServiceModel.ClientBase<IService>, IService
    {
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzGetAbsolutePositionDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzGetAbsolutePositionDelegate;
        
        private System.Threading.SendOrPostCallback onPtzGetAbsolutePositionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzSetAbsolutePositionDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzSetAbsolutePositionDelegate;
        
        private System.Threading.SendOrPostCallback onPtzSetAbsolutePositionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzRebootDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzRebootDelegate;
        
        private System.Threading.SendOrPostCallback onPtzRebootCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginLiveMediaQueryDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndLiveMediaQueryDelegate;
        
        private System.Threading.SendOrPostCallback onLiveMediaQueryCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginSessionKeepAliveDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndSessionKeepAliveDelegate;
        
        private System.Threading.SendOrPostCallback onSessionKeepAliveCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginSessionGetTimeToLiveDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndSessionGetTimeToLiveDelegate;
        
        private System.Threading.SendOrPostCallback onSessionGetTimeToLiveCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginGetTimeZoneInfoDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndGetTimeZoneInfoDelegate;
        
        private System.Threading.SendOrPostCallback onGetTimeZoneInfoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzControlDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzControlDelegate;
        
        private System.Threading.SendOrPostCallback onPtzControlCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzGenericControlDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzGenericControlDelegate;
        
        private System.Threading.SendOrPostCallback onPtzGenericControlCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzAllStopDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzAllStopDelegate;
        
        private System.Threading.SendOrPostCallback onPtzAllStopCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzLockDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzLockDelegate;
        
        private System.Threading.SendOrPostCallback onPtzLockCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzUnlockDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzUnlockDelegate;
        
        private System.Threading.SendOrPostCallback onPtzUnlockCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzIsLockedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzIsLockedDelegate;
        
        private System.Threading.SendOrPostCallback onPtzIsLockedCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzFocusDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzFocusDelegate;
        
        private System.Threading.SendOrPostCallback onPtzFocusCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzIrisDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzIrisDelegate;
        
        private System.Threading.SendOrPostCallback onPtzIrisCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzSetFeatureModeDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzSetFeatureModeDelegate;
        
        private System.Threading.SendOrPostCallback onPtzSetFeatureModeCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzMenuDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzMenuDelegate;
        
        private System.Threading.SendOrPostCallback onPtzMenuCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzGetCapabilitiesDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzGetCapabilitiesDelegate;
        
        private System.Threading.SendOrPostCallback onPtzGetCapabilitiesCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginIsPtzCapabilitySupportedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndIsPtzCapabilitySupportedDelegate;
        
        private System.Threading.SendOrPostCallback onIsPtzCapabilitySupportedCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzGetPresetInfoDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzGetPresetInfoDelegate;
        
        private System.Threading.SendOrPostCallback onPtzGetPresetInfoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzCreateAndSavePresetInfoDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzCreateAndSavePresetInfoDelegate;
        
        private System.Threading.SendOrPostCallback onPtzCreateAndSavePresetInfoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzUpdatePresetInfoDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzUpdatePresetInfoDelegate;
        
        private System.Threading.SendOrPostCallback onPtzUpdatePresetInfoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzDeletePresetDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzDeletePresetDelegate;
        
        private System.Threading.SendOrPostCallback onPtzDeletePresetCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzGetNumberOfSupportedPresetDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzGetNumberOfSupportedPresetDelegate;
        
        private System.Threading.SendOrPostCallback onPtzGetNumberOfSupportedPresetCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzGotoPresetDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzGotoPresetDelegate;
        
        private System.Threading.SendOrPostCallback onPtzGotoPresetCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzGetPatternInfoDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzGetPatternInfoDelegate;
        
        private System.Threading.SendOrPostCallback onPtzGetPatternInfoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzCreateAndSavePatternInfoDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzCreateAndSavePatternInfoDelegate;
        
        private System.Threading.SendOrPostCallback onPtzCreateAndSavePatternInfoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzUpdatePatternInfoDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzUpdatePatternInfoDelegate;
        
        private System.Threading.SendOrPostCallback onPtzUpdatePatternInfoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzDeletePatternDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzDeletePatternDelegate;
        
        private System.Threading.SendOrPostCallback onPtzDeletePatternCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzGetNumberOfSupportedPatternDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzGetNumberOfSupportedPatternDelegate;
        
        private System.Threading.SendOrPostCallback onPtzGetNumberOfSupportedPatternCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzStartRecordingPatternDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzStartRecordingPatternDelegate;
        
        private System.Threading.SendOrPostCallback onPtzStartRecordingPatternCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzStopRecordingPatternDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzStopRecordingPatternDelegate;
        
        private System.Threading.SendOrPostCallback onPtzStopRecordingPatternCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzRunPatternDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzRunPatternDelegate;
        
        private System.Threading.SendOrPostCallback onPtzRunPatternCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzStopPatternDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzStopPatternDelegate;
        
        private System.Threading.SendOrPostCallback onPtzStopPatternCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzGetNumberOfSupportedAuxiliariesDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzGetNumberOfSupportedAuxiliariesDelegate;
        
        private System.Threading.SendOrPostCallback onPtzGetNumberOfSupportedAuxiliariesCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzSetAuxiliaryDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzSetAuxiliaryDelegate;
        
        private System.Threading.SendOrPostCallback onPtzSetAuxiliaryCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzClearAuxiliaryDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzClearAuxiliaryDelegate;
        
        private System.Threading.SendOrPostCallback onPtzClearAuxiliaryCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzMoveToHomePositionDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzMoveToHomePositionDelegate;
        
        private System.Threading.SendOrPostCallback onPtzMoveToHomePositionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPtzFlip180DegreesDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPtzFlip180DegreesDelegate;
        
        private System.Threading.SendOrPostCallback onPtzFlip180DegreesCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginPingDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndPingDelegate;
        
        private System.Threading.SendOrPostCallback onPingCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginGetEncryptionKeyDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndGetEncryptionKeyDelegate;
        
        private System.Threading.SendOrPostCallback onGetEncryptionKeyCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginLoginDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndLoginDelegate;
        
        private System.Threading.SendOrPostCallback onLoginCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginLogoutDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndLogoutDelegate;
        
        private System.Threading.SendOrPostCallback onLogoutCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginGetCameraBasicInfoDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndGetCameraBasicInfoDelegate;
        
        private System.Threading.SendOrPostCallback onGetCameraBasicInfoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IService>.BeginOperationDelegate onBeginGetCameraStatusDelegate;
        
        private System.ServiceModel.ClientBase<IService>.EndOperationDelegate onEndGetCameraStatusDelegate;
        
        private System.Threading.SendOrPostCallback onGetCameraStatusCompletedDelegate;
        
        public ServiceClient()
        {
        }
        
        public ServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public ServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public ServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public ServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public event System.EventHandler<PtzGetAbsolutePositionCompletedEventArgs> PtzGetAbsolutePositionCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzSetAbsolutePositionCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzRebootCompleted;
        
        public event System.EventHandler<LiveMediaQueryCompletedEventArgs> LiveMediaQueryCompleted;
        
        public event System.EventHandler<SessionKeepAliveCompletedEventArgs> SessionKeepAliveCompleted;
        
        public event System.EventHandler<SessionGetTimeToLiveCompletedEventArgs> SessionGetTimeToLiveCompleted;
        
        public event System.EventHandler<GetTimeZoneInfoCompletedEventArgs> GetTimeZoneInfoCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzControlCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzGenericControlCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzAllStopCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzLockCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzUnlockCompleted;
        
        public event System.EventHandler<PtzIsLockedCompletedEventArgs> PtzIsLockedCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzFocusCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzIrisCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzSetFeatureModeCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzMenuCompleted;
        
        public event System.EventHandler<PtzGetCapabilitiesCompletedEventArgs> PtzGetCapabilitiesCompleted;
        
        public event System.EventHandler<IsPtzCapabilitySupportedCompletedEventArgs> IsPtzCapabilitySupportedCompleted;
        
        public event System.EventHandler<PtzGetPresetInfoCompletedEventArgs> PtzGetPresetInfoCompleted;
        
        public event System.EventHandler<PtzCreateAndSavePresetInfoCompletedEventArgs> PtzCreateAndSavePresetInfoCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzUpdatePresetInfoCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzDeletePresetCompleted;
        
        public event System.EventHandler<PtzGetNumberOfSupportedPresetCompletedEventArgs> PtzGetNumberOfSupportedPresetCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzGotoPresetCompleted;
        
        public event System.EventHandler<PtzGetPatternInfoCompletedEventArgs> PtzGetPatternInfoCompleted;
        
        public event System.EventHandler<PtzCreateAndSavePatternInfoCompletedEventArgs> PtzCreateAndSavePatternInfoCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzUpdatePatternInfoCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzDeletePatternCompleted;
        
        public event System.EventHandler<PtzGetNumberOfSupportedPatternCompletedEventArgs> PtzGetNumberOfSupportedPatternCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzStartRecordingPatternCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzStopRecordingPatternCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzRunPatternCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzStopPatternCompleted;
        
        public event System.EventHandler<PtzGetNumberOfSupportedAuxiliariesCompletedEventArgs> PtzGetNumberOfSupportedAuxiliariesCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzSetAuxiliaryCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzClearAuxiliaryCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzMoveToHomePositionCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PtzFlip180DegreesCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> PingCompleted;
        
        public event System.EventHandler<GetEncryptionKeyCompletedEventArgs> GetEncryptionKeyCompleted;
        
        public event System.EventHandler<LoginCompletedEventArgs> LoginCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> LogoutCompleted;
        
        public event System.EventHandler<GetCameraBasicInfoCompletedEventArgs> GetCameraBasicInfoCompleted;
        
        public event System.EventHandler<GetCameraStatusCompletedEventArgs> GetCameraStatusCompleted;
        
        public PtzAbsolutePosition PtzGetAbsolutePosition(CameraID camera)
        {
            return base.Channel.PtzGetAbsolutePosition(camera);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzGetAbsolutePosition(CameraID camera, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzGetAbsolutePosition(camera, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public PtzAbsolutePosition EndPtzGetAbsolutePosition(System.IAsyncResult result)
        {
            return base.Channel.EndPtzGetAbsolutePosition(result);
        }
        
        private System.IAsyncResult OnBeginPtzGetAbsolutePosition(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            return this.BeginPtzGetAbsolutePosition(camera, callback, asyncState);
        }
        
        private object[] OnEndPtzGetAbsolutePosition(System.IAsyncResult result)
        {
            PtzAbsolutePosition retVal = this.EndPtzGetAbsolutePosition(result);
            return new object[] {
                    retVal};
        }
        
        private void OnPtzGetAbsolutePositionCompleted(object state)
        {
            if ((this.PtzGetAbsolutePositionCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzGetAbsolutePositionCompleted(this, new PtzGetAbsolutePositionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzGetAbsolutePositionAsync(CameraID camera)
        {
            this.PtzGetAbsolutePositionAsync(camera, null);
        }
        
        public void PtzGetAbsolutePositionAsync(CameraID camera, object userState)
        {
            if ((this.onBeginPtzGetAbsolutePositionDelegate == null))
            {
                this.onBeginPtzGetAbsolutePositionDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzGetAbsolutePosition);
            }
            if ((this.onEndPtzGetAbsolutePositionDelegate == null))
            {
                this.onEndPtzGetAbsolutePositionDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzGetAbsolutePosition);
            }
            if ((this.onPtzGetAbsolutePositionCompletedDelegate == null))
            {
                this.onPtzGetAbsolutePositionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzGetAbsolutePositionCompleted);
            }
            base.InvokeAsync(this.onBeginPtzGetAbsolutePositionDelegate, new object[] {
                        camera}, this.onEndPtzGetAbsolutePositionDelegate, this.onPtzGetAbsolutePositionCompletedDelegate, userState);
        }
        
        public void PtzSetAbsolutePosition(CameraID camera, PtzAbsolutePosition absPos)
        {
            base.Channel.PtzSetAbsolutePosition(camera, absPos);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzSetAbsolutePosition(CameraID camera, PtzAbsolutePosition absPos, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzSetAbsolutePosition(camera, absPos, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzSetAbsolutePosition(System.IAsyncResult result)
        {
            base.Channel.EndPtzSetAbsolutePosition(result);
        }
        
        private System.IAsyncResult OnBeginPtzSetAbsolutePosition(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            PtzAbsolutePosition absPos = ((PtzAbsolutePosition)(inValues[1]));
            return this.BeginPtzSetAbsolutePosition(camera, absPos, callback, asyncState);
        }
        
        private object[] OnEndPtzSetAbsolutePosition(System.IAsyncResult result)
        {
            this.EndPtzSetAbsolutePosition(result);
            return null;
        }
        
        private void OnPtzSetAbsolutePositionCompleted(object state)
        {
            if ((this.PtzSetAbsolutePositionCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzSetAbsolutePositionCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzSetAbsolutePositionAsync(CameraID camera, PtzAbsolutePosition absPos)
        {
            this.PtzSetAbsolutePositionAsync(camera, absPos, null);
        }
        
        public void PtzSetAbsolutePositionAsync(CameraID camera, PtzAbsolutePosition absPos, object userState)
        {
            if ((this.onBeginPtzSetAbsolutePositionDelegate == null))
            {
                this.onBeginPtzSetAbsolutePositionDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzSetAbsolutePosition);
            }
            if ((this.onEndPtzSetAbsolutePositionDelegate == null))
            {
                this.onEndPtzSetAbsolutePositionDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzSetAbsolutePosition);
            }
            if ((this.onPtzSetAbsolutePositionCompletedDelegate == null))
            {
                this.onPtzSetAbsolutePositionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzSetAbsolutePositionCompleted);
            }
            base.InvokeAsync(this.onBeginPtzSetAbsolutePositionDelegate, new object[] {
                        camera,
                        absPos}, this.onEndPtzSetAbsolutePositionDelegate, this.onPtzSetAbsolutePositionCompletedDelegate, userState);
        }
        
        public void PtzReboot(CameraID camera)
        {
            base.Channel.PtzReboot(camera);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzReboot(CameraID camera, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzReboot(camera, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzReboot(System.IAsyncResult result)
        {
            base.Channel.EndPtzReboot(result);
        }
        
        private System.IAsyncResult OnBeginPtzReboot(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            return this.BeginPtzReboot(camera, callback, asyncState);
        }
        
        private object[] OnEndPtzReboot(System.IAsyncResult result)
        {
            this.EndPtzReboot(result);
            return null;
        }
        
        private void OnPtzRebootCompleted(object state)
        {
            if ((this.PtzRebootCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzRebootCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzRebootAsync(CameraID camera)
        {
            this.PtzRebootAsync(camera, null);
        }
        
        public void PtzRebootAsync(CameraID camera, object userState)
        {
            if ((this.onBeginPtzRebootDelegate == null))
            {
                this.onBeginPtzRebootDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzReboot);
            }
            if ((this.onEndPtzRebootDelegate == null))
            {
                this.onEndPtzRebootDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzReboot);
            }
            if ((this.onPtzRebootCompletedDelegate == null))
            {
                this.onPtzRebootCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzRebootCompleted);
            }
            base.InvokeAsync(this.onBeginPtzRebootDelegate, new object[] {
                        camera}, this.onEndPtzRebootDelegate, this.onPtzRebootCompletedDelegate, userState);
        }
        
        public string[] LiveMediaQuery(CameraID camera, MediaStreamQuality quality, bool audio)
        {
            return base.Channel.LiveMediaQuery(camera, quality, audio);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginLiveMediaQuery(CameraID camera, MediaStreamQuality quality, bool audio, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginLiveMediaQuery(camera, quality, audio, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string[] EndLiveMediaQuery(System.IAsyncResult result)
        {
            return base.Channel.EndLiveMediaQuery(result);
        }
        
        private System.IAsyncResult OnBeginLiveMediaQuery(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            MediaStreamQuality quality = ((MediaStreamQuality)(inValues[1]));
            bool audio = ((bool)(inValues[2]));
            return this.BeginLiveMediaQuery(camera, quality, audio, callback, asyncState);
        }
        
        private object[] OnEndLiveMediaQuery(System.IAsyncResult result)
        {
            string[] retVal = this.EndLiveMediaQuery(result);
            return new object[] {
                    retVal};
        }
        
        private void OnLiveMediaQueryCompleted(object state)
        {
            if ((this.LiveMediaQueryCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.LiveMediaQueryCompleted(this, new LiveMediaQueryCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LiveMediaQueryAsync(CameraID camera, MediaStreamQuality quality, bool audio)
        {
            this.LiveMediaQueryAsync(camera, quality, audio, null);
        }
        
        public void LiveMediaQueryAsync(CameraID camera, MediaStreamQuality quality, bool audio, object userState)
        {
            if ((this.onBeginLiveMediaQueryDelegate == null))
            {
                this.onBeginLiveMediaQueryDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginLiveMediaQuery);
            }
            if ((this.onEndLiveMediaQueryDelegate == null))
            {
                this.onEndLiveMediaQueryDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndLiveMediaQuery);
            }
            if ((this.onLiveMediaQueryCompletedDelegate == null))
            {
                this.onLiveMediaQueryCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLiveMediaQueryCompleted);
            }
            base.InvokeAsync(this.onBeginLiveMediaQueryDelegate, new object[] {
                        camera,
                        quality,
                        audio}, this.onEndLiveMediaQueryDelegate, this.onLiveMediaQueryCompletedDelegate, userState);
        }
        
        public int SessionKeepAlive()
        {
            return base.Channel.SessionKeepAlive();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSessionKeepAlive(System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSessionKeepAlive(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public int EndSessionKeepAlive(System.IAsyncResult result)
        {
            return base.Channel.EndSessionKeepAlive(result);
        }
        
        private System.IAsyncResult OnBeginSessionKeepAlive(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginSessionKeepAlive(callback, asyncState);
        }
        
        private object[] OnEndSessionKeepAlive(System.IAsyncResult result)
        {
            int retVal = this.EndSessionKeepAlive(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSessionKeepAliveCompleted(object state)
        {
            if ((this.SessionKeepAliveCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.SessionKeepAliveCompleted(this, new SessionKeepAliveCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SessionKeepAliveAsync()
        {
            this.SessionKeepAliveAsync(null);
        }
        
        public void SessionKeepAliveAsync(object userState)
        {
            if ((this.onBeginSessionKeepAliveDelegate == null))
            {
                this.onBeginSessionKeepAliveDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginSessionKeepAlive);
            }
            if ((this.onEndSessionKeepAliveDelegate == null))
            {
                this.onEndSessionKeepAliveDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndSessionKeepAlive);
            }
            if ((this.onSessionKeepAliveCompletedDelegate == null))
            {
                this.onSessionKeepAliveCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSessionKeepAliveCompleted);
            }
            base.InvokeAsync(this.onBeginSessionKeepAliveDelegate, null, this.onEndSessionKeepAliveDelegate, this.onSessionKeepAliveCompletedDelegate, userState);
        }
        
        public int SessionGetTimeToLive()
        {
            return base.Channel.SessionGetTimeToLive();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSessionGetTimeToLive(System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSessionGetTimeToLive(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public int EndSessionGetTimeToLive(System.IAsyncResult result)
        {
            return base.Channel.EndSessionGetTimeToLive(result);
        }
        
        private System.IAsyncResult OnBeginSessionGetTimeToLive(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginSessionGetTimeToLive(callback, asyncState);
        }
        
        private object[] OnEndSessionGetTimeToLive(System.IAsyncResult result)
        {
            int retVal = this.EndSessionGetTimeToLive(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSessionGetTimeToLiveCompleted(object state)
        {
            if ((this.SessionGetTimeToLiveCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.SessionGetTimeToLiveCompleted(this, new SessionGetTimeToLiveCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SessionGetTimeToLiveAsync()
        {
            this.SessionGetTimeToLiveAsync(null);
        }
        
        public void SessionGetTimeToLiveAsync(object userState)
        {
            if ((this.onBeginSessionGetTimeToLiveDelegate == null))
            {
                this.onBeginSessionGetTimeToLiveDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginSessionGetTimeToLive);
            }
            if ((this.onEndSessionGetTimeToLiveDelegate == null))
            {
                this.onEndSessionGetTimeToLiveDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndSessionGetTimeToLive);
            }
            if ((this.onSessionGetTimeToLiveCompletedDelegate == null))
            {
                this.onSessionGetTimeToLiveCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSessionGetTimeToLiveCompleted);
            }
            base.InvokeAsync(this.onBeginSessionGetTimeToLiveDelegate, null, this.onEndSessionGetTimeToLiveDelegate, this.onSessionGetTimeToLiveCompletedDelegate, userState);
        }
        
        public ServerTimeZoneInfo GetTimeZoneInfo(int year, int yearBack)
        {
            return base.Channel.GetTimeZoneInfo(year, yearBack);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetTimeZoneInfo(int year, int yearBack, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginGetTimeZoneInfo(year, yearBack, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public ServerTimeZoneInfo EndGetTimeZoneInfo(System.IAsyncResult result)
        {
            return base.Channel.EndGetTimeZoneInfo(result);
        }
        
        private System.IAsyncResult OnBeginGetTimeZoneInfo(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            int year = ((int)(inValues[0]));
            int yearBack = ((int)(inValues[1]));
            return this.BeginGetTimeZoneInfo(year, yearBack, callback, asyncState);
        }
        
        private object[] OnEndGetTimeZoneInfo(System.IAsyncResult result)
        {
            ServerTimeZoneInfo retVal = this.EndGetTimeZoneInfo(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetTimeZoneInfoCompleted(object state)
        {
            if ((this.GetTimeZoneInfoCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetTimeZoneInfoCompleted(this, new GetTimeZoneInfoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetTimeZoneInfoAsync(int year, int yearBack)
        {
            this.GetTimeZoneInfoAsync(year, yearBack, null);
        }
        
        public void GetTimeZoneInfoAsync(int year, int yearBack, object userState)
        {
            if ((this.onBeginGetTimeZoneInfoDelegate == null))
            {
                this.onBeginGetTimeZoneInfoDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginGetTimeZoneInfo);
            }
            if ((this.onEndGetTimeZoneInfoDelegate == null))
            {
                this.onEndGetTimeZoneInfoDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndGetTimeZoneInfo);
            }
            if ((this.onGetTimeZoneInfoCompletedDelegate == null))
            {
                this.onGetTimeZoneInfoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetTimeZoneInfoCompleted);
            }
            base.InvokeAsync(this.onBeginGetTimeZoneInfoDelegate, new object[] {
                        year,
                        yearBack}, this.onEndGetTimeZoneInfoDelegate, this.onGetTimeZoneInfoCompletedDelegate, userState);
        }
        
        public void PtzControl(CameraID camera, System.Nullable<int> panSpeed, System.Nullable<int> tiltSpeed, System.Nullable<int> zoomSpeed)
        {
            base.Channel.PtzControl(camera, panSpeed, tiltSpeed, zoomSpeed);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzControl(CameraID camera, System.Nullable<int> panSpeed, System.Nullable<int> tiltSpeed, System.Nullable<int> zoomSpeed, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzControl(camera, panSpeed, tiltSpeed, zoomSpeed, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzControl(System.IAsyncResult result)
        {
            base.Channel.EndPtzControl(result);
        }
        
        private System.IAsyncResult OnBeginPtzControl(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            System.Nullable<int> panSpeed = ((System.Nullable<int>)(inValues[1]));
            System.Nullable<int> tiltSpeed = ((System.Nullable<int>)(inValues[2]));
            System.Nullable<int> zoomSpeed = ((System.Nullable<int>)(inValues[3]));
            return this.BeginPtzControl(camera, panSpeed, tiltSpeed, zoomSpeed, callback, asyncState);
        }
        
        private object[] OnEndPtzControl(System.IAsyncResult result)
        {
            this.EndPtzControl(result);
            return null;
        }
        
        private void OnPtzControlCompleted(object state)
        {
            if ((this.PtzControlCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzControlCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzControlAsync(CameraID camera, System.Nullable<int> panSpeed, System.Nullable<int> tiltSpeed, System.Nullable<int> zoomSpeed)
        {
            this.PtzControlAsync(camera, panSpeed, tiltSpeed, zoomSpeed, null);
        }
        
        public void PtzControlAsync(CameraID camera, System.Nullable<int> panSpeed, System.Nullable<int> tiltSpeed, System.Nullable<int> zoomSpeed, object userState)
        {
            if ((this.onBeginPtzControlDelegate == null))
            {
                this.onBeginPtzControlDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzControl);
            }
            if ((this.onEndPtzControlDelegate == null))
            {
                this.onEndPtzControlDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzControl);
            }
            if ((this.onPtzControlCompletedDelegate == null))
            {
                this.onPtzControlCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzControlCompleted);
            }
            base.InvokeAsync(this.onBeginPtzControlDelegate, new object[] {
                        camera,
                        panSpeed,
                        tiltSpeed,
                        zoomSpeed}, this.onEndPtzControlDelegate, this.onPtzControlCompletedDelegate, userState);
        }
        
        public void PtzGenericControl(CameraID camera, PtzOperation ptzOp, int speed)
        {
            base.Channel.PtzGenericControl(camera, ptzOp, speed);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzGenericControl(CameraID camera, PtzOperation ptzOp, int speed, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzGenericControl(camera, ptzOp, speed, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzGenericControl(System.IAsyncResult result)
        {
            base.Channel.EndPtzGenericControl(result);
        }
        
        private System.IAsyncResult OnBeginPtzGenericControl(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            PtzOperation ptzOp = ((PtzOperation)(inValues[1]));
            int speed = ((int)(inValues[2]));
            return this.BeginPtzGenericControl(camera, ptzOp, speed, callback, asyncState);
        }
        
        private object[] OnEndPtzGenericControl(System.IAsyncResult result)
        {
            this.EndPtzGenericControl(result);
            return null;
        }
        
        private void OnPtzGenericControlCompleted(object state)
        {
            if ((this.PtzGenericControlCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzGenericControlCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzGenericControlAsync(CameraID camera, PtzOperation ptzOp, int speed)
        {
            this.PtzGenericControlAsync(camera, ptzOp, speed, null);
        }
        
        public void PtzGenericControlAsync(CameraID camera, PtzOperation ptzOp, int speed, object userState)
        {
            if ((this.onBeginPtzGenericControlDelegate == null))
            {
                this.onBeginPtzGenericControlDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzGenericControl);
            }
            if ((this.onEndPtzGenericControlDelegate == null))
            {
                this.onEndPtzGenericControlDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzGenericControl);
            }
            if ((this.onPtzGenericControlCompletedDelegate == null))
            {
                this.onPtzGenericControlCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzGenericControlCompleted);
            }
            base.InvokeAsync(this.onBeginPtzGenericControlDelegate, new object[] {
                        camera,
                        ptzOp,
                        speed}, this.onEndPtzGenericControlDelegate, this.onPtzGenericControlCompletedDelegate, userState);
        }
        
        public void PtzAllStop(CameraID camera)
        {
            base.Channel.PtzAllStop(camera);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzAllStop(CameraID camera, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzAllStop(camera, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzAllStop(System.IAsyncResult result)
        {
            base.Channel.EndPtzAllStop(result);
        }
        
        private System.IAsyncResult OnBeginPtzAllStop(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            return this.BeginPtzAllStop(camera, callback, asyncState);
        }
        
        private object[] OnEndPtzAllStop(System.IAsyncResult result)
        {
            this.EndPtzAllStop(result);
            return null;
        }
        
        private void OnPtzAllStopCompleted(object state)
        {
            if ((this.PtzAllStopCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzAllStopCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzAllStopAsync(CameraID camera)
        {
            this.PtzAllStopAsync(camera, null);
        }
        
        public void PtzAllStopAsync(CameraID camera, object userState)
        {
            if ((this.onBeginPtzAllStopDelegate == null))
            {
                this.onBeginPtzAllStopDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzAllStop);
            }
            if ((this.onEndPtzAllStopDelegate == null))
            {
                this.onEndPtzAllStopDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzAllStop);
            }
            if ((this.onPtzAllStopCompletedDelegate == null))
            {
                this.onPtzAllStopCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzAllStopCompleted);
            }
            base.InvokeAsync(this.onBeginPtzAllStopDelegate, new object[] {
                        camera}, this.onEndPtzAllStopDelegate, this.onPtzAllStopCompletedDelegate, userState);
        }
        
        public void PtzLock(CameraID camera)
        {
            base.Channel.PtzLock(camera);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzLock(CameraID camera, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzLock(camera, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzLock(System.IAsyncResult result)
        {
            base.Channel.EndPtzLock(result);
        }
        
        private System.IAsyncResult OnBeginPtzLock(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            return this.BeginPtzLock(camera, callback, asyncState);
        }
        
        private object[] OnEndPtzLock(System.IAsyncResult result)
        {
            this.EndPtzLock(result);
            return null;
        }
        
        private void OnPtzLockCompleted(object state)
        {
            if ((this.PtzLockCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzLockCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzLockAsync(CameraID camera)
        {
            this.PtzLockAsync(camera, null);
        }
        
        public void PtzLockAsync(CameraID camera, object userState)
        {
            if ((this.onBeginPtzLockDelegate == null))
            {
                this.onBeginPtzLockDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzLock);
            }
            if ((this.onEndPtzLockDelegate == null))
            {
                this.onEndPtzLockDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzLock);
            }
            if ((this.onPtzLockCompletedDelegate == null))
            {
                this.onPtzLockCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzLockCompleted);
            }
            base.InvokeAsync(this.onBeginPtzLockDelegate, new object[] {
                        camera}, this.onEndPtzLockDelegate, this.onPtzLockCompletedDelegate, userState);
        }
        
        public void PtzUnlock(CameraID camera)
        {
            base.Channel.PtzUnlock(camera);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzUnlock(CameraID camera, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzUnlock(camera, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzUnlock(System.IAsyncResult result)
        {
            base.Channel.EndPtzUnlock(result);
        }
        
        private System.IAsyncResult OnBeginPtzUnlock(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            return this.BeginPtzUnlock(camera, callback, asyncState);
        }
        
        private object[] OnEndPtzUnlock(System.IAsyncResult result)
        {
            this.EndPtzUnlock(result);
            return null;
        }
        
        private void OnPtzUnlockCompleted(object state)
        {
            if ((this.PtzUnlockCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzUnlockCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzUnlockAsync(CameraID camera)
        {
            this.PtzUnlockAsync(camera, null);
        }
        
        public void PtzUnlockAsync(CameraID camera, object userState)
        {
            if ((this.onBeginPtzUnlockDelegate == null))
            {
                this.onBeginPtzUnlockDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzUnlock);
            }
            if ((this.onEndPtzUnlockDelegate == null))
            {
                this.onEndPtzUnlockDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzUnlock);
            }
            if ((this.onPtzUnlockCompletedDelegate == null))
            {
                this.onPtzUnlockCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzUnlockCompleted);
            }
            base.InvokeAsync(this.onBeginPtzUnlockDelegate, new object[] {
                        camera}, this.onEndPtzUnlockDelegate, this.onPtzUnlockCompletedDelegate, userState);
        }
        
        public bool PtzIsLocked(CameraID camera)
        {
            return base.Channel.PtzIsLocked(camera);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzIsLocked(CameraID camera, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzIsLocked(camera, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndPtzIsLocked(System.IAsyncResult result)
        {
            return base.Channel.EndPtzIsLocked(result);
        }
        
        private System.IAsyncResult OnBeginPtzIsLocked(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            return this.BeginPtzIsLocked(camera, callback, asyncState);
        }
        
        private object[] OnEndPtzIsLocked(System.IAsyncResult result)
        {
            bool retVal = this.EndPtzIsLocked(result);
            return new object[] {
                    retVal};
        }
        
        private void OnPtzIsLockedCompleted(object state)
        {
            if ((this.PtzIsLockedCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzIsLockedCompleted(this, new PtzIsLockedCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzIsLockedAsync(CameraID camera)
        {
            this.PtzIsLockedAsync(camera, null);
        }
        
        public void PtzIsLockedAsync(CameraID camera, object userState)
        {
            if ((this.onBeginPtzIsLockedDelegate == null))
            {
                this.onBeginPtzIsLockedDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzIsLocked);
            }
            if ((this.onEndPtzIsLockedDelegate == null))
            {
                this.onEndPtzIsLockedDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzIsLocked);
            }
            if ((this.onPtzIsLockedCompletedDelegate == null))
            {
                this.onPtzIsLockedCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzIsLockedCompleted);
            }
            base.InvokeAsync(this.onBeginPtzIsLockedDelegate, new object[] {
                        camera}, this.onEndPtzIsLockedDelegate, this.onPtzIsLockedCompletedDelegate, userState);
        }
        
        public void PtzFocus(CameraID camera, int nFocusSpeed)
        {
            base.Channel.PtzFocus(camera, nFocusSpeed);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzFocus(CameraID camera, int nFocusSpeed, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzFocus(camera, nFocusSpeed, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzFocus(System.IAsyncResult result)
        {
            base.Channel.EndPtzFocus(result);
        }
        
        private System.IAsyncResult OnBeginPtzFocus(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            int nFocusSpeed = ((int)(inValues[1]));
            return this.BeginPtzFocus(camera, nFocusSpeed, callback, asyncState);
        }
        
        private object[] OnEndPtzFocus(System.IAsyncResult result)
        {
            this.EndPtzFocus(result);
            return null;
        }
        
        private void OnPtzFocusCompleted(object state)
        {
            if ((this.PtzFocusCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzFocusCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzFocusAsync(CameraID camera, int nFocusSpeed)
        {
            this.PtzFocusAsync(camera, nFocusSpeed, null);
        }
        
        public void PtzFocusAsync(CameraID camera, int nFocusSpeed, object userState)
        {
            if ((this.onBeginPtzFocusDelegate == null))
            {
                this.onBeginPtzFocusDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzFocus);
            }
            if ((this.onEndPtzFocusDelegate == null))
            {
                this.onEndPtzFocusDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzFocus);
            }
            if ((this.onPtzFocusCompletedDelegate == null))
            {
                this.onPtzFocusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzFocusCompleted);
            }
            base.InvokeAsync(this.onBeginPtzFocusDelegate, new object[] {
                        camera,
                        nFocusSpeed}, this.onEndPtzFocusDelegate, this.onPtzFocusCompletedDelegate, userState);
        }
        
        public void PtzIris(CameraID camera, int nIrisSpeed)
        {
            base.Channel.PtzIris(camera, nIrisSpeed);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzIris(CameraID camera, int nIrisSpeed, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzIris(camera, nIrisSpeed, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzIris(System.IAsyncResult result)
        {
            base.Channel.EndPtzIris(result);
        }
        
        private System.IAsyncResult OnBeginPtzIris(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            int nIrisSpeed = ((int)(inValues[1]));
            return this.BeginPtzIris(camera, nIrisSpeed, callback, asyncState);
        }
        
        private object[] OnEndPtzIris(System.IAsyncResult result)
        {
            this.EndPtzIris(result);
            return null;
        }
        
        private void OnPtzIrisCompleted(object state)
        {
            if ((this.PtzIrisCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzIrisCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzIrisAsync(CameraID camera, int nIrisSpeed)
        {
            this.PtzIrisAsync(camera, nIrisSpeed, null);
        }
        
        public void PtzIrisAsync(CameraID camera, int nIrisSpeed, object userState)
        {
            if ((this.onBeginPtzIrisDelegate == null))
            {
                this.onBeginPtzIrisDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzIris);
            }
            if ((this.onEndPtzIrisDelegate == null))
            {
                this.onEndPtzIrisDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzIris);
            }
            if ((this.onPtzIrisCompletedDelegate == null))
            {
                this.onPtzIrisCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzIrisCompleted);
            }
            base.InvokeAsync(this.onBeginPtzIrisDelegate, new object[] {
                        camera,
                        nIrisSpeed}, this.onEndPtzIrisDelegate, this.onPtzIrisCompletedDelegate, userState);
        }
        
        public void PtzSetFeatureMode(CameraID camera, PtzFeature feature, PtzFeatureModes mode)
        {
            base.Channel.PtzSetFeatureMode(camera, feature, mode);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzSetFeatureMode(CameraID camera, PtzFeature feature, PtzFeatureModes mode, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzSetFeatureMode(camera, feature, mode, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzSetFeatureMode(System.IAsyncResult result)
        {
            base.Channel.EndPtzSetFeatureMode(result);
        }
        
        private System.IAsyncResult OnBeginPtzSetFeatureMode(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            PtzFeature feature = ((PtzFeature)(inValues[1]));
            PtzFeatureModes mode = ((PtzFeatureModes)(inValues[2]));
            return this.BeginPtzSetFeatureMode(camera, feature, mode, callback, asyncState);
        }
        
        private object[] OnEndPtzSetFeatureMode(System.IAsyncResult result)
        {
            this.EndPtzSetFeatureMode(result);
            return null;
        }
        
        private void OnPtzSetFeatureModeCompleted(object state)
        {
            if ((this.PtzSetFeatureModeCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzSetFeatureModeCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzSetFeatureModeAsync(CameraID camera, PtzFeature feature, PtzFeatureModes mode)
        {
            this.PtzSetFeatureModeAsync(camera, feature, mode, null);
        }
        
        public void PtzSetFeatureModeAsync(CameraID camera, PtzFeature feature, PtzFeatureModes mode, object userState)
        {
            if ((this.onBeginPtzSetFeatureModeDelegate == null))
            {
                this.onBeginPtzSetFeatureModeDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzSetFeatureMode);
            }
            if ((this.onEndPtzSetFeatureModeDelegate == null))
            {
                this.onEndPtzSetFeatureModeDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzSetFeatureMode);
            }
            if ((this.onPtzSetFeatureModeCompletedDelegate == null))
            {
                this.onPtzSetFeatureModeCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzSetFeatureModeCompleted);
            }
            base.InvokeAsync(this.onBeginPtzSetFeatureModeDelegate, new object[] {
                        camera,
                        feature,
                        mode}, this.onEndPtzSetFeatureModeDelegate, this.onPtzSetFeatureModeCompletedDelegate, userState);
        }
        
        public void PtzMenu(CameraID camera, PtzMenuCommand cmd)
        {
            base.Channel.PtzMenu(camera, cmd);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzMenu(CameraID camera, PtzMenuCommand cmd, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzMenu(camera, cmd, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzMenu(System.IAsyncResult result)
        {
            base.Channel.EndPtzMenu(result);
        }
        
        private System.IAsyncResult OnBeginPtzMenu(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            PtzMenuCommand cmd = ((PtzMenuCommand)(inValues[1]));
            return this.BeginPtzMenu(camera, cmd, callback, asyncState);
        }
        
        private object[] OnEndPtzMenu(System.IAsyncResult result)
        {
            this.EndPtzMenu(result);
            return null;
        }
        
        private void OnPtzMenuCompleted(object state)
        {
            if ((this.PtzMenuCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzMenuCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzMenuAsync(CameraID camera, PtzMenuCommand cmd)
        {
            this.PtzMenuAsync(camera, cmd, null);
        }
        
        public void PtzMenuAsync(CameraID camera, PtzMenuCommand cmd, object userState)
        {
            if ((this.onBeginPtzMenuDelegate == null))
            {
                this.onBeginPtzMenuDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzMenu);
            }
            if ((this.onEndPtzMenuDelegate == null))
            {
                this.onEndPtzMenuDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzMenu);
            }
            if ((this.onPtzMenuCompletedDelegate == null))
            {
                this.onPtzMenuCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzMenuCompleted);
            }
            base.InvokeAsync(this.onBeginPtzMenuDelegate, new object[] {
                        camera,
                        cmd}, this.onEndPtzMenuDelegate, this.onPtzMenuCompletedDelegate, userState);
        }
        
        public PtzCapabilities PtzGetCapabilities(CameraID camera)
        {
            return base.Channel.PtzGetCapabilities(camera);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzGetCapabilities(CameraID camera, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzGetCapabilities(camera, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public PtzCapabilities EndPtzGetCapabilities(System.IAsyncResult result)
        {
            return base.Channel.EndPtzGetCapabilities(result);
        }
        
        private System.IAsyncResult OnBeginPtzGetCapabilities(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            return this.BeginPtzGetCapabilities(camera, callback, asyncState);
        }
        
        private object[] OnEndPtzGetCapabilities(System.IAsyncResult result)
        {
            PtzCapabilities retVal = this.EndPtzGetCapabilities(result);
            return new object[] {
                    retVal};
        }
        
        private void OnPtzGetCapabilitiesCompleted(object state)
        {
            if ((this.PtzGetCapabilitiesCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzGetCapabilitiesCompleted(this, new PtzGetCapabilitiesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzGetCapabilitiesAsync(CameraID camera)
        {
            this.PtzGetCapabilitiesAsync(camera, null);
        }
        
        public void PtzGetCapabilitiesAsync(CameraID camera, object userState)
        {
            if ((this.onBeginPtzGetCapabilitiesDelegate == null))
            {
                this.onBeginPtzGetCapabilitiesDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzGetCapabilities);
            }
            if ((this.onEndPtzGetCapabilitiesDelegate == null))
            {
                this.onEndPtzGetCapabilitiesDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzGetCapabilities);
            }
            if ((this.onPtzGetCapabilitiesCompletedDelegate == null))
            {
                this.onPtzGetCapabilitiesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzGetCapabilitiesCompleted);
            }
            base.InvokeAsync(this.onBeginPtzGetCapabilitiesDelegate, new object[] {
                        camera}, this.onEndPtzGetCapabilitiesDelegate, this.onPtzGetCapabilitiesCompletedDelegate, userState);
        }
        
        public bool IsPtzCapabilitySupported(PtzCapabilities AllCapsSupported, PtzCapabilities OneCap)
        {
            return base.Channel.IsPtzCapabilitySupported(AllCapsSupported, OneCap);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginIsPtzCapabilitySupported(PtzCapabilities AllCapsSupported, PtzCapabilities OneCap, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginIsPtzCapabilitySupported(AllCapsSupported, OneCap, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndIsPtzCapabilitySupported(System.IAsyncResult result)
        {
            return base.Channel.EndIsPtzCapabilitySupported(result);
        }
        
        private System.IAsyncResult OnBeginIsPtzCapabilitySupported(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            PtzCapabilities AllCapsSupported = ((PtzCapabilities)(inValues[0]));
            PtzCapabilities OneCap = ((PtzCapabilities)(inValues[1]));
            return this.BeginIsPtzCapabilitySupported(AllCapsSupported, OneCap, callback, asyncState);
        }
        
        private object[] OnEndIsPtzCapabilitySupported(System.IAsyncResult result)
        {
            bool retVal = this.EndIsPtzCapabilitySupported(result);
            return new object[] {
                    retVal};
        }
        
        private void OnIsPtzCapabilitySupportedCompleted(object state)
        {
            if ((this.IsPtzCapabilitySupportedCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.IsPtzCapabilitySupportedCompleted(this, new IsPtzCapabilitySupportedCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void IsPtzCapabilitySupportedAsync(PtzCapabilities AllCapsSupported, PtzCapabilities OneCap)
        {
            this.IsPtzCapabilitySupportedAsync(AllCapsSupported, OneCap, null);
        }
        
        public void IsPtzCapabilitySupportedAsync(PtzCapabilities AllCapsSupported, PtzCapabilities OneCap, object userState)
        {
            if ((this.onBeginIsPtzCapabilitySupportedDelegate == null))
            {
                this.onBeginIsPtzCapabilitySupportedDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginIsPtzCapabilitySupported);
            }
            if ((this.onEndIsPtzCapabilitySupportedDelegate == null))
            {
                this.onEndIsPtzCapabilitySupportedDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndIsPtzCapabilitySupported);
            }
            if ((this.onIsPtzCapabilitySupportedCompletedDelegate == null))
            {
                this.onIsPtzCapabilitySupportedCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnIsPtzCapabilitySupportedCompleted);
            }
            base.InvokeAsync(this.onBeginIsPtzCapabilitySupportedDelegate, new object[] {
                        AllCapsSupported,
                        OneCap}, this.onEndIsPtzCapabilitySupportedDelegate, this.onIsPtzCapabilitySupportedCompletedDelegate, userState);
        }
        
        public PtzPresetInfo[] PtzGetPresetInfo(CameraID camera, PtzPresetInfo filter)
        {
            return base.Channel.PtzGetPresetInfo(camera, filter);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzGetPresetInfo(CameraID camera, PtzPresetInfo filter, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzGetPresetInfo(camera, filter, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public PtzPresetInfo[] EndPtzGetPresetInfo(System.IAsyncResult result)
        {
            return base.Channel.EndPtzGetPresetInfo(result);
        }
        
        private System.IAsyncResult OnBeginPtzGetPresetInfo(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            PtzPresetInfo filter = ((PtzPresetInfo)(inValues[1]));
            return this.BeginPtzGetPresetInfo(camera, filter, callback, asyncState);
        }
        
        private object[] OnEndPtzGetPresetInfo(System.IAsyncResult result)
        {
            PtzPresetInfo[] retVal = this.EndPtzGetPresetInfo(result);
            return new object[] {
                    retVal};
        }
        
        private void OnPtzGetPresetInfoCompleted(object state)
        {
            if ((this.PtzGetPresetInfoCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzGetPresetInfoCompleted(this, new PtzGetPresetInfoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzGetPresetInfoAsync(CameraID camera, PtzPresetInfo filter)
        {
            this.PtzGetPresetInfoAsync(camera, filter, null);
        }
        
        public void PtzGetPresetInfoAsync(CameraID camera, PtzPresetInfo filter, object userState)
        {
            if ((this.onBeginPtzGetPresetInfoDelegate == null))
            {
                this.onBeginPtzGetPresetInfoDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzGetPresetInfo);
            }
            if ((this.onEndPtzGetPresetInfoDelegate == null))
            {
                this.onEndPtzGetPresetInfoDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzGetPresetInfo);
            }
            if ((this.onPtzGetPresetInfoCompletedDelegate == null))
            {
                this.onPtzGetPresetInfoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzGetPresetInfoCompleted);
            }
            base.InvokeAsync(this.onBeginPtzGetPresetInfoDelegate, new object[] {
                        camera,
                        filter}, this.onEndPtzGetPresetInfoDelegate, this.onPtzGetPresetInfoCompletedDelegate, userState);
        }
        
        public PtzPresetInfo PtzCreateAndSavePresetInfo(CameraID camera, string strName, int nNumber)
        {
            return base.Channel.PtzCreateAndSavePresetInfo(camera, strName, nNumber);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzCreateAndSavePresetInfo(CameraID camera, string strName, int nNumber, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzCreateAndSavePresetInfo(camera, strName, nNumber, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public PtzPresetInfo EndPtzCreateAndSavePresetInfo(System.IAsyncResult result)
        {
            return base.Channel.EndPtzCreateAndSavePresetInfo(result);
        }
        
        private System.IAsyncResult OnBeginPtzCreateAndSavePresetInfo(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            string strName = ((string)(inValues[1]));
            int nNumber = ((int)(inValues[2]));
            return this.BeginPtzCreateAndSavePresetInfo(camera, strName, nNumber, callback, asyncState);
        }
        
        private object[] OnEndPtzCreateAndSavePresetInfo(System.IAsyncResult result)
        {
            PtzPresetInfo retVal = this.EndPtzCreateAndSavePresetInfo(result);
            return new object[] {
                    retVal};
        }
        
        private void OnPtzCreateAndSavePresetInfoCompleted(object state)
        {
            if ((this.PtzCreateAndSavePresetInfoCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzCreateAndSavePresetInfoCompleted(this, new PtzCreateAndSavePresetInfoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzCreateAndSavePresetInfoAsync(CameraID camera, string strName, int nNumber)
        {
            this.PtzCreateAndSavePresetInfoAsync(camera, strName, nNumber, null);
        }
        
        public void PtzCreateAndSavePresetInfoAsync(CameraID camera, string strName, int nNumber, object userState)
        {
            if ((this.onBeginPtzCreateAndSavePresetInfoDelegate == null))
            {
                this.onBeginPtzCreateAndSavePresetInfoDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzCreateAndSavePresetInfo);
            }
            if ((this.onEndPtzCreateAndSavePresetInfoDelegate == null))
            {
                this.onEndPtzCreateAndSavePresetInfoDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzCreateAndSavePresetInfo);
            }
            if ((this.onPtzCreateAndSavePresetInfoCompletedDelegate == null))
            {
                this.onPtzCreateAndSavePresetInfoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzCreateAndSavePresetInfoCompleted);
            }
            base.InvokeAsync(this.onBeginPtzCreateAndSavePresetInfoDelegate, new object[] {
                        camera,
                        strName,
                        nNumber}, this.onEndPtzCreateAndSavePresetInfoDelegate, this.onPtzCreateAndSavePresetInfoCompletedDelegate, userState);
        }
        
        public void PtzUpdatePresetInfo(CameraID camera, PtzPresetInfo update)
        {
            base.Channel.PtzUpdatePresetInfo(camera, update);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzUpdatePresetInfo(CameraID camera, PtzPresetInfo update, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzUpdatePresetInfo(camera, update, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzUpdatePresetInfo(System.IAsyncResult result)
        {
            base.Channel.EndPtzUpdatePresetInfo(result);
        }
        
        private System.IAsyncResult OnBeginPtzUpdatePresetInfo(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            PtzPresetInfo update = ((PtzPresetInfo)(inValues[1]));
            return this.BeginPtzUpdatePresetInfo(camera, update, callback, asyncState);
        }
        
        private object[] OnEndPtzUpdatePresetInfo(System.IAsyncResult result)
        {
            this.EndPtzUpdatePresetInfo(result);
            return null;
        }
        
        private void OnPtzUpdatePresetInfoCompleted(object state)
        {
            if ((this.PtzUpdatePresetInfoCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzUpdatePresetInfoCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzUpdatePresetInfoAsync(CameraID camera, PtzPresetInfo update)
        {
            this.PtzUpdatePresetInfoAsync(camera, update, null);
        }
        
        public void PtzUpdatePresetInfoAsync(CameraID camera, PtzPresetInfo update, object userState)
        {
            if ((this.onBeginPtzUpdatePresetInfoDelegate == null))
            {
                this.onBeginPtzUpdatePresetInfoDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzUpdatePresetInfo);
            }
            if ((this.onEndPtzUpdatePresetInfoDelegate == null))
            {
                this.onEndPtzUpdatePresetInfoDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzUpdatePresetInfo);
            }
            if ((this.onPtzUpdatePresetInfoCompletedDelegate == null))
            {
                this.onPtzUpdatePresetInfoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzUpdatePresetInfoCompleted);
            }
            base.InvokeAsync(this.onBeginPtzUpdatePresetInfoDelegate, new object[] {
                        camera,
                        update}, this.onEndPtzUpdatePresetInfoDelegate, this.onPtzUpdatePresetInfoCompletedDelegate, userState);
        }
        
        public void PtzDeletePreset(CameraID camera, PtzPresetInfo del)
        {
            base.Channel.PtzDeletePreset(camera, del);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzDeletePreset(CameraID camera, PtzPresetInfo del, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzDeletePreset(camera, del, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzDeletePreset(System.IAsyncResult result)
        {
            base.Channel.EndPtzDeletePreset(result);
        }
        
        private System.IAsyncResult OnBeginPtzDeletePreset(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            PtzPresetInfo del = ((PtzPresetInfo)(inValues[1]));
            return this.BeginPtzDeletePreset(camera, del, callback, asyncState);
        }
        
        private object[] OnEndPtzDeletePreset(System.IAsyncResult result)
        {
            this.EndPtzDeletePreset(result);
            return null;
        }
        
        private void OnPtzDeletePresetCompleted(object state)
        {
            if ((this.PtzDeletePresetCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzDeletePresetCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzDeletePresetAsync(CameraID camera, PtzPresetInfo del)
        {
            this.PtzDeletePresetAsync(camera, del, null);
        }
        
        public void PtzDeletePresetAsync(CameraID camera, PtzPresetInfo del, object userState)
        {
            if ((this.onBeginPtzDeletePresetDelegate == null))
            {
                this.onBeginPtzDeletePresetDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzDeletePreset);
            }
            if ((this.onEndPtzDeletePresetDelegate == null))
            {
                this.onEndPtzDeletePresetDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzDeletePreset);
            }
            if ((this.onPtzDeletePresetCompletedDelegate == null))
            {
                this.onPtzDeletePresetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzDeletePresetCompleted);
            }
            base.InvokeAsync(this.onBeginPtzDeletePresetDelegate, new object[] {
                        camera,
                        del}, this.onEndPtzDeletePresetDelegate, this.onPtzDeletePresetCompletedDelegate, userState);
        }
        
        public int PtzGetNumberOfSupportedPreset(CameraID camera)
        {
            return base.Channel.PtzGetNumberOfSupportedPreset(camera);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzGetNumberOfSupportedPreset(CameraID camera, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzGetNumberOfSupportedPreset(camera, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public int EndPtzGetNumberOfSupportedPreset(System.IAsyncResult result)
        {
            return base.Channel.EndPtzGetNumberOfSupportedPreset(result);
        }
        
        private System.IAsyncResult OnBeginPtzGetNumberOfSupportedPreset(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            return this.BeginPtzGetNumberOfSupportedPreset(camera, callback, asyncState);
        }
        
        private object[] OnEndPtzGetNumberOfSupportedPreset(System.IAsyncResult result)
        {
            int retVal = this.EndPtzGetNumberOfSupportedPreset(result);
            return new object[] {
                    retVal};
        }
        
        private void OnPtzGetNumberOfSupportedPresetCompleted(object state)
        {
            if ((this.PtzGetNumberOfSupportedPresetCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzGetNumberOfSupportedPresetCompleted(this, new PtzGetNumberOfSupportedPresetCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzGetNumberOfSupportedPresetAsync(CameraID camera)
        {
            this.PtzGetNumberOfSupportedPresetAsync(camera, null);
        }
        
        public void PtzGetNumberOfSupportedPresetAsync(CameraID camera, object userState)
        {
            if ((this.onBeginPtzGetNumberOfSupportedPresetDelegate == null))
            {
                this.onBeginPtzGetNumberOfSupportedPresetDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzGetNumberOfSupportedPreset);
            }
            if ((this.onEndPtzGetNumberOfSupportedPresetDelegate == null))
            {
                this.onEndPtzGetNumberOfSupportedPresetDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzGetNumberOfSupportedPreset);
            }
            if ((this.onPtzGetNumberOfSupportedPresetCompletedDelegate == null))
            {
                this.onPtzGetNumberOfSupportedPresetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzGetNumberOfSupportedPresetCompleted);
            }
            base.InvokeAsync(this.onBeginPtzGetNumberOfSupportedPresetDelegate, new object[] {
                        camera}, this.onEndPtzGetNumberOfSupportedPresetDelegate, this.onPtzGetNumberOfSupportedPresetCompletedDelegate, userState);
        }
        
        public void PtzGotoPreset(CameraID camera, PtzPresetInfo preset)
        {
            base.Channel.PtzGotoPreset(camera, preset);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzGotoPreset(CameraID camera, PtzPresetInfo preset, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzGotoPreset(camera, preset, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzGotoPreset(System.IAsyncResult result)
        {
            base.Channel.EndPtzGotoPreset(result);
        }
        
        private System.IAsyncResult OnBeginPtzGotoPreset(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            PtzPresetInfo preset = ((PtzPresetInfo)(inValues[1]));
            return this.BeginPtzGotoPreset(camera, preset, callback, asyncState);
        }
        
        private object[] OnEndPtzGotoPreset(System.IAsyncResult result)
        {
            this.EndPtzGotoPreset(result);
            return null;
        }
        
        private void OnPtzGotoPresetCompleted(object state)
        {
            if ((this.PtzGotoPresetCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzGotoPresetCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzGotoPresetAsync(CameraID camera, PtzPresetInfo preset)
        {
            this.PtzGotoPresetAsync(camera, preset, null);
        }
        
        public void PtzGotoPresetAsync(CameraID camera, PtzPresetInfo preset, object userState)
        {
            if ((this.onBeginPtzGotoPresetDelegate == null))
            {
                this.onBeginPtzGotoPresetDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzGotoPreset);
            }
            if ((this.onEndPtzGotoPresetDelegate == null))
            {
                this.onEndPtzGotoPresetDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzGotoPreset);
            }
            if ((this.onPtzGotoPresetCompletedDelegate == null))
            {
                this.onPtzGotoPresetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzGotoPresetCompleted);
            }
            base.InvokeAsync(this.onBeginPtzGotoPresetDelegate, new object[] {
                        camera,
                        preset}, this.onEndPtzGotoPresetDelegate, this.onPtzGotoPresetCompletedDelegate, userState);
        }
        
        public PtzPatternInfo[] PtzGetPatternInfo(CameraID camera, PtzPatternInfo filter)
        {
            return base.Channel.PtzGetPatternInfo(camera, filter);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzGetPatternInfo(CameraID camera, PtzPatternInfo filter, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzGetPatternInfo(camera, filter, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public PtzPatternInfo[] EndPtzGetPatternInfo(System.IAsyncResult result)
        {
            return base.Channel.EndPtzGetPatternInfo(result);
        }
        
        private System.IAsyncResult OnBeginPtzGetPatternInfo(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            PtzPatternInfo filter = ((PtzPatternInfo)(inValues[1]));
            return this.BeginPtzGetPatternInfo(camera, filter, callback, asyncState);
        }
        
        private object[] OnEndPtzGetPatternInfo(System.IAsyncResult result)
        {
            PtzPatternInfo[] retVal = this.EndPtzGetPatternInfo(result);
            return new object[] {
                    retVal};
        }
        
        private void OnPtzGetPatternInfoCompleted(object state)
        {
            if ((this.PtzGetPatternInfoCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzGetPatternInfoCompleted(this, new PtzGetPatternInfoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzGetPatternInfoAsync(CameraID camera, PtzPatternInfo filter)
        {
            this.PtzGetPatternInfoAsync(camera, filter, null);
        }
        
        public void PtzGetPatternInfoAsync(CameraID camera, PtzPatternInfo filter, object userState)
        {
            if ((this.onBeginPtzGetPatternInfoDelegate == null))
            {
                this.onBeginPtzGetPatternInfoDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzGetPatternInfo);
            }
            if ((this.onEndPtzGetPatternInfoDelegate == null))
            {
                this.onEndPtzGetPatternInfoDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzGetPatternInfo);
            }
            if ((this.onPtzGetPatternInfoCompletedDelegate == null))
            {
                this.onPtzGetPatternInfoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzGetPatternInfoCompleted);
            }
            base.InvokeAsync(this.onBeginPtzGetPatternInfoDelegate, new object[] {
                        camera,
                        filter}, this.onEndPtzGetPatternInfoDelegate, this.onPtzGetPatternInfoCompletedDelegate, userState);
        }
        
        public PtzPatternInfo PtzCreateAndSavePatternInfo(CameraID camera, string strName, int nNumber)
        {
            return base.Channel.PtzCreateAndSavePatternInfo(camera, strName, nNumber);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzCreateAndSavePatternInfo(CameraID camera, string strName, int nNumber, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzCreateAndSavePatternInfo(camera, strName, nNumber, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public PtzPatternInfo EndPtzCreateAndSavePatternInfo(System.IAsyncResult result)
        {
            return base.Channel.EndPtzCreateAndSavePatternInfo(result);
        }
        
        private System.IAsyncResult OnBeginPtzCreateAndSavePatternInfo(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            string strName = ((string)(inValues[1]));
            int nNumber = ((int)(inValues[2]));
            return this.BeginPtzCreateAndSavePatternInfo(camera, strName, nNumber, callback, asyncState);
        }
        
        private object[] OnEndPtzCreateAndSavePatternInfo(System.IAsyncResult result)
        {
            PtzPatternInfo retVal = this.EndPtzCreateAndSavePatternInfo(result);
            return new object[] {
                    retVal};
        }
        
        private void OnPtzCreateAndSavePatternInfoCompleted(object state)
        {
            if ((this.PtzCreateAndSavePatternInfoCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzCreateAndSavePatternInfoCompleted(this, new PtzCreateAndSavePatternInfoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzCreateAndSavePatternInfoAsync(CameraID camera, string strName, int nNumber)
        {
            this.PtzCreateAndSavePatternInfoAsync(camera, strName, nNumber, null);
        }
        
        public void PtzCreateAndSavePatternInfoAsync(CameraID camera, string strName, int nNumber, object userState)
        {
            if ((this.onBeginPtzCreateAndSavePatternInfoDelegate == null))
            {
                this.onBeginPtzCreateAndSavePatternInfoDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzCreateAndSavePatternInfo);
            }
            if ((this.onEndPtzCreateAndSavePatternInfoDelegate == null))
            {
                this.onEndPtzCreateAndSavePatternInfoDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzCreateAndSavePatternInfo);
            }
            if ((this.onPtzCreateAndSavePatternInfoCompletedDelegate == null))
            {
                this.onPtzCreateAndSavePatternInfoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzCreateAndSavePatternInfoCompleted);
            }
            base.InvokeAsync(this.onBeginPtzCreateAndSavePatternInfoDelegate, new object[] {
                        camera,
                        strName,
                        nNumber}, this.onEndPtzCreateAndSavePatternInfoDelegate, this.onPtzCreateAndSavePatternInfoCompletedDelegate, userState);
        }
        
        public void PtzUpdatePatternInfo(CameraID camera, PtzPatternInfo update)
        {
            base.Channel.PtzUpdatePatternInfo(camera, update);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzUpdatePatternInfo(CameraID camera, PtzPatternInfo update, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzUpdatePatternInfo(camera, update, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzUpdatePatternInfo(System.IAsyncResult result)
        {
            base.Channel.EndPtzUpdatePatternInfo(result);
        }
        
        private System.IAsyncResult OnBeginPtzUpdatePatternInfo(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            PtzPatternInfo update = ((PtzPatternInfo)(inValues[1]));
            return this.BeginPtzUpdatePatternInfo(camera, update, callback, asyncState);
        }
        
        private object[] OnEndPtzUpdatePatternInfo(System.IAsyncResult result)
        {
            this.EndPtzUpdatePatternInfo(result);
            return null;
        }
        
        private void OnPtzUpdatePatternInfoCompleted(object state)
        {
            if ((this.PtzUpdatePatternInfoCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzUpdatePatternInfoCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzUpdatePatternInfoAsync(CameraID camera, PtzPatternInfo update)
        {
            this.PtzUpdatePatternInfoAsync(camera, update, null);
        }
        
        public void PtzUpdatePatternInfoAsync(CameraID camera, PtzPatternInfo update, object userState)
        {
            if ((this.onBeginPtzUpdatePatternInfoDelegate == null))
            {
                this.onBeginPtzUpdatePatternInfoDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzUpdatePatternInfo);
            }
            if ((this.onEndPtzUpdatePatternInfoDelegate == null))
            {
                this.onEndPtzUpdatePatternInfoDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzUpdatePatternInfo);
            }
            if ((this.onPtzUpdatePatternInfoCompletedDelegate == null))
            {
                this.onPtzUpdatePatternInfoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzUpdatePatternInfoCompleted);
            }
            base.InvokeAsync(this.onBeginPtzUpdatePatternInfoDelegate, new object[] {
                        camera,
                        update}, this.onEndPtzUpdatePatternInfoDelegate, this.onPtzUpdatePatternInfoCompletedDelegate, userState);
        }
        
        public void PtzDeletePattern(CameraID camera, PtzPatternInfo del)
        {
            base.Channel.PtzDeletePattern(camera, del);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzDeletePattern(CameraID camera, PtzPatternInfo del, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzDeletePattern(camera, del, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzDeletePattern(System.IAsyncResult result)
        {
            base.Channel.EndPtzDeletePattern(result);
        }
        
        private System.IAsyncResult OnBeginPtzDeletePattern(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            PtzPatternInfo del = ((PtzPatternInfo)(inValues[1]));
            return this.BeginPtzDeletePattern(camera, del, callback, asyncState);
        }
        
        private object[] OnEndPtzDeletePattern(System.IAsyncResult result)
        {
            this.EndPtzDeletePattern(result);
            return null;
        }
        
        private void OnPtzDeletePatternCompleted(object state)
        {
            if ((this.PtzDeletePatternCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzDeletePatternCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzDeletePatternAsync(CameraID camera, PtzPatternInfo del)
        {
            this.PtzDeletePatternAsync(camera, del, null);
        }
        
        public void PtzDeletePatternAsync(CameraID camera, PtzPatternInfo del, object userState)
        {
            if ((this.onBeginPtzDeletePatternDelegate == null))
            {
                this.onBeginPtzDeletePatternDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzDeletePattern);
            }
            if ((this.onEndPtzDeletePatternDelegate == null))
            {
                this.onEndPtzDeletePatternDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzDeletePattern);
            }
            if ((this.onPtzDeletePatternCompletedDelegate == null))
            {
                this.onPtzDeletePatternCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzDeletePatternCompleted);
            }
            base.InvokeAsync(this.onBeginPtzDeletePatternDelegate, new object[] {
                        camera,
                        del}, this.onEndPtzDeletePatternDelegate, this.onPtzDeletePatternCompletedDelegate, userState);
        }
        
        public int PtzGetNumberOfSupportedPattern(CameraID camera)
        {
            return base.Channel.PtzGetNumberOfSupportedPattern(camera);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzGetNumberOfSupportedPattern(CameraID camera, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzGetNumberOfSupportedPattern(camera, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public int EndPtzGetNumberOfSupportedPattern(System.IAsyncResult result)
        {
            return base.Channel.EndPtzGetNumberOfSupportedPattern(result);
        }
        
        private System.IAsyncResult OnBeginPtzGetNumberOfSupportedPattern(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            return this.BeginPtzGetNumberOfSupportedPattern(camera, callback, asyncState);
        }
        
        private object[] OnEndPtzGetNumberOfSupportedPattern(System.IAsyncResult result)
        {
            int retVal = this.EndPtzGetNumberOfSupportedPattern(result);
            return new object[] {
                    retVal};
        }
        
        private void OnPtzGetNumberOfSupportedPatternCompleted(object state)
        {
            if ((this.PtzGetNumberOfSupportedPatternCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzGetNumberOfSupportedPatternCompleted(this, new PtzGetNumberOfSupportedPatternCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzGetNumberOfSupportedPatternAsync(CameraID camera)
        {
            this.PtzGetNumberOfSupportedPatternAsync(camera, null);
        }
        
        public void PtzGetNumberOfSupportedPatternAsync(CameraID camera, object userState)
        {
            if ((this.onBeginPtzGetNumberOfSupportedPatternDelegate == null))
            {
                this.onBeginPtzGetNumberOfSupportedPatternDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzGetNumberOfSupportedPattern);
            }
            if ((this.onEndPtzGetNumberOfSupportedPatternDelegate == null))
            {
                this.onEndPtzGetNumberOfSupportedPatternDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzGetNumberOfSupportedPattern);
            }
            if ((this.onPtzGetNumberOfSupportedPatternCompletedDelegate == null))
            {
                this.onPtzGetNumberOfSupportedPatternCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzGetNumberOfSupportedPatternCompleted);
            }
            base.InvokeAsync(this.onBeginPtzGetNumberOfSupportedPatternDelegate, new object[] {
                        camera}, this.onEndPtzGetNumberOfSupportedPatternDelegate, this.onPtzGetNumberOfSupportedPatternCompletedDelegate, userState);
        }
        
        public void PtzStartRecordingPattern(CameraID camera, PtzPatternInfo pattern)
        {
            base.Channel.PtzStartRecordingPattern(camera, pattern);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzStartRecordingPattern(CameraID camera, PtzPatternInfo pattern, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzStartRecordingPattern(camera, pattern, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzStartRecordingPattern(System.IAsyncResult result)
        {
            base.Channel.EndPtzStartRecordingPattern(result);
        }
        
        private System.IAsyncResult OnBeginPtzStartRecordingPattern(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            PtzPatternInfo pattern = ((PtzPatternInfo)(inValues[1]));
            return this.BeginPtzStartRecordingPattern(camera, pattern, callback, asyncState);
        }
        
        private object[] OnEndPtzStartRecordingPattern(System.IAsyncResult result)
        {
            this.EndPtzStartRecordingPattern(result);
            return null;
        }
        
        private void OnPtzStartRecordingPatternCompleted(object state)
        {
            if ((this.PtzStartRecordingPatternCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzStartRecordingPatternCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzStartRecordingPatternAsync(CameraID camera, PtzPatternInfo pattern)
        {
            this.PtzStartRecordingPatternAsync(camera, pattern, null);
        }
        
        public void PtzStartRecordingPatternAsync(CameraID camera, PtzPatternInfo pattern, object userState)
        {
            if ((this.onBeginPtzStartRecordingPatternDelegate == null))
            {
                this.onBeginPtzStartRecordingPatternDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzStartRecordingPattern);
            }
            if ((this.onEndPtzStartRecordingPatternDelegate == null))
            {
                this.onEndPtzStartRecordingPatternDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzStartRecordingPattern);
            }
            if ((this.onPtzStartRecordingPatternCompletedDelegate == null))
            {
                this.onPtzStartRecordingPatternCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzStartRecordingPatternCompleted);
            }
            base.InvokeAsync(this.onBeginPtzStartRecordingPatternDelegate, new object[] {
                        camera,
                        pattern}, this.onEndPtzStartRecordingPatternDelegate, this.onPtzStartRecordingPatternCompletedDelegate, userState);
        }
        
        public void PtzStopRecordingPattern(CameraID camera, PtzPatternInfo pattern)
        {
            base.Channel.PtzStopRecordingPattern(camera, pattern);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzStopRecordingPattern(CameraID camera, PtzPatternInfo pattern, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzStopRecordingPattern(camera, pattern, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzStopRecordingPattern(System.IAsyncResult result)
        {
            base.Channel.EndPtzStopRecordingPattern(result);
        }
        
        private System.IAsyncResult OnBeginPtzStopRecordingPattern(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            PtzPatternInfo pattern = ((PtzPatternInfo)(inValues[1]));
            return this.BeginPtzStopRecordingPattern(camera, pattern, callback, asyncState);
        }
        
        private object[] OnEndPtzStopRecordingPattern(System.IAsyncResult result)
        {
            this.EndPtzStopRecordingPattern(result);
            return null;
        }
        
        private void OnPtzStopRecordingPatternCompleted(object state)
        {
            if ((this.PtzStopRecordingPatternCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzStopRecordingPatternCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzStopRecordingPatternAsync(CameraID camera, PtzPatternInfo pattern)
        {
            this.PtzStopRecordingPatternAsync(camera, pattern, null);
        }
        
        public void PtzStopRecordingPatternAsync(CameraID camera, PtzPatternInfo pattern, object userState)
        {
            if ((this.onBeginPtzStopRecordingPatternDelegate == null))
            {
                this.onBeginPtzStopRecordingPatternDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzStopRecordingPattern);
            }
            if ((this.onEndPtzStopRecordingPatternDelegate == null))
            {
                this.onEndPtzStopRecordingPatternDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzStopRecordingPattern);
            }
            if ((this.onPtzStopRecordingPatternCompletedDelegate == null))
            {
                this.onPtzStopRecordingPatternCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzStopRecordingPatternCompleted);
            }
            base.InvokeAsync(this.onBeginPtzStopRecordingPatternDelegate, new object[] {
                        camera,
                        pattern}, this.onEndPtzStopRecordingPatternDelegate, this.onPtzStopRecordingPatternCompletedDelegate, userState);
        }
        
        public void PtzRunPattern(CameraID camera, PtzPatternInfo pattern)
        {
            base.Channel.PtzRunPattern(camera, pattern);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzRunPattern(CameraID camera, PtzPatternInfo pattern, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzRunPattern(camera, pattern, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzRunPattern(System.IAsyncResult result)
        {
            base.Channel.EndPtzRunPattern(result);
        }
        
        private System.IAsyncResult OnBeginPtzRunPattern(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            PtzPatternInfo pattern = ((PtzPatternInfo)(inValues[1]));
            return this.BeginPtzRunPattern(camera, pattern, callback, asyncState);
        }
        
        private object[] OnEndPtzRunPattern(System.IAsyncResult result)
        {
            this.EndPtzRunPattern(result);
            return null;
        }
        
        private void OnPtzRunPatternCompleted(object state)
        {
            if ((this.PtzRunPatternCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzRunPatternCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzRunPatternAsync(CameraID camera, PtzPatternInfo pattern)
        {
            this.PtzRunPatternAsync(camera, pattern, null);
        }
        
        public void PtzRunPatternAsync(CameraID camera, PtzPatternInfo pattern, object userState)
        {
            if ((this.onBeginPtzRunPatternDelegate == null))
            {
                this.onBeginPtzRunPatternDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzRunPattern);
            }
            if ((this.onEndPtzRunPatternDelegate == null))
            {
                this.onEndPtzRunPatternDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzRunPattern);
            }
            if ((this.onPtzRunPatternCompletedDelegate == null))
            {
                this.onPtzRunPatternCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzRunPatternCompleted);
            }
            base.InvokeAsync(this.onBeginPtzRunPatternDelegate, new object[] {
                        camera,
                        pattern}, this.onEndPtzRunPatternDelegate, this.onPtzRunPatternCompletedDelegate, userState);
        }
        
        public void PtzStopPattern(CameraID camera)
        {
            base.Channel.PtzStopPattern(camera);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzStopPattern(CameraID camera, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzStopPattern(camera, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzStopPattern(System.IAsyncResult result)
        {
            base.Channel.EndPtzStopPattern(result);
        }
        
        private System.IAsyncResult OnBeginPtzStopPattern(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            return this.BeginPtzStopPattern(camera, callback, asyncState);
        }
        
        private object[] OnEndPtzStopPattern(System.IAsyncResult result)
        {
            this.EndPtzStopPattern(result);
            return null;
        }
        
        private void OnPtzStopPatternCompleted(object state)
        {
            if ((this.PtzStopPatternCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzStopPatternCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzStopPatternAsync(CameraID camera)
        {
            this.PtzStopPatternAsync(camera, null);
        }
        
        public void PtzStopPatternAsync(CameraID camera, object userState)
        {
            if ((this.onBeginPtzStopPatternDelegate == null))
            {
                this.onBeginPtzStopPatternDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzStopPattern);
            }
            if ((this.onEndPtzStopPatternDelegate == null))
            {
                this.onEndPtzStopPatternDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzStopPattern);
            }
            if ((this.onPtzStopPatternCompletedDelegate == null))
            {
                this.onPtzStopPatternCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzStopPatternCompleted);
            }
            base.InvokeAsync(this.onBeginPtzStopPatternDelegate, new object[] {
                        camera}, this.onEndPtzStopPatternDelegate, this.onPtzStopPatternCompletedDelegate, userState);
        }
        
        public int PtzGetNumberOfSupportedAuxiliaries(CameraID camera)
        {
            return base.Channel.PtzGetNumberOfSupportedAuxiliaries(camera);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzGetNumberOfSupportedAuxiliaries(CameraID camera, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzGetNumberOfSupportedAuxiliaries(camera, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public int EndPtzGetNumberOfSupportedAuxiliaries(System.IAsyncResult result)
        {
            return base.Channel.EndPtzGetNumberOfSupportedAuxiliaries(result);
        }
        
        private System.IAsyncResult OnBeginPtzGetNumberOfSupportedAuxiliaries(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            return this.BeginPtzGetNumberOfSupportedAuxiliaries(camera, callback, asyncState);
        }
        
        private object[] OnEndPtzGetNumberOfSupportedAuxiliaries(System.IAsyncResult result)
        {
            int retVal = this.EndPtzGetNumberOfSupportedAuxiliaries(result);
            return new object[] {
                    retVal};
        }
        
        private void OnPtzGetNumberOfSupportedAuxiliariesCompleted(object state)
        {
            if ((this.PtzGetNumberOfSupportedAuxiliariesCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzGetNumberOfSupportedAuxiliariesCompleted(this, new PtzGetNumberOfSupportedAuxiliariesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzGetNumberOfSupportedAuxiliariesAsync(CameraID camera)
        {
            this.PtzGetNumberOfSupportedAuxiliariesAsync(camera, null);
        }
        
        public void PtzGetNumberOfSupportedAuxiliariesAsync(CameraID camera, object userState)
        {
            if ((this.onBeginPtzGetNumberOfSupportedAuxiliariesDelegate == null))
            {
                this.onBeginPtzGetNumberOfSupportedAuxiliariesDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzGetNumberOfSupportedAuxiliaries);
            }
            if ((this.onEndPtzGetNumberOfSupportedAuxiliariesDelegate == null))
            {
                this.onEndPtzGetNumberOfSupportedAuxiliariesDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzGetNumberOfSupportedAuxiliaries);
            }
            if ((this.onPtzGetNumberOfSupportedAuxiliariesCompletedDelegate == null))
            {
                this.onPtzGetNumberOfSupportedAuxiliariesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzGetNumberOfSupportedAuxiliariesCompleted);
            }
            base.InvokeAsync(this.onBeginPtzGetNumberOfSupportedAuxiliariesDelegate, new object[] {
                        camera}, this.onEndPtzGetNumberOfSupportedAuxiliariesDelegate, this.onPtzGetNumberOfSupportedAuxiliariesCompletedDelegate, userState);
        }
        
        public void PtzSetAuxiliary(CameraID camera, int nAuxiliary)
        {
            base.Channel.PtzSetAuxiliary(camera, nAuxiliary);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzSetAuxiliary(CameraID camera, int nAuxiliary, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzSetAuxiliary(camera, nAuxiliary, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzSetAuxiliary(System.IAsyncResult result)
        {
            base.Channel.EndPtzSetAuxiliary(result);
        }
        
        private System.IAsyncResult OnBeginPtzSetAuxiliary(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            int nAuxiliary = ((int)(inValues[1]));
            return this.BeginPtzSetAuxiliary(camera, nAuxiliary, callback, asyncState);
        }
        
        private object[] OnEndPtzSetAuxiliary(System.IAsyncResult result)
        {
            this.EndPtzSetAuxiliary(result);
            return null;
        }
        
        private void OnPtzSetAuxiliaryCompleted(object state)
        {
            if ((this.PtzSetAuxiliaryCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzSetAuxiliaryCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzSetAuxiliaryAsync(CameraID camera, int nAuxiliary)
        {
            this.PtzSetAuxiliaryAsync(camera, nAuxiliary, null);
        }
        
        public void PtzSetAuxiliaryAsync(CameraID camera, int nAuxiliary, object userState)
        {
            if ((this.onBeginPtzSetAuxiliaryDelegate == null))
            {
                this.onBeginPtzSetAuxiliaryDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzSetAuxiliary);
            }
            if ((this.onEndPtzSetAuxiliaryDelegate == null))
            {
                this.onEndPtzSetAuxiliaryDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzSetAuxiliary);
            }
            if ((this.onPtzSetAuxiliaryCompletedDelegate == null))
            {
                this.onPtzSetAuxiliaryCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzSetAuxiliaryCompleted);
            }
            base.InvokeAsync(this.onBeginPtzSetAuxiliaryDelegate, new object[] {
                        camera,
                        nAuxiliary}, this.onEndPtzSetAuxiliaryDelegate, this.onPtzSetAuxiliaryCompletedDelegate, userState);
        }
        
        public void PtzClearAuxiliary(CameraID camera, int nAuxiliary)
        {
            base.Channel.PtzClearAuxiliary(camera, nAuxiliary);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzClearAuxiliary(CameraID camera, int nAuxiliary, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzClearAuxiliary(camera, nAuxiliary, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzClearAuxiliary(System.IAsyncResult result)
        {
            base.Channel.EndPtzClearAuxiliary(result);
        }
        
        private System.IAsyncResult OnBeginPtzClearAuxiliary(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            int nAuxiliary = ((int)(inValues[1]));
            return this.BeginPtzClearAuxiliary(camera, nAuxiliary, callback, asyncState);
        }
        
        private object[] OnEndPtzClearAuxiliary(System.IAsyncResult result)
        {
            this.EndPtzClearAuxiliary(result);
            return null;
        }
        
        private void OnPtzClearAuxiliaryCompleted(object state)
        {
            if ((this.PtzClearAuxiliaryCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzClearAuxiliaryCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzClearAuxiliaryAsync(CameraID camera, int nAuxiliary)
        {
            this.PtzClearAuxiliaryAsync(camera, nAuxiliary, null);
        }
        
        public void PtzClearAuxiliaryAsync(CameraID camera, int nAuxiliary, object userState)
        {
            if ((this.onBeginPtzClearAuxiliaryDelegate == null))
            {
                this.onBeginPtzClearAuxiliaryDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzClearAuxiliary);
            }
            if ((this.onEndPtzClearAuxiliaryDelegate == null))
            {
                this.onEndPtzClearAuxiliaryDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzClearAuxiliary);
            }
            if ((this.onPtzClearAuxiliaryCompletedDelegate == null))
            {
                this.onPtzClearAuxiliaryCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzClearAuxiliaryCompleted);
            }
            base.InvokeAsync(this.onBeginPtzClearAuxiliaryDelegate, new object[] {
                        camera,
                        nAuxiliary}, this.onEndPtzClearAuxiliaryDelegate, this.onPtzClearAuxiliaryCompletedDelegate, userState);
        }
        
        public void PtzMoveToHomePosition(CameraID camera)
        {
            base.Channel.PtzMoveToHomePosition(camera);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzMoveToHomePosition(CameraID camera, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzMoveToHomePosition(camera, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzMoveToHomePosition(System.IAsyncResult result)
        {
            base.Channel.EndPtzMoveToHomePosition(result);
        }
        
        private System.IAsyncResult OnBeginPtzMoveToHomePosition(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            return this.BeginPtzMoveToHomePosition(camera, callback, asyncState);
        }
        
        private object[] OnEndPtzMoveToHomePosition(System.IAsyncResult result)
        {
            this.EndPtzMoveToHomePosition(result);
            return null;
        }
        
        private void OnPtzMoveToHomePositionCompleted(object state)
        {
            if ((this.PtzMoveToHomePositionCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzMoveToHomePositionCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzMoveToHomePositionAsync(CameraID camera)
        {
            this.PtzMoveToHomePositionAsync(camera, null);
        }
        
        public void PtzMoveToHomePositionAsync(CameraID camera, object userState)
        {
            if ((this.onBeginPtzMoveToHomePositionDelegate == null))
            {
                this.onBeginPtzMoveToHomePositionDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzMoveToHomePosition);
            }
            if ((this.onEndPtzMoveToHomePositionDelegate == null))
            {
                this.onEndPtzMoveToHomePositionDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzMoveToHomePosition);
            }
            if ((this.onPtzMoveToHomePositionCompletedDelegate == null))
            {
                this.onPtzMoveToHomePositionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzMoveToHomePositionCompleted);
            }
            base.InvokeAsync(this.onBeginPtzMoveToHomePositionDelegate, new object[] {
                        camera}, this.onEndPtzMoveToHomePositionDelegate, this.onPtzMoveToHomePositionCompletedDelegate, userState);
        }
        
        public void PtzFlip180Degrees(CameraID camera)
        {
            base.Channel.PtzFlip180Degrees(camera);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPtzFlip180Degrees(CameraID camera, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPtzFlip180Degrees(camera, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPtzFlip180Degrees(System.IAsyncResult result)
        {
            base.Channel.EndPtzFlip180Degrees(result);
        }
        
        private System.IAsyncResult OnBeginPtzFlip180Degrees(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraID camera = ((CameraID)(inValues[0]));
            return this.BeginPtzFlip180Degrees(camera, callback, asyncState);
        }
        
        private object[] OnEndPtzFlip180Degrees(System.IAsyncResult result)
        {
            this.EndPtzFlip180Degrees(result);
            return null;
        }
        
        private void OnPtzFlip180DegreesCompleted(object state)
        {
            if ((this.PtzFlip180DegreesCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PtzFlip180DegreesCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PtzFlip180DegreesAsync(CameraID camera)
        {
            this.PtzFlip180DegreesAsync(camera, null);
        }
        
        public void PtzFlip180DegreesAsync(CameraID camera, object userState)
        {
            if ((this.onBeginPtzFlip180DegreesDelegate == null))
            {
                this.onBeginPtzFlip180DegreesDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPtzFlip180Degrees);
            }
            if ((this.onEndPtzFlip180DegreesDelegate == null))
            {
                this.onEndPtzFlip180DegreesDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPtzFlip180Degrees);
            }
            if ((this.onPtzFlip180DegreesCompletedDelegate == null))
            {
                this.onPtzFlip180DegreesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPtzFlip180DegreesCompleted);
            }
            base.InvokeAsync(this.onBeginPtzFlip180DegreesDelegate, new object[] {
                        camera}, this.onEndPtzFlip180DegreesDelegate, this.onPtzFlip180DegreesCompletedDelegate, userState);
        }
        
        public void Ping()
        {
            base.Channel.Ping();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPing(System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPing(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndPing(System.IAsyncResult result)
        {
            base.Channel.EndPing(result);
        }
        
        private System.IAsyncResult OnBeginPing(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginPing(callback, asyncState);
        }
        
        private object[] OnEndPing(System.IAsyncResult result)
        {
            this.EndPing(result);
            return null;
        }
        
        private void OnPingCompleted(object state)
        {
            if ((this.PingCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.PingCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PingAsync()
        {
            this.PingAsync(null);
        }
        
        public void PingAsync(object userState)
        {
            if ((this.onBeginPingDelegate == null))
            {
                this.onBeginPingDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginPing);
            }
            if ((this.onEndPingDelegate == null))
            {
                this.onEndPingDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndPing);
            }
            if ((this.onPingCompletedDelegate == null))
            {
                this.onPingCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPingCompleted);
            }
            base.InvokeAsync(this.onBeginPingDelegate, null, this.onEndPingDelegate, this.onPingCompletedDelegate, userState);
        }
        
        public RsaPublicKey GetEncryptionKey()
        {
            return base.Channel.GetEncryptionKey();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetEncryptionKey(System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginGetEncryptionKey(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public RsaPublicKey EndGetEncryptionKey(System.IAsyncResult result)
        {
            return base.Channel.EndGetEncryptionKey(result);
        }
        
        private System.IAsyncResult OnBeginGetEncryptionKey(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginGetEncryptionKey(callback, asyncState);
        }
        
        private object[] OnEndGetEncryptionKey(System.IAsyncResult result)
        {
            RsaPublicKey retVal = this.EndGetEncryptionKey(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetEncryptionKeyCompleted(object state)
        {
            if ((this.GetEncryptionKeyCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetEncryptionKeyCompleted(this, new GetEncryptionKeyCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetEncryptionKeyAsync()
        {
            this.GetEncryptionKeyAsync(null);
        }
        
        public void GetEncryptionKeyAsync(object userState)
        {
            if ((this.onBeginGetEncryptionKeyDelegate == null))
            {
                this.onBeginGetEncryptionKeyDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginGetEncryptionKey);
            }
            if ((this.onEndGetEncryptionKeyDelegate == null))
            {
                this.onEndGetEncryptionKeyDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndGetEncryptionKey);
            }
            if ((this.onGetEncryptionKeyCompletedDelegate == null))
            {
                this.onGetEncryptionKeyCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetEncryptionKeyCompleted);
            }
            base.InvokeAsync(this.onBeginGetEncryptionKeyDelegate, null, this.onEndGetEncryptionKeyDelegate, this.onGetEncryptionKeyCompletedDelegate, userState);
        }
        
        public LoginInfo Login(string username, string password)
        {
            return base.Channel.Login(username, password);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginLogin(string username, string password, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginLogin(username, password, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public LoginInfo EndLogin(System.IAsyncResult result)
        {
            return base.Channel.EndLogin(result);
        }
        
        private System.IAsyncResult OnBeginLogin(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            string username = ((string)(inValues[0]));
            string password = ((string)(inValues[1]));
            return this.BeginLogin(username, password, callback, asyncState);
        }
        
        private object[] OnEndLogin(System.IAsyncResult result)
        {
            LoginInfo retVal = this.EndLogin(result);
            return new object[] {
                    retVal};
        }
        
        private void OnLoginCompleted(object state)
        {
            if ((this.LoginCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.LoginCompleted(this, new LoginCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LoginAsync(string username, string password)
        {
            this.LoginAsync(username, password, null);
        }
        
        public void LoginAsync(string username, string password, object userState)
        {
            if ((this.onBeginLoginDelegate == null))
            {
                this.onBeginLoginDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginLogin);
            }
            if ((this.onEndLoginDelegate == null))
            {
                this.onEndLoginDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndLogin);
            }
            if ((this.onLoginCompletedDelegate == null))
            {
                this.onLoginCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLoginCompleted);
            }
            base.InvokeAsync(this.onBeginLoginDelegate, new object[] {
                        username,
                        password}, this.onEndLoginDelegate, this.onLoginCompletedDelegate, userState);
        }
        
        public void Logout()
        {
            base.Channel.Logout();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginLogout(System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginLogout(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndLogout(System.IAsyncResult result)
        {
            base.Channel.EndLogout(result);
        }
        
        private System.IAsyncResult OnBeginLogout(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginLogout(callback, asyncState);
        }
        
        private object[] OnEndLogout(System.IAsyncResult result)
        {
            this.EndLogout(result);
            return null;
        }
        
        private void OnLogoutCompleted(object state)
        {
            if ((this.LogoutCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.LogoutCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LogoutAsync()
        {
            this.LogoutAsync(null);
        }
        
        public void LogoutAsync(object userState)
        {
            if ((this.onBeginLogoutDelegate == null))
            {
                this.onBeginLogoutDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginLogout);
            }
            if ((this.onEndLogoutDelegate == null))
            {
                this.onEndLogoutDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndLogout);
            }
            if ((this.onLogoutCompletedDelegate == null))
            {
                this.onLogoutCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLogoutCompleted);
            }
            base.InvokeAsync(this.onBeginLogoutDelegate, null, this.onEndLogoutDelegate, this.onLogoutCompletedDelegate, userState);
        }
        
        public CameraBasicInfo[] GetCameraBasicInfo(CameraBasicInfo filter)
        {
            return base.Channel.GetCameraBasicInfo(filter);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetCameraBasicInfo(CameraBasicInfo filter, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginGetCameraBasicInfo(filter, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public CameraBasicInfo[] EndGetCameraBasicInfo(System.IAsyncResult result)
        {
            return base.Channel.EndGetCameraBasicInfo(result);
        }
        
        private System.IAsyncResult OnBeginGetCameraBasicInfo(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraBasicInfo filter = ((CameraBasicInfo)(inValues[0]));
            return this.BeginGetCameraBasicInfo(filter, callback, asyncState);
        }
        
        private object[] OnEndGetCameraBasicInfo(System.IAsyncResult result)
        {
            CameraBasicInfo[] retVal = this.EndGetCameraBasicInfo(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCameraBasicInfoCompleted(object state)
        {
            if ((this.GetCameraBasicInfoCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetCameraBasicInfoCompleted(this, new GetCameraBasicInfoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCameraBasicInfoAsync(CameraBasicInfo filter)
        {
            this.GetCameraBasicInfoAsync(filter, null);
        }
        
        public void GetCameraBasicInfoAsync(CameraBasicInfo filter, object userState)
        {
            if ((this.onBeginGetCameraBasicInfoDelegate == null))
            {
                this.onBeginGetCameraBasicInfoDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginGetCameraBasicInfo);
            }
            if ((this.onEndGetCameraBasicInfoDelegate == null))
            {
                this.onEndGetCameraBasicInfoDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndGetCameraBasicInfo);
            }
            if ((this.onGetCameraBasicInfoCompletedDelegate == null))
            {
                this.onGetCameraBasicInfoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCameraBasicInfoCompleted);
            }
            base.InvokeAsync(this.onBeginGetCameraBasicInfoDelegate, new object[] {
                        filter}, this.onEndGetCameraBasicInfoDelegate, this.onGetCameraBasicInfoCompletedDelegate, userState);
        }
        
        public CameraStatus[] GetCameraStatus(CameraBasicInfo filter)
        {
            return base.Channel.GetCameraStatus(filter);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetCameraStatus(CameraBasicInfo filter, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginGetCameraStatus(filter, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public CameraStatus[] EndGetCameraStatus(System.IAsyncResult result)
        {
            return base.Channel.EndGetCameraStatus(result);
        }
        
        private System.IAsyncResult OnBeginGetCameraStatus(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            CameraBasicInfo filter = ((CameraBasicInfo)(inValues[0]));
            return this.BeginGetCameraStatus(filter, callback, asyncState);
        }
        
        private object[] OnEndGetCameraStatus(System.IAsyncResult result)
        {
            CameraStatus[] retVal = this.EndGetCameraStatus(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCameraStatusCompleted(object state)
        {
            if ((this.GetCameraStatusCompleted != null))
            {
                System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetCameraStatusCompleted(this, new GetCameraStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCameraStatusAsync(CameraBasicInfo filter)
        {
            this.GetCameraStatusAsync(filter, null);
        }
        
        public void GetCameraStatusAsync(CameraBasicInfo filter, object userState)
        {
            if ((this.onBeginGetCameraStatusDelegate == null))
            {
                this.onBeginGetCameraStatusDelegate = new System.ServiceModel.ClientBase<IService>.BeginOperationDelegate(this.OnBeginGetCameraStatus);
            }
            if ((this.onEndGetCameraStatusDelegate == null))
            {
                this.onEndGetCameraStatusDelegate = new System.ServiceModel.ClientBase<IService>.EndOperationDelegate(this.OnEndGetCameraStatus);
            }
            if ((this.onGetCameraStatusCompletedDelegate == null))
            {
                this.onGetCameraStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCameraStatusCompleted);
            }
            base.InvokeAsync(this.onBeginGetCameraStatusDelegate, new object[] {
                        filter}, this.onEndGetCameraStatusDelegate, this.onGetCameraStatusCompletedDelegate, userState);
        }
    }
}
