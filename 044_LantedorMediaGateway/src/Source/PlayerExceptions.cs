using System;
using Lantedor.Media.Events;

namespace Lantedor.Media.Gateway.Source
{
    /// <summary>The player of a source reached an error; its details go to the client before the stream stops.</summary>
    public class UnhandledErrorStateException : Exception
    {
        public UnhandledErrorStateException(ErrorDetails errorDetails)
            : base(errorDetails?.ToString() ?? "The player reached an error.")
        {
            ErrorDetails = errorDetails;
        }

        public ErrorDetails ErrorDetails { get; }
    }

    /// <summary>The player reached a state in which the request cannot be served.</summary>
    public class UnhandledPlayerStateException : Exception
    {
        public UnhandledPlayerStateException(PlayerState playerState)
            : base($"The player cannot play: {playerState}.")
        {
            PlayerState = playerState;
        }

        public PlayerState PlayerState { get; }
    }

    /// <summary>The video is encrypted and the server holds no certificate to read it.</summary>
    public class MissingCertificateException : Exception
    {
        public MissingCertificateException() : base("The certificate to decrypt the video is missing.")
        {
        }
    }
}
