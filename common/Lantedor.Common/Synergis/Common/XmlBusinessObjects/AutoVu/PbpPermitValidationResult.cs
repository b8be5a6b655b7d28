// Written from its callers in 045 (the answer of a pay-by-plate permit check, kept with the
// paid-time event as XML so that a restored session resumes its paid time).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Lantedor.LicensePlateManagement.Common.Enumerations;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.AutoVu
{
    public class PbpPermitValidationResult
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(PbpPermitValidationResult));

        /// <summary>No paid time: the permit hit stands (the vehicle has not paid).</summary>
        public PbpPermitValidationResult()
        {
            PermitMatches = new List<PbpPermitMatch>();
        }

        /// <summary>Paid time until the matched permits expire, or until the default expiration.</summary>
        public PbpPermitValidationResult(DateTime? expiration, IEnumerable<PbpPermitMatch> permitMatches)
            : this(expiration, permitMatches, PbpPermitValidationError.Success)
        {
        }

        /// <summary>Paid time is allowed when the check itself failed, so that the vehicle is not put in violation.</summary>
        public PbpPermitValidationResult(DateTime? expiration, IEnumerable<PbpPermitMatch> permitMatches, PbpPermitValidationError error)
        {
            DefaultExpirationDate = expiration;
            PermitMatches = new List<PbpPermitMatch>(permitMatches ?? new PbpPermitMatch[0]);
            Error = error;
            PaidTimeAllowed = true;
        }

        public bool PaidTimeAllowed { get; set; }
        public DateTime? DefaultExpirationDate { get; set; }
        public List<PbpPermitMatch> PermitMatches { get; set; }
        public PbpPermitValidationError Error { get; set; }

        public string Serialize()
        {
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }

        public static PbpPermitValidationResult Deserialize(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (PbpPermitValidationResult)Serializer.Deserialize(reader);
            }
        }
    }
}
