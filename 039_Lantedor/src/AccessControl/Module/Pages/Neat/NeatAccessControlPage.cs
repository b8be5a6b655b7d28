namespace Lantedor.AccessControl.Module.Pages.Neat
{
    using System;
    using System.Runtime.Serialization;
    using System.Windows;

    using Lantedor.AccessControl.DataModel.Entities;
    using Lantedor.Epsilon.Common.Interfaces.Pages;
    using Lantedor.Epsilon.Common.Interfaces.Serialization;
    using Lantedor.Epsilon.Common.Interfaces.Tasks;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Common.Interfaces.Pages;
    using Lantedor.Sentinel.Common.Interfaces.Routables.Config;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Sentinel.Windows.Data.Layouts;
    using Lantedor.Synergis.Common.Caching;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Configuration;
    using Lantedor.Synergis.Windows.Data.Interfaces;
    using Lantedor.Synergis.Windows.Data.Layouts;
    using Lantedor.Synergis.Windows.Data.Serialization;


    /// <summary>
    /// Offered only in the config tool application type; IsUnique marks the task as unique there.
    /// </summary>
    [TaskConfiguration(new Lantedor.Synergis.Common.Enumerations.ApplicationType[] { Lantedor.Synergis.Common.Enumerations.ApplicationType.ConfigTool }, IsUnique = true)]
    [Lantedor.Synergis.Common.Config.Enumerations.FeatureAvailability("0210E4CE-0C47-4E7F-A20A-0872D443A00B")]
    [Lantedor.Synergis.Common.Enumerations.PrivilegeSecurity("{585A4682-6C5A-4EED-B1C8-EEC4DCE4BB7B}")]
    [Task("{C127B1D6-1B7D-4DCB-AA79-7FFE44CFC886}", 11864, "{D32194AA-E926-43c7-9D36-A8036E210505}", Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.AccessControl, Lantedor.Sentinel.Common.Enumerations.Images.LargeImage.AccessControl, 5661, 11865, Lantedor.TechnologyType.Access, false)]
    [SerializationServiceSurrogate(typeof(NeatAccessControlPage.NeatAccessControlPageSerializationData))]
    public class NeatAccessControlPage : PageLayoutBase, IUserTaskPage
    {
        #region Types
        // The DataContract name and namespace form the serialized contract, so changing either
        // stops previously saved layouts of this page from being read. The class adds no members;
        // only the base data is persisted.
        [DataContract(Name="NeatAccessControlPage", Namespace="Lantedor.Epsilon.ModuleAccessControl.Pages.Neat")]
        [SerializationServiceSurrogate(typeof(NeatAccessControlPage))]
        protected class NeatAccessControlPageSerializationData : PageLayoutBaseSerializationData
        {
        }
        #endregion

        #region Constants
        public const string TypeName = "NeatAccessControlPage";
        #endregion

        #region Fields
        private NeatAccessControlPageSerializationData m_serializationData;
        private NeatAccessControlPageView m_view;
        #endregion

        #region IUserTaskPage Properties
        /// <summary>
        /// Gets a value indicating whether this <see cref="IUserTaskPage"/> can execute save as task.
        /// </summary>
        public bool CanExecuteSaveAsTask
        {
            // Save as task is never offered for this page.
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the user task guid.
        /// </summary>
        public Guid UserTask { get; set; }
        #endregion

        #region IPage Properties
        /// <summary>
        /// Gets a value indicating whether this instance is serializable;
        /// if false, you won't be able to save the layout persistently.
        /// </summary>
        public override bool IsSerializable
        {
            // The layout is always persisted, through the serialization surrogate below.
            get { return true; }
        }
        #endregion

        #region IAppTask Properties
        /// <summary>
        /// Gets the type controlled by this IAppTaskController.
        /// </summary>
        public System.Type TaskType
        {
            get { return GetType(); }
        }

        /// <summary>
        /// Gets the datastore proxy.
        /// </summary>
        protected IDatastoreProxy Proxy { get; private set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="NeatAccessControlPage"/> class.
        /// </summary>
        public NeatAccessControlPage()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The view is released only on explicit disposal. Nulling it makes a second Dispose do
            // nothing and lets CreateView build a fresh view afterwards.
            base.Dispose(disposing);

            if (disposing)
            {
                if (m_view != null)
                {
                    m_view.Dispose();
                    m_view = null;
                }
            }
        }

        /// <summary>
        /// Allows the serialized version of an object to be different from the object
        /// </summary>
        /// <param name="workspace">Workspace in which this surrogate live</param>
        /// <param name="obj">Object to deserialize</param>
        /// <returns>Deserialized object</returns>
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            // A surrogate of any other type is ignored. Either way this same instance is returned,
            // so deserialization resolves to the existing page.
            var data = obj as NeatAccessControlPageSerializationData;
            if (data != null)
            {
                var surrogate = data;
                ApplySerializationData(surrogate);
            }

            return this;
        }

        /// <summary>
        /// Initializes the layout base.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The serialized data is consumed last, so whenever data was deserialized the page
            // ends initialization with IsDirty false.
            Proxy = Workspace.Proxy;
            InitializeSerializedData();
        }

        /// <summary>
        /// Allows the serialized version of an object to be different from the object
        /// </summary>
        /// <returns>Surrogate object</returns>
        public override object SerializeSurrogate()
        {
            var data = new NeatAccessControlPageSerializationData();
            FillSerializationData(data);

            return data;
        }

        /// <summary>
        /// Applies the serialization data.
        /// </summary>
        /// <param name="baseData">The base data.</param>
        protected override void ApplySerializationData(PageLayoutBaseSerializationData baseData)
        {
            base.ApplySerializationData(baseData);
            // Only this page's own surrogate type is kept. Any other type leaves the field null,
            // and Initialize then leaves IsDirty untouched.
            m_serializationData = baseData as NeatAccessControlPageSerializationData;
        }

        /// <summary>
        /// Called when the root widget must be created.
        /// </summary>
        /// <returns>
        /// The widget.
        /// </returns>
        protected override UIElement CreateView()
        {
            // The view is created lazily on first request and reused until Dispose clears it.
            if (m_view == null)
            {
                m_view = new NeatAccessControlPageView(Workspace, this);
            }
            return m_view;
        }

        /// <summary>
        /// Fills the serialization data.
        /// </summary>
        /// <param name="baseData">Serialization data.</param>
        protected override void FillSerializationData(PageLayoutBaseSerializationData baseData)
        {
            // There are no page-specific fields, so only base data is written.
            base.FillSerializationData(baseData);
        }

        /// <summary>
        /// Consumes the serialized data and resets the dirty state.
        /// </summary>
        private void InitializeSerializedData()
        {
            var serializedData = m_serializationData;

            // Null when nothing was deserialized or the data was already consumed.
            if (serializedData == null)
                return;

            // Clearing the field first means the data is consumed only once, even if Initialize
            // runs again.
            m_serializationData = null;
            IsDirty = false;
        }

        #endregion
    }
}
