/*
 * Ranks media stream definitions by format, frame height, width or size, steered by three flags.
 * Compare first works out a raw result from the flags and then applies the sort order. The
 * constructor sets that order to Descending and turns on SizeFirst, so by default streams rank by
 * frame height, then width, and the raw result is negated.
 */
namespace StreamComparers
{
    internal class StreamDefComparer :
        System.Collections.Generic.IComparer<AlnoZa.Utils.VssHelpers.StreamDef>
    {
        private System.Windows.Forms.SortOrder sortOrder;
        private bool frameHeightFirst;
        private bool sizeFirst;
        private bool videoFormatFirst;

        public bool FrameHeightFirst()
        {
            return frameHeightFirst;
        }

        public void SetFrameHeightFirst(bool value)
        {
            frameHeightFirst = value;
        }

        public bool SizeFirst()
        {
            return sizeFirst;
        }

        public void SetSizeFirst(bool value)
        {
            sizeFirst = value;
        }

        public bool VideoFormatFirst()
        {
            return videoFormatFirst;
        }

        public void SetVideoFormatFirst(bool value)
        {
            videoFormatFirst = value;
        }

        internal StreamDefComparer()
        {
            sortOrder = System.Windows.Forms.SortOrder.Descending;
            SetSizeFirst(true);
        }

        public int Compare(AlnoZa.Utils.VssHelpers.StreamDef x, AlnoZa.Utils.VssHelpers.StreamDef y)
        {
            int result = 0;
            // Two audio streams are always compared by size, whatever the flags say.
            if (x.VideoFormat == y.VideoFormat && x.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO) {
                result = CompareSizes(x, y);
            } else if (VideoFormatFirst()) {
                if (x.VideoFormat != y.VideoFormat) {
                    // A format value of zero or below on either side overrides the normal format
                    // ranking: zero counts as smaller than any other, a negative value as larger
                    // than a positive one, and of two negative values the higher as smaller.
                    if (x.VideoFormat <= 0 || y.VideoFormat <= 0) {
                        // For example, x format 0 against y format 3 gives -1, which the
                        // descending negation turns into 1.
                        result = x.VideoFormat == 0 || y.VideoFormat < 0 && x.VideoFormat > y.VideoFormat ? -1 : 1;
                    } else {
                        // Of two positive formats, the higher gets -1; for formats 5 and 2 with x
                        // = 5 that is -1, negated to 1.
                        result = x.VideoFormat > y.VideoFormat ? -1 : 1;
                    }
                } else {
                    if (FrameHeightFirst()) {
                        result = CompareSizes(x, y);
                    }
                    // When both flags are set, this frame-height result replaces the size result
                    // set just above.
                    if (SizeFirst()) {
                        result = CompareFrameHeights(x, y);
                    }
                }
            } else {
                // Frame width only breaks ties in frame height here; an equal width leaves the
                // result at 0.
                if (SizeFirst()) {
                    result = CompareFrameHeights(x, y);
                    if (result == 0) {
                        if (x.FrameWidth < y.FrameWidth) {
                            result = -1;
                        } else if (x.FrameWidth > y.FrameWidth) {
                            result = 1;
                        }
                    }
                }
                // Running last, a set FrameHeightFirst replaces the height and width result with
                // the size comparison.
                if (FrameHeightFirst()) {
                    result = CompareSizes(x, y);
                }
            }

            // sortOrder changes only in the constructor, so results come back negated.
            if (sortOrder == System.Windows.Forms.SortOrder.Ascending) {
                return result;
            }
            if (sortOrder == System.Windows.Forms.SortOrder.Descending) {
                return -result;
            }
            return 0;
        }

        private static int CompareSizes(AlnoZa.Utils.VssHelpers.StreamDef x, AlnoZa.Utils.VssHelpers.StreamDef y)
        {
            if (x.Size < y.Size) {
                return -1;
            }
            if (x.Size > y.Size) {
                return 1;
            }
            return 0;
        }

        private static int CompareFrameHeights(AlnoZa.Utils.VssHelpers.StreamDef x, AlnoZa.Utils.VssHelpers.StreamDef y)
        {
            if (x.FrameHeight < y.FrameHeight) {
                return -1;
            }
            if (x.FrameHeight > y.FrameHeight) {
                return 1;
            }
            return 0;
        }
    }
}
