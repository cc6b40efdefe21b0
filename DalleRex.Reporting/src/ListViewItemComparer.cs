namespace DalleRex.Reporting
{
    /// <summary>The shared list view comparer (Valmebex.Utilities), under the name the report forms use.</summary>
    class ListViewItemComparer : Valmebex.Utilities.ListViewEx.ListViewItemComparer
    {
        public ListViewItemComparer()
        {
        }

        public ListViewItemComparer(int iColumn, bool bAscending, bool bDateSort) : base(iColumn, bAscending, bDateSort)
        {
        }
    }
}
