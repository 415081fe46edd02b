/*
 * Compares two list view rows by the subitem in one selected column, for use as a ListView's item
 * sorter. The column and direction are plain settable state read on every comparison. The value
 * compared is the subitem's Tag when present, else its text, through a case-insensitive comparer
 * built on Program.ciNeutral.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace PelriRex
{
  /// <summary>
  /// This class is an implementation of the 'IComparer' interface.
  /// </summary>
  class ListViewColumnSorter : IComparer
  {
    private int ColumnToSort;
    private readonly CaseInsensitiveComparer ObjectCompare;
    private SortOrder OrderOfSort;

    /// <summary>
    /// Class constructor.  Initializes various elements
    /// </summary>
    public ListViewColumnSorter()
    {
      //Initialize the column to be sorted
      ColumnToSort = 0;
      //Initialize the sort order
      OrderOfSort = SortOrder.Ascending;

      // Initialize the CaseInsensitiveComparer object
      ObjectCompare = new CaseInsensitiveComparer(Program.ciNeutral);
    }

    public SortOrder Order
    {
      get { return OrderOfSort; }
      set { OrderOfSort = value; }
    }

    /// <summary>
    /// Must index an existing subitem in every row, or SubItems throws ArgumentOutOfRangeException
    /// during sorting.
    /// </summary>
    public int SortColumn
    {
      get { return ColumnToSort; }
      set { ColumnToSort = value; }
    }
    /// <summary>
    /// This method is inherited from the IComparer interface.  It compares the two objects passed using a case insensitive comparison.
    /// </summary>
    /// <param name="x">First object to be compared</param>
    /// <param name="y">Second object to be compared</param>
    /// <returns>The result of the comparison. "0" if equal, negative if 'x' is
    /// less than 'y' and positive if 'x' is greater than 'y'</returns>
    public int Compare(object x, object y)
    {
      int compareResult;
      // Casts without checks, so the comparer only works on ListViewItem collections.
      ListViewItem.ListViewSubItem lhs = ((ListViewItem)x).SubItems[ColumnToSort];
      ListViewItem.ListViewSubItem rhs = ((ListViewItem)y).SubItems[ColumnToSort];

      // A Tag lets a column sort by a stored value rather than its display text; non-string values
      // fall back to their own IComparable ordering, so a VersionNumber tag sorts by version.
      Object xTag = lhs.Tag ?? lhs.Text;
      Object yTag = rhs.Tag ?? rhs.Text;
      compareResult = ObjectCompare.Compare(xTag, yTag);

      // Calculate correct return value based on object comparison
      if (OrderOfSort == SortOrder.Ascending)
      {
        // Ascending sort is selected, return normal result of compare operation
        return compareResult;
      }
      else if (OrderOfSort == SortOrder.Descending)
      {
        // Descending sort is selected, return negative result of compare operation
        return (-compareResult);
      }
      else
      {
        // Return '0' to indicate they are equal
        return 0;
      }
    }
  }
}
