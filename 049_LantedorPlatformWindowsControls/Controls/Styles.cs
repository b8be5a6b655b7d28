using System.Windows;

[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.lantedor.com/platform/controls", "Lantedor.Platform.Windows.Controls")]

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>The keys of the platform's shared styles, which views look up as resources.</summary>
    public static class Styles
    {
        /// <summary>Bold text (a form's labels).</summary>
        public static readonly ComponentResourceKey BoldText = new ComponentResourceKey(typeof(Styles), nameof(BoldText));
    }
}
