/*
 * Declares a callback handler type whose only argument is the sender object.
 */
namespace ZenlaTec.PelcoServiceReferencesSarix
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Xml.Serialization;

    public delegate void CallAsyncMethodHandler(object sender);
}
