namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// Represents a factory of IMediaExporters.
    /// </summary>
    /// <remarks>Desktop and Legacy background jobs should create and use their own exporter respectively.</remarks>
    public interface IMediaExporterFactory
    {
        /// <summary>
        /// Creates a IMediaExporter. 
        /// </summary>
        /// <returns>A IMediaExporter instance</returns>
        IMediaExporter Create();
    }
}
