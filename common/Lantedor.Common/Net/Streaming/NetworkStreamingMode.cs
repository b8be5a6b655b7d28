namespace Lantedor.Net.Streaming
{
    /// <summary>Which way a stream flows on the network: out of its source, or into a device.</summary>
    public enum NetworkStreamingMode
    {
        Input = 0,
        Live = 1,
        Output = 2
    }
}
