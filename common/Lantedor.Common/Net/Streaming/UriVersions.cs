namespace Lantedor.Net.Streaming
{
    /// <summary>The forms of a fusion stream URI's path.</summary>
    public static class UriVersions
    {
        /// <summary>/{mode}/{collection}/{media type}.</summary>
        public const int V1 = 1;

        /// <summary>/{mode}/{collection}/{elementary stream}/{media type}.</summary>
        public const int V2 = 2;
    }
}
