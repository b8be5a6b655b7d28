namespace Lantedor.AccessControl.Extensions.HID.VertX.Common.Builder
{
    /// <summary>
    /// Builds a unit's card databases from a card list, and reads them back. Files are named relative
    /// to the working folder; the result is 0 when done.
    /// </summary>
    public interface IVertXCardBuilder
    {
        int BuildCards(string folder, string inputFile, string identFile, string accessFile, string formatFile, string cardSetFile, string logFile, int logLevel);

        int DumpCards(string folder, string identFile, string accessFile, string formatFile, string cardSetFile, string outputFile, string logFile, int logLevel);
    }
}
