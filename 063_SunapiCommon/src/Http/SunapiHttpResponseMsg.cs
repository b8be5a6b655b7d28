using UnitDriverBase;

namespace SunapiCommon.Http
{
    /// <summary>
    /// Sunapi HTTP response message.
    /// </summary>
    public class SunapiHttpResponseMsg : HttpResponseMsg
    {
        #region Private fields

        /// <summary>
        /// Created once in the constructor and never replaced; callers read and change it through
        /// Params.
        /// </summary>
        private readonly SunapiValuePairList m_paramsList;
        #endregion

        #region Public properties

        public SunapiValuePairList Params
        {
            get { return this.m_paramsList; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public SunapiHttpResponseMsg()
        {
            this.m_paramsList = new SunapiValuePairList();
        }

        /// <summary>
        /// Add response message parameter.
        /// </summary>
        /// <param name="param"><see cref="SunapiMsgParam"/> Response parameter.</param>
        /// <param name="value">Response value.</param>
        public void Add(SunapiMsgParam param, string value)
        {
            m_paramsList.Add(SunapiValuePairBuilder.Build(param, value));
        }

        /// <summary>
        /// Add response message parameter.
        /// </summary>
        /// <param name="param"><see cref="SunapiMsgParam"/> Response parameter.</param>
        /// <param name="value">Response value.</param>
        /// <param name="formattedObjects">Objects to apply format as parameter to <see cref="string.Format(string, object[])"/>[]</param>
        public void Add(SunapiMsgParam param, string value, params object[] formattedObjects)
        {
            m_paramsList.Add(SunapiValuePairBuilder.Build(param, value, formattedObjects));
        }

        /// <summary>
        /// Checks if param exists in <see cref="SunapiValuePairList"/> list.
        /// </summary>
        /// <param name="param"><see cref="SunapiMsgParam"/> parameter to check if it exists.</param>
        /// <returns>True if param exists, false otherwise.</returns>
        public bool Contains(SunapiMsgParam param)
        {
            // The check is by parameter kind only; values and format items are not compared.
            return m_paramsList.Contains(param);
        }
        #endregion
    }
}
