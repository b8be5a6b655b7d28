/*
 * An immutable record of one card for a unit's database: cardholder and credential guids, facility
 * code and card number. Every value is set once, in the constructor.
 */
using System;

namespace Lantedor.AccessControl.Extensions.Interfaces
{
    /// <summary>One card that a unit's database is to hold, with its cardholder.</summary>
    public sealed class UnitCredential
    {
        public UnitCredential(Guid cardholder, Guid credential, int facilityCode, long cardNumber)
        {
            Cardholder = cardholder;
            Credential = credential;
            FacilityCode = facilityCode;
            CardNumber = cardNumber;
        }

        public Guid Cardholder { get; private set; }

        public Guid Credential { get; private set; }

        public int FacilityCode { get; private set; }

        public long CardNumber { get; private set; }
    }
}
