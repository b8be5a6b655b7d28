/*
 * Converts a pay-by-plate last-chance lookup reply into the local permit validation result. A
 * valid hit yields a result built with no arguments. An invalid hit carries the default expiration
 * plus the matched plates converted to permit matches. Every other lookup outcome is mapped
 * through a dictionary to the local validation error of the same name, also with the default
 * expiration.
 */
using Lantedor.ParkingManagement.PbpSync;
using Lantedor.Synergis.Common.XmlBusinessObjects.AutoVu;
using System.Collections.Generic;
using System.Linq;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using static Lantedor.ParkingManagement.PbpSync.LastChanceLookupResult;

namespace Lantedor.ParkingManagement.Extensions
{
    public static class IsPermitHitsValidResultExtension
    {
        /// <summary>
        /// HitValid and HitInvalid are handled by the switch before this table is consulted, so
        /// only failure codes need entries here.
        /// </summary>
        private static readonly Dictionary<LastChanceLookupResult, PbpPermitValidationError>
            PbpSyncErrorsToLocalErrors = new Dictionary<LastChanceLookupResult, PbpPermitValidationError>
        {
            [MatcherNotReady] = PbpPermitValidationError.MatcherNotReady,
            [PayProviderError] = PbpPermitValidationError.PayProviderError,
            [PermitNotConfigured] = PbpPermitValidationError.PermitNotConfigured,
            [PermitNotFoundError] = PbpPermitValidationError.PermitNotFoundError,
            [RequestTimeout] = PbpPermitValidationError.RequestTimeout,
            [UnexpectedError] = PbpPermitValidationError.UnexpectedError,
        };

        public static PbpPermitValidationResult ToPermitValidationResult(this IsPermitHitsValidResult result, System.DateTime defaultExpiration)
        {
            switch (result.LastChanceLookupResult)
            {
                // On a valid hit the defaultExpiration argument is not used at all.
                case HitValid:
                    return new PbpPermitValidationResult();
                case HitInvalid:
                    // A null MatchedPlates becomes an empty list, so an invalid hit with no plates
                    // still passes a non-null match sequence.
                    var permitMatches = result.MatchedPlates?
                             .Select(mp => new PbpPermitMatch(mp.PlateNumber,
                                                              mp.PlateState,
                                                              mp.PermitId,
                                                              mp.EffectiveDate,
                                                              mp.ExpiryDate))
                         ?? new List<PbpPermitMatch>();
                    return new PbpPermitValidationResult(
                        defaultExpiration,
                        permitMatches);
            }

            // Any other lookup result is looked up with the indexer, so a value with no entry in
            // the table throws KeyNotFoundException instead of mapping to a default error.
            return new PbpPermitValidationResult(
                defaultExpiration,
                default,
                PbpSyncErrorsToLocalErrors[result.LastChanceLookupResult]);
        }
    }
}
