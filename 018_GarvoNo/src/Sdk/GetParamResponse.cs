/*
 * Parses a get-param reply, read from BaseIndex on, as comma-separated key=value pairs into typed
 * properties; keys match case-insensitively and unknown keys are ignored.
 */
using System;
using System.Xml;

namespace GarvoNo.Sdk
{
	internal sealed class GetParamResponse : Response
	{
		#region Properties
		public XmlDocument BitmapHeaderInfo { get; private set; }
		public string ChannelScaleLevel { get; private set; }
		public string Compression { get; private set; }
		public int Fps { get; private set; }
		public int VidX { get; private set; }
		public int VidY { get; private set; }
		#endregion

		public GetParamResponse(string connectionResult) : base(connectionResult)
		{
			// Example: a tail such as Fps=25,VidX=704 yields the pairs Fps/25 and VidX/704; empty
			// pieces and pieces without '=' are skipped.
			foreach (var param in connectionResult.Substring(BaseIndex).Trim().Split(new [] { ',' },StringSplitOptions.RemoveEmptyEntries))
			{
				if (string.IsNullOrEmpty(param))
					continue;

				var pair = param.Split('=');
				if (pair.Length < 2)
					continue;

				var key		= pair[0].Trim();
				var value	= pair[1].Trim();

				switch(key.ToUpper())
				{
					case "CHANNELSCALELEVEL":
						ChannelScaleLevel	= value.Trim('"');
						continue;

					case "COMPRESSION":
						Compression	= value.Trim('"');
						continue;

					case "DESCRIPTION":
						{
							// pair[1] stops at the next '=', so the full text after the first '='
							// is taken again. Escaped newline sequences and everything up to the
							// first '>' are removed before loading.
							value = param.Substring(param.IndexOf('=') + 1);
							var xmlAsString = value.Trim('"');
							xmlAsString = xmlAsString.Replace(@"\n\t", "");
							xmlAsString = xmlAsString.Replace(@"\n", "");
							xmlAsString = xmlAsString.Substring(xmlAsString.IndexOf('>') + 1);

							BitmapHeaderInfo = new XmlDocument();
							// A null XmlResolver stops LoadXml from resolving external resources.
							BitmapHeaderInfo.XmlResolver = null;
							BitmapHeaderInfo.LoadXml(xmlAsString);
						}
						continue;

					case "FPS":
						Fps	= value.IntValue();
						continue;

					case "VIDX":
						VidX	= value.IntValue();
						continue;

					case "VIDY":
						VidY = value.IntValue();
						break;

				}
			}
		}
	}
}
