namespace Lantedor.Net.Streaming
{
    /// <summary>What a fusion stream URI's form can say (its path's <see cref="UriVersions"/>).</summary>
    public enum FusionStreamUriVersion
    {
        V1 = UriVersions.V1,

        /// <summary>The path names the elementary stream, so a source has one URI whatever its owners.</summary>
        MultipleStreamOwner = UriVersions.V2
    }
}
