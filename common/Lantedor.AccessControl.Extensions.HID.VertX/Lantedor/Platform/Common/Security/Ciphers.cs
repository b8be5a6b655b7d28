namespace Lantedor.Platform.Common.Security
{
    /// <summary>The platform's ciphers (named by 038's RestartTaskResult.cs; nothing there calls them).</summary>
    public static class Ciphers
    {
    }
}
