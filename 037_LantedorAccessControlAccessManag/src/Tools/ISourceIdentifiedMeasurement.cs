/*
 * A measurement that also carries a string identifying its source.
 */
using Lantedor.AccessControl.Utils;

namespace Lantedor.AccessControl.AccessManager.Tools
{
    internal interface ISourceIdentifiedMeasurement : IMeasurement
    {
        string SourceIdentifier
        {
            get;
        }
    }
}
