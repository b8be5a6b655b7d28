namespace Lantedor.ServiceModel.Publishing
{
    public static class KnownStorageKeys
    {
        /// <summary>The end point of the Directory the server process is connected to.</summary>
        public const string ConnectedDirectoryEndpoint = "ConnectedDirectoryEndpoint";
    }
}
