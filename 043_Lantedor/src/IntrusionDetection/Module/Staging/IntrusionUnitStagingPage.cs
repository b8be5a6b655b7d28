/*
 * Defines a configuration task page that hosts the intrusion unit staging view and persists its
 * view model's state through a serialization surrogate. SerializeSurrogate fills a nested data
 * contract with the base page data plus the view model's state as a string. DeserializeSurrogate
 * creates the view model if needed and feeds that string back to it. CreateView builds the view
 * once and binds the same view model, whichever path created it first, and Dispose releases the
 * view model.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.IntrusionDetection.Module.Staging.Controls;
using Lantedor.IntrusionDetection.Module.Staging.ViewModels;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Pages;
using Lantedor.Serialization;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Layouts;
using Lantedor.Windows.Data.Reflection;


namespace Lantedor.IntrusionDetection.Module.Staging
{
    [SerializationServiceSurrogate(typeof(IntrusionUnitStagingPage.IntrusionUnitStagingSerializationData))]
    [PrivilegeSecurity(new[] { "{25BC8760-D4B9-4e8c-B127-AD7A407F179B}" })]
    [Discoverable(false)]
    [Task("{D5BD66AC-ACD9-46BE-B34A-3B00873E3C73}", 13339, "{340CEF30-B673-48de-A568-5C5E7FD6770B}", Images.IntrusionUnitStagingSmall, Images.IntrusionUnitStagingBig, 500, false)]
    [TaskConfiguration(new[] { ApplicationType.Config }, IsUnique = true, RequireProxy = true)]
    public class IntrusionUnitStagingPage : PageLayoutBase, IUserTaskPage
    {
        // The contract name comes from TypeName, so renaming that constant changes the serialized
        // contract name.
        [DataContract(Name = TypeName, Namespace = "Lantedor.IntrusionDetection.Module.Staging")]
        [BackwardCompatibilityIgnore(true)]
        [SerializationServiceSurrogate(typeof(IntrusionUnitStagingPage))]
        private sealed class IntrusionUnitStagingSerializationData : PageLayoutBaseSerializationData
        {
            [DataMember]
            public string SerializedViewModel { get; set; }
        }

        public System.Type TaskType
        {
            get
            {
                return GetType();
            }
        }

        public Guid UserTask { get; set; }

        public bool CanExecuteSaveAsTask
        {
            get
            {
                return true;
            }
        }

        public const string TypeName = "IntrusionUnitStagingPage";

        public override object SerializeSurrogate()
        {
            var data = new IntrusionUnitStagingSerializationData();
            FillSerializationData(data);
            return data;
        }

        protected override void FillSerializationData(PageLayoutBaseSerializationData data)
        {
            base.FillSerializationData(data);

            // Other data types still get the base handling; only the staging type carries view
            // model state.
            if (data is IntrusionUnitStagingSerializationData stagingData)
            {
                // Writes null when no view model has been created yet.
                stagingData.SerializedViewModel = m_viewModel?.GetSerializedState();
            }
        }

        protected override void ApplySerializationData(PageLayoutBaseSerializationData data)
        {
            base.ApplySerializationData(data);

            if (data is IntrusionUnitStagingSerializationData stagingData)
            {
                // When no view model exists, the saved state is dropped; this is why
                // DeserializeSurrogate creates one first.
                m_viewModel?.LoadSerializedState(stagingData.SerializedViewModel);
            }
        }

        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            if (obj is IntrusionUnitStagingSerializationData stagingData)
            {
                // Uses the page's own workspace if set, otherwise the one passed in.
                m_viewModel ??= new StagingViewModel(Workspace ?? workspace);
                ApplySerializationData(stagingData);
            }

            // Returns this page itself as the deserialized object.
            return this;
        }

        private StagingPageView m_shell;
        private StagingViewModel m_viewModel;

        // Reuses a view model created during deserialization, so restored state appears in the
        // view; each field is created at most once.
        protected override UIElement CreateView() => 
            m_shell ??= new StagingPageView { ViewModel = m_viewModel ??= new StagingViewModel(Workspace) };

        protected override void Dispose(bool disposing)
        {
            // Returns early on a repeat call so the view model is not disposed twice.
            if (IsDisposed)
                return;
            if (disposing)
            {
                m_viewModel?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
