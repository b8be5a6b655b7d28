namespace Lantedor.AccessControl.AccessManager.Config
{
	/// <summary>
	/// When the TCP connections between the Access Manager and its units are cut (the general
	/// configuration's cutTcpConnectionsToUnit setting).
	/// </summary>
	public enum CutTcpConnections
	{
		/// <summary>Once the unit has not answered within its timeout.</summary>
		AfterTimeout,
	}
}
