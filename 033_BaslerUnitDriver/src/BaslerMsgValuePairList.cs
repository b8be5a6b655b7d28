/*
 * Finds a pair by both parameter and action. It returns the first match in list order, or null
 * when none matches, so callers must handle null.
 */
using System;
using UnitDriverBase;
using UnitDriverCommon;

namespace BaslerUnitDriver
{
    class BaslerMsgValuePairList : MsgParamValuePairList<EBaslerMsgParam,BaslerMsgParamValuePair>
    {
        public virtual BaslerMsgParamValuePair Find(EBaslerMsgParam param, EBaslerMsgAction msgAction)
        {
            Predicate<BaslerMsgParamValuePair> predicate = delegate (BaslerMsgParamValuePair pair)
            {
                return pair.Param.Equals(param) && pair.MsgAction == msgAction;
            };
            int index = this.FindIndex(predicate);

            if (index == -1)
            {
                return null;
            }
            else
            {
                return this[index];
            }
        }

    }
}
