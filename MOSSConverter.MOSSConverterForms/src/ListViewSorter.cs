/*
 * Orders ListView rows by the text of one subitem column, optionally as integers, and switches
 * between descending and ascending when the same column is chosen again. Each call to
 * ListViewSorterSet records the column and the direction, and Compare then uses both for every
 * pair of rows.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace MOSSConverter.MOSSConverterForms
{
    class ListViewSorter : System.Collections.IComparer
    {
        private enum emSortOrder
        {
            Descending = 0,
            Ascending = 1
        }

        private int col;
        private int lastCol = -1;
        private emSortOrder _SortOrder;
        private bool _SortIntFlg;

        public ListViewSorter(int column)
        {
            this.ListViewSorterSet(column);
        }

        public ListViewSorter(int column , bool SortIntFlg)
        {
            ListViewSorterSet( column , SortIntFlg );
        }

        public void ListViewSorterSet(int column)
        {
            ListViewSorterSet(column, false);
        }

        public void ListViewSorterSet(int column, bool SortIntFlg)
        {
            this.col = column;
            this._SortIntFlg = SortIntFlg;

            // Choosing the column already stored in lastCol toggles the direction. A new column,
            // including the first call when lastCol is still -1, starts Descending. For example,
            // setting column 2 twice sorts descending and then ascending.
            if (col == lastCol)
            {
                if (_SortOrder == emSortOrder.Ascending)
                {
                    _SortOrder = emSortOrder.Descending;
                }
                else
                {
                    _SortOrder = emSortOrder.Ascending;
                }
            }
            else
            {
                lastCol = col;
                _SortOrder = emSortOrder.Descending;
            }
        }

        int IComparer.Compare(Object x, Object y)
        {
            ListViewItem item1 = (ListViewItem)x;
            ListViewItem item2 = (ListViewItem)y;

            IComparable item1Value;
            IComparable item2Value;

            // If either cell fails int.Parse, both values fall back to text and the flag is
            // cleared, so later comparisons use text until ListViewSorterSet is called again.
            if (_SortIntFlg)
            {
                try
                {
                    item1Value = int.Parse(item1.SubItems[col].Text);
                    item2Value = int.Parse(item2.SubItems[col].Text);
                }
                catch (System.Exception)
                {
                    item1Value = item1.SubItems[col].Text;
                    item2Value = item2.SubItems[col].Text;
                    _SortIntFlg = false;
                }
            }
            else
            {
                item1Value = item1.SubItems[col].Text;
                item2Value = item2.SubItems[col].Text;
            }

            // Descending swaps the arguments, which reverses the order that Comparer.Default
            // gives.
            if (_SortOrder == emSortOrder.Descending)
            {
                return Comparer.Default.Compare(item2Value, item1Value);
            }
            else
            {
                return Comparer.Default.Compare(item1Value, item2Value);
            }
        }
    }
}
