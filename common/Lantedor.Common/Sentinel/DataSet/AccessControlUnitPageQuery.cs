// Written from its caller in 049 (the action selection's reader mode warning).
namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>A page of access control units, restricted to one kind of unit extension.</summary>
    public class AccessControlUnitPageQuery : EntityPageQuery
    {
        /// <summary>The most units the Directory returns; 0 for no limit.</summary>
        public int MaxResultsCount { get; set; }

        /// <summary>The serial numbers the units must have one of; empty for any.</summary>
        public System.Collections.Generic.List<string> SerialNumbers { get; } = new System.Collections.Generic.List<string>();

        /// <summary>The kind of unit extension the units must have.</summary>
        public int ExtensionType { get; set; }
    }
}
