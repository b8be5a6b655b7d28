using System;

using UnitDriverBase;

namespace BoschDivar700UnitDriver
{
    public class BoschDivar700MsgParamValuePair : MsgParamValuePair<EBoschDivar700MsgParam>
    {
        protected override string GetParamString()
        {
            // The converter returns a format template for the parameter, and FormatItemValues
            // fills its placeholders.
            return String.Format(BoschDivar700ParamsConverter.s_instance.GetUnformattedParameterString(m_Param), FormatItemValues);
        }

        /// <summary>
        /// Produces "param=value", "param" alone when the value is null, or the bare value for an
        /// Unknown parameter.
        /// </summary>
        public override string Serialize()
        {
            string sParam;

            // A non-short-circuit '&' is used, so both operands are always evaluated; both are
            // side-effect free, so the result matches '&&'.
            if (Param == EBoschDivar700MsgParam.Unknown & m_Value != null)
            {
                // For GET responses, the server only provides the value (no command or parameter)
                sParam = m_Value;
            }
            else
            {
                sParam = GetParamString();
                if (m_Value != null)
                {
                    // In some cases the response does not contain a value (operation-only calls)
                    sParam += "=";
                    // The value is appended as stored; any escaping has to be done before it is
                    // assigned.
                    sParam += m_Value;
                }
            }
            return sParam;
        }
    }
}
