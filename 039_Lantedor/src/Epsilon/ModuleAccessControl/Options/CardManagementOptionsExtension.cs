/*
 * Holds locally persisted view-type settings for the card, credential and visitor management
 * pages. The static constructor registers each key with its type and default value. The property
 * getters then read values through the indexer and cast them, so each registered type must stay
 * ViewType. By default the card and credential pages use Details and the visitor page uses Tiles.
 */
using System;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
using Lantedor.Sdk.Enumerations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data.Options;
using Lantedor.Windows.Data.Options;
using Lantedor.Workspace.Options;

#pragma warning disable 1591

namespace Lantedor.Epsilon.ModuleAccessControl.Options
{
    /// <summary>
    /// Contributes no option pages. It only names the option set and stores view choices.
    /// </summary>
    [Serializable]
    [OptionExtension("CardManagementOptionsExtension.xml")]
    public sealed class CardManagementOptionsExtension : OptionsExtensionBase
    {
        #region CardManagementOptionsExtension constructor

        static CardManagementOptionsExtension()
        {
            RegisterDependencies();
        }

        protected override void AddPages(IDependencyPropertyContainer container)
        {
        }

        protected override void SetProperties()
        {
            // Internal identifier of this option set.
            InternalName = "CardManagement";
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The persistence key, the indexer key and the registered dependency name must be the same
        /// string. If they differ, the getter reads an unregistered key.
        /// </summary>
        [LocalPersistence("CardManagementViewType")]
        public ViewType CardManagementViewType
        {
            get { return (ViewType)this["CardManagementViewType"]; }
            set { this["CardManagementViewType"] = value; }
        }

        [LocalPersistence("CredManagementViewType")]
        public ViewType CredManagementViewType
        {
            get { return (ViewType)this["CredManagementViewType"]; }
            set { this["CredManagementViewType"] = value; }
        }

        [LocalPersistence("VisitorManagementViewType")]
        public ViewType VisitorManagementViewType
        {
            get { return (ViewType)this["VisitorManagementViewType"]; }
            set { this["VisitorManagementViewType"] = value; }
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// The three default values here are what the getters return until a user value is stored.
        /// </summary>
        private static void RegisterDependencies()
        {
            RegisterDependency("CardManagementViewType", typeof(ViewType), typeof(CardManagementOptionsExtension), ViewType.Details);
            RegisterDependency("CredManagementViewType", typeof(ViewType), typeof(CardManagementOptionsExtension), ViewType.Details);
            RegisterDependency("VisitorManagementViewType", typeof(ViewType), typeof(CardManagementOptionsExtension), ViewType.Tiles);
        }

        #endregion
    }
}
