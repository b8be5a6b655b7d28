// Written from its caller in 048 (Tile binds its brushes through its sequencer's content).
using System.Linq;
using System.Windows;

namespace Lantedor.Windows.Data
{
    public static class PropertyPathBuilder
    {
        /// <summary>The path through the dependency properties in turn: (0).(1)...</summary>
        public static PropertyPath Build(params DependencyProperty[] properties)
        {
            return new PropertyPath(string.Join(".", properties.Select((p, i) => "(" + i + ")")), properties.Cast<object>().ToArray());
        }
    }
}
