/*
 * Records recently visited pages as an ordered list of page id and URL pairs, capped at MaxItems.
 * Adding a page that is already in the list cuts off everything after it instead of adding a
 * duplicate, so the list behaves like a breadcrumb trail. All lookups match the first item with
 * the same page id, using ordinal string equality.
 */
using System.Collections.Generic;

namespace cz.belletix.isor.Utils
{
    /// <summary>
    /// Polozka historie: id stranky a jeji URL.
    /// </summary>
    public class H_Item
    {
        public string pageId;
        public string pageParam;

        public H_Item(string pageId, string pageParam)
        {
            this.pageId = pageId;
            this.pageParam = pageParam;
        }
    }

    /// <summary>
    /// Historie navstivenych stranek v session (nejvyse 5 polozek).
    /// </summary>
    public class History
    {
        public const string KEY_HISTORY = "History";
        public const string KEY_PAGEID = "History_PageId";
        public const string KEY_PAGENAME = "History_PageName";
        public const string KEY_FULLURL = "History_FullUrl";
        public const int MaxItems = 5;

        private readonly List<H_Item> items = new List<H_Item>();

        /// <summary>
        /// Prida stranku na konec, nebo zkrati historii zpet k jiz zapsane strance.
        /// </summary>
        public void InsertHItem(string pageId, string param)
        {
            int index = IndexOf(pageId);
            if (index >= 0)
            {
                // Example: with items A, B, C, D, inserting B finds index 1 and removes the two
                // items after it, leaving A, B. B keeps its stored parameter, and the new param is
                // ignored.
                items.RemoveRange(index + 1, items.Count - index - 1);
                return;
            }
            items.Add(new H_Item(pageId, param));
            // When a new page would make a sixth item, the oldest item is removed.
            if (items.Count > MaxItems)
                items.RemoveAt(0);
        }

        public void InsertParamHItem(string pageId, string url)
        {
            int index = IndexOf(pageId);
            // An unknown page id is ignored.
            if (index >= 0)
                items[index].pageParam = url;
        }

        /// <summary>
        /// Odstrani stranku a vse za ni.
        /// </summary>
        public void RemoveHItemsAt(string pageId)
        {
            int index = IndexOf(pageId);
            if (index >= 0)
                items.RemoveRange(index, items.Count - index);
        }

        public void RemoveAllHItems()
        {
            items.Clear();
        }

        public H_Item GetHItem(int i)
        {
            // Only an index past the end returns null; a negative index throws.
            return i < items.Count ? items[i] : null;
        }

        private int IndexOf(string pageId)
        {
            return items.FindIndex(i => i.pageId == pageId);
        }
    }
}
