namespace DalraVan.HttpPageRetriever
{
    using UnitDriverBase;

    /// <summary>
    /// Класс, описывающий пару значений параметров команды для камеры
    /// </summary>
    internal class QuaretiaValuePair : MsgParamValuePair<QuaretiaMsgParam>
    {
        /// <summary>
        /// Get a string representation of a message parameter
        /// </summary>
        protected override string GetParamString()
        {
            // The mapped name may contain format placeholders that are filled from the pair's
            // format item values.
            return string.Format(QuaretiaParamsConverter.Instance.GetUnformattedParameterString(m_Param), m_FormatItemValues);
        }

        /// <summary>
        /// Сериализация пары параметр-значение
        /// </summary>
        public override string Serialize()
        {
            // A pair with an empty value serializes as the bare name without "=".
            string unitParam = this.GetParamString();
            if (!string.IsNullOrEmpty(m_Value))
            {
                unitParam += "=";
                unitParam += m_Value;
            }

            return unitParam;
        }
    }
}
