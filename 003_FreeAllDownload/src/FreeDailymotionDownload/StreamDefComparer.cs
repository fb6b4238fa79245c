/*
 * Orders StreamDef entries and by default puts larger frames first. Compare picks one of three
 * rules. Two audio streams are ranked by Size. Differing formats are ranked by format value when
 * GroupByFormat is set. Everything else is ranked by Size and/or frame dimensions, as the flags
 * choose. The result is worked out in ascending form, and sortOrder then keeps it, negates it or
 * zeroes it.
 */
using AlnoZa.Utils.YoutubeRelatedTypes;
using System.Windows.Forms;
using System.Collections.Generic;

namespace FreeDailymotionDownload
{
    class StreamDefComparer : IComparer<StreamDef>
    {
        #region Fields

        /// <summary>
        /// Only Compare reads this, and no property exposes it, so the order the constructor sets
        /// stays in effect.
        /// </summary>
        private SortOrder sortOrder = SortOrder.None;

        private bool sortBySize = false;

        private bool sortByFrameSize = false;

        private bool groupByFormat = false;

        #endregion

        #region Public properties
        public bool SortBySize
        {
            get { return sortBySize; }
            set { sortBySize = value; }
        }

        public bool SortByFrameSize
        {
            get { return sortByFrameSize; }
            set { sortByFrameSize = value; }
        }

        public bool GroupByFormat
        {
            get { return groupByFormat; }
            set { groupByFormat = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Defaults to descending frame-size order, so a stream 1080 high sorts before one 720
        /// high.
        /// </summary>
        internal StreamDefComparer()
        {
            sortOrder = SortOrder.Descending;
            SortByFrameSize = true;
        }

        #endregion

        #region IComparer<StreamDef> members

        public int Compare(StreamDef x, StreamDef y)
        {
            int result = 0;

            // Audio pairs ignore every flag and compare by Size. With sizes 100 and 200 this gives
            // -1, which descending order turns into 1, so the bigger stream comes first.
            if ((x.VideoFormat == y.VideoFormat) && (x.VideoFormat == AlnoZa.DVSVideoDownloader_EXTERN.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO))
            {
                int diffRes = 0;
                if (x.Size < y.Size)
                {
                    diffRes = -1;
                }
                else if (x.Size > y.Size)
                {
                    diffRes = 1;
                }
                result = diffRes;
            }
            else if (GroupByFormat && (x.VideoFormat != y.VideoFormat))
            {
                int diffRes = 0;

                // Formats at or below zero before negation: x at 0 gives -1, y at 0 gives 1, a
                // negative format counts as larger than a positive one, and of two negative ones
                // the higher gives -1.
                if ((int)x.VideoFormat <= 0 || (int)y.VideoFormat <= 0)
                {
                    diffRes = ((int)x.VideoFormat == 0 || (int)y.VideoFormat < 0 && (int)x.VideoFormat > (int)y.VideoFormat) ? -1 : 1;
                }
                else
                {
                    // When both values are positive, the larger format value gives -1. Descending
                    // order flips that, so lower format values come first.
                    diffRes = ((int)x.VideoFormat > (int)y.VideoFormat) ? -1 : 1;
                }
                result = diffRes;
            }
            else
            {
                int diffRes = 0;

                if (SortBySize)
                {
                    diffRes = 0;
                    if (x.Size < y.Size)
                    {
                        diffRes = -1;
                    }
                    else if (x.Size > y.Size)
                    {
                        diffRes = 1;
                    }
                    result = diffRes;
                }

                // When both flags are set, this block replaces the size result, so equal frames
                // give 0 even if their sizes differ.
                if (SortByFrameSize)
                {
                    diffRes = 0;
                    if (x.FrameHeight < y.FrameHeight)
                    {
                        diffRes = -1;
                    }
                    else if (x.FrameHeight > y.FrameHeight)
                    {
                        diffRes = 1;
                    }
                    else if (!GroupByFormat)
                    {
                        // Width breaks a height tie only when not grouping by format.
                        if (x.FrameWidth < y.FrameWidth)
                        {
                            diffRes = -1;
                        }
                        else if (x.FrameWidth > y.FrameWidth)
                        {
                            diffRes = 1;
                        }
                    }
                    result = diffRes;
                }
            }

            // Descending negates the ascending result, and any other order reports every pair as
            // equal.
            if (sortOrder == SortOrder.Ascending)
            {
                return result;
            }
            else if (sortOrder == SortOrder.Descending)
            {
                return -result;
            }
            else
            {
                return 0;
            }
        }

        #endregion
    }
}
