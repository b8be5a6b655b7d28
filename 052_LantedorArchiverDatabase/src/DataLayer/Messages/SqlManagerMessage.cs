/*
 * Abstract base for the messages that ISqlManager.MessagePort carries.
 */
using Lantedor.Concurrency.Messages;

namespace Lantedor.Archiver.Database.DataLayer.Messages
{
    public abstract class SqlManagerMessage : IControlMessage
    {
        protected SqlManagerMessage()
        {
        }
    }
}
