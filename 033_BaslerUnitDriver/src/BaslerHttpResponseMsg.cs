/*
 * Adds a Basler pair list to the HTTP response. The page retriever appends one pair per "Return"
 * reply line, in page order. The constructor starts the list empty, so it is null only if the
 * setter assigns null.
 */
using UnitDriverBase;

using UnitDriverCommon;

namespace BaslerUnitDriver
{
    class BaslerHttpResponseMsg: HttpResponseMsg
    {
        #region MemberVariables
        private BaslerMsgValuePairList m_ValuePairList;
        #endregion

        #region Constructors and Destructor
        public BaslerHttpResponseMsg()
        {
            m_ValuePairList = new BaslerMsgValuePairList();
        }
        #endregion

        #region Properties
        public BaslerMsgValuePairList ValuePairList
        {
            get
            {
                return m_ValuePairList;
            }
            set
            {
                m_ValuePairList = value;
            }
        }
        #endregion
    }
}
