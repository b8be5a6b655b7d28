using System;
using System.Globalization;

namespace UnitDriverBase
{
    /// <summary>
    /// One parameter of a device message: the device's parameter, its value (null when the parameter goes alone)
    /// and the items that fill the placeholders of the parameter's name on the wire.
    /// </summary>
    public abstract class MsgParamValuePair<TMsgParam>
        where TMsgParam : struct
    {
        protected TMsgParam m_Param;
        protected string m_Value;
        protected object[] m_FormatItemValues = new object[0];

        public TMsgParam Param
        {
            get { return m_Param; }
            set { m_Param = value; }
        }

        public string Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public object[] FormatItemValues
        {
            get { return m_FormatItemValues; }
            set { m_FormatItemValues = value ?? new object[0]; }
        }

        /// <summary>
        /// The parameter's name on the wire, its placeholders filled with FormatItemValues.
        /// </summary>
        protected abstract string GetParamString();

        /// <summary>
        /// "name=value", or the name alone when the pair has no value.
        /// </summary>
        public virtual string Serialize()
        {
            var name = GetParamString();
            return m_Value == null ? name : name + "=" + m_Value;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}={1}", m_Param, m_Value);
        }
    }
}
