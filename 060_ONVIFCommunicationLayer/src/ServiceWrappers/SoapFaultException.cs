/*
 * An exception that carries a parsed SoapFault and takes its message from the fault's Reason.
 * ToString joins that message, the message of each inner exception down the chain and the fault's
 * own text. ContainsSubcode checks the two subcodes against given fragments so callers can branch
 * on specific fault kinds.
 */
using System;
using System.Linq;
using System.Text;

namespace ONVIFCommunicationLayer.ServiceWrappers
{
	public class SoapFaultException : Exception
	{
		private SoapFault m_soapFault;
		public SoapFault SoapFault
		{
			get { return m_soapFault; }
			set { m_soapFault = value; }
		}

		/// <summary>
		/// soapFault.Reason is read before the base constructor runs, so a null soapFault throws
		/// NullReferenceException here.
		/// </summary>
		public SoapFaultException(SoapFault soapFault) : base(soapFault.Reason)
		{
			m_soapFault = soapFault;
		}

		public SoapFaultException(SoapFault soapFault, Exception innerException) : base(soapFault.Reason, innerException)
		{
			m_soapFault = soapFault;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Message);

			Exception innerEx = InnerException;
			while (innerEx != null)
			{
				sb.Append("\r\nInnerException:\r\n");
				sb.AppendLine(innerEx.Message);

				innerEx = innerEx.InnerException;
			}

			if (m_soapFault != null)
			{
				sb.AppendLine(m_soapFault.ToString());
			}

			return sb.ToString();
		}

		/// <summary>
		/// checks if Fault subcodes contain any of the provided subcodes 
		/// </summary>
		/// <param name="subCodes"></param>
		/// <returns></returns>
		public bool ContainsSubcode(params string[] subCodes)
		{
			if (SoapFault == null || (string.IsNullOrEmpty(SoapFault.Subcode1) && string.IsNullOrEmpty(SoapFault.Subcode2)))
				return false;

			// Uses ordinal substring matching, so "InvalidArgVal" matches "ter:InvalidArgVal". An
			// empty fragment matches any non-empty subcode, and passing no fragments returns
			// false.
			return subCodes.Any(subCode =>
				(!string.IsNullOrEmpty(SoapFault.Subcode1) && SoapFault.Subcode1.Contains(subCode)) ||
				(!string.IsNullOrEmpty(SoapFault.Subcode2) && SoapFault.Subcode2.Contains(subCode)));
		}

	}
}
