using System;
using System.Windows.Markup;
using Lantedor.Sentinel.Resources;

[assembly: XmlnsDefinition("http://schemas.lantedor.com/sdk/2014", "Lantedor.Windows.Controls")]

namespace Lantedor.Windows.Controls
{
    /// <summary>The text of a view known by its resource name ({sdk:CommandBadLanguageBinding Name}), as the platform's strings give it.</summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class CommandBadLanguageBinding : MarkupExtension
    {
        public CommandBadLanguageBinding()
        {
        }

        public CommandBadLanguageBinding(string name)
        {
            Name = name;
        }

        [ConstructorArgument("name")]
        public string Name { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return TLanguage.GetString(Name);
        }
    }
}
