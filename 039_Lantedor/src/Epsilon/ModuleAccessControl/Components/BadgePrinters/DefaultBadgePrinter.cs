#region

using System;
using System.Windows.Documents;
using Lantedor.AccessControl.Interfaces.Components;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Sentinel.Resources;

#endregion

namespace Lantedor.Epsilon.ModuleAccessControl.Components.BadgePrinters
{
    /// <summary>
    /// The Default Badge Printer Component
    /// </summary>
    public sealed class DefaultBadgePrinter : ComponentBase, IBadgePrinter
    {
        #region Properties

        /// <summary>
        /// Name
        /// </summary>
        public override string Name
        {
            get { return TLanguage.GetString(2340); }
        }

        /// <summary>
        /// Gets the priority used when selecting multiple instances of the component.
        /// </summary>
        public int Priority
        {
            // Priority 0 is the value used when choosing among several badge printers.
            get { return 0; }
        }

        /// <summary>
        /// Gets if the badge printer supports decoding.
        /// </summary>
        public bool SupportsDecoding
        {
            // Both encode and decode are reported unsupported, which matches PrintAndEncode and
            // PrintAndEnroll doing nothing.
            get { return false; }
        }

        /// <summary>
        /// Gets if the badge printer supports encoding.
        /// </summary>
        public bool SupportsEncoding
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the component type.
        /// </summary>
        public override Guid Type
        {
            get { return Lantedor.Synergis.Common.Interfaces.Components.Components.BadgePrinter; }
        }

        /// <summary>
        /// Returns the component unique identifier.
        /// </summary>
        public override Guid UniqueId
        {
            get { return new Guid("{E799BF83-9B03-4CA7-A962-6935D9DE44DA}"); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Prints the given badge.
        /// </summary>
        /// <param name="credential">Credential to print.</param>
        /// <param name="badge">Badge to use to print the credential.</param>
        public bool Print(Guid credential, Guid badge)
        {
            // Printing is handed to the workspace print service; when none is registered the call
            // returns false.
            IPrintService service = Workspace.Services.Get<IPrintService>();
            if (service != null)
            {
                return service.PrintBadge(credential, badge);
            }
            return false;
        }

        /// <summary>
        /// Prints the given document and starts an encoding session on the given credential.
        /// </summary>
        /// <param name="document">Document to print.</param>
        /// <param name="credential">Credential to encode.</param>
        public bool PrintAndEncode(FixedDocument document, ICredential credential)
        {
            // Always returns false, printing and encoding nothing.
            return false;
        }

        /// <summary>
        /// Prints the given document and starts an enrollment session.
        /// </summary>
        /// <param name="document">Document to print.</param>
        public ICredential PrintAndEnroll(FixedDocument document)
        {
            // Always returns null, so no credential is enrolled.
            return null;
        }
        #endregion
    }
}
