/*
 * Builds and serializes single parameter/action entries of a Basler request. The builder methods
 * delegate to the generic ParamValuePairBuilder and then stamp the action, so every built pair
 * carries one. At serialization time the action decides the text. SetValue appends the action and
 * a nested value pair, Default and GetValue use the base text, and any other action appends only
 * its name.
 */
using UnitDriverBase;
using UnitDriverCommon;

namespace BaslerUnitDriver
{
    using System.Text;

    // A param-value pair with a Basler message that uses the standard 
    // Basler ParamId/Value pair message
    class BaslerParamValuePairBuilder : ParamValuePairBuilder<EBaslerMsgParam, BaslerMsgParamValuePair>
    {
        /// <summary>
        /// A string value binds to this overload rather than the object one, because overload
        /// resolution prefers the closer type.
        /// </summary>
        public static BaslerMsgParamValuePair Build(EBaslerMsgParam param, EBaslerMsgAction msgAction, string value, params System.Object[] formatItemValues)
        {
            BaslerMsgParamValuePair outVal = ParamValuePairBuilder<EBaslerMsgParam, BaslerMsgParamValuePair>.Build(param, value, formatItemValues);
            outVal.MsgAction = msgAction;
            return outVal;
        }

        /// <summary>
        /// Used for entries sent without a value, such as plain actions.
        /// </summary>
        public static BaslerMsgParamValuePair BuildValueless(EBaslerMsgParam param, EBaslerMsgAction msgAction, params System.Object[] formatItemValues)
        {
            BaslerMsgParamValuePair outVal = ParamValuePairBuilder<EBaslerMsgParam, BaslerMsgParamValuePair>.BuildValueless(param, formatItemValues);
            outVal.MsgAction = msgAction;
            return outVal;
        }

        public static BaslerMsgParamValuePair Build(EBaslerMsgParam param, EBaslerMsgAction msgAction, object value, params System.Object[] formatItemValues)
        {
            BaslerMsgParamValuePair outVal = ParamValuePairBuilder<EBaslerMsgParam, BaslerMsgParamValuePair>.Build(param, value, formatItemValues);
            outVal.MsgAction = msgAction;
            return outVal;
        }
    }

    class BaslerMsgParamValuePair: MsgParamValuePair<EBaslerMsgParam>
    {
        /// <summary>
        /// The nested pair carries the value for SetValue serialization. BaslerParamHttpRequestMsg
        /// assigns it just before serializing.
        /// </summary>
        protected BaslerMsgParamValuePair m_ValuePair;
        protected EBaslerMsgAction m_MsgAction;

        /// <summary>
        /// This default constructor needs to stay here even if not being used
        /// otherwise the compiler will break
        /// </summary>
        public BaslerMsgParamValuePair()
        {
            m_ValuePair = null;
        }

        /// <summary>
        /// Example: with action SetValue and param text T, the result is "T.SetValue&amp;" followed
        /// by the nested pair's text. With any action other than SetValue, Default or GetValue, it
        /// is "T." followed by the action name.
        /// </summary>
        public override string Serialize()
        {
			StringBuilder sb = new StringBuilder(GetParamString());
            //setvalue and return case "id=value"
            if (MsgAction == EBaslerMsgAction.SetValue)
            {
                sb.Append(BaslerMsgHelpers.action_separator).Append(StrMsgAction).Append("&");// action builder
                // The SetValue path needs ValuePair to be set first, which the request serializer
                // does whenever Value is not null.
                sb.Append(m_ValuePair.Serialize());
            }
            //get values
            else if ((MsgAction == EBaslerMsgAction.Default) || (MsgAction == EBaslerMsgAction.GetValue))// getValue deprecated
            {
                // The parameter string built above is discarded here, and the base serialization
                // is used instead.
                sb = new StringBuilder(base.Serialize());
            }
            else
            {
                sb.Append(BaslerMsgHelpers.action_separator).Append(StrMsgAction);
            }
            return sb.ToString();
        }

		protected override string GetParamString()
        {
            // The converter's template for m_Param is filled with the stored format items. For
            // example, a template with {0} and format item 2 yields the text for index 2.
            return string.Format(BaslerParamsConverter.Instance.GetUnformattedParameterString(m_Param), m_FormatItemValues);
        }

        public BaslerMsgParamValuePair ValuePair
        {
            get { return m_ValuePair; }
            set { m_ValuePair = value; }
        }

        public EBaslerMsgAction MsgAction
        {
            get
            {
                return m_MsgAction;
            }
            set
            {
                m_MsgAction = value;
            }
        }

        protected string StrMsgAction
        {
            get
            {
                // The enum member name is the wire text, so renaming a member changes what is
                // sent.
                return  m_MsgAction.ToString();
            }
        }

    }
}
