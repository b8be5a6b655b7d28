// Written from its callers in 054 (the restore wizard's protection end).
namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveExport
{
    public partial class EndTimeSelectorCtrl : System.Windows.Controls.UserControl
    {
        /// <summary>How the end time is given.</summary>
        public enum EndTimeType
        {
            Forever,
            Relative,
            Absolute,
        }
    }
}
