/*
 * The kinds of memory expansion a unit can have: none, or one holding a file system.
 */
namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    public enum ExpansionType
    {
        None,
        FileSystem,
    }
}
