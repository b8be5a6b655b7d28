/*
 * Describes an HTTP request whose address is rebuilt on every read of Uri from the connection's
 * IPv4 host, its control port and the path given at construction.
 */
using System;
using UnitDriverCommon;
using UnitDriverBase;

namespace TelroVex
{
	internal class DrasaNoHttpRequestMsg : RequestMsg
	{
		private string m_requestPath;
		
		public DrasaNoHttpRequestMsg(ConnectParams connectParams,
									  string requestPath) : base()
		{
			m_connectParams = connectParams;
			m_requestPath = requestPath;
		}


		public override System.Uri Uri
		{
			get
			{
				return BuildRequestUri();
			}
		}
		
		private Uri BuildRequestUri()
		{
			// The scheme comes from the inherited Schema, and the port is the connection's
			// ControlPort rather than the inherited Port.
			System.UriBuilder builder = new UriBuilder(Schema, m_connectParams.IPv4, (int)m_connectParams.ControlPort, m_requestPath);

			return builder.Uri;
		}
		
	}
}
