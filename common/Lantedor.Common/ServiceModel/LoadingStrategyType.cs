namespace Lantedor.ServiceModel
{
    /// <summary>
    /// Where a service domain is loaded. The platform's server process may put a domain in another
    /// process or AppDomain; the in-process host here loads every domain in its own process.
    /// </summary>
    public enum LoadingStrategyType
    {
        Dynamic,
        OnDemand,
        AutoLoad,
        AppDomainPerService,
        SharedNewProcess,
        Isolated,
        ExternalProcess,
        // Named by 054 (the video module).
        NonLoadableService,
    }
}
