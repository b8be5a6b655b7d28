// Written from its callers in 051 (the archiver configuration sent between the role and the
// agent as Base64): an object of a data contract to bytes and back.
using System.IO;
using System.Runtime.Serialization;

namespace Lantedor.Serialization
{
    public static class Serializer
    {
        public static byte[] Serialize<T>(T value)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractSerializer(typeof(T)).WriteObject(stream, value);
                return stream.ToArray();
            }
        }

        public static T Deserialize<T>(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
            }
        }
    }
}
