/*
 * Defines the video device configuration page and how its state is saved and restored. Its class
 * attributes carry the task, feature and privilege identifiers and attach
 * VideoPageConfigurationAttribute, which decides which roles and entities the page applies to.
 * Saving and loading go through a surrogate. SerializeSurrogate builds a
 * VideoPageSerializationData that the base page fills. DeserializeSurrogate passes such an object
 * back to the base page, which restores the state on the same instance.
 */
namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
   using System.Runtime.Serialization;
   using System.Security;
   using System.Windows;
   using Lantedor.Epsilon.Common.Interfaces.Serialization;
   using Lantedor.Epsilon.Common.Interfaces.Tasks;
   using Lantedor.Epsilon.Common.Interfaces.Windows.Controls;
   using Lantedor.Epsilon.Common.Interfaces.Workspace;
   using Lantedor.Platform.Resources.Provider;
   using Lantedor.Platform.Windows.Controls.Configurations;
   using Lantedor.Platform.Windows.Controls.Configurations.VideoUnit;
   using Lantedor.RoleManagement;
   using Lantedor.Sentinel.Common.Config.Define;
   using Lantedor.Sentinel.Common.Enumerations;
   using Lantedor.Synergis.Common.Config.Enumerations;
   using Lantedor.Synergis.Common.Enumerations;
   using Lantedor.Synergis.Common.Enumerations.Compatibility;
   using Lantedor.Synergis.Common.Interfaces.Framework;
   using Lantedor.Synergis.Common.Interfaces.Pages;
   using Lantedor.Synergis.Common.Interfaces.Tasks;
   using static Lantedor.Synergis.Windows.Data.Layouts.PageLayoutBase;
   using Lantedor.Synergis.Windows.KeyEvents.Specialized;

   /// <summary>
   /// Configuration page for video device.
   /// </summary>
   [TaskAttribute(
      "{08C298A4-1CD6-4246-B485-23284585C735}",
      4600,
      "{D32194AA-E926-43c7-9D36-A8036E210505}",
      Images.SmallImage.AdvancedCommands,
      Images.LargeImage.CameraIcon,
      5670,
      8422,
      TechnologyType.WPF,
      false)]
   [FeatureAvailabilityAttribute("5fda8299-48d2-413b-98da-f93c07964ddb")]
   [PrivilegeSecurity("{B9956702-71F4-4085-A57B-5B0833286552}")]
   [VideoPageConfigurationAttribute]
   [SerializationServiceSurrogate(typeof(VideoPage.VideoPageSerializationData))]
   public sealed class VideoPage : ConfigurationPage
   {
      #region Properties

      /// <summary>
      /// The page type name.
      /// </summary>
      public const string TypeName = "VideoPage";
      #endregion

      #region ISurrogateFacilitySupport Members

      /// <summary>
      /// Deserializes surrogate.
      /// </summary>
      /// <param name="workspace">The workspace.</param>
      /// <param name="obj">The serialized data.</param>
      /// <returns>The instance.</returns>
      public override object DeserializeSurrogate(IWorkspace workspace, object obj)
      {
         // The as-cast yields null for a null argument or an object of any other type, so such
         // input is skipped quietly instead of throwing.
         var serializationData = obj as VideoPageSerializationData;
         if (serializationData != null)
         {
            ApplySerializationData(serializationData);
         }

         // The page restores itself in place, so this instance is returned whether or not any data
         // was applied.
         return this;
      }

      /// <summary>
      /// Serializes surrogate object.
      /// </summary>
      /// <returns>An object containing the serialized data.</returns>
      public override object SerializeSurrogate()
      {
         // Each call creates a new data object, and the base class's FillSerializationData copies
         // the page's layout state into it before it is returned.
         var serializationData = new VideoPageSerializationData();
         FillSerializationData(serializationData);
         return serializationData;
      }
      #endregion

      /// <summary>
      /// The contract name and namespace fix the serialized identity, so changing either would stop
      /// previously stored pages from matching this type. The class adds no members, so everything
      /// saved is defined by PageLayoutBaseSerializationData. Its surrogate attribute points back
      /// to VideoPage, which pairs the two directions of conversion.
      /// </summary>
      [DataContract(Name = "VideoPage", Namespace = "Lantedor.Epsilon.ModuleConfigTool.Pages")]
      [SerializationServiceSurrogate(typeof(VideoPage))]
      private sealed class VideoPageSerializationData : PageLayoutBaseSerializationData
      {
      }
   }
}
