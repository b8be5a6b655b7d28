// Stands in, with Generated/, for the svcutil ONVIF proxy (media ver10 wsdl): the message member
// that 016 OnvifProfileSUnitDriver sends and gen/types.txt does not list. ONVIF names and namespaces
// as the WSDL gives them.
namespace OnvifServicesLatest.Media
{
    public partial class GetGuaranteedNumberOfVideoEncoderInstances
    {
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=0)]
        public string ConfigurationToken { get; set; }
    }
}
