/*
 * Works out when paid time for a plate ends from a pay-by-plate permit validation result.
 * GetExpiration returns null when paid time is not allowed or no plate is given. It returns the
 * default expiration when there are no permit matches. Otherwise it returns the earliest expiry
 * among the matches, preferring those whose plate equals the given plate when case is ignored.
 * GetValidExpirationDates supplies the candidate dates and adds the default expiration whenever a
 * match lacks a usable expiry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.XmlBusinessObjects.AutoVu;

namespace Lantedor.ParkingManagement.Extensions
{
    /// <summary>
    /// This class contains extension methods used by Pbp
    /// </summary>
    public static class PermitValidationResultExtension
    {
        public static DateTime? GetExpiration(this PbpPermitValidationResult pvr, string originalPlateNumber)
        {
            if (!pvr.PaidTimeAllowed || string.IsNullOrWhiteSpace(originalPlateNumber))
            {
                return null;
            }

            if (pvr.PermitMatches == null || !pvr.PermitMatches.Any())
            {
                return pvr.DefaultExpirationDate;
            }

            // Matches with an empty plate never count as exact; if no match is exact, all matches
            // are used, including those for other plates.
            var exactPlateNumberPermitMatches = pvr.PermitMatches
                                                   .Where(mp => !string.IsNullOrEmpty(mp.PlateNumber) &&
                                                                string.Compare(originalPlateNumber, mp.PlateNumber,
                                                                               StringComparison.InvariantCultureIgnoreCase) ==
                                                                0)
                                                   .ToList();

            var permitExpirationDates = exactPlateNumberPermitMatches.Any()
                                            ? GetValidExpirationDates(pvr, exactPlateNumberPermitMatches)
                                            : GetValidExpirationDates(pvr, pvr.PermitMatches);

            if (!permitExpirationDates.Any())
            {
                return pvr.DefaultExpirationDate;
            }

            // The earliest candidate wins, and its Ticks are rewrapped as UTC, so the Kind becomes
            // Utc without any time conversion; expiries of 10:00 and 12:00 give 10:00 UTC.
            return new DateTime(permitExpirationDates.Min().Ticks, DateTimeKind.Utc);
        }

        private static List<DateTime> GetValidExpirationDates(PbpPermitValidationResult pvr,
                                                              ICollection<PbpPermitMatch> permitMatches)
        {
            // Matches with no expiry, or with an expiry in year 9999, contribute no date of their
            // own.
            var expirationDates = permitMatches.Where(ex =>
                                                          ex.ExpiryDate.HasValue && ex.ExpiryDate.Value.Year != 9999)
                                               .Select(mp => mp.ExpiryDate.Value)
                                               .ToList();
            // If any match was dropped, the default is added in its place; matches expiring at
            // 12:00 and in 9999, with an 11:00 default, give 12:00 and 11:00, so the result is
            // 11:00.
            if (expirationDates.Count != permitMatches.Count)
            {
                if (pvr.DefaultExpirationDate != null)
                {
                    expirationDates.Add(pvr.DefaultExpirationDate.Value);
                }
            }

            return expirationDates;
        }
    }
}
