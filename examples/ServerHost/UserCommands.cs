using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;

namespace ServerHost
{
    /// <summary>
    /// The diagnostic console's part: finds the [UserCommand] methods of the role and its services
    /// by name, and calls one with its arguments converted from the words typed.
    /// </summary>
    public static class UserCommands
    {
        private const BindingFlags AllMethods = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static IEnumerable<MethodInfo> Of(Type type)
        {
            return type.GetMethods(AllMethods).Where(m => m.GetCustomAttribute<UserCommandAttribute>() != null);
        }

        /// <summary>The first target with a [UserCommand] method of that name (without case), or null.</summary>
        public static Tuple<object, MethodInfo> Find(IEnumerable<object> targets, string name)
        {
            foreach (var target in targets)
            {
                var method = Of(target.GetType()).FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
                if (method != null) return Tuple.Create(target, method);
            }
            return null;
        }

        /// <summary>
        /// Calls the method with the words converted to its parameters' types (missing optional
        /// ones take their defaults); a task is waited for, and its result returned.
        /// </summary>
        /// <param name="resolveEntity">Turns an entity name into its id, for Guid parameters.</param>
        /// <exception cref="ArgumentException">Too few or too many words, or a word that does not convert.</exception>
        public static object Call(object target, MethodInfo method, IList<string> words, Func<string, Guid?> resolveEntity)
        {
            var parameters = method.GetParameters();
            if (words.Count > parameters.Length || words.Count < parameters.Count(p => !p.IsOptional))
                throw new ArgumentException(method.Name + " takes " + string.Join(" ", parameters.Select(p => p.ParameterType.Name + " " + p.Name)) + ".");
            var arguments = parameters.Select((p, i) => i < words.Count ? Convert(words[i], p.ParameterType, resolveEntity) : p.DefaultValue).ToArray();
            object result;
            try
            {
                result = method.Invoke(method.IsStatic ? null : target, arguments);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
            var task = result as Task;
            if (task == null) return result;
            task.GetAwaiter().GetResult();
            var resultProperty = task.GetType().GetProperty("Result");
            return resultProperty == null || resultProperty.PropertyType.Name == "VoidTaskResult" ? null : resultProperty.GetValue(task);
        }

        /// <exception cref="ArgumentException">The word does not convert to the type.</exception>
        public static object Convert(string word, Type type, Func<string, Guid?> resolveEntity)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
                return word == "-" ? null : Convert(word, underlying, resolveEntity);
            try
            {
                if (type == typeof(string)) return word;
                if (type.IsEnum) return Enum.Parse(type, word, true);
                if (type == typeof(Guid))
                {
                    Guid id;
                    if (word == "-") return Guid.Empty;
                    if (Guid.TryParse(word, out id)) return id;
                    var resolved = resolveEntity == null ? null : resolveEntity(word);
                    if (resolved.HasValue) return resolved.Value;
                    throw new FormatException("no entity is named " + word);
                }
                if (type == typeof(TimeSpan)) return TimeSpan.Parse(word, CultureInfo.InvariantCulture);
                if (type == typeof(DateTime)) return DateTime.Parse(word, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                throw new ArgumentException("\"" + word + "\" is not a " + type.Name + ": " + ex.Message, ex);
            }
        }
    }
}
