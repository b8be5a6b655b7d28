/*
 * Declares delegate types whose parameter lists match, one for one, the callbacks of
 * IUnitDriverEvents and IUnitDriverDiscoveryEvents, so a method with a callback's exact signature
 * fits its matching delegate.
 */
namespace UnitDriversInterfaces {

	public delegate void OnConnectDelegate (string unitGuid, string xmlParams, uint transactionId);
	public delegate void OnDisconnectDelegate (string unitGuid, string xmlParams, uint transactionId);
	public delegate void OnGetCapabilitiesDelegate (string unitGuid, string xmlParams, uint transactionId);
	public delegate void OnSetConfigDelegate (string unitGuid, string xmlParams, uint transactionId);
	public delegate void OnSendCommandDelegate (string unitGuid, string xmlParams, uint transactionId);
	/// <summary>
	/// Event and error notifications carry no transactionId, unlike the per-request results above,
	/// just as OnEvent and OnError do not.
	/// </summary>
	public delegate void OnEventDelegate (string unitGuid, string xmlParams);
	public delegate void OnErrorDelegate (string unitGuid, string xmlParams);
	public delegate void OnStatusDelegate (string unitGuid, string xmlParams, uint transactionId);
	/// <summary>
	/// The three discovery delegates also omit transactionId, matching IUnitDriverDiscoveryEvents.
	/// </summary>
	public delegate void OnSendDiscoveryCommandDelegate (string unitGuid, string xmlParams);
	public delegate void OnDiscoveryEventDelegate (string unitGuid, string xmlParams);
	public delegate void OnSetDiscoveryConfigDelegate (string unitGuid, string xmlParams);
	public delegate void OnDebugTraceDelegate (string unitGuid, string xmlParams);
	/// <summary>
	/// Has no unitGuid parameter, matching OnFirmwareUpgrade.
	/// </summary>
	public delegate void OnFirmwareUpgradeDelegate (string xmlParams, uint transactionId);

}
