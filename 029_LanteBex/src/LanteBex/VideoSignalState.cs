/*
 * Tracks the last reported video signal state of a camera and calls back only on transitions
 * between no signal and a signal.
 */
using NextivaWS;

namespace LanteBex {
    class VideoSignalState {
        
        /// <summary>
        /// Starting from Unknown, a change to Color or BlackAndWhite calls callback(true). A change
        /// from either of those back to Unknown calls callback(false). Any other change, such as
        /// Color to BlackAndWhite, only stores the new value. A repeated value does nothing.
        /// </summary>
        public void UpdateVideoSignalStatus(CameraStatusVideoSignalStates current, SendSignalEventDelegate callback) {
            var last = m_videoSignalState;
            if (last != current) {
                if (last == CameraStatusVideoSignalStates.Unknown && 
                    (current == CameraStatusVideoSignalStates.ColorVideoSignal || current == CameraStatusVideoSignalStates.BlackAndWhiteVideoSignal)) {
                    callback(true);
                    
                } else if ((last == CameraStatusVideoSignalStates.ColorVideoSignal || last == CameraStatusVideoSignalStates.BlackAndWhiteVideoSignal) && 
                    current == CameraStatusVideoSignalStates.Unknown) {
                    callback(false);
                }
                m_videoSignalState = current;
            }
        }

        public delegate void SendSignalEventDelegate(bool isPresent);
       
        CameraStatusVideoSignalStates m_videoSignalState = CameraStatusVideoSignalStates.Unknown;
    }
}
