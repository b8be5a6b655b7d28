using System;
using System.Text;
using System.Xml.Serialization;

namespace PelcoVMSUnitDriver
{
    /// <summary>
    /// This class represents a SOAP fault and its properties.
    /// </summary>
    public class SoapFaultException:Exception
    {
        /// <summary>
        /// The object property manages the SoapFault value.
        /// </summary>
        private SoapFault m_soapFault;

        /// <summary>
        /// The SoapFault object associated with this instance.
        /// </summary>
        public SoapFault SoapFault
        {
            get { return m_soapFault; }
            set { m_soapFault = value; }
        }

        /// <summary>
        /// Initializes a new instance of the SoapFaultException class.
        /// </summary>
        /// <param name="soapFault">The SOAP fault.</param>
        public SoapFaultException(SoapFault soapFault) : base(soapFault.Reason)
        {
            // soapFault must not be null; the base constructor already reads its Reason.
            m_soapFault = soapFault;
        }

        /// <summary>
        /// Initializes a new instance of the SoapFaultException class.
        /// </summary>
        /// <param name="soapFault">The SOAP fault.</param>
        /// <param name="innerException">The exception that caused this one.</param>
        public SoapFaultException(SoapFault soapFault, Exception innerException):base(soapFault.Reason, innerException)
        {
            m_soapFault = soapFault;
        }

        /// <summary>
        /// Returns the entire SoapFaultException as string (inclding its public and private properties)
        /// </summary>
        /// <returns>The entire SoapFaultException instance as string.</returns>
        public override string ToString()
        {
            StringBuilder exceptionString = new StringBuilder();
            exceptionString.Append(base.Message);
            // Includes every inner exception's message before the fault details.
            for (Exception currentException = InnerException; currentException != null; currentException = currentException.InnerException)
            {
                exceptionString.Append("\r\nInnerException:\r\n");
                exceptionString.AppendLine(currentException.Message);
            }

            if (m_soapFault != null)
            {
                exceptionString.AppendLine(m_soapFault.ToString());
            }
            return exceptionString.ToString();
        }

        /// <summary>
        /// Verifies whether the current instance contains a desired subcode.
        /// </summary>
        /// <param name="subCodes">The subcodes to be verified.</param>
        /// <returns>True if the instance's subcode contains the desired subcode. False otherwise.</returns>
        public bool ContainsSubcode(params string[] subCodes)      //Use the "params" keyword in order to pass a text list as parameter.
        {
            bool SubcodeFound = false;

            // No subcodes at all means false, whatever is asked for.
            if (this.SoapFault != null && (!(String.IsNullOrEmpty(this.SoapFault.Subcode1)) || !(String.IsNullOrEmpty(this.SoapFault.Subcode2))))
            {
                foreach (string subCode in subCodes)
                {
                    // Substring match, so "Sender" also matches a subcode such as
                    // "ns:SenderFault"; the first hit ends the search.
                    if ((!String.IsNullOrEmpty(this.SoapFault.Subcode1) && this.SoapFault.Subcode1.Contains(subCode)) ||
                        (!String.IsNullOrEmpty(this.SoapFault.Subcode2) && this.SoapFault.Subcode2.Contains(subCode)))
                    {
                        SubcodeFound = true;
                        break; //Leave as soon as a subcode was found (Since we are in an OR case).
                    }
                }
            }

            return SubcodeFound;
        }
    }
}
