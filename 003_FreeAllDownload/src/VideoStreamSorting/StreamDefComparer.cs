/*
 * Orders video stream definitions by frame size, byte size or format kind, under flags a caller
 * sets before sorting. Compare ranks two audio streams by size alone, and otherwise either groups
 * by format or compares height with width as tie-break, then flips the result by the sort order.
 * Each helper returns -1, 0 or 1 for one property, except CompareFormat, which never returns 0.
 * With the constructor's defaults, taller streams come first.
 */
using System.Collections.Generic;
using AlnoZa.Utils;
using System.Windows.Forms;

namespace VideoStreamSorting
{
    internal class StreamDefComparer : IComparer<VssHelpers.StreamDef>
    {
        /// <summary>
        /// Only the initializer and the constructor set this, so results are always negated and
        /// larger values sort first.
        /// </summary>
        private SortOrder sortOrder = SortOrder.Descending;
        private bool sortBySize = false;
        private bool sortByHeight = false;
        private bool sortByFormat = false;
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
            sortOrder = SortOrder.Descending;
            SetSortByHeight(true);
        }

        public int Compare(VssHelpers.StreamDef x, VssHelpers.StreamDef y)
        {
            int res = 0;

            // An audio stream paired with a video stream skips this and goes to the flag-driven
            // branches.
            if (x.VideoFormat == y.VideoFormat && x.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
            {
                res = CompareSize(x, y);
            }
            else if (GetSortByFormat())
            {
                if (x.VideoFormat != y.VideoFormat)
                {
                    // Formats differ here, which CompareFormat needs since it has no equal
                    // outcome.
                    res = CompareFormat(x, y);
                }
                else
                {
                    if (GetSortBySize())
                    {
                        res = CompareSize(x, y);
                    }

                    // With both flags on, the height result replaces the size result.
                    if (GetSortByHeight())
                    {
                        res = CompareHeight(x, y);
                    }
                }
            }
            else
            {
                if (GetSortByHeight())
                {
                    res = CompareHeight(x, y);
                    // Example: heights 720 each, widths 1280 and 960: width gives 1, and the flip
                    // puts the wider stream first.
                    if (res == 0)
                    {
                        res = CompareWidth(x, y);
                    }
                }

                // Assigned last, so with both flags on the size result replaces the height and
                // width result.
                if (GetSortBySize())
                {
                    res = CompareSize(x, y);
                }
            }

            if (sortOrder == SortOrder.Ascending)
            {
                return res;
            }

            if (sortOrder == SortOrder.Descending)
            {
                return -res;
            }

            return 0;
        }

        private static int CompareFormat(VssHelpers.StreamDef x, VssHelpers.StreamDef y)
        {
            // Example: formats 3 and 1 give -1, and the descending flip then puts format 1 ahead
            // of format 3.
            if (x.VideoFormat > 0 && y.VideoFormat > 0)
            {
                if (x.VideoFormat > y.VideoFormat)
                {
                    return -1;
                }
                return 1;
            }

            // A zero format sorts first, a negative one after every positive one, and of two
            // negative ones the higher counts as smaller, as of two positive ones.
            if (x.VideoFormat == 0 || y.VideoFormat < 0 && x.VideoFormat > y.VideoFormat)
            {
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// Compares with &lt; and &gt; instead of subtracting, so no difference can overflow.
        /// </summary>
        private static int CompareSize(VssHelpers.StreamDef x, VssHelpers.StreamDef y)
        {
            if (x.Size < y.Size)
            {
                return -1;
            }
            if (x.Size > y.Size)
            {
                return 1;
            }
            return 0;
        }

        private static int CompareHeight(VssHelpers.StreamDef x, VssHelpers.StreamDef y)
        {
            if (x.FrameHeight < y.FrameHeight)
            {
                return -1;
            }
            if (x.FrameHeight > y.FrameHeight)
            {
                return 1;
            }
            return 0;
        }

        private static int CompareWidth(VssHelpers.StreamDef x, VssHelpers.StreamDef y)
        {
            if (x.FrameWidth < y.FrameWidth)
            {
                return -1;
            }
            if (x.FrameWidth > y.FrameWidth)
            {
                return 1;
            }
            return 0;
        }
    }
}
