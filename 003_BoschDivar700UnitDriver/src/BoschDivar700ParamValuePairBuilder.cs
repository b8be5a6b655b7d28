/*
 * Pair builder for unit messages; response parsing calls its Build and BuildValueless, inherited
 * from the generic base.
 */
using UnitDriverBase;
using BoschDivar700UnitDriver;

namespace BoschDivar700UnitDriver
{
    public class BoschDivar700ParamValuePairBuilder : ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>
    {
        public BoschDivar700ParamValuePairBuilder()
        {

        }
    }
}
