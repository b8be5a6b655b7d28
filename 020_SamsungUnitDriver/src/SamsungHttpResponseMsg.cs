/*
 * Collects the values parsed from a Samsung reply as SamsungMsgParam/value pairs. The page
 * retriever fills the list through Add, and callers read it through Contains or ParamsList.
 */
using UnitDriverBase;

namespace SamsungUnitDriver
{
    /// <summary>
    /// Response representation for Samsung CGI communication.
    /// </summary>
    internal class SamsungHttpResponseMsg : HttpResponseMsg
    {
        #region Fields
        private readonly SamsungValuePairList m_paramsList;
        #endregion

        #region Properties
        public SamsungValuePairList ParamsList
        {
            get
            {
                return m_paramsList;
            }
        }
        #endregion

        #region Ctor
        public SamsungHttpResponseMsg()
        {
            m_paramsList = new SamsungValuePairList();
        }
        #endregion

        #region Public Methods
        public void Add(SamsungMsgParam param, string value)
        {
            // The pair is built from the parameter and its raw text by SamsungValuePairBuilder
            // before it is added to the list.
            m_paramsList.Add(SamsungValuePairBuilder.Build(param, value));
        }

        public bool Contains(SamsungMsgParam param)
        {
            // Returns true when Find returns any pair for the parameter, whatever that pair's
            // value.
            return (null != m_paramsList.Find(param));
        }
        #endregion

        #region Private Methods
        #endregion
    }
}
