/*
 * Wraps an EncryptionKeyFrame so it can be written to and read from XML as an EKFrame element with
 * a FrameTimeStamp attribute and one Base64StringKeyData child per key. WriteXml formats the
 * timestamp with DateTimeStringFormat and base64-encodes each key's serialized bytes, and ReadXml
 * rebuilds a fresh frame from that layout. Equality compares the formatted timestamps and then
 * each key's base64 form in order.
 */
namespace Lantedor.StreamManagement
{
  using Lantedor.Video.IO.Metadata;
  using System;
  using System.Globalization;
  using System.Linq;
  using System.Xml.Schema;
  using System.Xml;
  using System.Xml.Serialization;
  public class SerializableEncryptionKeyFrame: IXmlSerializable, IEquatable<SerializableEncryptionKeyFrame>
  {
    /// <summary>
    /// Four fractional digits keep a tenth of a millisecond, so finer ticks are dropped on write
    /// and ignored by Equals.
    /// </summary>
    public const string DateTimeStringFormat = "yyyy-MM-ddTHH:mm:ss.ffff";
    public EncryptionKeyFrame EncryptionKeyFrame { get; set; }
    public SerializableEncryptionKeyFrame()
    {
    }
    public SerializableEncryptionKeyFrame(EncryptionKeyFrame encryptionKeyFrame)
    {
      EncryptionKeyFrame = encryptionKeyFrame;
    }

    public XmlSchema GetSchema()
    {
      return null;
    }

    public void ReadXml(XmlReader reader)
    {
      // Any frame already held is replaced, so keys from an earlier read are never mixed with the
      // new ones.
      EncryptionKeyFrame = new EncryptionKeyFrame();
      reader.MoveToContent();
      reader.ReadStartElement();

      if (!reader.IsEmptyElement)
      {
        var time = reader.GetAttribute("FrameTimeStamp");
        // The timestamp is written and parsed with the invariant culture, and the time zone kind
        // is not kept.
        EncryptionKeyFrame.Timestamp = DateTime.Parse(time, CultureInfo.InvariantCulture);

        // Only key elements inside this frame are read, and the reader is left after the end
        // of the wrapper element.
        if (reader.ReadToDescendant("Base64StringKeyData"))
        {
          do
          {
            // Steps past the key's start tag so ReadString returns that key's base64 text.
            reader.Read();
            var encryptionKeyData = EncryptionKeyData.Read(Convert.FromBase64String(reader.ReadString()));
            EncryptionKeyFrame.AddKey(encryptionKeyData);
          } while (reader.ReadToNextSibling("Base64StringKeyData"));
        }
        reader.ReadEndElement();
        reader.ReadEndElement();
      }
    }
    public void WriteXml(XmlWriter writer)
    {
      writer.WriteStartElement("EKFrame");
      writer.WriteAttributeString("FrameTimeStamp", EncryptionKeyFrame.Timestamp.ToString(DateTimeStringFormat, CultureInfo.InvariantCulture));
      // Keys are written in enumeration order, which is the order ReadXml adds them back and
      // Equals compares them.
      foreach (EncryptionKeyData encryptionKeyData in EncryptionKeyFrame.EncryptionKeys)
      {
        writer.WriteElementString("Base64StringKeyData", Convert.ToBase64String(encryptionKeyData.Serialize()));
      }
      writer.WriteEndElement();
    }

    public bool Equals(SerializableEncryptionKeyFrame other)
    {
      if (other == null)
        return false;

      // Timestamps are matched as formatted strings, so 10:00:00.12341 and 10:00:00.12349 both
      // become 10:00:00.1234 and count as equal.
      var keysEqual = EncryptionKeyFrame.Timestamp.ToString(DateTimeStringFormat, CultureInfo.InvariantCulture) == other.EncryptionKeyFrame.Timestamp.ToString(DateTimeStringFormat, CultureInfo.InvariantCulture)
        && EncryptionKeyFrame.EncryptionKeys.Count() == other.EncryptionKeyFrame.EncryptionKeys.Count();

      if (keysEqual)
      {
        for (int i = 0; i < EncryptionKeyFrame.EncryptionKeys.Count(); i++)
        {
          // Keys are compared by position, so the same keys in a different order make the frames
          // unequal.
          if (Convert.ToBase64String(EncryptionKeyFrame.EncryptionKeys.ElementAt(i).Serialize()).Equals(Convert.ToBase64String(other.EncryptionKeyFrame.EncryptionKeys.ElementAt(i).Serialize())) == false)
          {
            keysEqual = false;
            break;
          }
        }
      }
      return keysEqual;
    }

    public override bool Equals(object obj)
    {
      // A null argument goes to object.Equals, which gives false for null.
      if (obj == null)
        return base.Equals(obj);

      if (!(obj is SerializableEncryptionKeyFrame))
        return false;
      else
        return Equals(obj as SerializableEncryptionKeyFrame);
    }

    /// <summary>
    /// The hash comes from the wrapped frame object itself, not from the timestamp and keys that
    /// Equals compares.
    /// </summary>
    public override int GetHashCode()
    {
      return EncryptionKeyFrame.GetHashCode();
    }
  }
}
