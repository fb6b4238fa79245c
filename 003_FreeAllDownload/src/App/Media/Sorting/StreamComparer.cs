/*
 * Orders StreamDef items for a sort, by size for two audio streams, and otherwise by format, frame
 * size or size, depending on three switches. Compare builds a raw result in which -1 means x ranks
 * below y, and then applies the sort order. The constructor fixes that order as descending, so the
 * raw result is negated and the higher-ranked stream comes first.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.Utils.VssHelpers;
using AlnoZa.dlhpr_extern;

namespace App.Media.Sorting
{
    class StreamComparer : IComparer<StreamDef>
    {
        /// <summary>
        /// Assigned only in the constructor; the end of Compare reads it to decide whether the raw
        /// result keeps or flips its sign.
        /// </summary>
        SortOrder sortOrder;

        bool compareSize;
        bool compareFrameHeight;
        bool compareVideoFormat;

        public bool CompareSize
        {
            get
            {
                return compareSize;
            }
            set
            {
                compareSize = value;
            }
        }

        public bool CompareFrameHeight
        {
            get
            {
                return compareFrameHeight;
            }
            set
            {
                compareFrameHeight = value;
            }
        }

        public bool CompareVideoFormat
        {
            get
            {
                return compareVideoFormat;
            }
            set
            {
                compareVideoFormat = value;
            }
        }

        /// <summary>
        /// A new comparer ranks by frame height and then width, larger first; size and format
        /// checks stay off until their properties are set.
        /// </summary>
        internal StreamComparer()
        {
            sortOrder = SortOrder.Descending;
            CompareFrameHeight = true;
        }

        /// <summary>
        /// Only one branch runs, and within it each enabled check overwrites result, so the last
        /// enabled check decides.
        /// </summary>
        public int Compare(StreamDef x, StreamDef y)
        {
            int result = 0;

            #region Audio
            // Two audio streams are compared by size alone, whatever the switches say. For sizes 3
            // and 5 the raw result is -1, negated to 1, so the larger one sorts first.
            if (x.VideoFormat == y.VideoFormat && x.VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
            {
                if (x.Size < y.Size)
                {
                    result = -1;
                }
                else if (x.Size > y.Size)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
            }
            #endregion

            #region Audio/video
            else if (CompareVideoFormat)
            {
                // Formats that differ decide the order by themselves. For positive formats 2 and 5
                // the raw result is 1, returned as -1, so the lower value sorts first; once
                // negated, a zero format sorts after every other.
                if (x.VideoFormat != y.VideoFormat)
                {
                    // A stream whose format value is zero or negative is handled apart from the
                    // numeric ranking; a format of 0 counts as smaller than any other, a negative
                    // one as larger than any positive one, and of two negative ones the higher
                    // counts as smaller.
                    if ((int)x.VideoFormat <= 0 || (int)y.VideoFormat <= 0)
                    {
                        if ((int)x.VideoFormat == 0 || (int)y.VideoFormat < 0 && (int)x.VideoFormat > (int)y.VideoFormat)
                        {
                            result = -1;
                        }
                        else
                        {
                            result = 1;
                        }
                    }
                    else
                    {
                        if ((int)x.VideoFormat > (int)y.VideoFormat)
                        {
                            result = -1;
                        }
                        else
                        {
                            result = 1;
                        }
                    }
                }
                else
                {
                    // With equal formats and both switches on, this size result is replaced by the
                    // frame height check below.
                    if (CompareSize)
                    {
                        if (x.Size < y.Size)
                        {
                            result = -1;
                        }
                        else if (x.Size > y.Size)
                        {
                            result = 1;
                        }
                        else
                        {
                            result = 0;
                        }
                    }

                    // Width is not consulted here, so equal heights give 0 even when widths
                    // differ.
                    if (CompareFrameHeight)
                    {
                        if (x.FrameHeight < y.FrameHeight)
                        {
                            result = -1;
                        }
                        else if (x.FrameHeight > y.FrameHeight)
                        {
                            result = 1;
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                }
            }
            #endregion

            else
            {
                #region Frame height and width
                // Reached when the format switch is off and the two streams are not both audio, so
                // an audio stream can be ranked against a video stream by frame dimensions. Width
                // only breaks a tie in height.
                if (CompareFrameHeight)
                {
                    if (x.FrameHeight < y.FrameHeight)
                    {
                        result = -1;
                    }
                    else if (x.FrameHeight > y.FrameHeight)
                    {
                        result = 1;
                    }
                    else if (x.FrameWidth < y.FrameWidth)
                    {
                        result = -1;
                    }
                    else if (x.FrameWidth > y.FrameWidth)
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
                #endregion

                #region Size
                // Runs after the frame check, so when both switches are on, size overrides frame
                // dimensions here, the reverse of the same-format branch above.
                if (CompareSize)
                {
                    if (x.Size < y.Size)
                    {
                        result = -1;
                    }
                    else if (x.Size > y.Size)
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
                #endregion
            }

            // Ascending keeps the raw result, and Descending negates it so larger values come
            // first.
            if (sortOrder == SortOrder.Ascending)
            {
                return result;
            }

            if (sortOrder == SortOrder.Descending)
            {
                return -result;
            }

            // Any other order, such as SortOrder.None, treats every pair as equal.
            return 0;
        }
    }
}
