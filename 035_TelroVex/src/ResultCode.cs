namespace TelroVex
{
	/// <summary>
	/// The code a DrasaNo CGI reply line carries ("name=value&amp;code text&lt;BR&gt;"), read by
	/// DrasaNoHttpPageRetriever: OK and ACCEPTED keep the value, UNABLE_TO_PROCESS and NOT_ADMITTED mean
	/// a value the unit refused, any other code an internal error.
	/// </summary>
	public enum ResultCode
	{
		OK = 200,
		ACCEPTED = 202,
		NOT_ADMITTED = 403,
		UNABLE_TO_PROCESS = 422,
	}
}
