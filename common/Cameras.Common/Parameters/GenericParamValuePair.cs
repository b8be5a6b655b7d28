/*
 * Holds a single typed parameter as text for serialization, with an optional index (Num). The
 * typed constructors turn bool, int and double into text through ToText. The TryGet methods turn
 * the text back, leaving the caller's variable untouched when parsing fails. NumSpecified tells
 * XmlSerializer whether Num is written, and setting Num through any path turns it on.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Cameras.Common.Parameters
{
    /// <summary>
    /// One parameter of a message or a capability: which parameter (ParamEnum), an optional
    /// number for parameters that repeat (Num, written only when set), and its value as text.
    /// Numbers are kept in the invariant culture so that the XML reads the same everywhere.
    /// </summary>
    [Serializable]
    public class GenericParamValuePair<TParameterTypeEnum> : ICloneable
        where TParameterTypeEnum : struct, IConvertible, IComparable
    {
        /// <summary>
        /// Backing field for Num. Only the copy constructor writes it without also setting
        /// NumSpecified.
        /// </summary>
        private int m_num;

        public GenericParamValuePair() { }

        public GenericParamValuePair(GenericParamValuePair<TParameterTypeEnum> other)
        {
            ParamEnum = other.ParamEnum;
            Value = other.Value;
            // The field is copied directly instead of through Num, so a copy of a pair without a
            // number keeps NumSpecified false.
            m_num = other.m_num;
            NumSpecified = other.NumSpecified;
        }

        public GenericParamValuePair(TParameterTypeEnum param, string value)
        {
            ParamEnum = param;
            Value = value;
        }

        /// <summary>
        /// Bool values become "true" or "false" in lower case, and numbers are written in the
        /// invariant culture, so 1.5 is always "1.5".
        /// </summary>
        public GenericParamValuePair(TParameterTypeEnum param, bool value) : this(param, ToText(value)) { }
        public GenericParamValuePair(TParameterTypeEnum param, int value) : this(param, ToText(value)) { }
        public GenericParamValuePair(TParameterTypeEnum param, double value) : this(param, ToText(value)) { }

        public GenericParamValuePair(TParameterTypeEnum param, int num, string value) : this(param, value)
        {
            // Going through the Num setter marks the number as specified.
            Num = num;
        }

        public GenericParamValuePair(TParameterTypeEnum param, int num, bool value) : this(param, num, ToText(value)) { }
        public GenericParamValuePair(TParameterTypeEnum param, int num, int value) : this(param, num, ToText(value)) { }
        public GenericParamValuePair(TParameterTypeEnum param, int num, double value) : this(param, num, ToText(value)) { }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public TParameterTypeEnum ParamEnum { get; set; }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int Num
        {
            get { return m_num; }
            set { m_num = value; NumSpecified = true; }
        }

        /// <summary>
        /// XmlSerializer treats a bool property named NumSpecified as the switch that decides
        /// whether Num is written. When reading XML, the Num setter sets it anyway.
        /// </summary>
        [XmlIgnore]
        public bool NumSpecified { get; set; }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Value { get; set; }

        public bool TryGetIntValue(ref int value)
        {
            int parsed;
            // Integer style allows a sign and surrounding spaces, so " -5 " parses to -5, while
            // "1,000" or "1.0" fail.
            if (!int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
            {
                return false;
            }
            value = parsed;
            return true;
        }

        public bool TryGetBoolValue(ref bool value)
        {
            bool parsed;
            // bool.TryParse ignores case and surrounding spaces, so "True" parses as well as
            // "true".
            if (bool.TryParse(Value, out parsed))
            {
                value = parsed;
                return true;
            }
            int number = 0;
            // Falls back to a number: "0" gives false, and any other integer such as "2" or "-1"
            // gives true.
            if (!TryGetIntValue(ref number))
            {
                return false;
            }
            value = number != 0;
            return true;
        }

        public bool TryGetDoubleValue(ref double value)
        {
            double parsed;
            // Float style accepts a decimal point and exponent but no thousands separator: "1.5e3"
            // gives 1500.
            if (!double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
            {
                return false;
            }
            value = parsed;
            return true;
        }

        public virtual object Clone()
        {
            // Returns the base type, so a derived class must override Clone to copy its own
            // fields.
            return new GenericParamValuePair<TParameterTypeEnum>(this);
        }

        public override string ToString()
        {
            // Example: parameter X with Num 2 and Value "5" prints "X[2]=5", and without Num it
            // prints "X=5".
            return NumSpecified ? string.Format("{0}[{1}]={2}", ParamEnum, Num, Value) : string.Format("{0}={1}", ParamEnum, Value);
        }

        public static string ToText(object value)
        {
            if (value is bool)
            {
                // Handled apart because Convert.ToString would give "True" or "False" with a
                // capital letter.
                return (bool)value ? "true" : "false";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
