// Written from its callers in 045 (a permit the pay-by-plate server matched to a plate).
using System;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.AutoVu
{
    public class PbpPermitMatch
    {
        /// <summary>
        /// Leaves every property null, so a caller must fill the object through its setters.
        /// </summary>
        public PbpPermitMatch()
        {
        }

        public PbpPermitMatch(string plateNumber, string plateState, string permitId, DateTime? effectiveDate, DateTime? expiryDate)
        {
            PlateNumber = plateNumber;
            PlateState = plateState;
            PermitId = permitId;
            EffectiveDate = effectiveDate;
            ExpiryDate = expiryDate;
        }

        public string PlateNumber { get; set; }
        public string PlateState { get; set; }
        public string PermitId { get; set; }
        /// <summary>
        /// The dates are nullable, and null means no date. A lifted comparison with a null date,
        /// such as ExpiryDate &gt;= now, yields false.
        /// </summary>
        public DateTime? EffectiveDate { get; set; }
        public DateTime? ExpiryDate { get; set; }
    }
}
