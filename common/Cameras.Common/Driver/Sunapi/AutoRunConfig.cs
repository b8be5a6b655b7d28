using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Cameras.Common.Driver.Sunapi
{
    /// <summary>
    /// The auto run setting of one PTZ channel: the mode name the camera knows ("Preset", "Swing",
    /// "Off", ...) and that mode's parameters by name ("ActivationTime", "Preset", "SwingMode", ...).
    /// It travels inside the encoder's vendor-specific XML, where Params is written as the one text
    /// ParamsSerialized; two configs are equal when mode and parameters are the same.
    /// </summary>
    [Serializable]
    public class AutoRunConfig
    {
        private const char PairSeparator = ';';
        private const char KeyValueSeparator = '=';

        [XmlAttribute]
        public string Mode { get; set; }

        /// <summary>
        /// The mode's parameters, keyed by the camera's parameter names. Null until a config with a
        /// mode has been read or received.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, string> Params { get; set; }

        /// <summary>
        /// Params as "name=value;name=value", names and values escaped as URI data; empty when there
        /// are no parameters. Setting it rebuilds Params (an empty text gives no Params).
        /// </summary>
        [XmlElement("Params")]
        public string ParamsSerialized
        {
            get
            {
                if (Params == null)
                {
                    return string.Empty;
                }
                return string.Join(PairSeparator.ToString(),
                    Params.Select(p => Uri.EscapeDataString(p.Key) + KeyValueSeparator + Uri.EscapeDataString(p.Value ?? string.Empty)));
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Params = null;
                    return;
                }

                var parameters = new Dictionary<string, string>();
                foreach (var pair in value.Split(new[] { PairSeparator }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var separatorIndex = pair.IndexOf(KeyValueSeparator);
                    if (separatorIndex <= 0)
                    {
                        throw new FormatException($"AutoRunConfig: '{pair}' is not a name=value pair.");
                    }
                    parameters[Uri.UnescapeDataString(pair.Substring(0, separatorIndex))] = Uri.UnescapeDataString(pair.Substring(separatorIndex + 1));
                }
                Params = parameters;
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as AutoRunConfig;
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (!string.Equals(Mode, other.Mode, StringComparison.Ordinal))
            {
                return false;
            }

            // No parameters and an empty parameter set mean the same thing to the camera.
            var mine = Params ?? new Dictionary<string, string>();
            var theirs = other.Params ?? new Dictionary<string, string>();
            if (mine.Count != theirs.Count)
            {
                return false;
            }
            foreach (var pair in mine)
            {
                if (!theirs.TryGetValue(pair.Key, out string value) || !string.Equals(pair.Value, value, StringComparison.Ordinal))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return Mode == null ? 0 : StringComparer.Ordinal.GetHashCode(Mode);
        }
    }
}
