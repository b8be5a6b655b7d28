// Written from its callers in 054. In the WPF common library: its members name the video viewer and the motion events.
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Interfaces.Video.EventArgs;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Workspace;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
namespace Lantedor.Sentinel.Common.Interfaces.Video
{
    public interface IVideoMotion
    {

        // As its implementation in 054 declares it:
        bool AlwaysHideMotionMask { get; set; }
        bool AreIrregularShapesSupported { get; set; }
        bool CanDraw { get; }
        void ClearMask();
        void Dispose();
        void FillMask();
        void InitializeVideo(IBOCamera camera);
        void InvertMask();
        bool IsEditing { get; set; }
        bool IsLearningMode { get; set; }
        bool IsMotionDetectionEnabled { get; }
        bool IsMotionTestMode { get; set; }
        bool IsMotionViewMode { get; set; }
        bool IsVideoReady { get; set; }
        void PlayLive();
        void ResetMask();
        void SetH264MotionCoefficient(uint lumaWeight, uint chromaWeight, uint vectorWeight, uint intraWeight);
        void SetMask(int width, int height, System.Collections.BitArray values);
        void Stop();
        void StopMotionDetection();
        event EventHandler<EventArgs> VideoReadyChanged;

        // Called by 054's motion detection page and zone configuration.
        VideoMotionDrawingMode DrawingMode { get; set; }
        IVideoViewer VideoViewer { get; }
        IMotionMask Mask { get; }
        void Initialize(Lantedor.Workspace.IWorkspace workspace);
        void StartMotionDetection(uint sensitivity, uint consecutiveFrames, CameraMotionDetectionMode mode);
        event EventHandler<MotionDetectedEventArgs> MotionDetected;
        event EventHandler<MotionMaskChangedEventArgs> MotionMaskChanged;

        // Called by 054's motion zone configuration (as its implementation in 054 declares them).
        void SetMask(Lantedor.Synergis.Common.Interfaces.Video.IMotionDetectionZone zone);
        void SetMask(System.Collections.Generic.IList<Lantedor.Synergis.Common.Interfaces.Video.IMotionDetectionZone> zones);
    }
}
