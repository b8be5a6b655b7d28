/*
 * Adds nothing to ParamValuePairBuilder; QuaretiaHttpResponseMsg calls its inherited Build.
 */
namespace DalraVan.HttpPageRetriever
{
    using UnitDriverBase;

    internal class QuaretiaValuePairBuilder : ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>
    {
    }
}
