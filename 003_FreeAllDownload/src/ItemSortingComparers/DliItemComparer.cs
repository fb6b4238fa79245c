/*
 * Orders DliItem entries by one selected key and a direction. Compare reads size, upload date,
 * download date and index from each item's DliItemInfo in UserData, but takes duration and title
 * straight from the item. Key and direction live in two fields, so a caller sets them before a
 * sort rather than per call. In the size, date and index cases a lookup that throws is caught, and
 * the pair counts as equal.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace ItemSortingComparers
{
    internal class DliItemComparer : IComparer<DliItem>
    {
        /// <summary>
        /// The constructor starts this at ById; a value with no case in Compare makes every pair
        /// equal.
        /// </summary>
        private MediaFormatHelper.SortType sortType;
        /// <summary>
        /// Ascending keeps the key's result, Descending negates it, and any other value such as
        /// None makes Compare return 0.
        /// </summary>
        private SortOrder sortDirection = SortOrder.Ascending;

        /// <summary>
        /// A fresh comparer sorts ascending by VideoIndex.
        /// </summary>
        internal DliItemComparer()
        {
            SetSortDirection(SortOrder.Ascending);
            SetSortType(MediaFormatHelper.SortType.ById);
        }

        internal MediaFormatHelper.SortType GetSortType()
        {
            return sortType;
        }

        internal void SetSortType(MediaFormatHelper.SortType value)
        {
            sortType = value;
        }

        internal SortOrder GetSortDirection()
        {
            return sortDirection;
        }

        internal void SetSortDirection(SortOrder value)
        {
            sortDirection = value;
        }

        public int Compare(DliItem x, DliItem y)
        {
            int res = 0;

            // The as casts give null when UserData holds another type; the guarded cases then
            // throw on member access and fall back to 0.
            DliItemInfo itemInfo1 = x.UserData as DliItemInfo;
            DliItemInfo itemInfo2 = y.UserData as DliItemInfo;

            switch (GetSortType())
            {
                case MediaFormatHelper.SortType.BySize:
                    try
                    {
                        // Sizes come from each item's currently selected format. Example: 100 vs
                        // 200 gives -1 here, then 1 after a Descending flip, so the larger item
                        // comes first.
                        ulong size1 = itemInfo1.GetSelectedFormat().Size;
                        ulong size2 = itemInfo2.GetSelectedFormat().Size;
                        if (size1 < size2)
                        {
                            res = -1;
                        }
                        else if (size1 > size2)
                        {
                            res = 1;
                        }
                        else
                        {
                            res = 0;
                        }
                    }
                    catch (Exception)
                    {
                        res = 0;
                    }
                    break;

                case MediaFormatHelper.SortType.ByUploadDate:
                    try
                    {
                        res = itemInfo1.UploadDate.CompareTo(itemInfo2.UploadDate);
                    }
                    catch (Exception)
                    {
                        res = 0;
                    }
                    break;

                case MediaFormatHelper.SortType.ByDownloadDate:
                    try
                    {
                        res = itemInfo1.DownloadDate.CompareTo(itemInfo2.DownloadDate);
                    }
                    catch (Exception)
                    {
                        res = 0;
                    }
                    break;

                case MediaFormatHelper.SortType.ByDuration:
                    {
                        // Duration comes from the item, not from DliItemInfo, so this case works
                        // without UserData.
                        double duration1 = x.Duration;
                        double duration2 = y.Duration;
                        if (duration1 < duration2)
                        {
                            res = -1;
                        }
                        else if (duration1 > duration2)
                        {
                            res = 1;
                        }
                        else
                        {
                            res = 0;
                        }
                    }
                    break;

                case MediaFormatHelper.SortType.ById:
                    try
                    {
                        res = itemInfo1.VideoIndex.CompareTo(itemInfo2.VideoIndex);
                    }
                    catch (Exception)
                    {
                        res = 0;
                    }
                    break;

                case MediaFormatHelper.SortType.ByTitle:
                    // The string result is folded to -1, 0 or 1 before the direction is applied.
                    if (CompareTitles(x.Title, y.Title) < 0)
                    {
                        res = -1;
                    }
                    else if (CompareTitles(x.Title, y.Title) > 0)
                    {
                        res = 1;
                    }
                    else
                    {
                        res = 0;
                    }
                    break;

                default:
                    res = 0;
                    break;
            }

            if (GetSortDirection() == SortOrder.Ascending)
            {
                return res;
            }

            if (GetSortDirection() == SortOrder.Descending)
            {
                return -res;
            }

            return 0;
        }

        /// <summary>
        /// Casts both arguments to string, so a non-string argument throws InvalidCastException.
        /// string.CompareTo compares by the current culture.
        /// </summary>
        internal static int CompareTitles(object x, object y)
        {
            return ((string)x).CompareTo((string)y);
        }
    }
}
