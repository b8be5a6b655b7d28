/*
 * A marker message with no data; its type alone carries the meaning.
 */
namespace Lantedor.Archiver.Database.DataLayer.Messages
{
    public sealed class DroppingCurrentDatabaseMessage : SqlManagerMessage
    {
    }
}
