namespace SeldeTix
{
    using UnitDriverBase;

    /// <summary>
    /// Pair list used for requests, replies and the comparer alike.
    /// </summary>
    internal class EvderelMsgValuePairList : MsgParamValuePairList<EvderelMsgParam, EvderelMsgParamValuePair> 
    {
        /// <summary>
        /// Check whether there is a parameter in the pair list
        /// </summary>
        /// <param name="param">Parameter to look for</param>
        /// <returns>true if the parameter is found</returns>
        public bool Contains(EvderelMsgParam param)
        {
            // Shorthand for a null test on Find, keyed by the parameter alone.
            return this.Find(param) != null;
        }

    }
}
