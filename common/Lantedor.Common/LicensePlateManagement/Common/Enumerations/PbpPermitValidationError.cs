// Written from its callers in 045 (the outcome of a pay-by-plate permit check).
namespace Lantedor.LicensePlateManagement.Common.Enumerations
{
    public enum PbpPermitValidationError
    {
        Success = 0,
        MatcherNotReady,
        PayProviderError,
        PermitNotConfigured,
        PermitNotFoundError,
        RequestTimeout,
        UnexpectedError,
        ServerUnreachable,
        CommunicationTimedOut,
    }
}
