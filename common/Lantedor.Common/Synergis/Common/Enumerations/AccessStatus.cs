namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Whether a cardholder or a credential grants access.</summary>
    public enum AccessStatus
    {
        Active,
        Inactive,
        Disabled,
        Expired,
        Lost,
        Stolen,
        Requested
    }
}
