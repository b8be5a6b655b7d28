/*
 * Persists the people counting page's view type locally, and gives the option set a title, page
 * title, icon and priority. The static constructor registers the single key with a Details default
 * before any instance reads it through the indexer.
 */
using System;
using System.Windows.Media;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
using Lantedor.Windows.Data.Options;
using Lantedor.Workspace.Options;
using Lantedor.Sdk.Enumerations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data.Options;

#pragma warning disable 1591

namespace Lantedor.Epsilon.ModuleAccessControl.Options
{
    [Serializable]
    [OptionExtension("PeopleCountingOptionsExtension.xml")]
    public sealed class PeopleCountingOptionsExtension : OptionsExtensionBase
    {
        #region Public properties

        /// <summary>
        /// Returns ViewType.Details until another view is saved. The key must match the registered
        /// name.
        /// </summary>
        [LocalPersistence("PeopleCountingViewType")]
        public ViewType PeopleCountingViewType
        {
            get { return (ViewType)this["PeopleCountingViewType"]; }
            set { this["PeopleCountingViewType"] = value; }
        }

        #endregion

        #region PeopleCountingOptionsExtension constructor

        /// <summary>
        /// Although declared after the property, the static constructor still runs before the type
        /// is first used, so the key is always registered before it is read.
        /// </summary>
        static PeopleCountingOptionsExtension()
        {
            RegisterDependencies();
        }

        protected override void AddPages(IDependencyPropertyContainer container)
        {
        }

        protected override void SetProperties()
        {
            // Title and PageTitle use the same localized string.
            Title = TLanguage.GetString(4168);
            PageTitle = TLanguage.GetString(4168);
            Icon = (ImageSource)ImageProvider.GetImageSource(Images.MediumImage.PeopleCounting);
            InternalName = "PeopleCounting";
            // Priority is set to 30 for this option set.
            Priority = 30;
        }

        #endregion

        #region Private Methods

        private static void RegisterDependencies()
        {
            RegisterDependency("PeopleCountingViewType", typeof(ViewType), typeof(PeopleCountingOptionsExtension), ViewType.Details);
        }

        #endregion
    }
}
