using System;
using System.Text;

namespace OnSSIService
{ 
    /// <summary>
    /// An exception representing a Soap Fault.  It can also serve as a generic exception.
    /// </summary>
    public class SoapFaultException : Exception
    {
        #region Private Member Variables

        SoapFault m_soapFault;

        #endregion Private Member Variables

        /// <summary>
        /// The Soap Fault property.
        /// </summary>
        public SoapFault SoapFault
        {
            get { return m_soapFault; }
            set { m_soapFault = value; }
        }

        /// <summary>
        /// Constructor for a SOAP Fault exception
        /// </summary>
        /// <param name="soapFault">The SOAP Fault</param>
        public SoapFaultException(SoapFault soapFault)
            : base(soapFault.Reason)
        {
            // The message comes from soapFault.Reason, so a null soapFault throws before this body
            // runs.
            m_soapFault = soapFault;
        }

        /// <summary>
        /// Constructor for the SOAP fault exception
        /// </summary>
        /// <param name="soapFault">The SOAP Fault</param>
        /// <param name="innerException">Exception to insert within this exception</param>
        public SoapFaultException(SoapFault soapFault, Exception innerException)
            : base(soapFault.Reason, innerException)
        {
            m_soapFault = soapFault;
        }

        /// <summary>
        /// Returns a string representing the contents of the SOAP Fault
        /// </summary>
        /// <returns>The string representing the SOAP fault</returns>
        public override string ToString()
        {
            string returnString;
            StringBuilder exceptionString = new StringBuilder();

            // The output holds messages only, with no stack traces: this message, then every inner
            // message, then the fault fields.
            exceptionString.Append(Message);

            Exception iterator = InnerException;

            while (iterator != null)
            {
                exceptionString.Append("\r\nInnerException:\r\n");
                exceptionString.AppendLine(iterator.Message);

                iterator = iterator.InnerException;
            }

            if (m_soapFault != null)
            {
                exceptionString.AppendLine(m_soapFault.ToString());
            }

            returnString = exceptionString.ToString();
            return returnString;
        }

        /// <summary>
        /// Checks to see if the SOAPFault contains any of the strings represented in the list of subcodes
        /// </summary>
        /// <param name="subCodes">The list of subcodes we're looking for</param>
        /// <returns>True/False - if this SOAP fault has any of the sub codes passed in</returns>
        public bool ContainsSubcode(params string[] subCodes)
        {
            bool status = false;

            // Returns false when there is no fault or when both subcodes are empty. An empty
            // subCodes array also returns false.
            if (SoapFault == null || (String.IsNullOrEmpty(SoapFault.Subcode1) && String.IsNullOrEmpty(SoapFault.Subcode2)))
                return false;

            foreach (string subCode in subCodes)
            {
                // This is an ordinal, case-sensitive substring test. An empty string in subCodes
                // matches any non-empty subcode, and a null entry throws.
                if ((!String.IsNullOrEmpty(SoapFault.Subcode1) && SoapFault.Subcode1.Contains(subCode)) ||
                    (!String.IsNullOrEmpty(SoapFault.Subcode2) && SoapFault.Subcode2.Contains(subCode)))
                {
                    status = true;
                    break;
                }
            }

            return status;
        }
    }
}
