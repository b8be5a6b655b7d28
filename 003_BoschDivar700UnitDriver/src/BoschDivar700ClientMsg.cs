/*
 * Carries a query's string parameters and the single string result; Connect reads Result after the
 * model and MAC queries.
 */
namespace BoschDivar700UnitDriver
{
    partial class BoschDivar700ClientMsg
    {
        string[] m_parameters;
        string m_result;
        

        public string[] Parameters
        {
            get { return m_parameters; }
            set { m_parameters = value; }
        }

        public string Result
        {
            get { return m_result; }
            set { m_result = value; }
        }
    }
}
