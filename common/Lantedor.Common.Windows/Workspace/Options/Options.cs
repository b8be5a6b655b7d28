// The workspace's options, written from their callers in 049 (ConfigurationPage, LicenseExpirationCtl).
namespace Lantedor.Workspace.Options
{
    /// <summary>A set of named values (the settings of one options page).</summary>
    public interface IDependencyPropertyContainer
    {
        /// <summary>Gets or sets the value of the named setting; null when the container has no such setting.</summary>
        object this[string name] { get; set; }
    }

    /// <summary>The settings a module adds to the workspace's options, known by a name ("Diagnostic", "UserInteraction", ...).</summary>
    public interface IOptionsExtension : IDependencyPropertyContainer
    {
        /// <summary>Calls back when the named setting takes another value (the sender is null: an extension is no
        /// dependency object).</summary>
        void RegisterPropertyChangedCallback(string name, System.Windows.PropertyChangedCallback callback);

        /// <summary>The name the workspace knows the extension by.</summary>
        string InternalName { get; }

        /// <summary>Reads the settings stored (the workspace does once it created the extension).</summary>
        void Load();

        /// <summary>The extension's pages for the options dialog, added the first time they are asked for.</summary>
        System.Collections.Generic.IList<IOptionsPage> CreatePages();

        /// <summary>Stores the settings for the current user (054's conversion dialog keeps its column widths).</summary>
        void Save();

        /// <summary>Stops calling back the callback when the named setting changes (054's video tile).</summary>
        void UnregisterPropertyChangedCallback(string name, System.Windows.PropertyChangedCallback callback);

        /// <summary>The settings as the store keeps them, as XML; null when nothing is stored (054's video tile reads the
        /// user's keyboard shortcuts).</summary>
        string GetXmlData(PersistenceStoreType store);
    }

    /// <summary>The workspace's options: its extensions, by name.</summary>
    public interface IWorkspaceOptions
    {
        /// <summary>Gets the extension with the given name, or null when no module registered it.</summary>
        IOptionsExtension this[string name] { get; }

        /// <summary>Gets the extension of the given type (054's option pages and services), or null when no module registered it.</summary>
        T Get<T>() where T : class, IOptionsExtension;

        /// <summary>Stores the settings of every extension for the current user (039's door content keeps an opt-out).</summary>
        void Save();
    }
}
