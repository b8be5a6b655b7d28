using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnitDriversInterfaces {
	//this is a dummy class to make sure Main assembly gets built with <ComVisible(true)> 
    [ComVisible(true)]
    [Guid("C0B5BB69-ED0D-495B-9A60-B44D7B941B9A")]
	[Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class Dummy { }

    /// <summary>
    /// Marshalled as a plain IUnknown vtable, so methods are bound by declaration order; inserting
    /// or reordering members breaks every compiled client for this GUID.
    /// </summary>
    [ComVisible(true)]
    [Guid("cefdd4ac-f524-4ebe-ab4d-1715eeb36ed2")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public interface IUnitDriverInfo {
		// Returns driver name, version (in the form of #.#.#.# format) and path to binary driver file.
		void GetDriverInfo (out string driverName, out string version, out string path);

		// Returns unique driver GUID in the GUID string format - {######}, there are total of 8 braces.
		void GetDriverGuid(out string driverGuid);

		// Returns driver discovery GUID for specified manufacturer. The user may manually add units with this driver
		// by specifying the discovery GUID and manufacturer name in the user interface.
		void GetDriverDiscoveryGuid(out string driverGuid, string manufacturer);
    }

    /// <summary>
    /// IUnknown vtable layout again: append new methods only, or give the changed contract a new
    /// GUID. Operation results are not returned here; each call pairs with a callback in
    /// IUnitDriverEvents carrying the same transactionId.
    /// </summary>
    [ComVisible(true)]
    [Guid("1ec33226-6bee-440e-b8c5-04af4e81866e")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public interface IUnitDriver : IDisposable {
		// Initializes the driver specific configuration. It can be quite different from driver to driver. Usually
		// there are values such as device resource GUID, profile name, logs path and other standard stuff located
		// here.
		void SetDriverConfig(string xmlParams);

		// Connect to the unit at the specified resource.
		void Connect(string unitGuid, string xmlParams, uint transactionId);

		// Diconnect from the unit.
		void Disconnect(string unitGuid, string xmlParams, uint transactionId);

		// Get communication capabilities from the unit.
		void GetCapabilities(string unitGuid, string xmlParams, uint transactionId);

		// Set communication commands.
		void SetConfig(string unitGuid, string xmlParams, uint transactionId);

		// Send communication commands.
		void SendCommand(string unitGuid, string xmlParams, uint transactionId);

		// Initiate firmware upgrade
		void FirmwareUpgrade(string xmlParams, uint transactionId);
	}

    /// <summary>
    /// IDispatch interface, so the host binds callbacks by DispId rather than by order; keep
    /// existing DispIds fixed when adding members. OnEvent, OnError and OnDebugTrace carry no
    /// transactionId because they are not replies to a particular request.
    /// </summary>
    [ComVisible(true)]
    [Guid("7c98199f-f9af-4f5c-99d8-aa770cd6cdb2")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public interface IUnitDriverEvents {
		// IUnitDriver.Connect() result.
        [DispId(1)]
        void OnConnect (string unitGuid, string xmlParams, uint transactionId);

		// IUnitDriver.Disconnect() result.
        [DispId(2)]
        void OnDisconnect(string unitGuid, string xmlParams, uint transactionId);

		// IUnitDriver.GetCapabilities() result.
        [DispId(3)]
        void OnGetCapabilities(string unitGuid, string xmlParams, uint transactionId);

		// IUnitDriver.SetConfig() result.
        [DispId(4)]
        void OnSetConfig(string unitGuid, string xmlParams, uint transactionId);

		// IUnitDriver.SendCommand() result.
        [DispId(5)]
        void OnSendCommand(string unitGuid, string xmlParams, uint transactionId);

		// Event notification.
        [DispId(6)]
        void OnEvent(string unitGuid, string xmlParams);

		// Error notification.
        [DispId(7)]
        void OnError(string unitGuid, string xmlParams);

		// Connection status notification.
        [DispId(8)]
        void OnStatus(string unitGuid, string xmlParams, uint transactionId);

		// Debug tracing.
        [DispId(9)]
        void OnDebugTrace(string unitGuid, string xmlParams);

		// Firmware upgrade result
        [DispId(10)]
        void OnFirmwareUpgrade(string xmlParams, uint transactionId);
    };

    /// <summary>
    /// Members are bound by position like IUnitDriver. Only GetDiscoveryCaps answers synchronously
    /// through an out parameter; configuration and command results arrive on
    /// IUnitDriverDiscoveryEvents.
    /// </summary>
    [ComVisible(true)]
    [Guid("625093d2-55c0-431d-80f1-e9ccf4ab0029")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public interface IUnitDriverDiscovery {
		// Initializes the driver specific discovery configuration.
		void SetDiscoverySpecificConfig(string xmlParams);

		// Returns the driver discovery capabilities.
		void GetDiscoveryCaps(out string xmlParams);

		// Applies the new configuration to searching process
		void SetDiscoveryConfig(string unitGuid, string xmlParams);
		// Sends the predefined command for discovering
		void SendDiscoveryCommand(string unitGuid, string xmlParams);
	}

	/// <summary>
	/// Bound by DispId; OnDiscoveryEvent is the only member here not named after a request in
	/// IUnitDriverDiscovery.
	/// </summary>
	[ComVisible(true)]
    [Guid("004a310b-65c1-424e-b5bc-ab56101843d7")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public interface IUnitDriverDiscoveryEvents {
		// Callback for sending unit discovey command
		[DispId(1)]
		void OnSendDiscoveryCommand(string unitGuid, string xmlParams);

		// Callback for discovered unit
		[DispId(2)]
        void OnDiscoveryEvent(string unitGuid, string xmlParams);

		// Callback for applying new searching configuration
		[DispId(3)]
		void OnSetDiscoveryConfig(string unitGuid, string xmlParams);
    };


    [ComVisible(true)]
    [Guid("c6cccf87-b5a8-4d28-801b-656ed3c6e06b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public interface ILogger {
		/// <summary>
		/// Sole member of the COM logging contract; with an IUnknown vtable, any added method must
		/// come after it.
		/// </summary>
		void Write (string str);
    };
}
