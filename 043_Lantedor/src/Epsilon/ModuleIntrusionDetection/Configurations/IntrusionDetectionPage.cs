/*
 * Provides the configuration page for intrusion detection and lets the serialization service save
 * and restore it. The class attributes register the page as a configuration task. A nested
 * surrogate type stands in for the page whenever it is serialized. SerializeSurrogate creates an
 * empty surrogate and lets the base class fill it with the layout data. DeserializeSurrogate
 * applies such a surrogate back onto this same instance.
 */
using System.Runtime.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Configurations;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Model;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Serialization;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using Lantedor.Synergis.Windows.Data.Layouts;
using Lantedor.Synergis.Windows.Models;
using Lantedor.Synergis.Windows.Models.Layouts;
using System.Xml.Serialization;

namespace Lantedor.Epsilon.ModuleIntrusionDetection.Configurations
{
    /// <summary>
    /// Configuration page for intrusion detection.
    /// </summary>
    [ConfigurationPage(SubTask.Intrusions)]
    [PrivilegeSecurity("{4C17B488-3C76-463B-BF89-E4FAA317F115}")]
    [FeatureAvailability("9fa21823-d7a7-4926-960c-1e43dce203cb")]
    [Task("{C6344D22-B1CF-406B-B1F1-0686DFAA60C3}", 5028, "{D32194AA-E926-43c7-9D36-A8036E210505}"
        , Images.SmallImage.SMALL_INTRUSION_DETECTION, Images.LargeImage.INTRUSION_DETECTION
        , 5610, 8424, TechnologyType.Unset, useXssSafeView: false)]
    [SerializationServiceSurrogate(typeof(IntrusionDetectionPageSerializationData))]
    public sealed class IntrusionDetectionPage : ConfigurationPage
    {
        /// <summary>
        /// The surrogate's data contract takes this string as its name, so the serialized form is
        /// tagged with it; changing the string changes the name written to and expected from stored
        /// data.
        /// </summary>
        public const string TypeName = "IntrusionDetectionPage";

        /// <summary>
        /// Application specific serialization surrogate object that is used by the
        /// Serialization Service to ensure data serialization.
        /// </summary>
        [DataContract(Name = TypeName, Namespace = "Lantedor.Epsilon.ModuleConfigTool.Pages")]
        [BackwardCompatibilityIgnore]
        [SerializationServiceSurrogate(typeof(IntrusionDetectionPage))]
        private sealed class IntrusionDetectionPageSerializationData : PageLayoutBaseSerializationData
        {
        }

        #region SerializationService Implementation
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            // A surrogate of any other type, or null, casts to null here and is ignored, so the
            // page keeps its current layout.
            IntrusionDetectionPageSerializationData data = obj as IntrusionDetectionPageSerializationData;

            if (data != null)
            {
                ApplySerializationData(data);
            }

            // Returns the existing instance rather than a new page, so the restored data lands on
            // the object the caller already holds.
            return this;
        }

        public override object SerializeSurrogate()
        {
            // Starts from an empty surrogate; the layout fields it carries all come from the base
            // class's FillSerializationData.
            IntrusionDetectionPageSerializationData data = new IntrusionDetectionPageSerializationData();
            FillSerializationData(data);

            return data;
        }
        #endregion
    }
}
