/*
 * Loads a driver assembly and creates the first public classes that implement the info, driver and
 * discovery contracts. It then wires every callback named by the two events contracts to a Sink,
 * which prints the callback and raises Received. Execute takes one text command per line, builds
 * the matching message object, serializes it to XML and calls the driver or discovery object with
 * a fresh transaction id. Replies come back later through the sinks, which is why scripts use
 * "wait" lines. Dispose releases the discovery object, if it is disposable, and then the driver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnitDriverCommon;
using UnitDriversInterfaces;

namespace DriverHost
{
    /// <summary>
    /// Does what the native host does for a driver: creates its Info, ComAdapter and discovery
    /// classes by type, binds to their events by the names IUnitDriverEvents and
    /// IUnitDriverDiscoveryEvents give (as COM connection points do), and turns typed commands
    /// into the driver's XML calls. Every reply and event goes to the output writer.
    /// </summary>
    public class DriverHost : IDisposable
    {
        /// <summary>
        /// Print writes through this from Main and from every sink, and the writer doubles as the
        /// lock object.
        /// </summary>
        private readonly TextWriter m_output;
        private uint m_transactionId;

        public DriverHost(string driverAssemblyPath, TextWriter output)
        {
            m_output = output;
            // The full path makes a relative driver path resolve against the current directory.
            var assembly = Assembly.LoadFrom(Path.GetFullPath(driverAssemblyPath));
            // Only public concrete classes are candidates for Create.
            var types = assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.IsPublic).ToList();
            // Create gives null when no class fits. Info is used a few lines below, so it must
            // exist. A null Discovery only matters once a discovery verb runs, and Bind skips null
            // sources.
            Info = (IUnitDriverInfo)Create(types, typeof(IUnitDriverInfo));
            Driver = (IUnitDriver)Create(types, typeof(IUnitDriver));
            Discovery = (IUnitDriverDiscovery)Create(types, typeof(IUnitDriverDiscovery));
            Bind(Driver, typeof(IUnitDriverEvents));
            Bind(Discovery, typeof(IUnitDriverDiscoveryEvents));
            string name, version, path, guid, discoveryGuid;
            Info.GetDriverInfo(out name, out version, out path);
            Info.GetDriverGuid(out guid);
            // The discovery GUID is asked for with an empty second argument. A null answer prints
            // "(no discovery)".
            Info.GetDriverDiscoveryGuid(out discoveryGuid, string.Empty);
            Print("Driver", name, version, guid, discoveryGuid ?? "(no discovery)");
        }

        public IUnitDriverInfo Info { get; private set; }
        public IUnitDriver Driver { get; private set; }
        public IUnitDriverDiscovery Discovery { get; private set; }

        /// <summary>
        /// Raised with the callback's name and its arguments for every reply and event.
        /// </summary>
        public event Action<string, object[]> Received;

        /// <summary>
        /// One command line: a verb, then its arguments (a unit GUID first, then for setconfig and
        /// command the entity GUID the message names; '-' is the empty GUID); Name=Value arguments
        /// set a ConnectParams property (connect) or a ParameterType pair (the others). Returns
        /// false on 'quit'.
        /// </summary>
        public bool Execute(string line)
        {
            // Words are split at spaces; "double quotes" keep spaces inside one word.
            var words = Regex.Matches(line, "(?:[^\\s\"]+|\"[^\"]*\")+").Cast<Match>().Select(m => m.Value.Replace("\"", string.Empty)).ToArray();
            // Blank lines and lines whose first word starts with # are skipped before a
            // transaction id is taken.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            var verb = words[0].ToLowerInvariant();
            var args = words.Skip(1).ToArray();
            // Every other line takes the next id, even "wait" and unknown verbs. For example,
            // "wait 1" followed by "caps" sends caps with id 2.
            var id = ++m_transactionId;
            switch (verb)
            {
                case "driverconfig":
                    // driverconfig has no unit or transaction id; every argument becomes a
                    // ParameterType pair.
                    Driver.SetDriverConfig(Xml(Params(new SetConfigParams(), args)));
                    break;
                case "connect":
                    // The first argument is the unit GUID; the rest are Name=Value settings for
                    // ConnectParams properties.
                    Driver.Connect(Guid(args, 0), Xml(Connect(args.Skip(1))), id);
                    break;
                case "caps":
                    Driver.GetCapabilities(Guid(args, 0), string.Empty, id);
                    break;
                case "setconfig":
                    // The unit GUID comes first, then the entity GUID for the message, then the
                    // parameter pairs.
                    Driver.SetConfig(Guid(args, 0), Xml(Params(new SetConfigParams { EntityGuid = new Guid(Guid(args, 1)) }, args.Skip(2))), id);
                    break;
                case "command":
                    // The arguments are unit GUID, entity GUID and a CommandType name; args[2]
                    // must be present.
                    var command = new Command { EntityGuid = new Guid(Guid(args, 1)), CommandType = Parse<CommandType>(args[2]) };
                    // hexData=0A1B... carries the command's bytes (serial and audio data).
                    var hex = args.Skip(3).FirstOrDefault(arg => arg.StartsWith("hexData=", StringComparison.OrdinalIgnoreCase));
                    // Example: "hexData=0A1B" has length 12, so (12-8)/2 = 2 bytes are read from
                    // offsets 8 and 10, giving 0x0A and 0x1B. An odd digit count drops the last
                    // digit, and "hexData=" alone gives an empty array rather than null.
                    command.hexData = hex == null ? null : Enumerable.Range(0, (hex.Length - 8) / 2).Select(i => Convert.ToByte(hex.Substring(8 + 2 * i, 2), 16)).ToArray();
                    // The hex argument is filtered out by string value; every other argument
                    // becomes a parameter pair.
                    command.Params.AddRange(Pairs(args.Skip(3).Where(arg => arg != hex)));
                    Driver.SendCommand(Guid(args, 0), Xml(command), id);
                    break;
                case "disconnect":
                    Driver.Disconnect(Guid(args, 0), string.Empty, id);
                    break;
                case "discoverycaps":
                    string caps;
                    // Discovery caps come back synchronously in an out argument, so they are
                    // printed here and not by a Sink.
                    Discovery.GetDiscoveryCaps(out caps);
                    Print("GetDiscoveryCaps", caps);
                    break;
                case "discoveryconfig":
                    Discovery.SetDiscoveryConfig(Guid(args, 0), Xml(Params(new SetConfigParams(), args.Skip(1))));
                    break;
                case "discover":
                    var discoveryCommand = new DiscoveryCommand { DiscoveryCommandType = Parse<DiscoveryCommandType>(args[0]) };
                    discoveryCommand.Params.AddRange(Pairs(args.Skip(1)));
                    // A discovery command always goes to the empty GUID in braces form.
                    Discovery.SendDiscoveryCommand(System.Guid.Empty.ToString("B"), Xml(discoveryCommand));
                    break;
                case "wait":
                    // Seconds are parsed with the invariant culture, so "0.5" is half a second on
                    // every locale. This thread blocks for that long.
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                case "quit":
                    return false;
                default:
                    // Unknown verbs are printed, and they have still used up a transaction id.
                    Print("Unknown command", line);
                    break;
            }
            return true;
        }

        public void Dispose()
        {
            (Discovery as IDisposable)?.Dispose();
            Driver.Dispose();
        }

        private static object Create(IEnumerable<Type> types, Type contract)
        {
            // Picks the first type, in assembly order, that implements the contract and has a
            // public parameterless constructor; null when none does.
            var type = types.FirstOrDefault(t => contract.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
            return type == null ? null : Activator.CreateInstance(type);
        }

        private void Bind(object source, Type eventsContract)
        {
            if (source == null)
            {
                return;
            }
            // Each method of the events contract names an event the source is expected to declare.
            // A missing event is printed as Unbound and skipped instead of failing.
            foreach (var callback in eventsContract.GetMethods())
            {
                var eventInfo = source.GetType().GetEvent(callback.Name);
                if (eventInfo == null)
                {
                    Print("Unbound", callback.Name);
                    continue;
                }
                // Each event gets its own Sink so the printed line carries that event's name.
                var sink = new Sink(callback.Name, this);
                // Picks the On overload whose parameter types equal the callback's, in order.
                // Single throws when none or several match, so a callback with a new shape needs a
                // new On overload.
                var handler = typeof(Sink).GetMethods().Single(m => m.Name == "On" && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(callback.GetParameters().Select(p => p.ParameterType)));
                eventInfo.AddEventHandler(source, Delegate.CreateDelegate(eventInfo.EventHandlerType, sink, handler));
            }
        }

        private void Print(string name, params object[] values)
        {
            lock (m_output)
            {
                // Convert.ToString turns a null value into an empty string. Flushing makes each
                // line appear at once when output goes to a file or a pipe.
                m_output.WriteLine("{0}: {1}", name, string.Join(" ", values.Select(v => Convert.ToString(v))));
                m_output.Flush();
            }
        }

        private sealed class Sink
        {
            private readonly string m_name;
            private readonly DriverHost m_host;

            public Sink(string name, DriverHost host)
            {
                m_name = name;
                m_host = host;
            }

            /// <summary>
            /// The three overloads cover the shapes unit+XML+transaction, unit+XML, and
            /// XML+transaction.
            /// </summary>
            public void On(string unitGuid, string xmlParams, uint transactionId) { Raise(unitGuid, xmlParams, transactionId); }
            public void On(string unitGuid, string xmlParams) { Raise(unitGuid, xmlParams); }
            public void On(string xmlParams, uint transactionId) { Raise(xmlParams, transactionId); }

            private void Raise(params object[] values)
            {
                m_host.Print(m_name, values);
                // Received fires after printing, on whatever thread raised the driver's event.
                m_host.Received?.Invoke(m_name, values);
            }
        }

        private static string Guid(string[] args, int index)
        {
            // A missing argument or "-" gives the empty GUID. Any other text must parse as a GUID
            // and is passed on in braces form; new Guid throws FormatException otherwise.
            return args.Length > index && args[index] != "-" ? new Guid(args[index]).ToString("B") : System.Guid.Empty.ToString("B");
        }

        private static string Xml(object message)
        {
            return XmlInterfaceHelpers.SerializeObject(message);
        }

        /// <summary>
        /// The member of that exact name, else the one that matches ignoring case.
        /// </summary>
        private static T Parse<T>(string name) where T : struct
        {
            T value;
            // The exact-case match is tried first, so it wins over a member that differs only in
            // case. The case-insensitive fallback throws on an unknown name.
            return Enum.TryParse(name, false, out value) ? value : (T)Enum.Parse(typeof(T), name, true);
        }

        private static IEnumerable<ParamValuePair> Pairs(IEnumerable<string> args)
        {
            // Only the first '=' splits, so a value may itself contain '='. A bare name gets an
            // empty value.
            return args.Select(arg => arg.Split(new[] { '=' }, 2)).Select(kv => new ParamValuePair(Parse<ParameterType>(kv[0]), kv.Length > 1 ? kv[1] : string.Empty));
        }

        private static SetConfigParams Params(SetConfigParams message, IEnumerable<string> args)
        {
            message.Params.AddRange(Pairs(args));
            return message;
        }

        private static ConnectParams Connect(IEnumerable<string> args)
        {
            var connectParams = new ConnectParams();
            foreach (var kv in args.Select(arg => arg.Split(new[] { '=' }, 2)))
            {
                // Property names match ignoring case and must be public instance properties of
                // ConnectParams. The text is converted to the property's type with the invariant
                // culture; a bare name converts an empty string.
                var property = typeof(ConnectParams).GetProperty(kv[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                property.SetValue(connectParams, Convert.ChangeType(kv.Length > 1 ? kv[1] : string.Empty, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
            }
            return connectParams;
        }
    }
}
