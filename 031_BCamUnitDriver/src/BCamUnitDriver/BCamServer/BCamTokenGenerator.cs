/*
 * Produces random tokens of a fixed character length by Base64-encoding bytes from a cryptographic
 * random source; disposing releases that source.
 */
using System;
using System.Security.Cryptography;

namespace BCamUnitDriver.BCamServer
{
    internal class BCamTokenGenerator : IDisposable
    {
        protected bool m_isDisposed;

        private readonly RNGCryptoServiceProvider m_randomNumGenerator;

        public int TokenLength { get; private set; }

        public BCamTokenGenerator(int totalLengthInChars)
        {
            m_randomNumGenerator = new RNGCryptoServiceProvider();
            TokenLength = totalLengthInChars;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (null != m_randomNumGenerator)
                    {
                        m_randomNumGenerator.Dispose();
                    }
                }
            }

            m_isDisposed = true; //Prevents multiple disposing
        }

        ~BCamTokenGenerator()
        {
            Dispose(false);
        }

        public string GenerateToken()
        {
            // Draws just enough bytes for the Base64 text to reach TokenLength, then cuts the text
            // to size. For 30: (90 + (4 − 90 % 4)) / 4 = 92 / 4 = 23 bytes, which encode to 32
            // characters, trimmed to 30. The characters may include '+' and '/'.
            var arrayBytes = new byte[((TokenLength * 3) + (4 - (TokenLength * 3) % 4)) / 4];
            m_randomNumGenerator.GetBytes(arrayBytes);
            return Convert.ToBase64String(arrayBytes).Substring(0, TokenLength);
        }
    }
}
