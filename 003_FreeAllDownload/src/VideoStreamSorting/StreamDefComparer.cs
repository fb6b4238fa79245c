using System.Collections.Generic;
using AlnoZa.Utils;
using System.Windows.Forms;

namespace VideoStreamSorting
{
    /// <summary>
    /// Orders stream variants of one video. The result is negated unless the order is ascending, so
    /// by default larger frames come first.
    /// </summary>
    internal class StreamDefComparer : IComparer<VssHelpers.StreamDef>
    {
        private SortOrder sortOrder = SortOrder.Descending;
        private bool sortByWidth = false;
        private bool sortByHeight = false;
        private bool sortByFormat = false;
        public bool GetSortByWidth()
        {
            return sortByWidth;
        }
        public void SetSortByWidth(bool e)
        {
            sortByWidth = e;
        }

        public bool GetSortByHeight()
        {
            return sortByHeight;
        }

        public void SetSortByHeight(bool e)
        {
            sortByHeight = e;
        }

        public bool GetSortByFormat()
        {
            return sortByFormat;
        }

        public void SetSortByFormat(bool e)
        {
            sortByFormat = e;
        }

        /// <summary>
        /// Starts in descending order with height as the only key, so the tallest frames lead until
        /// the setters change the keys.
        /// </summary>
        internal StreamDefComparer()
        {
            sortOrder = SortOrder.Descending;
            SetSortByHeight(true);
        }

        public int Compare(VssHelpers.StreamDef e, VssHelpers.StreamDef m)
        {
            int res = 0;

            // Two audio streams have no frame size, so they are always ordered by byte size,
            // whatever the flags say.
            if (e.VideoFormat == m.VideoFormat && e.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
            {
                res = CompareSize(e, m);
            }
            else if (GetSortByFormat())
            {
                if (e.VideoFormat != m.VideoFormat)
                {
                    res = CompareFormat(e, m);
                }
                else
                {
                    if (GetSortByWidth())
                    {
                        res = CompareSize(e, m);
                    }

                    if (GetSortByHeight())
                    {
                        res = CompareHeight(e, m);
                    }
                }
            }
            else
            {
                // Height is the main key and width only breaks ties. For example, 1920x1080 comes
                // before 1440x1080 when descending.
                if (GetSortByHeight())
                {
                    res = CompareHeight(e, m);
                    if (res == 0)
                    {
                        res = CompareWidth(e, m);
                    }
                }

                if (GetSortByWidth())
                {
                    res = CompareSize(e, m);
                }
            }

            // Descending flips the sign, so a shorter frame that compared as -1 becomes 1 and
            // moves after taller ones.
            if (sortOrder == SortOrder.Ascending)
            {
                return res;
            }

            if (sortOrder == SortOrder.Descending)
            {
                return -res;
            }

            // Any other order value, such as None, reports every pair as equal.
            return 0;
        }

        private static int CompareFormat(VssHelpers.StreamDef e, VssHelpers.StreamDef m)
        {
            // Of two positive formats, the higher value counts as smaller. It therefore lands
            // first in ascending order and last in descending order.
            if (e.VideoFormat > 0 && m.VideoFormat > 0)
            {
                if (e.VideoFormat > m.VideoFormat)
                {
                    return -1;
                }
                return 1;
            }

            // A zero format sorts first, a negative one after every positive one, and of two
            // negative ones the higher counts as smaller, as of two positive ones.
            if (e.VideoFormat == 0 || m.VideoFormat < 0 && e.VideoFormat > m.VideoFormat)
            {
                return -1;
            }
            return 1;
        }

        private static int CompareSize(VssHelpers.StreamDef e, VssHelpers.StreamDef m)
        {
            if (e.Size < m.Size)
            {
                return -1;
            }
            if (e.Size > m.Size)
            {
                return 1;
            }
            return 0;
        }

        private static int CompareHeight(VssHelpers.StreamDef e, VssHelpers.StreamDef m)
        {
            if (e.FrameHeight < m.FrameHeight)
            {
                return -1;
            }
            if (e.FrameHeight > m.FrameHeight)
            {
                return 1;
            }
            return 0;
        }

        private static int CompareWidth(VssHelpers.StreamDef e, VssHelpers.StreamDef m)
        {
            if (e.FrameWidth < m.FrameWidth)
            {
                return -1;
            }
            if (e.FrameWidth > m.FrameWidth)
            {
                return 1;
            }
            return 0;
        }
    }
}
