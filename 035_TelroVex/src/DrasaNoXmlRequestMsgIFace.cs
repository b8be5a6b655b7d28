using System;

namespace TelroVex
{
	/// <summary>
	/// What DrasaNoXmlPageRetriever needs of a request: the type the reply page deserializes into.
	/// </summary>
	internal interface DrasaNoXmlRequestMsgIFace
	{
		Type MangoXmlObjectToGet { get; }
	}
}
