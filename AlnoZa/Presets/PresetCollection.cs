using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace AlnoZa.Presets
{
	/// <summary>A set of presets in categories, with the category and preset chosen by default.</summary>
	public class PresetCollection
	{
		/// <summary>The preset data file, beside the framework's assembly.</summary>
		public const string FileName = "Presets.xml";

		public IList<string> Categories = new List<string>();
		public string DefaultCategory;
		public int DefaultPreset;
		public PresetList Presets = new PresetList();

		/// <summary>
		/// Reads the named set of the preset data file: its presets in file order, their categories in order of first
		/// appearance, and its default category and preset. A set or file that is not there gives an empty collection.
		/// </summary>
		public static PresetCollection Load(string setName, string path = null)
		{
			PresetCollection result = new PresetCollection();
			path = path ?? Path.Combine(Path.GetDirectoryName(typeof(PresetCollection).Assembly.Location), FileName);
			if (!File.Exists(path))
				return result;
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			foreach (XmlElement set in doc.DocumentElement.GetElementsByTagName("PresetSet"))
			{
				if (set.GetAttribute("Name") != setName)
					continue;
				result.DefaultCategory = set.GetAttribute("DefaultCategory");
				int.TryParse(set.GetAttribute("DefaultPreset"), out result.DefaultPreset);
				foreach (XmlElement e in set.GetElementsByTagName("Preset"))
				{
					Preset p = new Preset
					{
						Name = e.GetAttribute("Name"), Category = e.GetAttribute("Category"), Description = e.GetAttribute("Description"),
						Extension = e.GetAttribute("Extension"), VideoCodec = e.GetAttribute("VideoCodec"), Container = e.GetAttribute("Container"),
						AudioFormat = Number(e, "AudioFormat"), AudioBitrate = Number(e, "AudioBitrate"), AudioSampleRate = Number(e, "AudioSampleRate"),
						AudioChannels = Number(e, "AudioChannels"), VideoBitrate = Number(e, "VideoBitrate"), VideoFrameRate = Number(e, "VideoFrameRate"),
						VideoWidth = Number(e, "VideoWidth"), VideoHeight = Number(e, "VideoHeight")
					};
					result.Presets.Add(p);
					if (!result.Categories.Contains(p.Category))
						result.Categories.Add(p.Category);
				}
			}
			return result;
		}

		static int Number(XmlElement e, string name)
		{
			int value;
			return int.TryParse(e.GetAttribute(name), out value) ? value : 0;
		}
	}
}
