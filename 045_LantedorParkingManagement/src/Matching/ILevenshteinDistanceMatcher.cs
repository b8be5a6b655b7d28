using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.ParkingManagement.ParkingSessions;

namespace Lantedor.ParkingManagement.Matching
{
    /// <summary>
    /// Matching interface using Levenshtein distance between plates
    /// </summary>
    public interface ILevenshteinDistanceMatcher
    {
        /// <summary>
        /// Gets the match tolerance threshold.
        /// </summary>
        int MatchToleranceThreshold { get; }
        
        /// <summary>
        /// Tries to match a plate from parking sessions and give back the parking session match.
        /// </summary>
        /// <param name="parkingSession">Collection of Parking sessions.</param>
        /// <param name="plateNumber">The plate number.</param>
        /// <returns>
        /// The matching parking session.
        /// </returns>
        Task<IParkingSession> MatchAsync(IEnumerable<IParkingSession> parkingSession, string plateNumber);
    }
}
