/*
 * Holds one parsed camera event. OnvifInternalEvent wraps an info object of one of nine classes,
 * and InfoType maps that object's runtime class to the EventType enum. Each info class carries, as
 * OnvifInternalEventId, the id of what fired (a stream, pin, zone or audio source) along with its
 * on or off state. Where a kind has them, it also carries a motion level, pin state, tampering
 * reason or analytics type.
 */
namespace ONVIFUnitDriver.Events
{
    /// <summary>An event read from a camera notification by OnvifEventParser; its kind follows from EventInfo.</summary>
    public class OnvifInternalEvent
    {
        /// <summary>
        /// Invalid is value 0, so it is the enum's default.
        /// </summary>
        public enum EventType { Invalid, Motion, InputPin, SignalLost, Tampering, ObjectLeft, ObjectRemoved, FaceDetection, AudioAlarm, VideoAnalytics }

        public object EventInfo { get; set; }

        /// <summary>
        /// Tests the classes in order with is. A null or any other object gives Invalid, and a
        /// subclass of an info class reports its base's kind.
        /// </summary>
        public EventType InfoType
        {
            get
            {
                if (EventInfo is OnvifInternalMotionEventInfo) return EventType.Motion;
                if (EventInfo is OnvifInternalInputPinEventInfo) return EventType.InputPin;
                if (EventInfo is OnvifInternalSignalLostEventInfo) return EventType.SignalLost;
                if (EventInfo is OnvifInternalTamperingEventInfo) return EventType.Tampering;
                if (EventInfo is OnvifInternalObjectLeftEventInfo) return EventType.ObjectLeft;
                if (EventInfo is OnvifInternalObjectRemovedEventInfo) return EventType.ObjectRemoved;
                if (EventInfo is OnvifInternalFaceDetectionEventInfo) return EventType.FaceDetection;
                if (EventInfo is OnvifInternalAudioAlarmEventInfo) return EventType.AudioAlarm;
                if (EventInfo is OnvifInternalVideoAnalyticsEventInfo) return EventType.VideoAnalytics;
                return EventType.Invalid;
            }
        }
    }

    /// <summary>A stream, pin or zone named by token or by one-based index.</summary>
    public struct OnvifInternalEventId
    {
        /// <summary>
        /// In a default value, IsToken is false, Token is null and Index is 0. IsToken tells
        /// whether Token or Index identifies the item.
        /// </summary>
        public bool IsToken { get; set; }
        public string Token { get; set; }
        public int Index { get; set; }
    }

    public class OnvifInternalMotionEventInfo
    {
        public OnvifInternalEventId VideoStream { get; set; }
        public OnvifInternalEventId Roi { get; set; }
        public bool MotionOn { get; set; }
        /// <summary>
        /// Nullable, so a missing level stays apart from a level of 0.
        /// </summary>
        public int? MotionLevel { get; set; }
    }

    public class OnvifInternalInputPinEventInfo
    {
        /// <summary>
        /// Unkown comes first, so a new InputPinEventInfo starts in that state.
        /// </summary>
        public enum InputPinState { Unkown, Open, Closed, Active, Normal }

        public OnvifInternalEventId InputPin { get; set; }
        public InputPinState State { get; set; }
    }

    public class OnvifInternalSignalLostEventInfo
    {
        public OnvifInternalEventId VideoStream { get; set; }
        public bool SignalLostOn { get; set; }
    }

    public class OnvifInternalTamperingEventInfo
    {
        public OnvifInternalEventId VideoStream { get; set; }
        public bool VideoTamperingOn { get; set; }
        public string TamperingReason { get; set; }
    }

    public class OnvifInternalObjectLeftEventInfo
    {
        public OnvifInternalEventId VideoStream { get; set; }
        public OnvifInternalEventId AnalyticsZone { get; set; }
        public bool ObjectLeftOn { get; set; }
    }

    public class OnvifInternalObjectRemovedEventInfo
    {
        public OnvifInternalEventId VideoStream { get; set; }
        public OnvifInternalEventId AnalyticsZone { get; set; }
        public bool ObjectRemovedOn { get; set; }
    }

    public class OnvifInternalFaceDetectionEventInfo
    {
        public OnvifInternalEventId VideoStream { get; set; }
        public bool FaceDetected { get; set; }
    }

    public class OnvifInternalAudioAlarmEventInfo
    {
        public OnvifInternalEventId AudioSource { get; set; }
        public bool AudioDetected { get; set; }
    }

    public class OnvifInternalVideoAnalyticsEventInfo
    {
        public OnvifInternalEventId VideoSource { get; set; }
        public VideoAnalyticsEventTypeEnum Type { get; set; }
        public bool State { get; set; }
    }
}
