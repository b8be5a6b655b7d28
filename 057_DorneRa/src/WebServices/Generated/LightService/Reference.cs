namespace DorneRa.WebServices.Generated.LightService {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CommonBinding", Namespace="http://www.axis.com/vapix/ws/light")]
    public class CommonBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ActivateLightOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeactivateLightOperationCompleted;
        
        private System.Threading.SendOrPostCallback EnableLightOperationCompleted;
        
        private System.Threading.SendOrPostCallback DisableLightOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetLightStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetLightInformationOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetServiceCapabilitiesOperationCompleted;
        
        /// <remarks/>
        public CommonBinding() {
            this.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
        }
        
        /// <remarks/>
        public event ActivateLightCompletedEventHandler ActivateLightCompleted;
        
        /// <remarks/>
        public event DeactivateLightCompletedEventHandler DeactivateLightCompleted;
        
        /// <remarks/>
        public event EnableLightCompletedEventHandler EnableLightCompleted;
        
        /// <remarks/>
        public event DisableLightCompletedEventHandler DisableLightCompleted;
        
        /// <remarks/>
        public event GetLightStatusCompletedEventHandler GetLightStatusCompleted;
        
        /// <remarks/>
        public event GetLightInformationCompletedEventHandler GetLightInformationCompleted;
        
        /// <remarks/>
        public event GetServiceCapabilitiesCompletedEventHandler GetServiceCapabilitiesCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/ActivateLight", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ActivateLight(string LightID) {
            this.Invoke("ActivateLight", new object[] {
                        LightID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginActivateLight(string LightID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ActivateLight", new object[] {
                        LightID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndActivateLight(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void ActivateLightAsync(string LightID) {
            this.ActivateLightAsync(LightID, null);
        }
        
        /// <remarks/>
        public void ActivateLightAsync(string LightID, object userState) {
            if ((this.ActivateLightOperationCompleted == null)) {
                this.ActivateLightOperationCompleted = new System.Threading.SendOrPostCallback(this.OnActivateLightOperationCompleted);
            }
            this.InvokeAsync("ActivateLight", new object[] {
                        LightID}, this.ActivateLightOperationCompleted, userState);
        }
        
        private void OnActivateLightOperationCompleted(object arg) {
            if ((this.ActivateLightCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ActivateLightCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/DeactivateLight", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeactivateLight(string LightID) {
            this.Invoke("DeactivateLight", new object[] {
                        LightID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeactivateLight(string LightID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeactivateLight", new object[] {
                        LightID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndDeactivateLight(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void DeactivateLightAsync(string LightID) {
            this.DeactivateLightAsync(LightID, null);
        }
        
        /// <remarks/>
        public void DeactivateLightAsync(string LightID, object userState) {
            if ((this.DeactivateLightOperationCompleted == null)) {
                this.DeactivateLightOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeactivateLightOperationCompleted);
            }
            this.InvokeAsync("DeactivateLight", new object[] {
                        LightID}, this.DeactivateLightOperationCompleted, userState);
        }
        
        private void OnDeactivateLightOperationCompleted(object arg) {
            if ((this.DeactivateLightCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeactivateLightCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/EnableLight", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void EnableLight(string LightID) {
            this.Invoke("EnableLight", new object[] {
                        LightID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginEnableLight(string LightID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("EnableLight", new object[] {
                        LightID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndEnableLight(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void EnableLightAsync(string LightID) {
            this.EnableLightAsync(LightID, null);
        }
        
        /// <remarks/>
        public void EnableLightAsync(string LightID, object userState) {
            if ((this.EnableLightOperationCompleted == null)) {
                this.EnableLightOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEnableLightOperationCompleted);
            }
            this.InvokeAsync("EnableLight", new object[] {
                        LightID}, this.EnableLightOperationCompleted, userState);
        }
        
        private void OnEnableLightOperationCompleted(object arg) {
            if ((this.EnableLightCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EnableLightCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/EnableLight", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DisableLight(string LightID) {
            this.Invoke("DisableLight", new object[] {
                        LightID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDisableLight(string LightID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DisableLight", new object[] {
                        LightID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndDisableLight(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void DisableLightAsync(string LightID) {
            this.DisableLightAsync(LightID, null);
        }
        
        /// <remarks/>
        public void DisableLightAsync(string LightID, object userState) {
            if ((this.DisableLightOperationCompleted == null)) {
                this.DisableLightOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDisableLightOperationCompleted);
            }
            this.InvokeAsync("DisableLight", new object[] {
                        LightID}, this.DisableLightOperationCompleted, userState);
        }
        
        private void OnDisableLightOperationCompleted(object arg) {
            if ((this.DisableLightCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DisableLightCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/GetLightStatus", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Status")]
        public bool GetLightStatus(string LightID) {
            object[] results = this.Invoke("GetLightStatus", new object[] {
                        LightID});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetLightStatus(string LightID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetLightStatus", new object[] {
                        LightID}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndGetLightStatus(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void GetLightStatusAsync(string LightID) {
            this.GetLightStatusAsync(LightID, null);
        }
        
        /// <remarks/>
        public void GetLightStatusAsync(string LightID, object userState) {
            if ((this.GetLightStatusOperationCompleted == null)) {
                this.GetLightStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLightStatusOperationCompleted);
            }
            this.InvokeAsync("GetLightStatus", new object[] {
                        LightID}, this.GetLightStatusOperationCompleted, userState);
        }
        
        private void OnGetLightStatusOperationCompleted(object arg) {
            if ((this.GetLightStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLightStatusCompleted(this, new GetLightStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/GetLightInformation", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("LightInfo")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public LightInformation[] GetLightInformation() {
            object[] results = this.Invoke("GetLightInformation", new object[0]);
            return ((LightInformation[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetLightInformation(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetLightInformation", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public LightInformation[] EndGetLightInformation(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((LightInformation[])(results[0]));
        }
        
        /// <remarks/>
        public void GetLightInformationAsync() {
            this.GetLightInformationAsync(null);
        }
        
        /// <remarks/>
        public void GetLightInformationAsync(object userState) {
            if ((this.GetLightInformationOperationCompleted == null)) {
                this.GetLightInformationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLightInformationOperationCompleted);
            }
            this.InvokeAsync("GetLightInformation", new object[0], this.GetLightInformationOperationCompleted, userState);
        }
        
        private void OnGetLightInformationOperationCompleted(object arg) {
            if ((this.GetLightInformationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLightInformationCompleted(this, new GetLightInformationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/GetServiceCapabilities", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Capabilities")]
        public Capabilities GetServiceCapabilities() {
            object[] results = this.Invoke("GetServiceCapabilities", new object[0]);
            return ((Capabilities)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetServiceCapabilities(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetServiceCapabilities", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public Capabilities EndGetServiceCapabilities(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Capabilities)(results[0]));
        }
        
        /// <remarks/>
        public void GetServiceCapabilitiesAsync() {
            this.GetServiceCapabilitiesAsync(null);
        }
        
        /// <remarks/>
        public void GetServiceCapabilitiesAsync(object userState) {
            if ((this.GetServiceCapabilitiesOperationCompleted == null)) {
                this.GetServiceCapabilitiesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetServiceCapabilitiesOperationCompleted);
            }
            this.InvokeAsync("GetServiceCapabilities", new object[0], this.GetServiceCapabilitiesOperationCompleted, userState);
        }
        
        private void OnGetServiceCapabilitiesOperationCompleted(object arg) {
            if ((this.GetServiceCapabilitiesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetServiceCapabilitiesCompleted(this, new GetServiceCapabilitiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
    [System.Web.Services.WebServiceBindingAttribute(Name="IntensityBinding", Namespace="http://www.axis.com/vapix/ws/light")]
    public class IntensityBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback SetAutomaticIntensityModeOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetManualIntensityOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetManualIntensityOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCurrentIntensityOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetValidIntensityOperationCompleted;
        
        /// <remarks/>
        public IntensityBinding() {
            this.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
        }
        
        /// <remarks/>
        public event SetAutomaticIntensityModeCompletedEventHandler SetAutomaticIntensityModeCompleted;
        
        /// <remarks/>
        public event SetManualIntensityCompletedEventHandler SetManualIntensityCompleted;
        
        /// <remarks/>
        public event GetManualIntensityCompletedEventHandler GetManualIntensityCompleted;
        
        /// <remarks/>
        public event GetCurrentIntensityCompletedEventHandler GetCurrentIntensityCompleted;
        
        /// <remarks/>
        public event GetValidIntensityCompletedEventHandler GetValidIntensityCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/SetAutomaticIntensityMode", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetAutomaticIntensityMode(string LightID, bool Automatic) {
            this.Invoke("SetAutomaticIntensityMode", new object[] {
                        LightID,
                        Automatic});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetAutomaticIntensityMode(string LightID, bool Automatic, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetAutomaticIntensityMode", new object[] {
                        LightID,
                        Automatic}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSetAutomaticIntensityMode(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void SetAutomaticIntensityModeAsync(string LightID, bool Automatic) {
            this.SetAutomaticIntensityModeAsync(LightID, Automatic, null);
        }
        
        /// <remarks/>
        public void SetAutomaticIntensityModeAsync(string LightID, bool Automatic, object userState) {
            if ((this.SetAutomaticIntensityModeOperationCompleted == null)) {
                this.SetAutomaticIntensityModeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetAutomaticIntensityModeOperationCompleted);
            }
            this.InvokeAsync("SetAutomaticIntensityMode", new object[] {
                        LightID,
                        Automatic}, this.SetAutomaticIntensityModeOperationCompleted, userState);
        }
        
        private void OnSetAutomaticIntensityModeOperationCompleted(object arg) {
            if ((this.SetAutomaticIntensityModeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetAutomaticIntensityModeCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/SetManualIntensity", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetManualIntensity(string LightID, int Intensity) {
            this.Invoke("SetManualIntensity", new object[] {
                        LightID,
                        Intensity});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetManualIntensity(string LightID, int Intensity, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetManualIntensity", new object[] {
                        LightID,
                        Intensity}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSetManualIntensity(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void SetManualIntensityAsync(string LightID, int Intensity) {
            this.SetManualIntensityAsync(LightID, Intensity, null);
        }
        
        /// <remarks/>
        public void SetManualIntensityAsync(string LightID, int Intensity, object userState) {
            if ((this.SetManualIntensityOperationCompleted == null)) {
                this.SetManualIntensityOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetManualIntensityOperationCompleted);
            }
            this.InvokeAsync("SetManualIntensity", new object[] {
                        LightID,
                        Intensity}, this.SetManualIntensityOperationCompleted, userState);
        }
        
        private void OnSetManualIntensityOperationCompleted(object arg) {
            if ((this.SetManualIntensityCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetManualIntensityCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/GetManualIntensity", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Intensity")]
        public int GetManualIntensity(string LightID) {
            object[] results = this.Invoke("GetManualIntensity", new object[] {
                        LightID});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetManualIntensity(string LightID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetManualIntensity", new object[] {
                        LightID}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndGetManualIntensity(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void GetManualIntensityAsync(string LightID) {
            this.GetManualIntensityAsync(LightID, null);
        }
        
        /// <remarks/>
        public void GetManualIntensityAsync(string LightID, object userState) {
            if ((this.GetManualIntensityOperationCompleted == null)) {
                this.GetManualIntensityOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetManualIntensityOperationCompleted);
            }
            this.InvokeAsync("GetManualIntensity", new object[] {
                        LightID}, this.GetManualIntensityOperationCompleted, userState);
        }
        
        private void OnGetManualIntensityOperationCompleted(object arg) {
            if ((this.GetManualIntensityCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetManualIntensityCompleted(this, new GetManualIntensityCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/GetCurrentIntensity", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Intensity")]
        public int GetCurrentIntensity(string LightID) {
            object[] results = this.Invoke("GetCurrentIntensity", new object[] {
                        LightID});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetCurrentIntensity(string LightID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetCurrentIntensity", new object[] {
                        LightID}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndGetCurrentIntensity(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void GetCurrentIntensityAsync(string LightID) {
            this.GetCurrentIntensityAsync(LightID, null);
        }
        
        /// <remarks/>
        public void GetCurrentIntensityAsync(string LightID, object userState) {
            if ((this.GetCurrentIntensityOperationCompleted == null)) {
                this.GetCurrentIntensityOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCurrentIntensityOperationCompleted);
            }
            this.InvokeAsync("GetCurrentIntensity", new object[] {
                        LightID}, this.GetCurrentIntensityOperationCompleted, userState);
        }
        
        private void OnGetCurrentIntensityOperationCompleted(object arg) {
            if ((this.GetCurrentIntensityCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCurrentIntensityCompleted(this, new GetCurrentIntensityCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.axis.com/vapix/ws/light/GetValidIntensity", RequestNamespace="http://www.axis.com/vapix/ws/light", ResponseNamespace="http://www.axis.com/vapix/ws/light", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("RangeList")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public IntRange[] GetValidIntensity(string LightID) {
            object[] results = this.Invoke("GetValidIntensity", new object[] {
                        LightID});
            return ((IntRange[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetValidIntensity(string LightID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetValidIntensity", new object[] {
                        LightID}, callback, asyncState);
        }
        
        /// <remarks/>
        public IntRange[] EndGetValidIntensity(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((IntRange[])(results[0]));
        }
        
        /// <remarks/>
        public void GetValidIntensityAsync(string LightID) {
            this.GetValidIntensityAsync(LightID, null);
        }
        
        /// <remarks/>
        public void GetValidIntensityAsync(string LightID, object userState) {
            if ((this.GetValidIntensityOperationCompleted == null)) {
                this.GetValidIntensityOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetValidIntensityOperationCompleted);
            }
            this.InvokeAsync("GetValidIntensity", new object[] {
                        LightID}, this.GetValidIntensityOperationCompleted, userState);
        }
        
        private void OnGetValidIntensityOperationCompleted(object arg) {
            if ((this.GetValidIntensityCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetValidIntensityCompleted(this, new GetValidIntensityCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
