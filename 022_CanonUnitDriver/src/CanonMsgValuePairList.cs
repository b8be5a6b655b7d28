using UnitDriverBase;

namespace CanonUnitDriver
{
    /// <summary>
    /// Contains is true when Find returns a pair. ToString joins the pairs as "Param:Value;", e.g.
    /// "A:1;B:2;", for the parser's error message.
    /// </summary>
    class CanonMsgValuePairList : MsgParamValuePairList<CanonMsgParam, CanonMsgParamValuePair>
    {
        public bool Contains(CanonMsgParam param)
        {
            return Find(param) != null;
        }

        public override string ToString()
        {
            string result = @"";
            foreach (CanonMsgParamValuePair pairValue in this)
            {
                result += pairValue.Param + @":" + pairValue.Value + @";";
            }

            return result;
        }
    }
}
