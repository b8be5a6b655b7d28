// Written from its callers in 049 (criteria and filters read enum values stored as numbers).
using System;
using System.Linq;
using System.Reflection;

namespace Lantedor.Utils
{
    /// <summary>Turns stored numbers back into enum values (or types built from one) without throwing.</summary>
    public static class EnumHelper
    {
        public static T SafeCast<T>(object value)
        {
            return SafeCast(value, default(T));
        }

        /// <summary>
        /// The value as T: an enum value when the number names one, or for a type built from an enum (a constructor
        /// taking one enum value) the type built from it; <paramref name="defaultValue"/> when the value does not fit.
        /// </summary>
        public static T SafeCast<T>(object value, T defaultValue)
        {
            if (value == null)
            {
                return defaultValue;
            }

            if (value is T)
            {
                return (T)value;
            }

            Type type = typeof(T);
            if (type.IsEnum)
            {
                object converted;
                return TryToEnum(type, value, out converted) ? (T)converted : defaultValue;
            }

            ConstructorInfo constructor = type.GetConstructors()
                .FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsEnum);
            if (constructor != null)
            {
                object argument;
                if (TryToEnum(constructor.GetParameters()[0].ParameterType, value, out argument))
                {
                    return (T)constructor.Invoke(new[] { argument });
                }
            }

            return defaultValue;
        }

        private static bool TryToEnum(Type enumType, object value, out object result)
        {
            result = null;
            try
            {
                object number = Convert.ChangeType(value, Enum.GetUnderlyingType(enumType));
                if (!Enum.IsDefined(enumType, number))
                {
                    return false;
                }

                result = Enum.ToObject(enumType, number);
                return true;
            }
            catch (InvalidCastException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }
    }
}
