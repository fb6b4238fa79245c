using System.Collections.Generic;

namespace AlnoZa.Presets
{
	/// <summary>The presets of a collection. The program counts them as an array does (Length) and looks them up as a list does.</summary>
	public class PresetList : List<Preset>
	{
		public int Length { get { return Count; } }
	}
}
