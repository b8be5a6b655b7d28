// The client module framework: registers a page of the Options dialog and the file its settings are kept in.
using System;

namespace Lantedor.Windows.Data.Options
{
    /// <summary>Registers the class as an options page whose settings are kept in the named file.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class OptionExtensionAttribute : Attribute
    {
        public OptionExtensionAttribute(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}
