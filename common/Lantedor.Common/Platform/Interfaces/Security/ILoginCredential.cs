namespace Lantedor.Platform.Interfaces.Security
{
    /// <summary>What a proxy logs on to the Directory with.</summary>
    public interface ILoginCredential
    {
        /// <summary>The name the Directory knows the logged-on account by.</summary>
        string UserName { get; }
    }
}
