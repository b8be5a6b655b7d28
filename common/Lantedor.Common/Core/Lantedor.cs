/*
 * Argument checks that throw the standard exceptions, a one-value event-args type, and extension
 * methods that raise events only when a handler is attached.
 */
using System;

namespace Lantedor
{
    /// <summary>Argument checks that throw the standard argument exceptions.</summary>
    public static class Guard
    {
        public static void ArgumentNotNull(object argument, string argumentName)
        {
            if (argument == null)
                throw new ArgumentNullException(argumentName);
        }

        /// <summary>
        /// Null and empty are distinct failures: null throws ArgumentNullException, an empty string
        /// ArgumentException.
        /// </summary>
        public static void ArgumentNotNullOrEmptyString(string argument, string argumentName)
        {
            if (argument == null)
                throw new ArgumentNullException(argumentName);
            if (argument.Length == 0)
                throw new ArgumentException("The string must not be empty.", argumentName);
        }

        /// <summary>
        /// Behaves exactly like ArgumentNotNull.
        /// </summary>
        public static void NotNull(object argument, string argumentName)
        {
            if (argument == null)
                throw new ArgumentNullException(argumentName);
        }

        public static void EnumValueIsDefined(Type enumType, object value, string argumentName)
        {
            // Enum.IsDefined rejects a combination of flags that is not itself declared, and
            // throws on its own if value is neither the enum type nor its underlying type.
            if (!Enum.IsDefined(enumType, value))
                throw new ArgumentOutOfRangeException(argumentName, value, "Not a value of " + enumType.Name);
        }

        public static void NotEmptyGuid(Guid argument, string argumentName)
        {
            if (argument == Guid.Empty)
                throw new ArgumentException("The Guid must not be empty.", argumentName);
        }
    }

    /// <summary>Event data carrying one value.</summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }

    /// <summary>Raising of events with the null check done once, on a copy of the delegate.</summary>
    public static class EventHandlerExtentions
    {
        /// <summary>
        /// Raises with EventArgs.Empty.
        /// </summary>
        public static void Raise(this EventHandler handler, object sender)
        {
            Raise(handler, sender, EventArgs.Empty);
        }

        /// <summary>
        /// The delegate arrives as a parameter, a copy of the event field, so an unsubscribe after
        /// the null check cannot make it null before the call.
        /// </summary>
        public static void Raise(this EventHandler handler, object sender, EventArgs e)
        {
            if (handler != null)
                handler(sender, e);
        }

        public static void Raise<T>(this EventHandler<T> handler, object sender, T e)
        {
            if (handler != null)
                handler(sender, e);
        }
    }
}
