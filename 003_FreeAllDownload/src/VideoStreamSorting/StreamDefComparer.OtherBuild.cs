/*
 * Orders stream definitions for sorting: pairs of audio streams by size, other pairs by format
 * rank, frame size or byte size as the flags select, with the sign flipped for descending order.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using dlhpr_extern = AlnoZa.dlhpr_extern;
using VssHelpers = AlnoZa.Utils.VssHelpers;

namespace VideoStreamSorting
{
	internal class StreamDefComparer : IComparer<VssHelpers.StreamDef>
	{
		/// <summary>
		/// Only the constructor changes this; left at None, Compare would return 0 for every pair.
		/// </summary>
		SortOrder sortOrder = SortOrder.None;

		bool sortBySize;
		bool sortByHeight;
		bool sortByFormat;

		public bool GetSortBySize()
		{
			return sortBySize;
		}

		public void SetSortBySize(bool value)
		{
			sortBySize = value;
		}

		public bool GetSortByHeight()
		{
			return sortByHeight;
		}

		public void SetSortByHeight(bool value)
		{
			sortByHeight = value;
		}

		public bool GetSortByFormat()
		{
			return sortByFormat;
		}

		public void SetSortByFormat(bool value)
		{
			sortByFormat = value;
		}

		internal StreamDefComparer()
		{
			// Descending by height puts the tallest frames first: heights 720 and 1080 give -1,
			// which is negated to 1, so 1080 sorts ahead.
			sortOrder = SortOrder.Descending;
			SetSortByHeight(true);
		}

		public int Compare(VssHelpers.StreamDef x, VssHelpers.StreamDef y)
		{
			int result = 0;

			// Two audio streams compare by size alone, whatever flags are set.
			if (x.VideoFormat == y.VideoFormat && x.VideoFormat == dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
			{
				result = (x.Size < y.Size) ? -1 : ((x.Size > y.Size) ? 1 : 0);
			}
			else if (GetSortByFormat())
			{
				if (x.VideoFormat != y.VideoFormat)
				{
					// A format value of zero ranks first, a negative one after every positive one,
					// and of two negative ones the higher ranks first.
					if ((int)x.VideoFormat <= 0 || (int)y.VideoFormat <= 0)
						result = ((int)x.VideoFormat == 0 || (int)y.VideoFormat < 0 && (int)x.VideoFormat > (int)y.VideoFormat) ? -1 : 1;
					else
						result = ((int)x.VideoFormat > (int)y.VideoFormat) ? -1 : 1;
				}
				else
				{
					if (GetSortBySize())
						result = (x.Size < y.Size) ? -1 : ((x.Size > y.Size) ? 1 : 0);

					// Checked after size, so when both flags are set, height overrides the size
					// result.
					if (GetSortByHeight())
						result = (x.FrameHeight < y.FrameHeight) ? -1 : ((x.FrameHeight > y.FrameHeight) ? 1 : 0);
				}
			}
			else
			{
				if (GetSortByHeight())
				{
					if (x.FrameHeight < y.FrameHeight)
						result = -1;
					else if (x.FrameHeight > y.FrameHeight)
						result = 1;
					else if (x.FrameWidth < y.FrameWidth)
						result = -1;
					else if (x.FrameWidth > y.FrameWidth)
						result = 1;
					else
						result = 0;
				}

				// When both flags are set, size replaces the height-and-width result entirely.
				if (GetSortBySize())
					result = (x.Size < y.Size) ? -1 : ((x.Size > y.Size) ? 1 : 0);
			}

			if (sortOrder == SortOrder.Ascending)
				return result;

			if (sortOrder == SortOrder.Descending)
				return -result;

			return 0;
		}
	}
}
