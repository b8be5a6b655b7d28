// Written from its caller: the video module's Load (054, Epsilon/ModuleVideo/Module.cs) loads the video reports once.
namespace Lantedor.Synergis.Reporting.Video
{
    /// <summary>Registers the merge methods of the video reports.</summary>
    public static class ReportInitializer
    {
        public static void Load()
        {
            // Registers the merge methods of this class, each of which is tagged with the source column it expands.
            ReportMergingMethods.Discover(typeof(ReportInitializer));
        }
    }
}
