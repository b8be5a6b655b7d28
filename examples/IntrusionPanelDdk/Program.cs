/*
 * Drives the example panel from a script file or from standard input, one space-separated command
 * per line, and prints every event the panel raises. The panel type comes from the kit's
 * descriptor lookup, or from this assembly's own extension attribute when WPF types fail to load.
 * "connect" builds the panel, subscribes to its events and connects it. Commands that change state
 * call Push, which asks the panel to process its queue and waits until StopProcessingEvents
 * signals the batch is done, so each command's events print before the next line is read. An error
 * in one command is printed and the loop goes on.
 */
using Lantedor.IntrusionDetection.Common.Enumerations;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Lantedor.IntrusionDetection.Ddk;
using Lantedor.IntrusionDetection.Ddk.Attributes;
using Lantedor.IntrusionDetection.Ddk.Diagnostics;
using Lantedor.IntrusionDetection.Ddk.Loader;
using Lantedor.IntrusionDetection.Ddk.Services;

namespace IntrusionPanelDdk
{
    /// <summary>
    /// The Intrusion Detection role's part (the role is not in the checkout): finds the panel plug-ins beside it,
    /// builds a panel from its extension's descriptor, connects it, runs typed commands (one a line, from a
    /// script or standard input) and prints every event the kit raises.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Push resets this and StopProcessingEvents sets it. An AutoResetEvent lets each signal
        /// release one wait.
        /// </summary>
        private static readonly AutoResetEvent s_batchDone = new AutoResetEvent(false);
        /// <summary>
        /// Stays null when the WPF fallback was used; s_attribute then takes its place.
        /// </summary>
        private static ExtensionDescriptor s_descriptor;
        private static AlarmPanelExtensionAttribute s_attribute;
        private static AlarmPanel s_panel;

        public static int Main(string[] args)
        {
            // A path argument reads that script; otherwise standard input is read until it ends or
            // a "quit" line comes.
            var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                // There is no quoting, and empty entries are dropped, so repeated spaces are
                // harmless.
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#"))
                    continue;
                if (words[0] == "quit")
                    break;
                try
                {
                    Run(words);
                }
                catch (Exception ex)
                {
                    // Shows the inner exception when there is one, because .Result wraps failures
                    // in AggregateException and Activator wraps constructor failures in
                    // TargetInvocationException. Only one level is unwrapped.
                    Console.WriteLine("error: " + (ex.InnerException ?? ex).Message);
                }
            }
            // Null when "connect" never ran.
            s_panel?.Dispose();
            return 0;
        }

        private static void Run(string[] words)
        {
            switch (words[0])
            {
                case "descriptors":
                    foreach (var d in DdkExtensionLoader.GetDescriptors())
                        Console.WriteLine(d.Loaded ? $"descriptor: {d.FileName} {d.Name} {d.ExtensionId}" : $"descriptor: {d.FileName} not loaded: {d.LoadingException.Message}");
                    break;
                case "load":
                    try
                    {
                        // With no GUID argument, the example's own extension id is used.
                        s_descriptor = ExtensionDescriptorProvider.GetDescriptor(new Guid(words.Length > 1 ? words[1] : ExamplePanel.ExtensionId));
                    }
                    catch (Exception ex) when (IsWpfMissing(ex))
                    {
                        // Only failures traced to WPF are caught. s_descriptor keeps its previous
                        // value, which is null on a first load.
                        s_attribute = typeof(Program).Assembly.GetCustomAttribute<AlarmPanelExtensionAttribute>();
                        Console.WriteLine("descriptor: not on this runtime (the kit's loader and descriptor hold WPF types, and Mono has no WPF); " +
                                          $"built from this plug-in's own attribute instead: {s_attribute.Name} {s_attribute.ExtensionId}, panel {s_attribute.AlarmPanelType.Name}, " +
                                          $"discovery {s_attribute.HasDiscoveryCapabilities}");
                        break;
                    }
                    Console.WriteLine($"extension: {s_descriptor.Name} {s_descriptor.ExtensionId} from {s_descriptor.FileName}; panel {s_descriptor.AlarmPanelType.Name}, output {s_descriptor.OutputType?.Name}, " +
                                      $"discovery {s_descriptor.HasDiscoveryCapabilities}, unit control {s_descriptor.AlarmPanelControl?.Name}, input control {s_descriptor.InputControl?.Name}, " +
                                      $"custom events {s_descriptor.CustomEvents.Count}");
                    break;
                case "connect":
                    // The element has the shape ExampleSettingsParser reads.
                    var settings = new XElement("ExamplePanel", new XAttribute("Host", words[1]), new XAttribute("Port", words[2]));
                    // "load" must run before "connect", because one of s_descriptor or s_attribute
                    // has to be set to build the panel.
                    if (s_descriptor != null)
                    {
                        Console.WriteLine("unit name: " + s_descriptor.GenerateUnitName(settings.ToString()));
                        s_panel = s_descriptor.BuildAlarmPanelDdkObject();
                    }
                    else
                    {
                        s_panel = (AlarmPanel)Activator.CreateInstance(s_attribute.AlarmPanelType);
                    }
                    Subscribe(s_panel);
                    // Passing false keeps ApplySettings from connecting; the explicit connect
                    // comes next, and its Result blocks until it finishes.
                    s_panel.ApplySettings(settings, false);
                    Console.WriteLine("connected: " + s_panel.ConnectToAlarmPanel().Result);
                    // AlarmRaised handlers are attached only after connecting, because Connect is
                    // what adds the areas. Areas made later with "addarea" get no handler.
                    foreach (var area in s_panel.IntrusionAreas)
                        area.AlarmRaised += (s, e) => Console.WriteLine($"alarm raised: area {((IntrusionArea)s).UniqueId} by {e.TriggeringInput}");
                    // Prints the events queued by connecting.
                    Push();
                    break;
                case "arm":
                    // The delay is in seconds, parsed with the invariant culture, and defaults to
                    // 5. Instant modes pass it too, but ExampleArea uses it only for delayed
                    // arming.
                    Arm(Area(words[1]), words[2], words.Length > 3 ? TimeSpan.FromSeconds(double.Parse(words[3], CultureInfo.InvariantCulture)) : TimeSpan.FromSeconds(5));
                    break;
                case "disarm":
                    Act(Area(words[1]), IntrusionAreaAction.Disarm, TimeSpan.Zero);
                    break;
                case "bypass":
                case "unbypass":
                    Keypad().SetInputBypass(words[1], words[0] == "bypass");
                    Push();
                    break;
                case "trigger":
                case "restore":
                    Keypad().SetInputActive(words[1], words[0] == "trigger");
                    Push();
                    break;
                case "addarea":
                    // A null result is printed as meaning the area already exists.
                    var created = s_panel.CreateIntrusionArea(words[1]);
                    Console.WriteLine(created == null ? $"not created: the panel already has area {words[1]}" : $"created: area {created.UniqueId}");
                    break;
                case "logs":
                    // The argument is minutes to look back, default 60; for example, "logs 5"
                    // lists entries from the last five minutes.
                    foreach (var e in s_panel.GetEventLogs(DateTime.UtcNow.AddMinutes(-(words.Length > 1 ? double.Parse(words[1], CultureInfo.InvariantCulture) : 60))))
                        Console.WriteLine($"log: {e.GeneratedTime:HH:mm:ss} {e.EntityType} {e.EntityName} {e.EventTypes} {Describe(e)}");
                    break;
                case "discover":
                    // The discovery type comes from the descriptor, else from the attribute, and
                    // the object is disposed when the block ends.
                    using (var discovery = (IExtensionDiscovery)Activator.CreateInstance(s_descriptor?.DiscoveryObject ?? s_attribute.DiscoveryObject))
                    {
                        discovery.AlarmPanelDiscovered += (s, e) => Console.WriteLine($"discovered: {e.AlarmPanelGuid} {e.AlarmPanelSettings}");
                        // Each host:port word becomes one ExamplePanel element; a word without ':'
                        // throws. The loopback address is passed as the local address.
                        discovery.SetExtensionXml(new XElement("Discovery", words.Skip(1).Select(h => new XElement("ExamplePanel", new XAttribute("Host", h.Split(':')[0]), new XAttribute("Port", h.Split(':')[1])))), System.Net.IPAddress.Loopback);
                        discovery.BroadcastDiscovery();
                    }
                    break;
                case "ping":
                    // Sends 2 pings by default, with a 200 ms timeout; Result blocks until the
                    // diagnostic completes.
                    var result = (PingDiagnosticResult)new PingDiagnostic(words[1], words.Length > 2 ? int.Parse(words[2]) : 2, TimeSpan.FromMilliseconds(200)).PerformDiagnosticAsync().Result;
                    // Newlines are replaced so the result prints on one line.
                    Console.WriteLine("ping: " + result.ToString().Replace("\n", "; "));
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }

        private static void Arm(IntrusionArea area, string mode, TimeSpan delay)
        {
            switch (mode)
            {
                case "master": Act(area, IntrusionAreaAction.MasterArm, delay); break;
                case "perimeter": Act(area, IntrusionAreaAction.PerimeterArm, delay); break;
                case "delayed": Act(area, IntrusionAreaAction.DelayMasterArm, delay); break;
                case "delayed-perimeter": Act(area, IntrusionAreaAction.DelayPerimeterArm, delay); break;
                default: Console.WriteLine("unknown arming mode: " + mode); break;
            }
        }

        /// <summary>The role asks the area first, as the client's commands expect it to.</summary>
        private static void Act(IntrusionArea area, IntrusionAreaAction action, TimeSpan delay)
        {
            // CanHandleAction is checked first, so a refused action never reaches SetActionArea.
            // The note is added whenever the area holds an unbypassed active or trouble input.
            if (!area.CanHandleAction(action))
            {
                Console.WriteLine($"refused: area {area.UniqueId} cannot {action}" + (area.ContainsUnbypassedActiveOrTroubleInputs ? " (an input that is not bypassed is active)" : ""));
                return;
            }
            area.SetActionArea(action, delay);
            // For delayed arming this Push prints only the Arming state. The armed state comes
            // later from the area's timer, which pushes it by itself without this wait.
            Push();
        }

        /// <summary>True when the failure is the missing WPF assemblies (PresentationCore, PresentationFramework).</summary>
        private static bool IsWpfMissing(Exception ex)
        {
            // Walks the whole InnerException chain looking for the WPF assembly names; a
            // TypeLoadException at the top also counts.
            for (var e = ex; e != null; e = e.InnerException)
            {
                if (e.Message.Contains("PresentationCore") || e.Message.Contains("PresentationFramework"))
                    return true;
            }
            return ex is TypeLoadException;
        }

        private static IntrusionArea Area(string id)
        {
            // An unknown area id throws ArgumentException, which Main prints as an error.
            return s_panel.GetSpecificInstrusionArea(id) ?? throw new ArgumentException("The panel has no area " + id + ".");
        }

        private static ExamplePanel Keypad()
        {
            // The keypad commands need the concrete ExamplePanel; a panel of any other type makes
            // the cast throw.
            return (ExamplePanel)s_panel;
        }

        /// <summary>Pushes the queued changes to the panel's processing thread and waits for it to raise them.</summary>
        private static void Push()
        {
            // Reset clears a leftover signal so WaitOne waits for this batch. The wait gives up
            // after 2 s and its result is ignored, so a slow batch simply prints later.
            s_batchDone.Reset();
            s_panel.UpdateAlarmPanel();
            s_batchDone.WaitOne(TimeSpan.FromSeconds(2));
        }

        private static void Subscribe(AlarmPanel panel)
        {
            // This is the signal Push waits for.
            panel.StopProcessingEvents += (s, e) => s_batchDone.Set();
            panel.AlarmPanelChanged += (s, e) => Console.WriteLine($"event: panel {e.UniqueId} {Describe(e)}");
            panel.IntrusionAreaStateChanged += (s, e) => Console.WriteLine($"event: area {e.UniqueId} {Describe(e)}");
            panel.InputStateChanged += (s, e) => Console.WriteLine($"event: input {e.UniqueId} {Describe(e)}");
            panel.IntrusionAreaUpdated += (s, e) =>
            {
                var area = (IntrusionArea)s;
                // Shows the planned arming recorded by a delayed action.
                Console.WriteLine($"event: area {area.UniqueId} updated, arms {(area.IsMasterArmedAfterPostpone ? "master" : "perimeter")} at {area.NextArmingUtcTime:HH:mm:ss} UTC");
            };
            panel.InputUpdated += (s, e) => Console.WriteLine($"event: input reassigned {e.InputUniqueId} from '{e.SourceAreaUniqueId}' to '{e.DestinationAreaUniqueId}'");
            panel.RaiseCustomEvent += (s, e) => Console.WriteLine($"event: custom {e.EventId} on {e.SourceEntity}");
            panel.ConnectionError += (s, e) => Console.WriteLine("event: connection error");
        }

        private static string Describe(DdkEventArgs e)
        {
            switch (e)
            {
                case IntrusionUnitOnlineStateChange c: return $"online state {c.OnlineState}";
                case IntrusionUnitHardwareChange c: return $"{c.GetType().Name} active {c.IsActive}";
                case IntrusionAreaStateChange c: return $"state {c.PreviousState} -> {c.State}" + (string.IsNullOrEmpty(c.InvolvedInputUniqueId) ? "" : " by input " + c.InvolvedInputUniqueId);
                case IntrusionAreaBypassStateChange c: return $"bypass {c.PreviousState} -> {c.State}" + (string.IsNullOrEmpty(c.BypassedInputUniqueId) ? "" : " by input " + c.BypassedInputUniqueId);
                case InputStateChange c: return $"state {c.PreviousState} -> {c.State}";
                case InputBypassStateChange c: return $"bypass {c.PreviousState} -> {c.State}";
                // Any other argument type falls back to its event type flags.
                default: return e.EventTypes.ToString();
            }
        }

        private static string Describe(Event e)
        {
            // EventChange holds the enum as a number and is cast back by entity type; entities
            // other than areas and inputs are read as a panel online state.
            if (e.EventTypes == EventTypes.StateChanged)
            {
                switch (e.EntityType)
                {
                    case CustomEventTargetEntityType.IntrusionArea: return ((IntrusionAreaState)e.EventChange).ToString();
                    case CustomEventTargetEntityType.Input: return ((InputState)e.EventChange).ToString();
                    default: return ((AlarmPanelOnlineState)e.EventChange).ToString();
                }
            }
            // BypassedChanged values become a BypassedState; anything else prints the raw number
            // with the invariant culture.
            return e.EventTypes == EventTypes.BypassedChanged ? ((BypassedState)e.EventChange).ToString() : e.EventChange.ToString(CultureInfo.InvariantCulture);
        }
    }
}
