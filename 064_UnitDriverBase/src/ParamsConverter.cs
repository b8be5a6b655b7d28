using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnitDriverCommon;

namespace UnitDriverBase
{
    /// <summary>
    /// A driver's table between the system's ParameterType values and its device's parameters: the device's name
    /// for each parameter and the value conversions both ways.
    /// </summary>
    public abstract class ParamsConverter<TMsgParam, TPair, TList>
        where TMsgParam : struct
        where TPair : MsgParamValuePair<TMsgParam>, new()
        where TList : MsgParamValuePairList<TMsgParam, TPair>, new()
    {
        /// <summary>
        /// Turns a system pair into the device's pair; the device list carries what the device reported
        /// (ranges, current values) for conversions that need it.
        /// </summary>
        public delegate TPair ConvertToUnit(ParamValuePair extPair, EntityCaps caps, TList unitList);

        /// <summary>
        /// Turns a pair the device reported into the system's pair.
        /// </summary>
        public delegate ParamValuePair ConvertToExt(TPair unitPair, EntityCaps caps);

        /// <summary>
        /// The device's name of each parameter; a name may hold placeholders ({0}, {1}...) filled by the pair.
        /// </summary>
        protected readonly Dictionary<TMsgParam, string> m_UnitParamDict = new Dictionary<TMsgParam, string>();

        private readonly Dictionary<TMsgParam, ParameterType> m_unitToExt = new Dictionary<TMsgParam, ParameterType>();
        private readonly Dictionary<ParameterType, TMsgParam> m_extToUnit = new Dictionary<ParameterType, TMsgParam>();
        private readonly Dictionary<ParameterType, ConvertToUnit> m_toUnit = new Dictionary<ParameterType, ConvertToUnit>();
        private readonly Dictionary<TMsgParam, ConvertToExt> m_toExt = new Dictionary<TMsgParam, ConvertToExt>();
        private readonly List<string> m_tableErrors = new List<string>();

        /// <summary>
        /// Fills the table with Add; the drivers call it once from their static constructor.
        /// </summary>
        protected abstract void Init();

        protected void Add(ParameterType extParam, TMsgParam unitParam, string unitString)
        {
            Add(extParam, unitParam, unitString, null, null);
        }

        protected void Add(ParameterType extParam, TMsgParam unitParam, string unitString, ConvertToUnit toUnit)
        {
            Add(extParam, unitParam, unitString, toUnit, null);
        }

        /// <summary>
        /// One row: each device parameter stands once. A system parameter shared by several rows (the "not
        /// converted" placeholders) goes to the first row, or to the row that converts its values.
        /// </summary>
        protected void Add(ParameterType extParam, TMsgParam unitParam, string unitString, ConvertToUnit toUnit, ConvertToExt toExt)
        {
            if (m_UnitParamDict.ContainsKey(unitParam))
            {
                m_tableErrors.Add(string.Format("{0} is mapped twice", unitParam));
                return;
            }
            m_UnitParamDict.Add(unitParam, unitString ?? string.Empty);
            m_unitToExt.Add(unitParam, extParam);
            if (toExt != null)
            {
                m_toExt.Add(unitParam, toExt);
            }

            if (toUnit != null)
            {
                if (m_toUnit.ContainsKey(extParam))
                {
                    m_tableErrors.Add(string.Format("{0} has two conversions to the unit", extParam));
                    return;
                }
                m_toUnit.Add(extParam, toUnit);
                m_extToUnit[extParam] = unitParam;
            }
            else if (!m_extToUnit.ContainsKey(extParam))
            {
                m_extToUnit.Add(extParam, unitParam);
            }
        }

        /// <summary>
        /// True when no device parameter and no conversion was added twice and no two device parameters share a
        /// name, so that names read back from the device find one parameter.
        /// </summary>
        protected bool VerifyTable()
        {
            var sharedNames = m_UnitParamDict.Values.Where(name => name.Length > 0).GroupBy(name => name).Any(group => group.Count() > 1);
            return m_tableErrors.Count == 0 && !sharedNames;
        }

        public TMsgParam ConvertParam(ParameterType extParam)
        {
            TMsgParam unitParam;
            if (!m_extToUnit.TryGetValue(extParam, out unitParam))
            {
                throw new ArgumentException(string.Format("{0} has no device parameter in {1}", extParam, GetType().Name), "extParam");
            }
            return unitParam;
        }

        public ParameterType ConvertParam(TMsgParam unitParam)
        {
            ParameterType extParam;
            if (!m_unitToExt.TryGetValue(unitParam, out extParam))
            {
                throw new ArgumentException(string.Format("{0} is not in {1}", unitParam, GetType().Name), "unitParam");
            }
            return extParam;
        }

        /// <summary>
        /// The device's name of the parameter, placeholders left in.
        /// </summary>
        public string GetUnformattedParameterString(TMsgParam unitParam)
        {
            string unitString;
            if (!m_UnitParamDict.TryGetValue(unitParam, out unitString))
            {
                throw new ArgumentException(string.Format("{0} is not in {1}", unitParam, GetType().Name), "unitParam");
            }
            return unitString;
        }

        /// <summary>
        /// The device parameter a name read from the device stands for: the exact name first, then a name whose
        /// placeholders match any text ("Motion.M2.Enabled" finds "Motion.M{0}.Enabled"); a name the table does not
        /// know gives the parameter mapped to the empty name (the drivers' Unknown).
        /// </summary>
        public TMsgParam GetParameterEnum(string unitString)
        {
            foreach (var entry in m_UnitParamDict)
            {
                if (entry.Value == unitString)
                {
                    return entry.Key;
                }
            }
            foreach (var entry in m_UnitParamDict)
            {
                if (entry.Value.Contains("{") && NamePattern(entry.Value).IsMatch(unitString ?? string.Empty))
                {
                    return entry.Key;
                }
            }
            return m_UnitParamDict.Where(entry => entry.Value.Length == 0).Select(entry => entry.Key).FirstOrDefault();
        }

        /// <summary>
        /// The device's pair for a system pair, or null when the table has no conversion to the device for it.
        /// </summary>
        public TPair ConvertPair(ParamValuePair extPair, EntityCaps caps, TList unitParamList)
        {
            ConvertToUnit toUnit;
            return m_toUnit.TryGetValue(extPair.ParamEnum, out toUnit) ? toUnit(extPair, caps, unitParamList) : null;
        }

        /// <summary>
        /// The system's pair for a pair the device reported, or null when the table has no conversion back for it.
        /// </summary>
        public ParamValuePair ConvertPair(TPair unitPair, EntityCaps caps)
        {
            ConvertToExt toExt;
            return m_toExt.TryGetValue(unitPair.Param, out toExt) ? toExt(unitPair, caps) : null;
        }

        /// <summary>
        /// Converts what the device reported into the entity's parameters: each pair with a conversion back sets
        /// the value of the system pair with the same parameter and number, or is added.
        /// </summary>
        public void ConvertPairList(IEnumerable<TPair> unitPairs, ParamValuePairContainer extParams, EntityCaps caps)
        {
            foreach (var unitPair in unitPairs)
            {
                var extPair = ConvertPair(unitPair, caps);
                if (extPair == null)
                {
                    continue;
                }
                var existing = extParams.FirstOrDefault(pair => pair.ParamEnum == extPair.ParamEnum && pair.NumSpecified == extPair.NumSpecified && (!pair.NumSpecified || pair.Num == extPair.Num));
                if (existing == null)
                {
                    extParams.Add(extPair);
                }
                else
                {
                    existing.Value = extPair.Value;
                }
            }
        }

        private static Regex NamePattern(string unitString)
        {
            var pattern = Regex.Replace(Regex.Escape(unitString), @"\\\{\d+}", ".*");
            return new Regex("^" + pattern + "$");
        }
    }
}
