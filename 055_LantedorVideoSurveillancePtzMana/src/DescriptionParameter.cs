/*
 * Serializable pair of a value and a keep-current-format flag, passed in lists with a template
 * number to the proxy's description helper.
 */
using System.Runtime.Serialization;

namespace Lantedor.VideoSurveillance.PtzManagement
{
    [DataContract]
    public class DescriptionParameter
    {
        [DataMember]
        public bool KeepCurentFormat { get; set; }

        [DataMember]
        public object ParameterValue { get; set; }


        public DescriptionParameter(bool keepCurrentFormat, object param)
        {
            KeepCurentFormat = keepCurrentFormat;
            ParameterValue = param;
        }
    }
}
