/*
 * Checks that the change log page built from an add-on's Changelog file keeps only the entries
 * newer than the old revision, and that it leaves out an add-on with no log file. The test writes
 * a three-entry log into the test game folder, registers two add-ons with ChangeLog, and searches
 * the HTML it produces.
 */
using System.IO;
using Xunit;

namespace PelriRex.Tests
{
	public class ChangeLogTests
	{
		[Fact]
		public void CreateChangeLogListsTheEntriesNewerThanTheOldRevision()
		{
			GameFolder.Use();
			string dir = Path.Combine(GameFolder.Addons, "TestLog");
			Directory.CreateDirectory(dir);
			string bar = "------------------------------------------------------------------------";
			File.WriteAllText(Path.Combine(dir, "Changelog-TestLog-r12.txt"), string.Join("\r\n",
				bar, "r12 | dev | 2026-01-03 | 1 line", "Changed paths:", "   M /trunk/Core.lua", "", "Fix the frame.",
				bar, "r11 | dev | 2026-01-02 | 1 line", "", "Add options.",
				bar, "r10 | dev | 2026-01-01 | 1 line", "", "Old entry.", bar));
			// ChangeLog holds its registered add-ons in static state, so it is cleared first to
			// drop add-ons registered by other tests.
			ChangeLog.ClearAddons();
			// With the range 10 to 12, the r12 and r11 entries are expected on the page and r10 is
			// not.
			ChangeLog.AddAddon("TestLog", new VersionNumber(10), new VersionNumber(12));
			ChangeLog.AddAddon("TestSame", new VersionNumber(5, 1), new VersionNumber(5, 2));

			string page = ChangeLog.CreateChangeLog().ToString();

			Assert.Contains("<h3>TestLog - Changes from 10 to 12</h3>", page);
			Assert.Contains("<li>r12 | dev | 2026-01-03 | 1 line</li><li>Fix the frame.</li>", page);
			Assert.Contains("<li>Add options.</li>", page);
			Assert.DoesNotContain("Old entry.", page);
			// The r12 entry's Changed paths block is expected to be dropped, while its header and
			// message stay.
			Assert.DoesNotContain("Changed paths", page);
			Assert.DoesNotContain("TestSame", page);
		}
	}
}
