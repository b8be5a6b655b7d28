/*
 * Persists the credential reader settings locally: the reader type, the selected access point, and
 * whether to encode before enrollment. The static constructor registers each key with its type and
 * default before any instance reads it, and the getters cast the stored values back to those
 * types. The Guid settings default to Guid.Empty, and the encode flag defaults to true.
 */
using System;
using Lantedor.Synergis.Windows.Data.Options;
using Lantedor.Windows.Data.Options;
using Lantedor.Workspace.Options;

#pragma warning disable 1591

namespace Lantedor.Epsilon.ModuleAccessControl.Options
{
    /// <summary>
    /// Adds no option pages. It only names the set and persists its three values.
    /// </summary>
    [Serializable]
    [OptionExtension("CredentialReaderOptionsExtension.xml")]
    public sealed class CredentialReaderOptionsExtension : OptionsExtensionBase
    {
        #region CredentialReaderOptionsExtension constructor

        static CredentialReaderOptionsExtension()
        {
            RegisterDependencies();
        }

        protected override void AddPages(IDependencyPropertyContainer container)
        {
        }

        protected override void SetProperties()
        {
            InternalName = "CredentialReader";
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Guid.Empty is returned until a reader type is saved.
        /// </summary>
        [LocalPersistence("CredentialReaderType")]
        public Guid CredentialReaderType
        {
            get { return (Guid)this["CredentialReaderType"]; }
            set { this["CredentialReaderType"] = value; }
        }
        
        /// <summary>
        /// The property is exposed as SelectedAccessPoint but is stored under the key
        /// "SelectedDoor". Changing that key would stop previously saved values from being read.
        /// </summary>
        [LocalPersistence("SelectedDoor")]
        public Guid SelectedAccessPoint
        {
            get { return (Guid)this["SelectedDoor"]; }
            set { this["SelectedDoor"] = value; }
        }

        /// <summary>
        /// Registered as bool, so the cast in the getter depends on that registration.
        /// </summary>
        [LocalPersistence("EncodeBeforeEnrollment")]
        public bool EncodeBeforeEnrollment
        {
            get { return (bool)this["EncodeBeforeEnrollment"]; }
            set { this["EncodeBeforeEnrollment"] = value; }
        }

        #endregion

        #region Private Methods

        private static void RegisterDependencies()
        {
            RegisterDependency("CredentialReaderType", typeof(Guid), typeof(CredentialReaderOptionsExtension), Guid.Empty);
            RegisterDependency("SelectedDoor", typeof(Guid), typeof(CredentialReaderOptionsExtension), Guid.Empty);
            // Encoding before enrollment is on unless the user turns it off.
            RegisterDependency("EncodeBeforeEnrollment", typeof(bool), typeof(CredentialReaderOptionsExtension), true);
        }

        #endregion
    }
}
