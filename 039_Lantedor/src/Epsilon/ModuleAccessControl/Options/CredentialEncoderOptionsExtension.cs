/*
 * Persists the last chosen printer and credential encoder as two Guid settings stored locally. The
 * static constructor registers both keys with Guid.Empty as the default, so each getter returns
 * Guid.Empty until a selection is saved. The indexer keys, the persistence attributes and the
 * registered names must all use the same string.
 */
using System;
using Lantedor.Synergis.Windows.Data.Options;
using Lantedor.Windows.Data.Options;
using Lantedor.Workspace.Options;

#pragma warning disable 1591

namespace Lantedor.Epsilon.ModuleAccessControl.Options
{
    /// <summary>
    /// Adds no option pages. It only names and stores the two selections.
    /// </summary>
    [Serializable]
    [OptionExtension("CredentialEncoderOptionsExtension.xml")]
    public sealed class CredentialEncoderOptionsExtension : OptionsExtensionBase
    {
        #region CredentialEncoderOptionsExtension constructor

        static CredentialEncoderOptionsExtension()
        {
            RegisterDependencies();
        }

        protected override void AddPages(IDependencyPropertyContainer container)
        {
        }

        protected override void SetProperties()
        {
            // Internal identifier of this option set.
            InternalName = "CredentialEncoder";
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Guid.Empty means no printer has been chosen yet.
        /// </summary>
        [LocalPersistence("SelectedPrinter")]
        public Guid SelectedPrinter
        {
            get { return (Guid)this["SelectedPrinter"]; }
            set { this["SelectedPrinter"] = value; }
        }

        /// <summary>
        /// Guid.Empty means no encoder has been chosen yet.
        /// </summary>
        [LocalPersistence("SelectedCredentialEncoder")]
        public Guid SelectedCredentialEncoder
        {
            get { return (Guid)this["SelectedCredentialEncoder"]; }
            set { this["SelectedCredentialEncoder"] = value; }
        }
        
        #endregion

        #region Private Methods
        
        /// <summary>
        /// Both registrations use Guid as the type, which matches the casts in the getters.
        /// </summary>
        private static void RegisterDependencies()
        {
            RegisterDependency("SelectedPrinter", typeof(Guid), typeof(CredentialEncoderOptionsExtension), Guid.Empty);
            RegisterDependency("SelectedCredentialEncoder", typeof(Guid), typeof(CredentialEncoderOptionsExtension), Guid.Empty);
        }

        #endregion
    }
}
