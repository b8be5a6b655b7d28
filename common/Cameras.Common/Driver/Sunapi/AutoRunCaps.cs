using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cameras.Common.Driver.Sunapi
{
    /// <summary>
    /// What auto run a PTZ channel offers: the modes the camera lists, each with the limits of its
    /// parameters. Sent to the client inside the encoder's vendor-specific caps XML.
    /// </summary>
    [Serializable]
    public class AutoRunCaps
    {
        [XmlElement("Mode")]
        public List<AutoRunMode> Modes { get; set; } = new List<AutoRunMode>();
    }

    /// <summary>
    /// One auto run mode ("Home", "Preset", "Swing", "AutoPan", ...) and the parameters a config of
    /// that mode must carry.
    /// </summary>
    [Serializable]
    public class AutoRunMode
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("Parameter")]
        public List<AutoRunParameter> Parameters { get; set; } = new List<AutoRunParameter>();
    }

    /// <summary>
    /// A named parameter of an auto run mode; the subclasses give its allowed values.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(AutoRunRangeParameter))]
    [XmlInclude(typeof(AutoRunValueListParameter))]
    public abstract class AutoRunParameter
    {
        protected AutoRunParameter()
        {
        }

        protected AutoRunParameter(string name)
        {
            Name = name;
        }

        [XmlAttribute]
        public string Name { get; set; }
    }

    /// <summary>
    /// A whole-number parameter allowed from Min to Max inclusive (a preset, group or tour number,
    /// a speed).
    /// </summary>
    [Serializable]
    public class AutoRunRangeParameter : AutoRunParameter
    {
        public AutoRunRangeParameter()
        {
        }

        public AutoRunRangeParameter(string name, int min, int max) : base(name)
        {
            Min = min;
            Max = max;
        }

        [XmlAttribute]
        public int Min { get; set; }

        [XmlAttribute]
        public int Max { get; set; }
    }

    /// <summary>
    /// A parameter that takes one of the values the camera lists (activation times, swing modes).
    /// </summary>
    [Serializable]
    public class AutoRunValueListParameter : AutoRunParameter
    {
        public AutoRunValueListParameter()
        {
        }

        public AutoRunValueListParameter(string name, List<string> values) : base(name)
        {
            Values = values ?? new List<string>();
        }

        [XmlElement("Value")]
        public List<string> Values { get; set; } = new List<string>();
    }
}
