// Written from its caller in 051 (the transfer manager's GrantEncryptedStream): the granting of an
// encrypted stream, as the XML the role hands on names it. The manager reads nothing from it but
// whether the XML is one.
using System;

namespace Lantedor.VideoSurveillance.Common.Security
{
    [Serializable]
    public class EncryptedStreamGranting
    {
    }
}
