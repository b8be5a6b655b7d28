/*
 * Defines the contract for a video tile's status surface. Its properties hold the blocking
 * message, waiting flag, details-button visibility, system error and video message. Its methods
 * add status lines, clear them, and show errors or exceptions, while two events report requests to
 * show details or to reconnect.
 */
using System;
using Lantedor.Media.Events;

namespace Lantedor.Epsilon.ModuleVideo.Video
{
    /// <summary>
    /// Displays the status, messages and errors of a video tile
    /// </summary>
    public interface IVideoStatusDisplay
    {
        string BlockingMessage { get; set; }

        bool IsWaiting { get; set; }

        bool ShowDetailsButton { get; set; }

        SystemErrorInfo SystemError { get; set; }

        string VideoMessage { get; set; }

        event EventHandler ShowDetails;

        event EventHandler Reconnect;

        void AddStatus(string text, bool isStatusInProgress);

        void AddStatus(string text, bool isStatusInProgress, string help);

        void ClearMessages();

        void ClearStatusList();

        void ShowError(string title, string description);

        void ShowError(ErrorDetails errorDetails);

        void ShowException(Exception exception);
    }
}
