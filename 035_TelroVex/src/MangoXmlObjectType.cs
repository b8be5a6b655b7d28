namespace TelroVex
{
	/// <summary>
	/// The XML pages of a DrasaNo ("Mango") unit that the driver reads; DrasaNoXmlRequestMsg maps each to
	/// its page name under /user/ and to the type it deserializes into.
	/// </summary>
	public enum MangoXmlObjectType
	{
		NetworkSettings,
		AnalogVideoSettings,
		TTLIn_Status,
		TTLOut_Status,
		VideoAnalyticsEventManager,
	}
}
