using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Windows.Data.Options;
using Lantedor.Workspace.Options;

namespace Lantedor.Synergis.Windows.Data.Options
{
    /// <summary>
    /// The base of a module's options (the [OptionExtension] classes): its settings, by name, start at the defaults its
    /// type declared through <see cref="OptionsExtension.RegisterDependency"/>; it names itself and adds its pages.
    /// </summary>
    [Serializable]
    public abstract class OptionsExtensionBase : Lantedor.Workspace.Options.IOptionsExtension, Lantedor.Workspace.IWorkspaceExtension
    {
        private readonly Dictionary<string, object> m_values;
        private Dictionary<string, System.Windows.PropertyChangedCallback> m_callbacks = new Dictionary<string, System.Windows.PropertyChangedCallback>();

        protected OptionsExtensionBase()
        {
            m_values = new Dictionary<string, object>(OptionsExtension.GetDefaults(GetType()));
            SetProperties();
        }

        /// <summary>The name the workspace knows the extension by.</summary>
        public string InternalName { get; protected set; }

        /// <summary>The extension's order among the others.</summary>
        public int Priority { get; protected set; }

        /// <summary>Gets or sets a setting; null for a setting never declared nor set.</summary>
        public object this[string name]
        {
            get { return m_values.TryGetValue(name, out object value) ? value : null; }
            set
            {
                object old = this[name];
                m_values[name] = value;
                if (!Equals(old, value) && m_callbacks.TryGetValue(name, out var callback))
                    callback(null, new System.Windows.DependencyPropertyChangedEventArgs(null, old, value));
            }
        }

        /// <summary>Adds the extension's pages to the options dialog.</summary>
        protected abstract void AddPages(Lantedor.Workspace.Options.IDependencyPropertyContainer container);

        /// <summary>Declares a setting of the extension type and its default (OptionsExtension.RegisterDependency).</summary>
        protected static void RegisterDependency(string name, Type valueType, Type ownerType, object defaultValue)
        {
            OptionsExtension.RegisterDependency(name, valueType, ownerType, defaultValue);
        }

        public void Load() => LoadOptions();

        public IList<Lantedor.Workspace.Options.IOptionsPage> CreatePages()
        {
            if (DisplayedPages.Count == 0)
                AddPages(this);
            return DisplayedPages;
        }

        /// <summary>Reads the settings the extension keeps beside the workspace's ones: those <see cref="Save"/> stored.</summary>
        protected virtual void LoadOptions()
        {
            if (!System.IO.File.Exists(StorePath))
                return;
            foreach (var element in System.Xml.Linq.XElement.Load(StorePath).Elements("Option"))
            {
                string name = (string)element.Attribute("Name");
                object current = this[name];
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(current != null ? current.GetType() : typeof(string));
                this[name] = element.HasElements
                    ? new System.Xml.Serialization.XmlSerializer(Type.GetType((string)element.Attribute("Type"), true)).Deserialize(element.Elements().First().CreateReader())
                    : converter.ConvertFromInvariantString(element.Value);
            }
        }

        /// <summary>Stores the settings for the current user on this machine (read back by <see cref="LoadOptions"/>): as text
        /// when their converter reads text back, else (a list, a dictionary) as the XML their serializer writes, with their type.</summary>
        public virtual void Save()
        {
            var root = new System.Xml.Linq.XElement("Options");
            foreach (var pair in m_values)
            {
                if (pair.Value != null)
                {
                    var converter = System.ComponentModel.TypeDescriptor.GetConverter(pair.Value.GetType());
                    var option = new System.Xml.Linq.XElement("Option", new System.Xml.Linq.XAttribute("Name", pair.Key));
                    if (converter.CanConvertFrom(typeof(string)))
                        option.Value = converter.ConvertToInvariantString(pair.Value);
                    else
                        option.Add(new System.Xml.Linq.XAttribute("Type", pair.Value.GetType().AssemblyQualifiedName), ToXml(pair.Value));
                    root.Add(option);
                }
            }
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(StorePath));
            root.Save(StorePath);
        }

        /// <summary>The value as the XML serializer of its type writes it.</summary>
        private static System.Xml.Linq.XElement ToXml(object value)
        {
            var document = new System.Xml.Linq.XDocument();
            using (var writer = document.CreateWriter())
                new System.Xml.Serialization.XmlSerializer(value.GetType()).Serialize(writer, value);
            return document.Root;
        }

        public void UnregisterPropertyChangedCallback(string name, System.Windows.PropertyChangedCallback callback)
        {
            if (m_callbacks.TryGetValue(name, out var callbacks))
            {
                callbacks -= callback;
                if (callbacks == null)
                    m_callbacks.Remove(name);
                else
                    m_callbacks[name] = callbacks;
            }
        }

        /// <summary>The XML <see cref="Save"/> wrote; this platform keeps every store in that one file on the machine.</summary>
        public string GetXmlData(Lantedor.Workspace.Options.PersistenceStoreType store)
        {
            return InternalName != null && System.IO.File.Exists(StorePath) ? System.IO.File.ReadAllText(StorePath) : null;
        }

        /// <summary>The file the settings are stored in: the one the extension's [OptionExtension] names, else one named after the extension.</summary>
        private string StorePath
        {
            get
            {
                var attribute = (OptionExtensionAttribute)Attribute.GetCustomAttribute(GetType(), typeof(OptionExtensionAttribute));
                string fileName = attribute != null ? attribute.FileName : InternalName + ".xml";
                return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lantedor", "Options", fileName);
            }
        }

        /// <summary>Sets <see cref="InternalName"/> and <see cref="Priority"/>.</summary>
        protected abstract void SetProperties();

        /// <summary>The name of the extension and of its page in the options dialog, and its icon.</summary>
        public string Title { get; protected set; }
        public string PageTitle { get; protected set; }
        public System.Windows.Media.ImageSource Icon { get { return (System.Windows.Media.ImageSource)m_icon; } protected set { m_icon = value; } }

        // Kept as an object so that an extension without an icon loads where PresentationCore is not (Mono).
        private object m_icon;

        /// <summary>The workspace the extension was initialized with, and its Directory connection.</summary>
        public Lantedor.Workspace.IWorkspace Workspace { get; private set; }
        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy => (Workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)?.Proxy;

        /// <summary>The pages <see cref="AddPages"/> added, by the name each was added under.</summary>
        protected IDictionary<string, Lantedor.Workspace.Options.IOptionsPage> OwnedPages { get; } = new Dictionary<string, Lantedor.Workspace.Options.IOptionsPage>();

        /// <summary>The pages the options dialog shows, in the order they were added.</summary>
        protected IList<Lantedor.Workspace.Options.IOptionsPage> DisplayedPages { get; } = new List<Lantedor.Workspace.Options.IOptionsPage>();

        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }

        public void RegisterPropertyChangedCallback(string name, System.Windows.PropertyChangedCallback callback)
        {
            m_callbacks.TryGetValue(name, out var callbacks);
            m_callbacks[name] = callbacks + callback;
        }

        /// <summary>Adds a page under a name (the extension's own name when none is given).</summary>
        protected void AddPage(Lantedor.Workspace.Options.IOptionsPage page, string name = null)
        {
            OwnedPages[name ?? InternalName] = page;
            DisplayedPages.Add(page);
        }
    }
}
