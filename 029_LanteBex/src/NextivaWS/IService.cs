namespace NextivaWS
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.syravex.com/2010/04/12/NextivaWS/", ConfigurationName="NextivaWS.IService")]
    public interface IService
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetAbsolutePosition", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetAbsolutePositionResp" +
            "onse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetAbsolutePositionNextiva" +
            "WSFaultFault", Name="NextivaWSFault")]
        PtzAbsolutePosition PtzGetAbsolutePosition(CameraID camera);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetAbsolutePosition", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetAbsolutePositionResp" +
            "onse")]
        System.IAsyncResult BeginPtzGetAbsolutePosition(CameraID camera, System.AsyncCallback callback, object asyncState);
        
        PtzAbsolutePosition EndPtzGetAbsolutePosition(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzSetAbsolutePosition", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzSetAbsolutePositionRespo" +
            "nse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzSetAbsolutePositionNextivaW" +
            "SFaultFault", Name="NextivaWSFault")]
        void PtzSetAbsolutePosition(CameraID camera, PtzAbsolutePosition absPos);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzSetAbsolutePosition", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzSetAbsolutePositionRespo" +
            "nse")]
        System.IAsyncResult BeginPtzSetAbsolutePosition(CameraID camera, PtzAbsolutePosition absPos, System.AsyncCallback callback, object asyncState);
        
        void EndPtzSetAbsolutePosition(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzReboot", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzRebootResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzRebootNextivaWSFaultFa" +
            "ult", Name="NextivaWSFault")]
        void PtzReboot(CameraID camera);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzReboot", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzRebootResponse")]
        System.IAsyncResult BeginPtzReboot(CameraID camera, System.AsyncCallback callback, object asyncState);
        
        void EndPtzReboot(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/LiveMediaQuery", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/LiveMediaQueryResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/LiveMediaQueryNextivaWSFaul" +
            "tFault", Name="NextivaWSFault")]
        string[] LiveMediaQuery(CameraID camera, MediaStreamQuality quality, bool audio);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/LiveMediaQuery", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/LiveMediaQueryResponse")]
        System.IAsyncResult BeginLiveMediaQuery(CameraID camera, MediaStreamQuality quality, bool audio, System.AsyncCallback callback, object asyncState);
        
        string[] EndLiveMediaQuery(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/SessionKeepAlive", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/SessionKeepAliveResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/SessionKeepAliveNextivaW" +
            "SFaultFault", Name="NextivaWSFault")]
        int SessionKeepAlive();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/SessionKeepAlive", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/SessionKeepAliveResponse")]
        System.IAsyncResult BeginSessionKeepAlive(System.AsyncCallback callback, object asyncState);
        
        int EndSessionKeepAlive(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/SessionGetTimeToLive", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/SessionGetTimeToLiveRespon" +
            "se")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/SessionGetTimeToLiveNextiv" +
            "aWSFaultFault", Name="NextivaWSFault")]
        int SessionGetTimeToLive();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/SessionGetTimeToLive", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/SessionGetTimeToLiveRespon" +
            "se")]
        System.IAsyncResult BeginSessionGetTimeToLive(System.AsyncCallback callback, object asyncState);
        
        int EndSessionGetTimeToLive(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetTimeZoneInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetTimeZoneInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetTimeZoneInfoNextivaWSFa" +
            "ultFault", Name="NextivaWSFault")]
        ServerTimeZoneInfo GetTimeZoneInfo(int year, int yearBack);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetTimeZoneInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetTimeZoneInfoResponse")]
        System.IAsyncResult BeginGetTimeZoneInfo(int year, int yearBack, System.AsyncCallback callback, object asyncState);
        
        ServerTimeZoneInfo EndGetTimeZoneInfo(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzControl", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzControlResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzControlNextivaWSFaul" +
            "tFault", Name="NextivaWSFault")]
        void PtzControl(CameraID camera, System.Nullable<int> panSpeed, System.Nullable<int> tiltSpeed, System.Nullable<int> zoomSpeed);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzControl", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzControlResponse")]
        System.IAsyncResult BeginPtzControl(CameraID camera, System.Nullable<int> panSpeed, System.Nullable<int> tiltSpeed, System.Nullable<int> zoomSpeed, System.AsyncCallback callback, object asyncState);
        
        void EndPtzControl(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGenericControl", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGenericControlRespo" +
            "nse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGenericControlNextivaW" +
            "SFaultFault", Name="NextivaWSFault")]
        void PtzGenericControl(CameraID camera, PtzOperation ptzOp, int speed);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGenericControl", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGenericControlRespo" +
            "nse")]
        System.IAsyncResult BeginPtzGenericControl(CameraID camera, PtzOperation ptzOp, int speed, System.AsyncCallback callback, object asyncState);
        
        void EndPtzGenericControl(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzAllStop", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzAllStopResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzAllStopNextivaWSFaul" +
            "tFault", Name="NextivaWSFault")]
        void PtzAllStop(CameraID camera);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzAllStop", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzAllStopResponse")]
        System.IAsyncResult BeginPtzAllStop(CameraID camera, System.AsyncCallback callback, object asyncState);
        
        void EndPtzAllStop(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzLock", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzLockResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzLockNextivaWSFault" +
            "Fault", Name="NextivaWSFault")]
        void PtzLock(CameraID camera);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzLock", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzLockResponse")]
        System.IAsyncResult BeginPtzLock(CameraID camera, System.AsyncCallback callback, object asyncState);
        
        void EndPtzLock(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzUnlock", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzUnlockResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzUnlockNextivaWSFau" +
            "ltFault", Name="NextivaWSFault")]
        void PtzUnlock(CameraID camera);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzUnlock", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzUnlockResponse")]
        System.IAsyncResult BeginPtzUnlock(CameraID camera, System.AsyncCallback callback, object asyncState);
        
        void EndPtzUnlock(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzIsLocked", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzIsLockedResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzIsLockedNextivaWSF" +
            "aultFault", Name="NextivaWSFault")]
        bool PtzIsLocked(CameraID camera);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzIsLocked", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzIsLockedResponse")]
        System.IAsyncResult BeginPtzIsLocked(CameraID camera, System.AsyncCallback callback, object asyncState);
        
        bool EndPtzIsLocked(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzFocus", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzFocusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzFocusNextivaWSFault" +
            "Fault", Name="NextivaWSFault")]
        void PtzFocus(CameraID camera, int nFocusSpeed);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzFocus", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzFocusResponse")]
        System.IAsyncResult BeginPtzFocus(CameraID camera, int nFocusSpeed, System.AsyncCallback callback, object asyncState);
        
        void EndPtzFocus(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzIris", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzIrisResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzIrisNextivaWSFaul" +
            "tFault", Name="NextivaWSFault")]
        void PtzIris(CameraID camera, int nIrisSpeed);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzIris", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzIrisResponse")]
        System.IAsyncResult BeginPtzIris(CameraID camera, int nIrisSpeed, System.AsyncCallback callback, object asyncState);
        
        void EndPtzIris(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzSetFeatureMode", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzSetFeatureModeRespon" +
            "se")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzSetFeatureModeNextiva" +
            "WSFaultFault", Name="NextivaWSFault")]
        void PtzSetFeatureMode(CameraID camera, PtzFeature feature, PtzFeatureModes mode);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzSetFeatureMode", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzSetFeatureModeRespon" +
            "se")]
        System.IAsyncResult BeginPtzSetFeatureMode(CameraID camera, PtzFeature feature, PtzFeatureModes mode, System.AsyncCallback callback, object asyncState);
        
        void EndPtzSetFeatureMode(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzMenu", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzMenuResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzMenuNextivaWSFault" +
            "Fault", Name="NextivaWSFault")]
        void PtzMenu(CameraID camera, PtzMenuCommand cmd);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzMenu", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzMenuResponse")]
        System.IAsyncResult BeginPtzMenu(CameraID camera, PtzMenuCommand cmd, System.AsyncCallback callback, object asyncState);
        
        void EndPtzMenu(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetCapabilities", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetCapabilitiesRespons" +
            "e")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetCapabilitiesNext" +
            "ivaWSFaultFault", Name="NextivaWSFault")]
        PtzCapabilities PtzGetCapabilities(CameraID camera);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetCapabilities", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetCapabilitiesRespons" +
            "e")]
        System.IAsyncResult BeginPtzGetCapabilities(CameraID camera, System.AsyncCallback callback, object asyncState);
        
        PtzCapabilities EndPtzGetCapabilities(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/IsPtzCapabilitySupported", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/IsPtzCapabilitySupportedRe" +
            "sponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/IsPtzCapabilitySupporte" +
            "dNextivaWSFaultFault", Name="NextivaWSFault")]
        bool IsPtzCapabilitySupported(PtzCapabilities AllCapsSupported, PtzCapabilities OneCap);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/IsPtzCapabilitySupported", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/IsPtzCapabilitySupportedRe" +
            "sponse")]
        System.IAsyncResult BeginIsPtzCapabilitySupported(PtzCapabilities AllCapsSupported, PtzCapabilities OneCap, System.AsyncCallback callback, object asyncState);
        
        bool EndIsPtzCapabilitySupported(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetPresetInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetPresetInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetPresetInfoNextivaW" +
            "SFaultFault", Name="NextivaWSFault")]
        PtzPresetInfo[] PtzGetPresetInfo(CameraID camera, PtzPresetInfo filter);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetPresetInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetPresetInfoResponse")]
        System.IAsyncResult BeginPtzGetPresetInfo(CameraID camera, PtzPresetInfo filter, System.AsyncCallback callback, object asyncState);
        
        PtzPresetInfo[] EndPtzGetPresetInfo(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzCreateAndSavePresetInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzCreateAndSavePresetInf" +
            "oResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzCreateAndSavePresetInf" +
            "oNextivaWSFaultFault", Name="NextivaWSFault")]
        PtzPresetInfo PtzCreateAndSavePresetInfo(CameraID camera, string strName, int nNumber);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzCreateAndSavePresetInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzCreateAndSavePresetInf" +
            "oResponse")]
        System.IAsyncResult BeginPtzCreateAndSavePresetInfo(CameraID camera, string strName, int nNumber, System.AsyncCallback callback, object asyncState);
        
        PtzPresetInfo EndPtzCreateAndSavePresetInfo(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzUpdatePresetInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzUpdatePresetInfoRespo" +
            "nse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzUpdatePresetInfoNextiva" +
            "WSFaultFault", Name="NextivaWSFault")]
        void PtzUpdatePresetInfo(CameraID camera, PtzPresetInfo update);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzUpdatePresetInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzUpdatePresetInfoRespo" +
            "nse")]
        System.IAsyncResult BeginPtzUpdatePresetInfo(CameraID camera, PtzPresetInfo update, System.AsyncCallback callback, object asyncState);
        
        void EndPtzUpdatePresetInfo(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzDeletePreset", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzDeletePresetResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzDeletePresetNextivaW" +
            "SFaultFault", Name="NextivaWSFault")]
        void PtzDeletePreset(CameraID camera, PtzPresetInfo del);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzDeletePreset", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzDeletePresetResponse" +
            "")]
        System.IAsyncResult BeginPtzDeletePreset(CameraID camera, PtzPresetInfo del, System.AsyncCallback callback, object asyncState);
        
        void EndPtzDeletePreset(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetNumberOfSupportedPreset", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetNumberOfSupportedPresetRe" +
            "sponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetNumberOfSupporte" +
            "dPresetNextivaWSFaultFault", Name="NextivaWSFault")]
        int PtzGetNumberOfSupportedPreset(CameraID camera);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetNumberOfSupportedPreset", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetNumberOfSupportedPresetRe" +
            "sponse")]
        System.IAsyncResult BeginPtzGetNumberOfSupportedPreset(CameraID camera, System.AsyncCallback callback, object asyncState);
        
        int EndPtzGetNumberOfSupportedPreset(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGotoPreset", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGotoPresetResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGotoPresetNextivaWSFa" +
            "ultFault", Name="NextivaWSFault")]
        void PtzGotoPreset(CameraID camera, PtzPresetInfo preset);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGotoPreset", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGotoPresetResponse")]
        System.IAsyncResult BeginPtzGotoPreset(CameraID camera, PtzPresetInfo preset, System.AsyncCallback callback, object asyncState);
        
        void EndPtzGotoPreset(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetPatternInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetPatternInfoResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetPatternInfoNext" +
            "ivaWSFaultFault", Name="NextivaWSFault")]
        PtzPatternInfo[] PtzGetPatternInfo(CameraID camera, PtzPatternInfo filter);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetPatternInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetPatternInfoResponse" +
            "")]
        System.IAsyncResult BeginPtzGetPatternInfo(CameraID camera, PtzPatternInfo filter, System.AsyncCallback callback, object asyncState);
        
        PtzPatternInfo[] EndPtzGetPatternInfo(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzCreateAndSavePatternInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzCreateAndSavePatternInf" +
            "oResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzCreateAndSavePatternInf" +
            "oNextivaWSFaultFault", Name="NextivaWSFault")]
        PtzPatternInfo PtzCreateAndSavePatternInfo(CameraID camera, string strName, int nNumber);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzCreateAndSavePatternInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzCreateAndSavePatternInf" +
            "oResponse")]
        System.IAsyncResult BeginPtzCreateAndSavePatternInfo(CameraID camera, string strName, int nNumber, System.AsyncCallback callback, object asyncState);
        
        PtzPatternInfo EndPtzCreateAndSavePatternInfo(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzUpdatePatternInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzUpdatePatternInfoRes" +
            "ponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzUpdatePatternInfoNe" +
            "xtivaWSFaultFault", Name="NextivaWSFault")]
        void PtzUpdatePatternInfo(CameraID camera, PtzPatternInfo update);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzUpdatePatternInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzUpdatePatternInfoRes" +
            "ponse")]
        System.IAsyncResult BeginPtzUpdatePatternInfo(CameraID camera, PtzPatternInfo update, System.AsyncCallback callback, object asyncState);
        
        void EndPtzUpdatePatternInfo(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzDeletePattern", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzDeletePatternResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzDeletePatternNext" +
            "ivaWSFaultFault", Name="NextivaWSFault")]
        void PtzDeletePattern(CameraID camera, PtzPatternInfo del);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzDeletePattern", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzDeletePatternResponse" +
            "")]
        System.IAsyncResult BeginPtzDeletePattern(CameraID camera, PtzPatternInfo del, System.AsyncCallback callback, object asyncState);
        
        void EndPtzDeletePattern(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetNumberOfSupportedPattern", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetNumberOfSupportedPatternRes" +
            "ponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetNumberOfSupporte" +
            "dPatternNextivaWSFaultFault", Name="NextivaWSFault")]
        int PtzGetNumberOfSupportedPattern(CameraID camera);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetNumberOfSupportedPattern", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetNumberOfSupportedPatternRes" +
            "ponse")]
        System.IAsyncResult BeginPtzGetNumberOfSupportedPattern(CameraID camera, System.AsyncCallback callback, object asyncState);
        
        int EndPtzGetNumberOfSupportedPattern(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzStartRecordingPattern", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzStartRecordingPatter" +
            "nResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzStartRecordingPatter" +
            "nNextivaWSFaultFault", Name="NextivaWSFault")]
        void PtzStartRecordingPattern(CameraID camera, PtzPatternInfo pattern);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzStartRecordingPattern", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzStartRecordingPatter" +
            "nResponse")]
        System.IAsyncResult BeginPtzStartRecordingPattern(CameraID camera, PtzPatternInfo pattern, System.AsyncCallback callback, object asyncState);
        
        void EndPtzStartRecordingPattern(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzStopRecordingPattern", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzStopRecordingPatternR" +
            "esponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzStopRecordingPatternN" +
            "extivaWSFaultFault", Name="NextivaWSFault")]
        void PtzStopRecordingPattern(CameraID camera, PtzPatternInfo pattern);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzStopRecordingPattern", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzStopRecordingPatternR" +
            "esponse")]
        System.IAsyncResult BeginPtzStopRecordingPattern(CameraID camera, PtzPatternInfo pattern, System.AsyncCallback callback, object asyncState);
        
        void EndPtzStopRecordingPattern(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzRunPattern", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzRunPatternResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzRunPatternNextivaWSF" +
            "aultFault", Name="NextivaWSFault")]
        void PtzRunPattern(CameraID camera, PtzPatternInfo pattern);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzRunPattern", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzRunPatternResponse")]
        System.IAsyncResult BeginPtzRunPattern(CameraID camera, PtzPatternInfo pattern, System.AsyncCallback callback, object asyncState);
        
        void EndPtzRunPattern(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzStopPattern", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzStopPatternResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzStopPatternNextiva" +
            "WSFaultFault", Name="NextivaWSFault")]
        void PtzStopPattern(CameraID camera);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzStopPattern", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzStopPatternResponse" +
            "")]
        System.IAsyncResult BeginPtzStopPattern(CameraID camera, System.AsyncCallback callback, object asyncState);
        
        void EndPtzStopPattern(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetNumberOfSupportedAuxil" +
            "iaries", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetNumberOfSupporte" +
            "dAuxiliaries" +
            "Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetNumberOfSupporte" +
            "dAuxiliariesNextivaWSFaultFault", Name="NextivaWSFault")]
        int PtzGetNumberOfSupportedAuxiliaries(CameraID camera);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetNumberOfSupported" +
            "Auxiliaries", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzGetNumberOfSupporte" +
            "dAuxiliaries" +
            "Response")]
        System.IAsyncResult BeginPtzGetNumberOfSupportedAuxiliaries(CameraID camera, System.AsyncCallback callback, object asyncState);
        
        int EndPtzGetNumberOfSupportedAuxiliaries(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzSetAuxiliary", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzSetAuxiliaryRespons" +
            "e")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzSetAuxiliaryNextiva" +
            "WSFaultFault", Name="NextivaWSFault")]
        void PtzSetAuxiliary(CameraID camera, int nAuxiliary);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzSetAuxiliary", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzSetAuxiliaryRespons" +
            "e")]
        System.IAsyncResult BeginPtzSetAuxiliary(CameraID camera, int nAuxiliary, System.AsyncCallback callback, object asyncState);
        
        void EndPtzSetAuxiliary(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzClearAuxiliary", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzClearAuxiliaryResp" +
            "onse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzClearAuxiliaryNex" +
            "tivaWSFaultFault", Name="NextivaWSFault")]
        void PtzClearAuxiliary(CameraID camera, int nAuxiliary);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzClearAuxiliary", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzClearAuxiliaryResp" +
            "onse")]
        System.IAsyncResult BeginPtzClearAuxiliary(CameraID camera, int nAuxiliary, System.AsyncCallback callback, object asyncState);
        
        void EndPtzClearAuxiliary(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzMoveToHomePosition", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzMoveToHomePositionR" +
            "esponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzMoveToHomePositionN" +
            "extivaWSFaultFault", Name="NextivaWSFault")]
        void PtzMoveToHomePosition(CameraID camera);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzMoveToHomePosition", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzMoveToHomePositionR" +
            "esponse")]
        System.IAsyncResult BeginPtzMoveToHomePosition(CameraID camera, System.AsyncCallback callback, object asyncState);
        
        void EndPtzMoveToHomePosition(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzFlip180Degrees", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzFlip180DegreesRespo" +
            "nse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzFlip180DegreesNexti" +
            "vaWSFaultFault", Name="NextivaWSFault")]
        void PtzFlip180Degrees(CameraID camera);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzFlip180Degrees", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PtzFlip180DegreesRespo" +
            "nse")]
        System.IAsyncResult BeginPtzFlip180Degrees(CameraID camera, System.AsyncCallback callback, object asyncState);
        
        void EndPtzFlip180Degrees(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/Ping", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PingResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PingNextivaWSFault" +
            "Fault", Name="NextivaWSFault")]
        void Ping();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/Ping", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/PingResponse")]
        System.IAsyncResult BeginPing(System.AsyncCallback callback, object asyncState);
        
        void EndPing(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetEncryptionKey", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetEncryptionKeyRe" +
            "sponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetEncryptionKeyNext" +
            "ivaWSFaultFault", Name="NextivaWSFault")]
        RsaPublicKey GetEncryptionKey();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetEncryptionKey", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetEncryptionKeyRe" +
            "sponse")]
        System.IAsyncResult BeginGetEncryptionKey(System.AsyncCallback callback, object asyncState);
        
        RsaPublicKey EndGetEncryptionKey(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/Login", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/LoginResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/LoginNextivaWSFaultF" +
            "ault", Name="NextivaWSFault")]
        LoginInfo Login(string username, string password);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/Login", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/LoginResponse")]
        System.IAsyncResult BeginLogin(string username, string password, System.AsyncCallback callback, object asyncState);
        
        LoginInfo EndLogin(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/Logout", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/LogoutResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/LogoutNextivaWSFault" +
            "Fault", Name="NextivaWSFault")]
        void Logout();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/Logout", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/LogoutResponse")]
        System.IAsyncResult BeginLogout(System.AsyncCallback callback, object asyncState);
        
        void EndLogout(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetCameraBasicInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetCameraBasicInfoResp" +
            "onse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetCameraBasicInfoNext" +
            "ivaWSFaultFault", Name="NextivaWSFault")]
        CameraBasicInfo[] GetCameraBasicInfo(CameraBasicInfo filter);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetCameraBasicInfo", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetCameraBasicInfoResp" +
            "onse")]
        System.IAsyncResult BeginGetCameraBasicInfo(CameraBasicInfo filter, System.AsyncCallback callback, object asyncState);
        
        CameraBasicInfo[] EndGetCameraBasicInfo(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetCameraStatus", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetCameraStatusResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(NextivaWSFault), Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetCameraStatusNextiv" +
            "aWSFaultFault", Name="NextivaWSFault")]
        CameraStatus[] GetCameraStatus(CameraBasicInfo filter);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetCameraStatus", ReplyAction="http://schemas.syravex.com/2010/04/12/NextivaWS/IService/GetCameraStatusResponse" +
            "")]
        System.IAsyncResult BeginGetCameraStatus(CameraBasicInfo filter, System.AsyncCallback callback, object asyncState);
        
        CameraStatus[] EndGetCameraStatus(System.IAsyncResult result);
    }
}
