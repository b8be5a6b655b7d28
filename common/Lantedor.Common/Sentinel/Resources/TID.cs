// The resource numbers of the translated strings, written from their callers in 049 (TLanguage.GetString(TID.X.Y)).
namespace Lantedor.Sentinel.Resources
{
    /// <summary>
    /// Resource numbers of the platform's translated strings, grouped as the parts name them. TLanguage.GetString
    /// turns a number into its text.
    /// </summary>
    public static class TID
    {
        // Named by 054 (its texts are not in the checkout).
        public const int Disabled = 54001;
        public const int Enabled = 54002;
        public const int EnrollmentMessageUnitsFailed = 54003;
        public const int Entity_Error = 54004;
        public const int Entity_Finished = 54005;
        public const int Hardware = 54006;
        public const int LabelNone = 54007;
        public const int Monitors = 54008;
        public const int SelectDialogTitle = 54009;
        public const int TransferUpload_View = 54010;
        public const int Video_ConversionNotificationToolTip = 54011;
        public const int Video_ConversionRemainingCountTooltip = 54012;
        public const int Warning = 54013;

        /// <summary>
        /// Strings shared by every module (edit commands).
        /// </summary>
        public static class Common
        {
            public const int Copy = 1001;
            public const int Cut = 1002;
            public const int Paste = 1003;
            public const int Delete = 1004;
        }

        /// <summary>
        /// Strings of the surface editor and its designer tools.
        /// </summary>
        public static class SurfaceEditor
        {
            public const int Select = 2001;
            public const int Rectangle = 2002;
            public const int Ellipse = 2003;
            public const int Line = 2004;

            /// <summary>
            /// Strings of the z-order commands.
            /// </summary>
            public static class Reorder
            {
                /// <summary>
                /// The z-order entries of the surface editor's context menu.
                /// </summary>
                public static class ContextMenu
                {
                    public const int BringToFront = 2101;
                    public const int SendToBack = 2102;
                }
            }
        }

        // Named by 039's credential wizard (its texts are not in the checkout).
        public const int MainFrame_NewCredentialCommand = 39001;
        public const int _0NewCredential = 39002;
        public const int CreationSummary_BasicInformation = 39003;
        public const int Name = 39004;
        public const int CreationSummary_Type = 39005;
        public const int Partition = 39006;
        public const int CreationSummary_AutomaticCreation = 39007;
        public const int CreationSummary_AutomaticCtxDesc = 39008;
        public const int Cardholder = 39009;
        public const int Done = 39010;
        public const int Error = 39011;
        public const int NewCredentialDesc = 39012;
        public const int CardFormatPassedMSG = 39013;
    }
}
