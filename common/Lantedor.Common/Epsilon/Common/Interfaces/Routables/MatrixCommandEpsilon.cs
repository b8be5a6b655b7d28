// Written from its callers in 054: the matrix commands the client's action handler names in its own words.
// Each is the code the CCTV keyboard service sends for it (CctvKeyboardService.SendGenericMatrixCommandAction);
// where the names differ, the workspace command the keyboard service runs for that code on an analog monitor
// decides (Listen runs ToggleListen, FullscreenTile runs ToggleFullscreenTile, ...), so both paths do the same.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.Common.Interfaces.Routables
{
    public static class MatrixCommandEpsilon
    {
        public const MatrixCommand SelectTilePattern = MatrixCommand.SelectTilePattern;

        public const MatrixCommand ToggleListen = MatrixCommand.Listen;

        public const MatrixCommand ToggleTalk = MatrixCommand.Talk;

        public const MatrixCommand AcknowledgeAlarm = MatrixCommand.AckAlarmOnSelectedMonitor;

        public const MatrixCommand EnableDigitalZoom = MatrixCommand.FullscreenTile;

        public const MatrixCommand ToggleFullScreen = MatrixCommand.DigitalZoom;

        public const MatrixCommand StopGuardTour = MatrixCommand.StopGuardTour;

        public const MatrixCommand TakeSnapshot = MatrixCommand.SaveSnapshot;

        public const MatrixCommand StartGuardTour = MatrixCommand.StartGuardTour;
    }
}
