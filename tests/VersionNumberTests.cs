/*
 * Checks VersionNumber parsing, formatting and ordering, including versions marked with or without
 * externals. It also checks that ListViewColumnSorter orders rows by a VersionNumber held in a
 * subitem's Tag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PelriRex.Tests
{
	public class VersionNumberTests
	{
		[Fact]
		public void ParseAndTheMarkerFormats()
		{
			// Only major and minor are kept, so 12.3.9 reads as 12.3. The "e" format prefixes -
			// for WITHOUT, "E" spells the type out, and NO_VERSION prints n/a.
			VersionNumber v = VersionNumber.Parse("12.3.9", VersionNumber.ExternalsType.WITHOUT);

			Assert.Equal(12, v.Major);
			Assert.Equal(3, v.Minor);
			Assert.Equal("12.3", v.ToString());
			Assert.Equal("-12.3", v.ToString("e", null));
			Assert.Equal("WITHOUT Externals 12.3", v.ToString("E", null));
			Assert.Equal("n/a", VersionNumber.NO_VERSION.ToString("e", null));
		}

		[Fact]
		public void MixedExternalsCompareMajorsThenTheKnownFlag()
		{
			VersionNumber with12 = new VersionNumber(VersionNumber.ExternalsType.WITH, 12, 1);
			VersionNumber unknown12 = new VersionNumber(12, 9);

			// At the same major, a version with a known externals type ranks above an unknown one
			// even though its minor of 1 is below 9. Between majors the major decides, so 11
			// without externals is below 12 unknown. Between unknown versions the minor decides.
			// WITH ranks above WITHOUT at the same major.
			Assert.True(with12 > unknown12);
			Assert.True(unknown12 < with12);
			Assert.True(new VersionNumber(VersionNumber.ExternalsType.WITHOUT, 11, 0) < unknown12);
			Assert.True(new VersionNumber(12, 1) < unknown12);
			Assert.NotEqual(new VersionNumber(VersionNumber.ExternalsType.WITH, 12, 9), unknown12);
			VersionNumber without12 = new VersionNumber(VersionNumber.ExternalsType.WITHOUT, 12, 5);
			Assert.True(with12 > without12);
			Assert.False(without12 > with12);
		}

		[Fact]
		public void EqualityOperatorsTakeANullVersion()
		{
			VersionNumber none = null;

			// == and != take null on either side without throwing, and a null version is not equal
			// to NO_VERSION.
			Assert.True(none == null);
			Assert.False(none != null);
			Assert.True(none != VersionNumber.NO_VERSION);
		}

		[Fact]
		public void ColumnSorterSortsVersionTagsByVersionAndDescends()
		{
			List<ListViewItem> items = new[] { "9", "10", "2.5" }.Select(s =>
			{
				ListViewItem item = new ListViewItem("name " + s);
				// The sorter compares the Tag values, so the rows come out as 2.5, 9, 10, where
				// text order would give 10, 2.5, 9.
				item.SubItems.Add(new ListViewItem.ListViewSubItem(item, s) { Tag = VersionNumber.Parse(s) });
				return item;
			}).ToList();
			ListViewColumnSorter sorter = new ListViewColumnSorter { SortColumn = 1 };

			items.Sort(sorter.Compare);
			Assert.Equal(new[] { "2.5", "9", "10" }, items.Select(i => i.SubItems[1].Text));
			sorter.Order = SortOrder.Descending;
			items.Sort(sorter.Compare);
			Assert.Equal(new[] { "10", "9", "2.5" }, items.Select(i => i.SubItems[1].Text));
		}
	}
}
