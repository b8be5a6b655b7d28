namespace Lantedor.AccessControl.Credentials
{
    /// <summary>A credential presented at a reader.</summary>
    public interface ICredential
    {
    }
}
