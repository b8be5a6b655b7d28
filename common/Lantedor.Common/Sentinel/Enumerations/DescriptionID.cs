// Resource numbers of the platform's strings, known by name as 040's report tasks name them. The numbers
// behind the names are not in the checkout: only the names the code uses are declared, and no text is written.
namespace Lantedor.Sentinel.Common.Enumerations
{
    /// <summary>Resource numbers of the report descriptions.</summary>
    public enum DescriptionID
    {
        CredentialActivityReportDescription,
        CredentialStatusReportDescription,
    }
}
