/*
 * Orders download items for a sorted list by one chosen key, picked with SetSortType and
 * defaulting to ascending by id. Compare first works out an ascending result for that key, then
 * keeps it or negates it according to the stored SortOrder. For size, upload date, download date
 * and id, the keys are read from each item's UserData as DliItemInfo, and any exception while
 * reading or comparing them, such as UserData not being a DliItemInfo, turns that comparison into
 * a tie of 0.
 */
namespace ItemComparers
{
    internal class DliItemComparer :
        System.Collections.Generic.IComparer<AlnoZa.Utils.DliItem>
    {
        private AlnoZa.Utils.MediaFormatHelper.SortType sortType;
        private System.Windows.Forms.SortOrder sortOrder;

        /// <summary>
        /// Sets both fields through the setters so a fresh comparer sorts ascending by id.
        /// </summary>
        internal DliItemComparer()
        {
            SetSortOrder(System.Windows.Forms.SortOrder.Ascending);
            SetSortType(AlnoZa.Utils.MediaFormatHelper.SortType.ById);
        }

        internal AlnoZa.Utils.MediaFormatHelper.SortType SortType()
        {
            return sortType;
        }

        internal void SetSortType(AlnoZa.Utils.MediaFormatHelper.SortType value)
        {
            sortType = value;
        }

        internal System.Windows.Forms.SortOrder SortOrder()
        {
            return sortOrder;
        }

        internal void SetSortOrder(System.Windows.Forms.SortOrder value)
        {
            sortOrder = value;
        }

        public int Compare(AlnoZa.Utils.DliItem x, AlnoZa.Utils.DliItem y)
        {
            int result = 0;
            // The as cast gives null when UserData holds another type; member access on that null
            // then throws inside the try blocks below, which yield 0.
            AlnoZa.Utils.DliItemInfo xInfo = x.UserData as AlnoZa.Utils.DliItemInfo;
            AlnoZa.Utils.DliItemInfo yInfo = y.UserData as AlnoZa.Utils.DliItemInfo;
            switch (SortType()) {
            case AlnoZa.Utils.MediaFormatHelper.SortType.BySize:
                try {
                    // The size comes from each item's selected format, so changing the selection
                    // changes the order.
                    ulong xSize = xInfo.GetSelectedFormat().Size;
                    ulong ySize = yInfo.GetSelectedFormat().Size;
                    if (xSize < ySize) {
                        result = -1;
                    } else if (xSize > ySize) {
                        result = 1;
                    } else {
                        result = 0;
                    }
                } catch (System.Exception) {
                    result = 0;
                }
                break;
            case AlnoZa.Utils.MediaFormatHelper.SortType.ByUploadDate:
                try {
                    result = xInfo.UploadDate.CompareTo(yInfo.UploadDate);
                } catch (System.Exception) {
                    result = 0;
                }
                break;
            case AlnoZa.Utils.MediaFormatHelper.SortType.ByDownloadDate:
                try {
                    result = xInfo.DownloadDate.CompareTo(yInfo.DownloadDate);
                } catch (System.Exception) {
                    result = 0;
                }
                break;
            case AlnoZa.Utils.MediaFormatHelper.SortType.ByDuration:
                // Duration is read from the item itself, not from UserData, so no try block guards
                // this case.
                double xDuration = x.Duration;
                double yDuration = y.Duration;
                if (xDuration < yDuration) {
                    result = -1;
                } else if (xDuration > yDuration) {
                    result = 1;
                } else {
                    result = 0;
                }
                break;
            case AlnoZa.Utils.MediaFormatHelper.SortType.ById:
                try {
                    result = xInfo.VideoIndex.CompareTo(yInfo.VideoIndex);
                } catch (System.Exception) {
                    result = 0;
                }
                break;
            case AlnoZa.Utils.MediaFormatHelper.SortType.ByTitle:
                // The title comparison is not wrapped in a try block, so a title that is not a
                // string throws out of Compare.
                int titleOrder = CompareTitles(x.Title, y.Title);
                if (titleOrder < 0) {
                    result = -1;
                } else if (titleOrder > 0) {
                    result = 1;
                } else {
                    result = 0;
                }
                break;
            // A sort type with no case makes every pair equal, so a stable sort keeps the input
            // order.
            default:
                result = 0;
                break;
            }

            if (SortOrder() == System.Windows.Forms.SortOrder.Ascending) {
                return result;
            }
            if (SortOrder() == System.Windows.Forms.SortOrder.Descending) {
                return -result;
            }
            // Any order other than Ascending or Descending, such as None, makes every pair compare
            // equal.
            return 0;
        }

        internal static int CompareTitles(object x, object y)
        {
            // Both titles are cast to string and compared with the culture-sensitive
            // string.CompareTo; a null y gives 1, while a null x throws.
            return ((string)x).CompareTo((string)y);
        }
    }
}
