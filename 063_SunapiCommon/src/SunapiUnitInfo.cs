/*
 * Extends the base unit information with an entity capabilities builder supplied at construction,
 * which callers can read but not replace.
 */
using System;
using UnitDriverBase;
using UnitDriverCommon;

namespace SunapiCommon
{
    public class SunapiUnitInfo : UnitInfo
    {
        public EntityCapsBuilder CapsBuilder { get; private set; }

        public SunapiUnitInfo(ConnectParams connectParams, string unitDriverName, Guid guid,
            EntityCapsBuilder capsBuilder)
            : base(connectParams, unitDriverName, guid)
        {
            CapsBuilder = capsBuilder;
        }
    }
}
