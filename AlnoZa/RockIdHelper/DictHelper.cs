using System.Collections.Generic;

namespace AlnoZa.RockIdHelper
{
	/// <summary>The entries of a song-recognition answer (RockIdEntryIds names), looked up by name.</summary>
	public class DictHelper
	{
		/// <summary>One entry; an entry the answer does not have has no value.</summary>
		public class Entry
		{
			readonly string value;

			public Entry(string value) { this.value = value; }

			public string GetValue() { return value; }
		}

		internal readonly Dictionary<string, string> Entries = new Dictionary<string, string>();

		public Entry FindEntry(string name)
		{
			string value;
			Entries.TryGetValue(name, out value);
			return new Entry(value);
		}

		public void Clear() { Entries.Clear(); }
	}
}
