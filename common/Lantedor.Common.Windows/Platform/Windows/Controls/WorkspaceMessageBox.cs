// Written from its callers in 043 (and 054): the platform's message box, shown over the workspace.
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>The message boxes a module shows over the workspace.</summary>
    public static class WorkspaceMessageBox
    {
        /// <summary>Shows a question with two buttons, answered Yes or No (No has the focus).</summary>
        public static EmoMessageBoxResult Show(string message, string details, string yesText, string noText)
        {
            return EmoMessageBox.Show(message, details, yesText, noText, EmoMessageBoxImage.Question, EmoMessageBoxInput.No);
        }

        /// <summary>Shows a message with one button of the given caption (054's video content and vault).</summary>
        public static EmoMessageBoxResult Show(string message, string details, string caption, EmoMessageBoxImage image)
        {
            return EmoMessageBox.Show(message, details, caption, image);
        }

        /// <summary>Shows a question with three buttons, answered Yes, No or Cancel (054's area content).</summary>
        public static EmoMessageBoxResult Show(string message, string details, string yesText, string noText, string cancelText, EmoMessageBoxImage image, EmoMessageBoxInput defaultInput)
        {
            return EmoMessageBox.Show(message, details, yesText, noText, cancelText, image, defaultInput);
        }

        /// <summary>Shows a message titled by the caption with a primary and a secondary action and an optional check box (054's video viewer).</summary>
        public static EmoMessageBoxResult Show(string message, string details, string caption, string primaryText, string secondaryText, string optionalText, EmoMessageBoxImage image, EmoMessageBoxInput defaultInput)
        {
            return EmoMessageBox.Show(message, details, caption, primaryText, secondaryText, optionalText, image, defaultInput);
        }
    }
}
