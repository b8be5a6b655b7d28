namespace TelroVex.Xml_Messages
{
	/// <summary>
	/// An XML object of a DrasaNo unit that can be written back: DrasaNoXmlSetRequestMsg posts it to
	/// /user/{CgiName}.cgi.
	/// </summary>
	public interface IDrasaNoXmlMessage
	{
		string CgiName { get; }
	}
}
