/*
 * Builds a small fake camera vocabulary from the kit's generic types: a parameter enum, a pair, a
 * list and a converter with a name table. Some names carry a {0} zone slot, and one entry converts
 * brightness between the system's range and the camera's. The tests go through the converter both
 * ways: a reply line is parsed back into a parameter and its zone, a setting is converted to the
 * camera range and back into a caps container, and a list of pairs is rendered as a request query.
 */
using System.Linq;
using UnitDriverBase;
using UnitDriverCommon;
using Xunit;

namespace Tests.DriverKit
{
    /// <summary>
    /// The rules of the drivers' message kit: a device's names read back into its parameters, values converted
    /// between ranges both ways, and pairs rendered into the query a request sends.
    /// </summary>
    public class MessageKitTests
    {
        /// <summary>
        /// Unknown is the enum's first value, and GetParameterEnum returns it for names the table
        /// lacks.
        /// </summary>
        public enum CamParam
        {
            Unknown,
            Action,
            Query,
            ZoneEnabled,
            Brightness
        }

        public class CamPair : MsgParamValuePair<CamParam>
        {
            protected override string GetParamString()
            {
                // The table's name is filled with the pair's format items: "Motion.M{0}.Enabled"
                // with zone 1 gives "Motion.M1.Enabled".
                return string.Format(CamConverter.Instance.GetUnformattedParameterString(m_Param), m_FormatItemValues);
            }
        }

        public class CamList : MsgParamValuePairList<CamParam, CamPair>
        {
        }

        public class CamConverter : ParamsConverter<CamParam, CamPair, CamList>
        {
            public static readonly CamConverter Instance = new CamConverter();

            /// <summary>
            /// The field initializer runs before this static constructor, so Instance exists and
            /// its table is filled before any outside use.
            /// </summary>
            static CamConverter()
            {
                Instance.Init();
            }

            protected override void Init()
            {
                // Every entry except brightness maps to ParameterType.Unknown.
                Add(ParameterType.Unknown, CamParam.Unknown, "");
                Add(ParameterType.Unknown, CamParam.Action, "action");
                Add(ParameterType.Unknown, CamParam.Query, "query");
                Add(ParameterType.Unknown, CamParam.ZoneEnabled, "Motion.M{0}.Enabled");
                // The system's 0..100 brightness is the camera's -10..10.
                Add(ParameterType.ConfigAppearanceBrightness, CamParam.Brightness, "brightness", ToUnit, ToExt);
            }

            private CamPair ToUnit(ParamValuePair extPair, EntityCaps caps, CamList list)
            {
                // 75 on 0..100 becomes 5 on -10..10, the result the brightness test expects.
                return ParamValuePairBuilder<CamParam, CamPair>.Build(ConvertParam(extPair.ParamEnum), MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 100, -10, 10, int.Parse(extPair.Value)));
            }

            private ParamValuePair ToExt(CamPair unitPair, EntityCaps caps)
            {
                // The reverse direction: 5 on -10..10 gives back 75 on 0..100.
                return new ParamValuePair(ConvertParam(unitPair.Param), MsgHelpers.ConvertExtensionRangeToDriverRangeValue(-10, 10, 0, 100, int.Parse(unitPair.Value)));
            }

            public bool TableIsValid()
            {
                // Exposes the protected VerifyTable check of the name table for the test.
                return VerifyTable();
            }
        }

        [Fact]
        public void A_reply_line_is_read_back_into_the_parameter_and_its_zone()
        {
            // "Motion.M2.Enabled=yes" as a camera answers a list request.
            var parts = "Motion.M2.Enabled=yes".Split('=');
            // "Motion.M2.Enabled" matches the "Motion.M{0}.Enabled" pattern, giving ZoneEnabled.
            var param = CamConverter.Instance.GetParameterEnum(parts[0]);
            // The trailing 2 is the pair's format item, which records the zone.
            var reply = new CamList { ParamValuePairBuilder<CamParam, CamPair>.Build(param, parts[1], 2) };

            Assert.True(CamConverter.Instance.TableIsValid());
            Assert.Equal(CamParam.ZoneEnabled, param);
            // Find by the zone "2" returns the pair; zone 3 was never added, so Find returns null.
            Assert.Equal("yes", reply.Find(CamParam.ZoneEnabled, "2").Value);
            Assert.Null(reply.Find(CamParam.ZoneEnabled, 3));
            // A name that matches no table entry gives Unknown.
            Assert.Equal(CamParam.Unknown, CamConverter.Instance.GetParameterEnum("Image.I0.Resolution"));
        }

        [Fact]
        public void A_setting_goes_to_the_camera_range_and_comes_back()
        {
            // Caps and the existing list are not needed for this entry; Serialize renders
            // "name=value" with the converted value.
            var unitPair = CamConverter.Instance.ConvertPair(new ParamValuePair(ParameterType.ConfigAppearanceBrightness, "75"), null, new CamList());
            Assert.Equal("brightness=5", unitPair.Serialize());

            var caps = new ParamValuePairContainer();
            caps.UpdateOrAdd(ParameterType.ConfigAppearanceBrightness, "0");
            // Writing back into caps, brightness 5 overwrites "0" with "75". The Action pair maps
            // to no system parameter, so caps still holds exactly one entry.
            CamConverter.Instance.ConvertPairList(new CamList { unitPair, ParamValuePairBuilder<CamParam, CamPair>.Build(CamParam.Action, "list") }, caps, null);
            Assert.Equal("75", caps.Single().Value);
        }

        [Fact]
        public void Pairs_render_the_request_query_with_valueless_pairs_alone()
        {
            var request = new CamList
            {
                ParamValuePairBuilder<CamParam, CamPair>.Build(CamParam.Action, "update"),
                ParamValuePairBuilder<CamParam, CamPair>.Build(CamParam.ZoneEnabled, true, 1),
                ParamValuePairBuilder<CamParam, CamPair>.BuildValueless(CamParam.Query)
            };
            // Pairs are joined by '&' in list order, the bool renders as "True", and the valueless
            // Query pair renders as its name alone.
            Assert.Equal("action=update&Motion.M1.Enabled=True&query", request.Serialize());
        }
    }
}
