using System;
using System.Collections.Generic;
using AlnoZa.Utils;
using Newtonsoft.Json.Linq;

namespace AlnoZa.VideoUtils
{
	/// <summary>
	/// Reads the media info of the download-helper engine (dlhpr.getMediaUrlInfo_raw): its "*_pn" values go into
	/// the given properties, its "streams" into m_vStreams.
	/// </summary>
	public class VideoInfoDeserializer
	{
		readonly PropsProvider props;
		string lastError = "";

		public List<VssHelpers.StreamDef> m_vStreams = new List<VssHelpers.StreamDef>();

		public VideoInfoDeserializer(PropsProvider props)
		{
			this.props = props;
		}

		/// <summary>0 when the text is read; 1 when it is not a JSON object (getLastError says why).</summary>
		public uint parse(string info)
		{
			JObject root;
			try { root = JObject.Parse(info); }
			catch (Exception ex)
			{
				lastError = ex.Message;
				return 1;
			}
			foreach (JProperty p in root.Properties())
			{
				if (p.Name == "streams")
					continue;
				if (p.Value.Type == JTokenType.Integer)
					props.set(p.Name, (int)p.Value);
				else
					props.set(p.Name, (string)p.Value);
			}
			JArray streams = root["streams"] as JArray;
			if (streams != null)
				foreach (JToken s in streams)
					m_vStreams.Add(new VssHelpers.StreamDef
					{
						StreamUrl = (string)s["StreamUrl"],
						VideoFormat = (dlhpr_extern.WebMediaFormatType)(int)(s["VideoFormat"] ?? 0),
						Size = (ulong)(s["Size"] ?? 0),
						FrameWidth = (int)(s["FrameWidth"] ?? 0),
						FrameHeight = (int)(s["FrameHeight"] ?? 0)
					});
			return 0;
		}

		public string getLastError() { return lastError; }
	}
}
