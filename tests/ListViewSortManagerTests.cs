/*
 * Checks ListViewSortManager's column sort modes on a three-row list. Its five columns hold
 * numbers, dates, IPv4 and IPv6 addresses and mixed-case text, and the constructor sets each
 * column to the matching mode. Sort(column) reorders the list's Items in place, so each test reads
 * a column back in row order. Further tests cover a custom comparison through ItemCompare, the
 * cause reported for an unparsable value, and breaking ties on another column.
 */
using System.Linq;
using System.Windows.Forms;
using LanlaVel.U4N.Forms;
using Xunit;

namespace PelriRex.Tests
{
	public class ListViewSortManagerTests
	{
		readonly ListView list = new ListView { View = View.Details };
		readonly ListViewSortManager sorter;

		public ListViewSortManagerTests()
		{
			foreach (string title in new[] { "Number", "Date", "IP", "IPv6", "Text" })
			{
				list.Columns.Add(title);
			}
			list.Items.Add(new ListViewItem(new[] { "10", "2026-03-01", "10.0.0.25", "fe80::a", "beta" }));
			list.Items.Add(new ListViewItem(new[] { "9.5", "2025-12-31", "9.200.0.1", "fe80::10", "Alpha" }));
			list.Items.Add(new ListViewItem(new[] { "100", "2026-01-15", "192.168.1.9", "2001:db8::1", "gamma" }));
			sorter = new ListViewSortManager(list);
			ColumnSortMode[] modes = { ColumnSortMode.Number, ColumnSortMode.DateTime, ColumnSortMode.IPAddress, ColumnSortMode.IPv6Address, ColumnSortMode.TextCaseInsensitive };
			for (int i = 0; i < modes.Length; i++)
			{
				sorter.SetColumnSortMode(list.Columns[i], modes[i]);
			}
		}

		string[] Column(int column)
		{
			return list.Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToArray();
		}

		[Fact]
		public void EachModeOrdersRowsByItsValuesAndASecondClickReverses()
		{
			sorter.Sort(0);
			Assert.Equal(new[] { "9.5", "10", "100" }, Column(0));
			// Sorting the same column again reverses it to descending.
			sorter.Sort(0);
			Assert.Equal(new[] { "100", "10", "9.5" }, Column(0));
			Assert.Equal(SortOrder.Descending, sorter.SortOrder);

			// Sorting a new column starts over in ascending order.
			sorter.Sort(1);
			Assert.Equal(new[] { "2025-12-31", "2026-01-15", "2026-03-01" }, Column(1));
			sorter.Sort(2);
			Assert.Equal(new[] { "9.200.0.1", "10.0.0.25", "192.168.1.9" }, Column(2));
			sorter.Sort(3);
			// 2001:db8::1 comes first because 0x2001 is below 0xfe80. fe80::a precedes fe80::10
			// because the last groups compare as hex 10 against 16, while as text ::10 would come
			// first.
			Assert.Equal(new[] { "2001:db8::1", "fe80::a", "fe80::10" }, Column(3));
			sorter.Sort(4);
			Assert.Equal(new[] { "Alpha", "beta", "gamma" }, Column(4));
		}

		[Fact]
		public void CustomWayAsksItemCompare()
		{
			sorter.SetColumnSortMode(list.Columns[4], ColumnSortMode.CustomWay);
			sorter.ItemCompare += delegate(object sender, ItemCompareEventArgs e)
			{
				// In CustomWay every comparison goes to this handler, with SortOrderChanged as the
				// cause.
				Assert.Equal(ItemCompareCause.SortOrderChanged, e.ItemCompareCause);
				// Orders rows by text length: beta, with 4 letters, comes first, and Alpha and
				// gamma both have 5.
				e.ComparisonResult = e.ListViewItemA.SubItems[4].Text.Length.CompareTo(e.ListViewItemB.SubItems[4].Text.Length);
			};

			sorter.Sort(4);

			Assert.Equal(new[] { "beta", "Alpha", "gamma" }, Column(4));
		}

		[Fact]
		public void AValueThatDoesNotParseRaisesComparingError()
		{
			// n/a does not parse as a number, so the handler is expected to see ComparingError at
			// least once; it leaves ComparisonResult unset.
			list.Items[1].SubItems[0].Text = "n/a";
			ItemCompareCause? cause = null;
			sorter.ItemCompare += delegate(object sender, ItemCompareEventArgs e) { cause = e.ItemCompareCause; };

			sorter.Sort(0);

			Assert.Equal(ItemCompareCause.ComparingError, cause);
		}

		[Fact]
		public void FullRowSortingBreaksATieOnAnotherColumn()
		{
			foreach (ListViewItem item in list.Items)
			{
				// With every number equal, column 0 gives no order, and the rows are expected to
				// end up in ascending date order from column 1.
				item.SubItems[0].Text = "1";
			}

			sorter.Sort(0);

			Assert.Equal(new[] { "2025-12-31", "2026-01-15", "2026-03-01" }, Column(1));
		}
	}
}
