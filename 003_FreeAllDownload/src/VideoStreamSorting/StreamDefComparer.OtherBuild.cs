using System.Collections.Generic;
using System.Windows.Forms;

using dlhpr_extern = AlnoZa.dlhpr_extern;
using VssHelpers = AlnoZa.Utils.VssHelpers;

namespace VideoStreamSorting
{
	internal class StreamDefComparer : IComparer<VssHelpers.StreamDef>
	{
		SortOrder sortOrder = SortOrder.None;

		bool breakOnTie;
		bool reverseFormat;
		bool skipAudio;

		public bool GetBreakOnTie()
		{
			return breakOnTie;
		}

		public void SetBreakOnTie(bool e)
		{
			breakOnTie = e;
		}

		public bool GetReverseFormat()
		{
			return reverseFormat;
		}

		public void SetReverseFormat(bool e)
		{
			reverseFormat = e;
		}

		public bool GetSkipAudio()
		{
			return skipAudio;
		}

		public void SetSkipAudio(bool e)
		{
			skipAudio = e;
		}

		internal StreamDefComparer()
		{
			sortOrder = SortOrder.Descending;
			SetReverseFormat(true);
		}

		public int Compare(VssHelpers.StreamDef e, VssHelpers.StreamDef m)
		{
			int result = 0;

			// Two audio-only streams rank by size whatever the switches are.
			if (e.VideoFormat == m.VideoFormat && e.VideoFormat == dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
			{
				result = (e.Size < m.Size) ? -1 : ((e.Size > m.Size) ? 1 : 0);
			}
			else if (GetSkipAudio())
			{
				if (e.VideoFormat != m.VideoFormat)
				{
					// A format value of zero ranks first, a negative one after every positive one,
					// and of two negative ones the higher ranks first.
					if ((int)e.VideoFormat <= 0 || (int)m.VideoFormat <= 0)
						result = ((int)e.VideoFormat == 0 || (int)m.VideoFormat < 0 && (int)e.VideoFormat > (int)m.VideoFormat) ? -1 : 1;
					else
						result = ((int)e.VideoFormat > (int)m.VideoFormat) ? -1 : 1;
				}
				else
				{
					if (GetBreakOnTie())
						result = (e.Size < m.Size) ? -1 : ((e.Size > m.Size) ? 1 : 0);

					// When both switches are set, frame height replaces the size result.
					if (GetReverseFormat())
						result = (e.FrameHeight < m.FrameHeight) ? -1 : ((e.FrameHeight > m.FrameHeight) ? 1 : 0);
				}
			}
			else
			{
				if (GetReverseFormat())
				{
					if (e.FrameHeight < m.FrameHeight)
						result = -1;
					else if (e.FrameHeight > m.FrameHeight)
						result = 1;
					else if (e.FrameWidth < m.FrameWidth)
						result = -1;
					else if (e.FrameWidth > m.FrameWidth)
						result = 1;
					else
						result = 0;
				}

				// This size comparison replaces the frame comparison, not only its ties.
				if (GetBreakOnTie())
					result = (e.Size < m.Size) ? -1 : ((e.Size > m.Size) ? 1 : 0);
			}

			// The result above is in ascending terms. Descending negates it, and any other order
			// makes every pair compare equal.
			if (sortOrder == SortOrder.Ascending)
				return result;

			if (sortOrder == SortOrder.Descending)
				return -result;

			return 0;
		}
	}
}
