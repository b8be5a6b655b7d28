/*
 * Supplies the access-control configuration page and swaps in cardholder entity-browser views for
 * the Badging sub-task, leaving every other sub-task to the base page. The page is saved and
 * restored through a nested data-contract type. SerializeSurrogate creates that object and the
 * base fills it, and DeserializeSurrogate applies it back onto this same page. The nested type
 * declares no members of its own, so the saved state is whatever
 * ConfigurationPageSerializationData carries, stored under the contract name "AccessControlPage".
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    using System;
    using System.Runtime.Serialization;

    using Lantedor.Epsilon.Common.Diagnostics;
    using Lantedor.Epsilon.Common.Environment;
    using Lantedor.Epsilon.Common.General;
    using Lantedor.Epsilon.Common.Interfaces.Serialization;
    using Lantedor.Epsilon.Common.Interfaces.Tasks;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Resources.Translator;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Platform.Windows.Controls.Configurations;
    using Lantedor.Platform.Windows.Data.Table;
    using Lantedor.Synergis.Common.Business.Entities.Extensions;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Commands;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Pages;
    using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
    using Lantedor.Synergis.Windows.Data;
    using Lantedor.Synergis.Windows.Data.Layouts;
    using Lantedor.Sentinel.Common.Component.Localization;

    using Images = Lantedor.Sentinel.Common.Enumerations.Images;
    using SubTask = Lantedor.Synergis.Common.Interfaces.Tasks.SubTask;

    /// <summary>
    /// Access control configuration page
    /// </summary>
    [SerializationServiceSurrogate(typeof(AccessControlPageSerializationData))]
    [ConfigurationPage(
        SubTask.Enablers, SubTask.Badging,
        EntityType.Cardholder, EntityType.CardholderGroup, (SubTask)1)]
    [FeatureAvailabilityAttribute("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    [PrivilegeSecurity("{585A4682-6C5A-4EED-B1C8-EEC4DCE4BB7B}")]
    [Task("{0DCC0DB3-71BC-4004-87F1-CD9374A2E965}", 1701, "{D32194AA-E926-43c7-9D36-A8036E210505}", (Images.SmallImage)373, (Images.LargeImage)25, 5660, 8423, TechnologyType.Cloud, false)]
    public sealed class AccessControlPage : ConfigurationPage
    {
        #region Constructors
        /// <summary>
        /// Name of the type.
        /// </summary>
        public const string TypeName = "AccessControlPage";

        #endregion
        #region Methods
        /// <inheritdoc />
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            // The `as` cast gives null for null input or an object of any other type, so such
            // input is ignored and no exception is thrown.
            var data = obj as AccessControlPageSerializationData;

            if (data != null)
            {
                // The base page copies the saved state onto this instance.
                ApplySerializationData(data);
            }

            // Returns this same page, whether or not any data was applied, so callers always get
            // the existing object back.
            return this;
        }

        /// <inheritdoc />
        public override object SerializeSurrogate()
        {
            // A new data object is created on each call, and the base fill supplies all of its
            // contents.
            var data = new AccessControlPageSerializationData();
            FillSerializationData(data);
            return data;
        }

        /// <inheritdoc />
        protected override Type GetDefaultViewType(SubTask subTask)
        {
            // Badging is the only sub-task intercepted here. Enablers, for example, falls through
            // to the base view type.
            if (subTask == SubTask.Badging)
            {
                return typeof(EntityBrowserCardholderView);
            }

            return base.GetDefaultViewType(subTask);
        }

        /// <inheritdoc />
        protected override Type GetPartitionViewType(SubTask subTask)
        {
            if (subTask == SubTask.Badging)
            {
                // This matches GetDefaultViewType, so Badging shows the cardholder browser in both
                // its default view and its partition view.
                return typeof(EntityBrowserCardholderPartitionView);
            }

            // Sub-tasks other than Badging get the base partition view type.
            return base.GetPartitionViewType(subTask);
        }
        #endregion

        /// <summary>
        /// Access control page required for serialization
        /// </summary>
        [DataContract(Name = TypeName, Namespace = "Lantedor.Epsilon.ModuleConfigTool.Pages")]
        [SerializationServiceSurrogate(typeof(AccessControlPage))]
        private sealed class AccessControlPageSerializationData : ConfigurationPageSerializationData
        {
        }
    }
}
