using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Lantedor.IntrusionDetection.Ddk.Services
{
    /// <summary>
    /// Service to show dialogs.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows the cardholder browser dialog.
        /// </summary>
        /// <param name="excludedEntities">The list of entities excluded from the browsing.</param>
        /// <param name="selectionMode">The selection mode of the Browse entity dialog.</param>
        List<Guid> ShowCardholderBrowserDialog(IEnumerable<Guid> excludedEntities, SelectionMode selectionMode);

        /// <summary>
        /// Shows the cardholder browser dialog.
        /// </summary>
        /// <param name="excludedEntities">The list of entities excluded from the browsing.</param>
        Guid? ShowCardholderBrowserDialog(IEnumerable<Guid> excludedEntities);

        /// <summary>
        /// Shows the user browser dialog.
        /// </summary>
        /// <param name="excludedEntities">The list of entities excluded from the browsing.</param>
        /// <param name="selectionMode">The selection mode of the Browse entity dialog.</param>
        List<Guid> ShowUserBrowserDialog(IEnumerable<Guid> excludedEntities, SelectionMode selectionMode);

        /// <summary>
        /// Shows the information dialog.
        /// </summary>
        /// <remarks>
        /// This method will block the current thread until the dialog is closes.
        /// </remarks>
        /// <param name="principalText">The principal descriptive text.</param>
        /// <param name="informationText">The informational text.</param>
        /// <param name="actionText">The action text.</param>
        void ShowInformation(string principalText, string informationText, string actionText);
    }
}
