/*
 * A typed list of unit message pairs, keyed by the unit parameter enum.
 */
using UnitDriverBase;

namespace BoschDivar700UnitDriver
{
    public class BoschDivar700MsgParamValuePairList : MsgParamValuePairList<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair> 
    {

    }

}
