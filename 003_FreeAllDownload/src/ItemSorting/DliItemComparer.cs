/*
 * Orders DliItem objects for sorting according to two settable properties, a sort key (SortType)
 * and a direction (SortOrder). Compare first ranks the pair by the chosen key, mostly from the
 * DliItemInfo carried in each item's UserData, and then keeps or negates that result to suit the
 * direction. The static helpers cast titles and durations to string before comparing or parsing
 * them. Items whose key cannot be read are usually ranked as equal rather than stopping the sort.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using AlnoZa.Utils;

namespace ItemSorting
{
    partial class DliItemComparer : System.Collections.Generic.IComparer<DliItem>
    {
        /// <summary>
        /// Defaults to sorting by id in ascending order, so a comparer used without further setup
        /// still gives a defined order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal DliItemComparer()
        {
            SortType = YoutubeRelatedTypes.SortType.ById;
            i5dH7SMbu1JEeawwHBx(this);
            SortOrder = SortOrder.Ascending;
        }

        YoutubeRelatedTypes.SortType sortType;
        SortOrder sortOrder;

        internal YoutubeRelatedTypes.SortType SortType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sortType; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { sortType = value; }
        }

        internal SortOrder SortOrder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sortOrder; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { sortOrder = value; }
        }

        /// <summary>
        /// Any key other than the six handled cases yields 0, so every pair ranks as equal under
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(DliItem x, DliItem y)
        {
            int result = 0;

            // The as cast yields null when UserData is not a DliItemInfo. The later member access
            // then throws inside the try blocks and the pair is treated as equal.
            DliItemInfo xInfo = x.UserData as DliItemInfo;
            DliItemInfo yInfo = y.UserData as DliItemInfo;

            switch (SortType)
            {
                case YoutubeRelatedTypes.SortType.ByTitle:
                    // Titles are compared with string.CompareTo, which is culture-sensitive, and
                    // the result is reduced to -1, 0 or 1. This case has no try, so a cast or null
                    // failure inside CompareStrings propagates to the caller of the sort.
                    if (CompareStrings(x.Title, y.Title) < 0)
                    {
                        result = -1;
                    }
                    else if (CompareStrings(x.Title, y.Title) > 0)
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                    break;

                case YoutubeRelatedTypes.SortType.ById:
                    // The catch makes items with missing info compare equal under this key instead
                    // of aborting the sort.
                    try
                    {
                        var id1 = xInfo.Id;
                        result = id1.CompareTo(yInfo.Id);
                    }
                    catch (Exception)
                    {
                        result = 0;
                    }
                    break;

                case YoutubeRelatedTypes.SortType.ByDuration:
                    try
                    {
                        // Durations are compared by total seconds. For example, "00:03:25" gives
                        // 205, while "3:25" parses as hours and minutes and gives 12300. Text that
                        // cannot be parsed makes the pair compare equal.
                        TimeSpan ts1 = ParseDuration(x.Duration);

                        double s1 = ts1.TotalSeconds;

                        TimeSpan ts2 = ParseDuration(y.Duration);

                        double s2 = ts2.TotalSeconds;

                        if (s1 < s2)
                        {
                            result = -1;
                        }
                        else if (s1 > s2)
                        {
                            result = 1;
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                    catch (Exception)
                    {
                        result = 0;
                    }
                    break;

                case YoutubeRelatedTypes.SortType.BySize:
                    try
                    {
                        // Compares the Size of the format each item reports through
                        // GetSelectedFormat. Any exception while reading either size ranks the
                        // pair as equal.
                        ulong size1 = xInfo.GetSelectedFormat().Size;

                        ulong size2 = yInfo.GetSelectedFormat().Size;

                        if (size1 < size2)
                        {
                            result = -1;
                        }
                        else if (size1 > size2)
                        {
                            result = 1;
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                    catch (Exception)
                    {
                        result = 0;
                    }
                    break;

                // Upload and download dates both use DateTime.CompareTo, and any exception ranks
                // the pair as equal.
                case YoutubeRelatedTypes.SortType.ByUploadDate:
                    try
                    {
                        DateTime dt1 = xInfo.UploadDate;
                        result = dt1.CompareTo(yInfo.UploadDate);
                    }
                    catch (Exception)
                    {
                        result = 0;
                    }
                    break;

                case YoutubeRelatedTypes.SortType.ByDownloadDate:
                    try
                    {
                        DateTime dt1 = xInfo.DownloadDate;
                        result = dt1.CompareTo(yInfo.DownloadDate);
                    }
                    catch (Exception)
                    {
                        result = 0;
                    }
                    break;

                default:
                    result = 0;
                    break;
            }

            if (SortOrder == SortOrder.Ascending)
            {
                return result;
            }

            // Descending negates the key result, so a -1 (x first) becomes 1 (y first).
            if (SortOrder == SortOrder.Descending)
            {
                return -result;
            }

            // Reached for a direction that is neither Ascending nor Descending, such as None, so
            // every pair compares equal under it.
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CompareStrings(object first, object second)
        {
            return ((string)first).CompareTo((string)second);
        }

        /// <summary>
        /// Throws for null or unparsable text, and for a value that is not a string. Compare
        /// catches these for the duration key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TimeSpan ParseDuration(object value)
        {
            return TimeSpan.Parse((string)value);
        }
    }
}
