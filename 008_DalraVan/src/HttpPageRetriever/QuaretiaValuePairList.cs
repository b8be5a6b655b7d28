namespace DalraVan.HttpPageRetriever
{
    using UnitDriverBase;

    /// <summary>
    /// List of pairs keyed by QuaretiaMsgParam.
    /// </summary>
    internal class QuaretiaValuePairList : MsgParamValuePairList<QuaretiaMsgParam, QuaretiaValuePair>
    {
        /// <summary>
        /// Содержится ли в коллекци пара значений для данного параметра
        /// </summary>
        /// <param name="param">
        /// Параметр
        /// </param>
        public bool Contains(QuaretiaMsgParam param)
        {
            return this.Find(param) != null;
        }
    }
}
