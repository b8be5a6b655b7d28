// Written from its callers in 054 (the vault, the conversion dialog and tray, and the convert commands
// hand files to it and follow its conversions).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Synergis.Common.Interfaces.Convert;
using Lantedor.Synergis.Common.Interfaces.Export;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    public interface IVideoConversionService
    {
        /// <summary>The conversions of the session.</summary>
        ReadOnlyObservableCollection<IVideoFileConversion> FileConversions { get; }

        bool IsConverting { get; }

        /// <summary>A file's conversion started.</summary>
        event EventHandler<ConversionStartedEventArgs> ConversionStarted;

        /// <summary>A file's conversion ended.</summary>
        event EventHandler<ConversionCompletedEventArgs> ConversionCompleted;

        /// <summary>The conversions asked together started, ended, or one of them changed.</summary>
        event EventHandler ConversionsStarted;
        event EventHandler ConversionsCompleted;
        event EventHandler ConversionChanged;

        void CancelConversions(IList<IVideoFileConversion> fileConversions);

        /// <summary>Removes ended conversions from FileConversions.</summary>
        void ClearConversions(IList<IVideoFileConversion> fileConversions);

        /// <summary>Asks where and how to convert the files, then converts them.</summary>
        void ShowConversionSettingsDialog(IList<IVideoFile> videoFiles);

        /// <summary>Asks where and how to convert the part of the file the sequence holds, then converts it.</summary>
        void ShowConversionSettingsDialog(IVideoFile videoFile, IVideoExportSequence sequence);

        /// <summary>Shows the conversions of the session.</summary>
        void ShowConversionDialog();

        /// <summary>A new control choosing the conversion's format and options.</summary>
        Lantedor.Epsilon.ModuleVideo.Conversion.IVideoConversionSettingsCtl GetConversionSettingsCtl();
    }
}
