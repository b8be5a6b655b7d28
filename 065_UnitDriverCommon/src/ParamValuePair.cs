/*
 * Binds the generic parameter-value pair and its container to ParameterType so both can be
 * XML-serialized, with the container building new pairs through this file's constructors.
 */
using Cameras.Common.Parameters;
using System;
using System.Xml.Serialization;

namespace UnitDriverCommon
{
    [Serializable]
    [XmlInclude(typeof(ParamValuePairResponse))]
    public class ParamValuePair : GenericParamValuePair<ParameterType>
    {
        public ParamValuePair() { }

        public static ParameterType ConvertStringToEnum(string str)
        {
            ParameterType parameter;
            // Matching ignores case, and text that does not parse becomes ParameterType.Unknown
            // instead of throwing.
            return Enum.TryParse(str, true, out parameter) ? parameter : ParameterType.Unknown;
        }

        public static ParameterType ConvertIntToEnum(int val)
        {
            // Goes through the string form, so 3 becomes "3", which Enum.TryParse reads as the
            // numeric value 3.
            return ConvertStringToEnum(val.ToString());
        }

        public ParamValuePair(ParamValuePair param) : base(param) {}

        public ParamValuePair(ParameterType param, string value) : base(param, value) { }
        public ParamValuePair(ParameterType param, bool value) : base(param, value) { }
        public ParamValuePair(ParameterType param, int value) : base(param, value) { }
        public ParamValuePair(ParameterType param, double value) : base(param, value) { }

        public ParamValuePair(ParameterType param, int num, string value) : base(param, num, value) { }
        public ParamValuePair(ParameterType param, int num, bool value) : base(param, num, value) { }
        public ParamValuePair(ParameterType param, int num, int value) : base(param, num, value) { }
        public ParamValuePair(ParameterType param, int num, double value) : base(param, num, value) { }

        public override object Clone()
        {
            // The copy constructor makes the clone a ParamValuePair.
            return new ParamValuePair(this);
        }
    }

    [Serializable]
    [XmlInclude(typeof(ParamValuePairResponse))]
    public class ParamValuePairContainer : GenericParamValuePairContainer<ParamValuePair, ParameterType>
    {
        protected override ParamValuePair CreateNewPair(ParameterType type, string value)
        {
            return new ParamValuePair(type, value);
        }
    }
}
