using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.LicensePlateManagement.Core.Diagnostics;
using Lantedor.ParkingManagement.Configuration;
using Lantedor.ParkingManagement.ParkingSessions;
using Lantedor.Diagnostics.Logging;
using System.Threading.Tasks;

namespace Lantedor.ParkingManagement.Matching
{
    /// <summary>
    /// Matcher implementation using Levenshtein distance algorithm.
    /// Computes the number of differences between two strings to determine whether they match.
    /// </summary>
    public class LevenshteinDistanceMatcher : ILevenshteinDistanceMatcher
    {
        /// <summary>
        /// The configuration manager that stores the tolerance threshold
        /// </summary>
        private readonly IConfigurationManager m_configurationManager;

        private readonly ILogger m_logger;

        /// <summary>
        /// Mismatch tolerance threshold.
        /// </summary>
        public int MatchToleranceThreshold => m_configurationManager.MatchToleranceThreshold;

        /// <summary>
        /// Initializes a new instance of <see cref="LevenshteinDistanceMatcher"/>.
        /// </summary>
        /// <param name="configurationManager">The configuration manager that stores the tolerance threshold</param>
        public LevenshteinDistanceMatcher(IConfigurationManager configurationManager)
        {
            m_logger = LoggerFactory.Build(this);
            m_configurationManager = configurationManager;
        }

        /// <summary>
        /// Finds a parking session corresponding to the plate number specified if any.
        /// </summary>
        /// <param name="parkingSessions">The parking sessions to match</param>
        /// <param name="plateNumber">Plate number of the exited vehicle</param>
        /// <returns>The session if it exists, otherwise null</returns>
        public Task<IParkingSession> MatchAsync(IEnumerable<IParkingSession> parkingSessions, string plateNumber)
        {
            // The check runs before Task.Run, so a null collection throws synchronously instead of
            // faulting the task.
            Guard.ArgumentNotNull(parkingSessions, nameof(parkingSessions));

            return Task.Run(() => Match(parkingSessions, plateNumber));
        }

        /// <summary>
        /// Compute levenshtein's distance
        /// </summary>
        /// <param name="s">Value 1 to compare</param>
        /// <param name="t">Value 2 to compare</param>
        /// <returns>Number of operations to transform 's' to 't'<see cref="Int32"/></returns>
        private int Compute(string s, string t)
        {
            // Both strings must be non-null; a null plate throws here.
            int n = s.Length;
            int m = t.Length;

            // Step 1: If new string are empty, then the distance is directly computed. 
            if (n == 0)
            {
                return m;
            }

            if (m == 0)
            {
                return n;
            }

            /* Step 2: We create a matrix with size (value1's length + 1) x (value2's length + 1) in which we will store the distance came from the compare between the value1 & value2
             */
            int[,] distanceMatrix = new int[n + 1, m + 1];

            // Step 3: See the matrix as a 2 dimensions array, we set the columns number from 0 to value1 length
            for (int i = 0; i <= n; distanceMatrix[i, 0] = i++)
            {
            }

            // ...and the rows number from 0 to value2 length
            for (int j = 0; j <= m; distanceMatrix[0, j] = j++)
            {
            }

            // Step 4: We looping in both character of value 1 and value 2 in an increasing manner
            for (int i = 1; i <= n; i++)
            {
                for (int j = 1; j <= m; j++)
                {
                    /* Step 5 And 6 : Compare characters between value 1 and value 2
                     * If the characters are equal it's mean we have a potential distance
                     * If the characters are not equal it's Mean we have different charactere and if we equal them, we need to perform an edition
                     */
                    var cost = t[j - 1] == s[i - 1] ? 0 : 1;

                    // Step 7: assess the distance from the current matrix index
                    // Get the minimum char value between the word 1 & word 2 value
                    // Take the value in a matrix 3x3 for example
                    // | M[0,0](d) | M[0,1](b)| M[0,2] |
                    // | M[1,0](c) | M[1,1]   |M[1,2] |
                    // | M[2,0](d) | M[2,1]   |M[2,2] |
                    // The score will be the dif between X and S
                    /* S M[i-1][j-1], C M[i][j-1], B M[i-1 ][j]
                    * | S | C |
                    * -------
                    * | B | X |
                    */
                    distanceMatrix[i, j] = Math.Min(
                        Math.Min(distanceMatrix[i - 1, j] + 1, distanceMatrix[i, j - 1] + 1),
                        distanceMatrix[i - 1, j - 1] + cost);

                    /* So we do on each case a malculate the score
                     * We have also a cost variable that define if we can NoOp (char A = char B), Sub (char A) and delete (char B)
                     */
                }
            }

            // Step 8: last score give the number of operation needed to transform Word 1 to Word 2 with the same character Matrix[m,n]
            return distanceMatrix[n, m];
        }

        /// <summary>
        /// Realize the specific match in term of license plate
        /// </summary>
        private IParkingSession Match(IEnumerable<IParkingSession> parkingSessions, string plateNumber)
        {
            // First match must return the same plate number
            var match = parkingSessions.FirstOrDefault(p => p.EntryVehicle.PlateNumber == plateNumber);

            // An exact match wins outright, and a threshold of 0 disables fuzzy matching.
            if (match != null || MatchToleranceThreshold == 0)
            {
                return match;
            }

            // Every session is scored, so the cost grows with session count times the product of
            // the plate lengths; for example, "ABC123" against "ABC128" has distance 1.
            var matches = parkingSessions
                .Select(p => new LevenshteinMatch
                {
                    Match = p,
                    Distance = this.Compute(plateNumber, p.EntryVehicle.PlateNumber)
                })
                .Where(lm => lm.Distance <= this.MatchToleranceThreshold)
                .ToList();

            if (matches.Count > 1)
            {
                var allMatches = string.Join(",", matches.Select(m => m.Match.EntryVehicle.PlateNumber).ToArray());
                this.m_logger.TraceInformation("Multiple match for plate number '{0}'. {1} matches : {2}. Lower Levenshtein distance match is returned",
                    plateNumber, matches.Count, allMatches);
                // Ties on distance go to the earliest entry timestamp.
                return matches.OrderBy(m => m.Distance).ThenBy(m => m.Match.EntryVehicle.TimestampUtc).First().Match;
            }

            if (matches.Any())
            {
                // Reached only with exactly one candidate within the threshold.
                return matches[0].Match;
            }

            return null;
        }

        /// <summary>
        /// Represents a levenshtein match result
        /// </summary>
        private class LevenshteinMatch
        {
            /// <summary>
            /// Gets or sets the distance.
            /// </summary>
            /// <value>The distance.</value>
            public int Distance { get; set; }

            /// <summary>
            /// Gets or sets the match.
            /// </summary>
            /// <value>The match.</value>
            public IParkingSession Match { get; set; }
        }
    }
}
