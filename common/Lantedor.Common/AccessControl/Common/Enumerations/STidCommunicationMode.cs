namespace Lantedor.AccessControl.Common.Enumerations
{
    /// <summary>How an STid reader talks to its interface (written from 039's STid reader settings, which name no member).</summary>
    public enum STidCommunicationMode
    {
    }
}
