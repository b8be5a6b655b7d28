using System;
using System.Net;

namespace Lantedor.Synergis.Common.Interfaces.Unit
{
    /// <summary>What a manual add starts from: the dialog's fields, filled in.</summary>
    public class AddUnitConfig
    {
        public Guid Extension { get; set; }
        public string Product { get; set; }
        public string Settings { get; set; }
    }
}
