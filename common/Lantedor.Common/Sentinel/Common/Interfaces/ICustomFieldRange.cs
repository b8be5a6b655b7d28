// Written from its callers (040's credential request history report passes the custom field values its filters hold).
namespace Lantedor.Sentinel.Common.Interfaces.CustomFields
{
    /// <summary>A custom field value (or range of values) that entities are filtered on.</summary>
    public interface ICustomFieldRange
    {
    }
}
