#pragma warning disable 1591

namespace DorneRa.WebServices.Generated.LightService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AngleOfIlluminationBinding", Namespace="http://www.axis.com/vapix/ws/light")]
    public class AngleOfIlluminationBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback SetManualAngleOfIlluminationOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetManualAngleOfIlluminationOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCurrentAngleOfIlluminationOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetAutomaticAngleOfIlluminationModeOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetValidAngleOfIlluminationOperationCompleted;
        
        /// <remarks/>
        public AngleOfIlluminationBinding() {
            this.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
        }
        
        /// <remarks/>
        public event SetManualAngleOfIlluminationCompletedEventHandler SetManualAngleOfIlluminationCompleted;
        
        /// <remarks/>
        public event GetManualAngleOfIlluminationCompletedEventHandler GetManualAngleOfIlluminationCompleted;
        
        /// <remarks/>
        public event GetCurrentAngleOfIlluminationCompletedEventHandler GetCurrentAngleOfIlluminationCompleted;
        
        /// <remarks/>
        public event SetAutomaticAngleOfIlluminationModeCompletedEventHandler SetAutomaticAngleOfIlluminationModeCompleted;
        
        /// <remarks/>
        public event GetValidAngleOfIlluminationCompletedEventHandler GetValidAngleOfIlluminationCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/SetManualAngleOfIllumination", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetManualAngleOfIllumination(string LightID, int AngleOfIllumination) {
            this.Invoke("SetManualAngleOfIllumination", new object[] {
                        LightID,
                        AngleOfIllumination});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetManualAngleOfIllumination(string LightID, int AngleOfIllumination, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetManualAngleOfIllumination", new object[] {
                        LightID,
                        AngleOfIllumination}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSetManualAngleOfIllumination(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void SetManualAngleOfIlluminationAsync(string LightID, int AngleOfIllumination) {
            this.SetManualAngleOfIlluminationAsync(LightID, AngleOfIllumination, null);
        }
        
        /// <remarks/>
        public void SetManualAngleOfIlluminationAsync(string LightID, int AngleOfIllumination, object userState) {
            if ((this.SetManualAngleOfIlluminationOperationCompleted == null)) {
                this.SetManualAngleOfIlluminationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetManualAngleOfIlluminationOperationCompleted);
            }
            this.InvokeAsync("SetManualAngleOfIllumination", new object[] {
                        LightID,
                        AngleOfIllumination}, this.SetManualAngleOfIlluminationOperationCompleted, userState);
        }
        
        private void OnSetManualAngleOfIlluminationOperationCompleted(object arg) {
            if ((this.SetManualAngleOfIlluminationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetManualAngleOfIlluminationCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/GetManualAngleOfIllumination", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("AngleOfIllumination")]
        public int GetManualAngleOfIllumination(string LightID) {
            object[] results = this.Invoke("GetManualAngleOfIllumination", new object[] {
                        LightID});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetManualAngleOfIllumination(string LightID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetManualAngleOfIllumination", new object[] {
                        LightID}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndGetManualAngleOfIllumination(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void GetManualAngleOfIlluminationAsync(string LightID) {
            this.GetManualAngleOfIlluminationAsync(LightID, null);
        }
        
        /// <remarks/>
        public void GetManualAngleOfIlluminationAsync(string LightID, object userState) {
            if ((this.GetManualAngleOfIlluminationOperationCompleted == null)) {
                this.GetManualAngleOfIlluminationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetManualAngleOfIlluminationOperationCompleted);
            }
            this.InvokeAsync("GetManualAngleOfIllumination", new object[] {
                        LightID}, this.GetManualAngleOfIlluminationOperationCompleted, userState);
        }
        
        private void OnGetManualAngleOfIlluminationOperationCompleted(object arg) {
            if ((this.GetManualAngleOfIlluminationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetManualAngleOfIlluminationCompleted(this, new GetManualAngleOfIlluminationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/GetCurrentAngleOfIllumination", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("AngleOfIllumination")]
        public int GetCurrentAngleOfIllumination(string LightID) {
            object[] results = this.Invoke("GetCurrentAngleOfIllumination", new object[] {
                        LightID});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetCurrentAngleOfIllumination(string LightID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetCurrentAngleOfIllumination", new object[] {
                        LightID}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndGetCurrentAngleOfIllumination(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void GetCurrentAngleOfIlluminationAsync(string LightID) {
            this.GetCurrentAngleOfIlluminationAsync(LightID, null);
        }
        
        /// <remarks/>
        public void GetCurrentAngleOfIlluminationAsync(string LightID, object userState) {
            if ((this.GetCurrentAngleOfIlluminationOperationCompleted == null)) {
                this.GetCurrentAngleOfIlluminationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCurrentAngleOfIlluminationOperationCompleted);
            }
            this.InvokeAsync("GetCurrentAngleOfIllumination", new object[] {
                        LightID}, this.GetCurrentAngleOfIlluminationOperationCompleted, userState);
        }
        
        private void OnGetCurrentAngleOfIlluminationOperationCompleted(object arg) {
            if ((this.GetCurrentAngleOfIlluminationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCurrentAngleOfIlluminationCompleted(this, new GetCurrentAngleOfIlluminationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/SetAutomaticAngleOfIlluminationMode", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetAutomaticAngleOfIlluminationMode(string LightID, bool Automatic) {
            this.Invoke("SetAutomaticAngleOfIlluminationMode", new object[] {
                        LightID,
                        Automatic});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetAutomaticAngleOfIlluminationMode(string LightID, bool Automatic, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetAutomaticAngleOfIlluminationMode", new object[] {
                        LightID,
                        Automatic}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSetAutomaticAngleOfIlluminationMode(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void SetAutomaticAngleOfIlluminationModeAsync(string LightID, bool Automatic) {
            this.SetAutomaticAngleOfIlluminationModeAsync(LightID, Automatic, null);
        }
        
        /// <remarks/>
        public void SetAutomaticAngleOfIlluminationModeAsync(string LightID, bool Automatic, object userState) {
            if ((this.SetAutomaticAngleOfIlluminationModeOperationCompleted == null)) {
                this.SetAutomaticAngleOfIlluminationModeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetAutomaticAngleOfIlluminationModeOperationCompleted);
            }
            this.InvokeAsync("SetAutomaticAngleOfIlluminationMode", new object[] {
                        LightID,
                        Automatic}, this.SetAutomaticAngleOfIlluminationModeOperationCompleted, userState);
        }
        
        private void OnSetAutomaticAngleOfIlluminationModeOperationCompleted(object arg) {
            if ((this.SetAutomaticAngleOfIlluminationModeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetAutomaticAngleOfIlluminationModeCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/GetValidAngleOfIllumination", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("RangeList")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public IntRange[] GetValidAngleOfIllumination(string LightID) {
            object[] results = this.Invoke("GetValidAngleOfIllumination", new object[] {
                        LightID});
            return ((IntRange[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetValidAngleOfIllumination(string LightID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetValidAngleOfIllumination", new object[] {
                        LightID}, callback, asyncState);
        }
        
        /// <remarks/>
        public IntRange[] EndGetValidAngleOfIllumination(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((IntRange[])(results[0]));
        }
        
        /// <remarks/>
        public void GetValidAngleOfIlluminationAsync(string LightID) {
            this.GetValidAngleOfIlluminationAsync(LightID, null);
        }
        
        /// <remarks/>
        public void GetValidAngleOfIlluminationAsync(string LightID, object userState) {
            if ((this.GetValidAngleOfIlluminationOperationCompleted == null)) {
                this.GetValidAngleOfIlluminationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetValidAngleOfIlluminationOperationCompleted);
            }
            this.InvokeAsync("GetValidAngleOfIllumination", new object[] {
                        LightID}, this.GetValidAngleOfIlluminationOperationCompleted, userState);
        }
        
        private void OnGetValidAngleOfIlluminationOperationCompleted(object arg) {
            if ((this.GetValidAngleOfIlluminationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetValidAngleOfIlluminationCompleted(this, new GetValidAngleOfIlluminationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="DayNightSynchronizeBinding", Namespace="http://www.axis.com/vapix/ws/light")]
    public class DayNightSynchronizeBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback SetLightSynchronizeDayNightModeOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetLightSynchronizeDayNightModeOperationCompleted;
        
        /// <remarks/>
        public DayNightSynchronizeBinding() {
            this.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
        }
        
        /// <remarks/>
        public event SetLightSynchronizeDayNightModeCompletedEventHandler SetLightSynchronizeDayNightModeCompleted;
        
        /// <remarks/>
        public event GetLightSynchronizeDayNightModeCompletedEventHandler GetLightSynchronizeDayNightModeCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/SetLightSynchronizeDayNightMode", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetLightSynchronizeDayNightMode(string LightID, bool Synchronize) {
            this.Invoke("SetLightSynchronizeDayNightMode", new object[] {
                        LightID,
                        Synchronize});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetLightSynchronizeDayNightMode(string LightID, bool Synchronize, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetLightSynchronizeDayNightMode", new object[] {
                        LightID,
                        Synchronize}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSetLightSynchronizeDayNightMode(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void SetLightSynchronizeDayNightModeAsync(string LightID, bool Synchronize) {
            this.SetLightSynchronizeDayNightModeAsync(LightID, Synchronize, null);
        }
        
        /// <remarks/>
        public void SetLightSynchronizeDayNightModeAsync(string LightID, bool Synchronize, object userState) {
            if ((this.SetLightSynchronizeDayNightModeOperationCompleted == null)) {
                this.SetLightSynchronizeDayNightModeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetLightSynchronizeDayNightModeOperationCompleted);
            }
            this.InvokeAsync("SetLightSynchronizeDayNightMode", new object[] {
                        LightID,
                        Synchronize}, this.SetLightSynchronizeDayNightModeOperationCompleted, userState);
        }
        
        private void OnSetLightSynchronizeDayNightModeOperationCompleted(object arg) {
            if ((this.SetLightSynchronizeDayNightModeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetLightSynchronizeDayNightModeCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/GetLightSynchronizeDayNightMode", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("DayNightSync")]
        public bool GetLightSynchronizeDayNightMode(string LightID) {
            object[] results = this.Invoke("GetLightSynchronizeDayNightMode", new object[] {
                        LightID});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetLightSynchronizeDayNightMode(string LightID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetLightSynchronizeDayNightMode", new object[] {
                        LightID}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndGetLightSynchronizeDayNightMode(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void GetLightSynchronizeDayNightModeAsync(string LightID) {
            this.GetLightSynchronizeDayNightModeAsync(LightID, null);
        }
        
        /// <remarks/>
        public void GetLightSynchronizeDayNightModeAsync(string LightID, object userState) {
            if ((this.GetLightSynchronizeDayNightModeOperationCompleted == null)) {
                this.GetLightSynchronizeDayNightModeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLightSynchronizeDayNightModeOperationCompleted);
            }
            this.InvokeAsync("GetLightSynchronizeDayNightMode", new object[] {
                        LightID}, this.GetLightSynchronizeDayNightModeOperationCompleted, userState);
        }
        
        private void OnGetLightSynchronizeDayNightModeOperationCompleted(object arg) {
            if ((this.GetLightSynchronizeDayNightModeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLightSynchronizeDayNightModeCompleted(this, new GetLightSynchronizeDayNightModeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.axis.com/vapix/ws/light")]
    public class LightInformation {
        
        private string lightIDField;
        
        private string lightTypeField;
        
        private bool enabledField;
        
        private bool synchronizeDayNightModeField;
        
        private bool lightStateField;
        
        private bool automaticIntensityModeField;
        
        private bool automaticAngleOfIlluminationModeField;
        
        private bool errorField;
        
        private string errorInfoField;
        
        /// <remarks/>
        public string LightID {
            get {
                return this.lightIDField;
            }
            set {
                this.lightIDField = value;
            }
        }
        
        /// <remarks/>
        public string LightType {
            get {
                return this.lightTypeField;
            }
            set {
                this.lightTypeField = value;
            }
        }
        
        /// <remarks/>
        public bool Enabled {
            get {
                return this.enabledField;
            }
            set {
                this.enabledField = value;
            }
        }
        
        /// <remarks/>
        public bool SynchronizeDayNightMode {
            get {
                return this.synchronizeDayNightModeField;
            }
            set {
                this.synchronizeDayNightModeField = value;
            }
        }
        
        /// <remarks/>
        public bool LightState {
            get {
                return this.lightStateField;
            }
            set {
                this.lightStateField = value;
            }
        }
        
        /// <remarks/>
        public bool AutomaticIntensityMode {
            get {
                return this.automaticIntensityModeField;
            }
            set {
                this.automaticIntensityModeField = value;
            }
        }
        
        /// <remarks/>
        public bool AutomaticAngleOfIlluminationMode {
            get {
                return this.automaticAngleOfIlluminationModeField;
            }
            set {
                this.automaticAngleOfIlluminationModeField = value;
            }
        }
        
        /// <remarks/>
        public bool Error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
        
        /// <remarks/>
        public string ErrorInfo {
            get {
                return this.errorInfoField;
            }
            set {
                this.errorInfoField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.axis.com/vapix/ws/light")]
    public class IntRange {
        
        private string lowField;
        
        private string highField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Low {
            get {
                return this.lowField;
            }
            set {
                this.lowField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string High {
            get {
                return this.highField;
            }
            set {
                this.highField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.axis.com/vapix/ws/light")]
    public class Capabilities {
        
        private bool automaticIntensitySupportField;
        
        private bool manualIntensitySupportField;
        
        private bool getCurrentIntensitySupportField;
        
        private bool manualAngleOfIlluminationSupportField;
        
        private bool automaticAngleOfIlluminationSupportField;
        
        private bool dayNightSynchronizeSupportField;
        
        /// <remarks/>
        public bool AutomaticIntensitySupport {
            get {
                return this.automaticIntensitySupportField;
            }
            set {
                this.automaticIntensitySupportField = value;
            }
        }
        
        /// <remarks/>
        public bool ManualIntensitySupport {
            get {
                return this.manualIntensitySupportField;
            }
            set {
                this.manualIntensitySupportField = value;
            }
        }
        
        /// <remarks/>
        public bool GetCurrentIntensitySupport {
            get {
                return this.getCurrentIntensitySupportField;
            }
            set {
                this.getCurrentIntensitySupportField = value;
            }
        }
        
        /// <remarks/>
        public bool ManualAngleOfIlluminationSupport {
            get {
                return this.manualAngleOfIlluminationSupportField;
            }
            set {
                this.manualAngleOfIlluminationSupportField = value;
            }
        }
        
        /// <remarks/>
        public bool AutomaticAngleOfIlluminationSupport {
            get {
                return this.automaticAngleOfIlluminationSupportField;
            }
            set {
                this.automaticAngleOfIlluminationSupportField = value;
            }
        }
        
        /// <remarks/>
        public bool DayNightSynchronizeSupport {
            get {
                return this.dayNightSynchronizeSupportField;
            }
            set {
                this.dayNightSynchronizeSupportField = value;
            }
        }
    }
}

#pragma warning restore 1591
