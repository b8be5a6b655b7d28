using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>Asks for the roles of the given external system types.</summary>
    public class ExternalSystemPageQuery : EntityQuery
    {
        public List<ExternalSystemType> ExternalSystemTypes { get; set; } = new List<ExternalSystemType>();

        public ValidFlags ValidFlag { get; set; }
    }
}
