// Written from its caller in 054 (the still frame presenter reads whether its picture query is done).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    /// <summary>The states a report query's answer tells (ReportQueryResultReceivedEventArgs.ProgressState).</summary>
    public static class ReportQueryResultProgressState
    {
        /// <summary>Every role asked has answered.</summary>
        public const string Completed = "Completed";
    }
}
