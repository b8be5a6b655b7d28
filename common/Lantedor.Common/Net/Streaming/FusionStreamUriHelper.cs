namespace Lantedor.Net.Streaming
{
    public static class FusionStreamUriHelper
    {
        /// <summary>
        /// The URI as peers older than fusion stream URIs read it: the version 1 path (collection
        /// and media type) with the end point and the owner, without the other query items.
        /// </summary>
        public static string Downgrade(IFusionStreamUri uri)
        {
            var builder = FusionStreamUriBuilder.Create(uri);
            builder.PathBuilder.ElementaryId = System.Guid.Empty;
            builder.PathBuilder.UriVersion = UriVersions.V1;
            var owner = builder.QueryBuilder.StreamOwner;
            builder.QueryBuilder.Cookie = System.Guid.Empty;
            builder.QueryBuilder.ConsumerSubnet = System.Guid.Empty;
            builder.QueryBuilder.SourceType = StreamSourceType.Source;
            builder.QueryBuilder.StreamLocators = new System.Collections.Generic.List<System.Guid>();
            builder.QueryBuilder.OtherEndPoints.Clear();
            builder.QueryBuilder.StreamOwner = owner;
            return builder.Build().ToString();
        }
    }
}
