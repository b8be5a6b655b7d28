/*
 * Describes one command for a unit's console. A named command carries only its kind, while a raw
 * one also carries the text to send. The private constructor leaves the two factories as the only
 * way to build one.
 */
namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api
{
    /// <summary>A shell command for a unit's maintenance console (what the simulator answers).</summary>
    public sealed class Command
    {
        private Command(string kind, string commandString)
        {
            Kind = kind;
            CommandString = commandString;
        }

        public string Kind { get; private set; }

        public string CommandString { get; private set; }

        /// <summary>
        /// Each test compares Kind exactly, case included. A named command made with kind "Raw"
        /// also counts as raw, with a null CommandString.
        /// </summary>
        public bool IsCriticalTasksRunningCommand => Kind == "CriticalTasksRunning";
        public bool IsTestConnectivityCommand => Kind == "TestConnectivity";
        public bool IsFirmwareLocationCommand => Kind == "FirmwareLocation";
        public bool IsMemoryExpansionTypeCommand => Kind == "MemoryExpansionType";
        public bool IsAvailableMemoryCommand => Kind == "AvailableMemory";
        public bool IsRawCommand => Kind == "Raw";

        public static Command NewRawCommand(string commandString)
        {
            return new Command("Raw", commandString);
        }

        public static Command NewNamedCommand(string kind)
        {
            return new Command(kind, null);
        }
    }
}
