using System.Collections;
using System.Collections.Generic;

namespace AlnoZa.Presets
{
	/// <summary>A set of presets in categories, with the category and preset chosen by default.</summary>
	public class PresetCollection
	{
		public IList<string> Categories = new List<string>();
		public string DefaultCategory;
		public int DefaultPreset;
		public IList<Preset> Presets = new List<Preset>();
	}
}
