/*
 * Builds an RTSP request address for one codec stream on the fixed RTSP port 554. Stream settings
 * come from one pair list, and multicast settings from an optional second list. Serialize joins
 * either list with "&". BuildRequestUri puts the stream settings in the query and, for multicast
 * connections, places the multicast settings before the codec in the path. The address is rebuilt
 * on every read, so list or flag changes made after construction still appear in it.
 */
using System;
using UnitDriverCommon;
using UnitDriverBase;

namespace TelroVex
{
	internal class DrasaNoRtspRequestMsg : RequestMsg
	{
		string m_strCodec = String.Empty;
		private DrasaNoMsgParamValuePairList m_MulticastParamList;
		private DrasaNoMsgParamValuePairList m_ParamValuePairList;		
		private bool m_fMulticastConnection;
		public DrasaNoRtspRequestMsg(ConnectParams connectParams, string strCodec) : base()
		{
			m_connectParams = connectParams;
			m_strCodec = strCodec;
			m_MulticastParamList = new DrasaNoMsgParamValuePairList();
			m_ParamValuePairList = new DrasaNoMsgParamValuePairList();
		}
		
		public DrasaNoMsgParamValuePairList MulticastParamList
		{
			get
			{
				return m_MulticastParamList;
			}
			set
			{
				m_MulticastParamList = value;
			}
		}
		
		public DrasaNoMsgParamValuePairList ParamValuePairList
		{
			get
			{
				return m_ParamValuePairList;
			}
			set
			{
				m_ParamValuePairList = value;
			}
		}
		
		public bool MulticastConnection
		{
			get
			{
				return m_fMulticastConnection;
			}
			set
			{
				m_fMulticastConnection = value;
			}
		}
		
		public string Codec
		{
			get
			{
				return m_strCodec;
			}
			set
			{
				m_strCodec = value;
			}
		}
		
		public override System.Uri Uri
		{
			get
			{
				return BuildRequestUri();
			}
		}
		
		public override string Schema
		{
			get
			{
				return "rtsp";
			}
		}
		
		public override int Port
		{
			get
			{
				return 554;
			}
		}
		
		public string UriString
		{
			get
			{
				// UriBuilder escapes the "?" that BuildRequestUri puts at the start of a multicast
				// path as "%3F". This string turns every "%3F" back into a literal "?".
				return BuildRequestUri().ToString().Replace("%3F", "?");
			}
		}
		
		/// <summary>
		/// An empty list yields an empty string.
		/// </summary>
		public string Serialize(bool serializeMulticastParamList)
		{
			string strResult = String.Empty;
			
			if (serializeMulticastParamList)
			{
				int count = MulticastParamList.Count;
	
		        foreach(DrasaNoMsgParamValuePair pair in MulticastParamList)
		        {
		            strResult += pair.Serialize();
		            // IndexOf locates the pair so that no "&" is added after the last one.
		            if (MulticastParamList.IndexOf(pair) != count-1)
		            {
		            	strResult += "&";
		            }
		        }
			}
			else
			{
				int count = ParamValuePairList.Count;
				
				foreach(DrasaNoMsgParamValuePair pair in ParamValuePairList)
		        {
		            strResult += pair.Serialize();
		            if (ParamValuePairList.IndexOf(pair) != count-1)
		            {
		            	strResult += "&";
		            }
		        }		        
			}
			
	        return strResult;
		}
		
		private System.Uri BuildRequestUri()
		{
			string strPath = String.Empty;
			// The query is always present, even when the stream list is empty and it is just "?".
			string strQueryAndFragment = "?" + Serialize(false);

			if (m_fMulticastConnection)
			{
				// For codec "h264", the multicast path is "?<multicast pairs>/h264". Without
				// multicast the path is just "h264".
				strPath = "?" + Serialize(true) + "/" + m_strCodec;
			}
			else
			{
				strPath = m_strCodec;	
			}
			
			System.UriBuilder builder = new System.UriBuilder(Schema, m_connectParams.IPv4, Port, strPath, strQueryAndFragment);
			return builder.Uri;
		}
		
	}
}
