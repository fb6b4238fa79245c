using System.Collections.Generic;

namespace AlnoZa.Utils
{
	/// <summary>The tracks that song recognition found for one file.</summary>
	public class TrackSet
	{
		public List<TagsInfo> Tracks { get; } = new List<TagsInfo>();
	}
}
