namespace DorneRa
{
    using System;
    using System.Runtime.InteropServices;
	using System.ComponentModel;

    /// <summary>
    /// Description holds the service namespace; the numeric values are part of the COM contract.
    /// </summary>
    [ComVisible(true)]
    [Guid("08ac917f-6acd-4dad-8c06-40d9fb1e2415")]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public enum AxisWebService
    {
	    [Description("http://www.axis.com/vapix/ws/event1")]
	    E_AXISWEBSERVICE_EVENT_SERVICE = 0,
	    [Description("http://www.axis.com/vapix/ws/entry")]
	    E_AXISWEBSERVICE_ENTRY_SERVICE = 1,
		[Description("http://www.axis.com/vapix/ws/light")]
		E_AXISWEBSERVICE_LIGHT_SERVICE = 2
    };

	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("a95daa6f-1f1f-4459-ba05-a8647bf805bf")]
	[System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
	public interface IAxisWSClientProxy
	{
		/// <summary>
		/// Returned results arrive through IAxisWSClientProxyCallbacks, not as return values of
		/// these methods.
		/// </summary>
		int TransactionTimeout { get; set; }

		void CancelPendingRequest(System.Guid unitGuid);
		void GetSupportedEventsAsync(string[] eventNamespaces, IRequestContext requestContext);
		void GetSupportedServicesAsync(IRequestContext requestContext);
		void GetSupportedLightsAsync(IRequestContext requestContext);
		/// <summary>
		/// newState is 0 on, 1 off, 2 day/night sync; lightType takes ELightType values.
		/// </summary>
		void SetLightAsync(int newState, int lightType, IRequestContext requestContext);
	}

	//This interface is the callback interface that the client implemented to get
	//updated data.
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("18753bd8-108d-4333-a7bc-287e3f2ecb78")]
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
	public interface IAxisWSClientProxyCallbacks
	{
		/// <summary>
		/// DispIds are fixed for IDispatch callers and must not be renumbered.
		/// </summary>
		[DispId(1)]
		void OnSupportedEventsReceived(bool isSuccess, IRequestContext requestContext, String supportedEventsXml);
		[DispId(2)]
		void OnSupportedServicesReceived(bool isSuccess, IRequestContext requestContext, AxisWebService[] supportedServices);
		/// <summary>
		/// supportedLights is a bit mask of ELightType flags, for example 1 for IR.
		/// </summary>
		[DispId(3)]
		void OnSupportedLightsReceived(bool isSuccess, IRequestContext requestContext, int supportedLights);
		[DispId(4)]
		void OnSetLightReceived(bool isSuccess, IRequestContext requestContext);
		[DispId(5)]
		void OnDebugTraceReceived(String message);
	}

	// Caution:
	// Adding a method to the end of an interface defines a new interface version. The default COM port of an ATL object eventually includes all versions of a coclass's default interface. 
	// This can cause a cast from a coclass pointer to a default interface pointer to fail.  Because of this, a typelib registering an ATL COM class must explicitly register the most
	// recently defined version of that coclass's default interface as the default interface of the coclass element.
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("c09f2ef6-9b1b-4cc2-8ad5-20551faa0f41")]
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
	public interface IConnectionInfo
	{
		string IpAddress { get; set; }
        ushort Port { get; set; }
        bool IsUsingDigest { get; set; }
        bool IsHttpSecure { get; set; }
        string Password { get; set; }
        string UserName { get; set; }
    }

    // Caution:
    // Adding a method to the end of an interface defines a new interface version. The default COM port of an ATL object eventually includes all versions of a coclass's default interface. 
    // This can cause a cast from a coclass pointer to a default interface pointer to fail.  Because of this, a typelib registering an ATL COM class must explicitly register the most
    // recently defined version of that coclass's default interface as the default interface of the coclass element.
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("ec99d9b8-a3ca-4bda-9662-cd3eac8778f9")]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public interface IRequestContext
    {
        /// <summary>
        /// Cancellation through CancelPendingRequest is keyed by UnitGuid.
        /// </summary>
        Guid UnitGuid { get; set; }
        Guid EntityGuid { get; set; }
        /// <summary>
        /// Lets the caller match a callback to the call that produced it.
        /// </summary>
        UInt16 MessageId { get; set; }
        IConnectionInfo ConnectionInfo { get; set; }
    }

    public delegate void OnReceiveDebugTraceDelegate(string message);
    public delegate void OnReceiveSetLightDelegate(bool isSuccess, IRequestContext requestContext);
    public delegate void OnReceiveSupportedEventsDelegate(bool isSuccess, IRequestContext requestContext, String supportedEventsXml);
    public delegate void OnReceiveSupportedLightsDelegate(bool isSuccess, IRequestContext requestContext, int supportedLights);
    public delegate void OnReceiveSupportedServicesDelegate(bool isSuccess, IRequestContext requestContext, AxisWebService[] supportedServices);
}
