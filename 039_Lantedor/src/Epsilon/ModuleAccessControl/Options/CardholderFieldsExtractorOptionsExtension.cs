/*
 * Remembers which cardholder fields extractor was last selected, as one locally persisted Guid.
 * The static constructor registers the key with a default of Guid.Empty before any instance reads
 * it, so the getter's cast to Guid always has a registered value to work from.
 */
using System;
using Lantedor.Synergis.Windows.Data.Options;
using Lantedor.Windows.Data.Options;
using Lantedor.Windows.Reporting;
using Lantedor.Workspace.Options;

#pragma warning disable 1591

namespace Lantedor.Epsilon.ModuleAccessControl.Options
{
    /// <summary>
    /// Adds no option pages. It exists only to persist the selection.
    /// </summary>
    [Serializable]
    [OptionExtension("CardholderFieldsExtractorOptionsExtension.xml")]
    public sealed class CardholderFieldsExtractorOptionsExtension : OptionsExtensionBase
    {
        #region CardholderFieldsExtractorOptionsExtension constructor

        static CardholderFieldsExtractorOptionsExtension()
        {
            RegisterDependencies();
        }

        protected override void AddPages(IDependencyPropertyContainer container)
        {
        }

        protected override void SetProperties()
        {
            // Internal identifier of this option set.
            InternalName = "CardholderFieldsExtractor";
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Guid.Empty is returned when no extractor has been chosen yet. The persistence key must
        /// match the registered name.
        /// </summary>
        [LocalPersistence("SelectedCardholderFieldsExtractor")]
        public Guid SelectedCardholderFieldsExtractor
        {
            get { return (Guid)this["SelectedCardholderFieldsExtractor"]; }
            set { this["SelectedCardholderFieldsExtractor"] = value; }
        }

        #endregion

        #region Private Methods

        private static void RegisterDependencies()
        {
            // Registered against this type, the class that reads the key.
            RegisterDependency("SelectedCardholderFieldsExtractor", typeof(Guid), typeof(CardholderFieldsExtractorOptionsExtension), Guid.Empty);
        }
        #endregion
    }
}
