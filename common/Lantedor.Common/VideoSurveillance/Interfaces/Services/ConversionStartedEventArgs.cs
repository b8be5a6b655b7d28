// Written from its callers in 054 (the vault holds back the file being converted).
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    public class ConversionStartedEventArgs : System.EventArgs
    {
        public ConversionStartedEventArgs(string filePath)
        {
            FilePath = filePath;
        }

        /// <summary>The file being converted.</summary>
        public string FilePath { get; }
    }
}
