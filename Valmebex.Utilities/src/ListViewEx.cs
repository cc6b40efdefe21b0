using System;
using System.Collections;
using System.Windows.Forms;

namespace Valmebex.Utilities
{
    /// <summary>
    /// ListView helpers. The item comparer sorts rows on one column's text, or as dates; the
    /// report forms use it through their own DalleRex.Reporting.ListViewItemComparer.
    /// </summary>
    public static class ListViewEx
    {
    public class ListViewItemComparer : IComparer
    {
        public readonly int Column;
        public readonly bool Ascending = true;
        public readonly bool DateSort;

        public ListViewItemComparer()
            : this(0, true, false)
        {
            
        }
        
        public ListViewItemComparer(int iColumn, bool bAscending, bool bDateSort)
        {
            Column = iColumn;
            Ascending = bAscending;
            DateSort = bDateSort;
        }
        
        public int Compare(object x, object y)
        {
            var sComp = 0;
            if (DateSort == false)
            {
                // Culture-sensitive comparison of the cell text; Column must be a valid subitem
                // index for both rows.
                sComp = string.Compare(
                    ((ListViewItem)x).SubItems[Column].Text, 
                    ((ListViewItem)y).SubItems[Column].Text);
            }
            else
            {
                // DateTime.Parse uses the current culture and throws FormatException on text that
                // is not a date, aborting the sort.
                var dt1 = DateTime.Parse(((ListViewItem)x).SubItems[Column].Text);
                var dt2 = DateTime.Parse(((ListViewItem)y).SubItems[Column].Text);
                sComp = DateTime.Compare(dt1, dt2);
            }

            if (Ascending == false)
            {
                // Negating reverses the order, so Ascending == false yields descending text or
                // date order.
                sComp = -sComp;
            }

            return sComp;
        }
    }
    }
}
