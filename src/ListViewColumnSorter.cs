using System;
using System.Collections;
using System.Windows.Forms;

namespace DirectXchange
{
    /// <summary>
    /// Compares two rows of the Extract window's list on the sorted column: Modified by date; Size,
    /// Packed and Ratio by value; the others by text, ignoring case.
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        private int _sortColumn = 0;
        private SortOrder _order = SortOrder.None;

        /// <summary>
        /// The index of the column to sort by
        /// </summary>
        public int SortColumn
        {
            set { _sortColumn = value; }
            get { return _sortColumn; }
        }

        /// <summary>
        /// The order to sort in. None leaves the rows as they are.
        /// </summary>
        public SortOrder Order
        {
            set { _order = value; }
            get { return _order; }
        }

        public int Compare(object x, object y)
        {
            if (_order == SortOrder.None)
                return 0;

            String textX = ((ListViewItem)x).SubItems[_sortColumn].Text;
            String textY = ((ListViewItem)y).SubItems[_sortColumn].Text;
            int result;

            switch (_sortColumn)
            {
                case 1:
                    result = DateTime.Parse(textX).CompareTo(DateTime.Parse(textY));
                    break;
                case 2:
                case 3:
                case 4:
                    result = Int64.Parse(textX.TrimEnd('%')).CompareTo(Int64.Parse(textY.TrimEnd('%')));
                    break;
                default:
                    result = String.Compare(textX, textY, true);
                    break;
            }

            return (_order == SortOrder.Descending) ? -result : result;
        }
    }
}
