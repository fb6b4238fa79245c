using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace AlnoZa.VideoUtils
{
	/// <summary>Turns a timed-text caption file (&lt;text start="s" dur="s"&gt;) into SubRip (.srt).</summary>
	public static class Google2SRTConverter
	{
		public static void SaveToSrt(string source, string srtPath)
		{
			var doc = new XmlDocument();
			doc.Load(source);
			var lines = new List<string>();
			int n = 0;
			foreach (XmlElement e in doc.GetElementsByTagName("text"))
			{
				double start = double.Parse(e.GetAttribute("start"), CultureInfo.InvariantCulture);
				double dur = e.HasAttribute("dur") ? double.Parse(e.GetAttribute("dur"), CultureInfo.InvariantCulture) : 0;
				lines.Add((++n).ToString());
				lines.Add(Time(start) + " --> " + Time(start + dur));
				lines.Add(e.InnerText);
				lines.Add("");
			}
			File.WriteAllLines(srtPath, lines.ToArray());
		}

		static string Time(double seconds)
		{
			var t = System.TimeSpan.FromSeconds(seconds);
			return string.Format("{0:00}:{1:00}:{2:00},{3:000}", (int)t.TotalHours, t.Minutes, t.Seconds, t.Milliseconds);
		}
	}
}
