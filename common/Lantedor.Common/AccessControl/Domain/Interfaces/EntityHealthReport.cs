using System;
using System.Collections.Generic;

namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>
    /// A report of an entity's health: the checks made on it and their results, when they were
    /// made and why. A newer report of the same type replaces an older one; one with a safety
    /// interval is dropped once that long has passed since it was filed.
    /// </summary>
    public class EntityHealthReport
    {
        public Guid EntityGuid { get; set; }
        public DateTime InitiationDateUtc { get; set; }
        public DateTime CompletionDateUtc { get; set; }
        /// <summary>How long the report holds; zero for as long as it is not replaced.</summary>
        public TimeSpan SafetyInterval { get; set; }
        public string Reason { get; set; }
        public IEnumerable<VerificationResultItem> VerificationResults { get; set; } = new VerificationResultItem[0];
    }
}
