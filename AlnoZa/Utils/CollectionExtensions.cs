using System.Collections.Generic;

namespace AlnoZa.Utils
{
	public static class CollectionExtensions
	{
		/// <summary>Whether the dictionary's keys hold the key.</summary>
		public static bool Contains<TKey, TValue>(this Dictionary<TKey, TValue>.KeyCollection keys, TKey key)
		{
			return ((ICollection<TKey>)keys).Contains(key);
		}
	}
}
