namespace Lantedor.Platform.Security.Authorization
{
    /// <summary>A kind of token another system's directory issues for its streams: by the audience it carries.</summary>
    public sealed class FederationTokenDescriptor
    {
        public FederationTokenDescriptor(string audience)
        {
            Audience = audience;
        }

        public string Audience { get; private set; }
    }
}
