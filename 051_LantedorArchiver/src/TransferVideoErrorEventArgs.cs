namespace Lantedor.Archiver
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Args for the event fired by archiver agent when TransferVideo streams encountered an error
    /// </summary>
    [DataContract]
    public class TransferVideoErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Status code returned by the method prepare transfer video
        /// </summary>
        public enum TransferVideoStatusCode
        {
            /// <summary>
            /// Videos given by the prepare transfer video's parameter overlaps
            /// </summary>
            VideoFileOverlap = 1
        }

        /// <summary>
        /// Status code returned
        /// </summary>
        [DataMember]
        public TransferVideoStatusCode StatusCode { get; private set; }

        /// <summary>
        /// The context identifier of the PrepareTranferVideo method
        /// </summary>
        [DataMember]
        public Guid Context { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferVideoErrorEventArgs"/> class.
        /// </summary>
        /// <param name="statusCode">The status code.</param>
        /// <param name="context">The context.</param>
        public TransferVideoErrorEventArgs(TransferVideoStatusCode statusCode, Guid context)
        {
            // VideoFileOverlap is the only defined code and has value 1, so a default-initialized
            // StatusCode of 0 matches no named member.
            this.StatusCode = statusCode;
            // The context matches the one given to the prepare call, letting the caller tie this
            // error to its request.
            this.Context = context;
        }
    }
}
