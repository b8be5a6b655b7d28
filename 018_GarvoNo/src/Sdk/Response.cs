/*
 * Parses a unit's text reply, taking the first space-separated word as the status. The reply
 * counts as OK only when that word, trimmed and compared without regard to case, is OK, and
 * BaseIndex marks where the payload begins for subclasses. For example, "ok a=1" gives IsOk true
 * and BaseIndex 2.
 */
using System;

namespace GarvoNo.Sdk
{
    internal class Response
    {
        private readonly int m_baseIndex;

        public bool IsOk { get; private set; }

        public String RawValue { get; private set; }

        protected int BaseIndex
        {
            get { return m_baseIndex; }
        }

        public Response(string connectionResult)
        {
            RawValue = connectionResult;
            // A reply with no space is taken whole as the status, with no payload.
            m_baseIndex = connectionResult.IndexOf(' ');
            if (m_baseIndex < 0)
                m_baseIndex = connectionResult.Length;
            string status = connectionResult.Substring(0, m_baseIndex).Trim().ToUpper();
            if (status != "OK")
            {
                return;
            }

            IsOk = true;
        }

        /// <summary>
        /// Throws InvalidResponseException carrying the raw reply when the status is not OK; the
        /// instance Validate does the same for a reply that is already parsed.
        /// </summary>
        public static void Validate(string connectionResult, string errorMessageIfNotOk)
        {
            var response = new Response(connectionResult);
            if (!response.IsOk)
            {
                throw new InvalidResponseException(errorMessageIfNotOk, connectionResult);
            }
        }

        public void Validate(string errorMessage)
        {
            if (!IsOk)
            {
                throw new InvalidResponseException(errorMessage, RawValue);
            }
        }
    }
}
