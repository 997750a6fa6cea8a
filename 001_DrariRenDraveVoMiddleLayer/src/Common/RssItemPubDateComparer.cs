using System.Collections;
using System.Collections.Generic;


namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// A comparer used for sorting RssItems by their pubdate values
    /// </summary>
    public class RssItemPubDateComparer : IComparer<RssItem>
    {
        /// <summary>
        /// Kept in a field shared across calls, so one comparer instance should not be used by two
        /// sorts at once.
        /// </summary>
        private int result;

        #region IComparer<RssItem> Members

        /// <summary>
        /// Returns a signed integer value corresponding to the relative values of x and y RssItem objects
        /// based on their pubdate values
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(RssItem x, RssItem y)
        {
            // Equal dates return 0, so items with the same pubdate keep no guaranteed order under
            // List.Sort.
            if (x.Pubdate == y.Pubdate)
            {
                result = 0;
            }
            else if (x.Pubdate < y.Pubdate)
            {
                // The signs are reversed against the usual ascending order, which puts the newest
                // item first in a sort.
                result = 1;
            }
            else
            {
                result = -1;
            }

            return result;
        }

        #endregion
    }
}
