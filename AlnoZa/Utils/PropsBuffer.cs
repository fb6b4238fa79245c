using System.Collections.Generic;

namespace AlnoZa.Utils
{
	/// <summary>A copy of a provider's saved values as they were when it was made.</summary>
	public class PropsBuffer
	{
		readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public PropsBuffer(PropsProvider provider)
		{
			foreach (string key in provider.StorableKeys)
				values[key] = provider.getAsString(key);
		}
	}
}
