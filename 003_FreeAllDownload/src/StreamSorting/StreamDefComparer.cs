/*
 * Orders StreamDef items for sorting. When both streams are audio, they are ranked by Size alone.
 * Otherwise the three flags pick the keys, and SortByVideoFormat groups streams by format before
 * size or frame height compare them within a group. Compare first builds a raw result, and the
 * sort order, which the constructor sets to descending, then negates it. The flags are read on
 * every call, so set them before a sort starts.
 */
namespace StreamSorting
{
    using AlnoZa.dlhpr_extern;
    using AlnoZa.Utils.VssHelpers;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// Сортировка списка конечных потоков.
    /// </summary>
    class StreamDefComparer : IComparer<StreamDef>
    {
        // Порядок сортировки.
        private SortOrder sortOrder;

        private bool sortBySize;

        private bool sortByFrameHeight;

        private bool sortByVideoFormat;

        public bool SortBySize {
            get { return this.sortBySize; }
            set { this.sortBySize = value; }
        }

        public bool SortByFrameHeight {
            get { return this.sortByFrameHeight; }
            set { this.sortByFrameHeight = value; }
        }

        public bool SortByVideoFormat {
            get { return this.sortByVideoFormat; }
            set { this.sortByVideoFormat = value; }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal StreamDefComparer() {
            // Descending makes Compare negate every raw result. For example, sizes 10 and 20 give
            // a raw -1 and a return of 1, so the size-20 stream goes first.
            this.sortOrder = SortOrder.Descending;
            // Frame height is the only key enabled by default; size and format grouping stay off
            // until their properties are set.
            this.SortByFrameHeight = true;
        }

        /// <summary>
        /// Метод IComparer.Compare
        /// </summary>
        /// <param name="x">Конечный поток</param>
        /// <param name="y">Конечный поток</param>
        /// <returns>
        /// 0 – этот экземпляр и другой объект равны;
        /// -1 – объекты не равны, основной меньше «дополнительного»;
        /// 1 – объекты не равны, основной больше «дополнительного».
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(StreamDef x, StreamDef y) {
            int result = 0;

            // Two audio streams are compared by size whatever the flags say, even when SortBySize
            // is false.
            if (x.VideoFormat == y.VideoFormat && x.VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO) {
                if (x.Size < y.Size) {
                    result = -1;
                } else if (x.Size > y.Size) {
                    result = 1;
                } else {
                    result = 0;
                }
            } else if (this.SortByVideoFormat) {
                // Within one non-audio format, only the size and frame-height flags decide; if
                // neither is set, the pair stays equal at 0.
                if (x.VideoFormat == y.VideoFormat && x.VideoFormat != WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO) {
                    if (this.SortBySize) {
                        if (x.Size < y.Size) {
                            result = -1;
                        } else if (x.Size > y.Size) {
                            result = 1;
                        } else {
                            result = 0;
                        }
                    }

                    if (this.SortByFrameHeight) {
                        if (x.FrameHeight < y.FrameHeight) {
                            result = -1;
                        } else if (x.FrameHeight > y.FrameHeight) {
                            result = 1;
                        } else {
                            result = 0;
                        }
                    }
                } else if (x.VideoFormat > 0 && y.VideoFormat > 0) {
                    result = x.VideoFormat > y.VideoFormat ? -1 : 1;
                } else {
                    // Formats differ and at least one is not positive; a format of 0 counts as
                    // smaller, a negative one as larger than a positive one, and of two negative
                    // ones the higher as smaller; 0 with 0 cannot reach here.
                    result = x.VideoFormat == 0 || y.VideoFormat < 0 && x.VideoFormat > y.VideoFormat ? -1 : 1;
                }
            } else {
                // Equal heights fall back to width. For example, 720 by 1280 against 720 by 960
                // gives a raw 1.
                if (this.SortByFrameHeight) {
                    if (x.FrameHeight < y.FrameHeight) {
                        result = -1;
                    } else if (x.FrameHeight > y.FrameHeight) {
                        result = 1;
                    } else if (x.FrameWidth < y.FrameWidth) {
                        result = -1;
                    } else if (x.FrameWidth > y.FrameWidth) {
                        result = 1;
                    } else {
                        result = 0;
                    }
                }

                if (this.SortBySize) {
                    if (x.Size < y.Size) {
                        result = -1;
                    } else if (x.Size > y.Size) {
                        result = 1;
                    } else {
                        result = 0;
                    }
                }
            }

            // Ascending returns the raw result unchanged.
            if (this.sortOrder == SortOrder.Ascending) {
                return result;
            }

            if (this.sortOrder == SortOrder.Descending) {
                return -result;
            }

            // Any other order, such as SortOrder.None, makes every pair compare as equal.
            return 0;
        }
    }
}
