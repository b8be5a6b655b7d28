/*
 * A marker message with no data; its type is the whole payload.
 */
namespace Lantedor.Archiver.Database.DataLayer.Messages
{
    public sealed class ConnectedDatabaseMessage : SqlManagerMessage
    {
    }
}
