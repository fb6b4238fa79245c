using System.Collections;
using System.Collections.Generic;

namespace AlnoZa.Presets
{
	/// <summary>A set of presets in categories, with the category and preset chosen by default.</summary>
	public class PresetCollection
	{
		public IList Categories = new ArrayList();
		public object DefaultCategory;
		public int DefaultPreset;
		public IList<Preset> Presets = new List<Preset>();
	}
}
