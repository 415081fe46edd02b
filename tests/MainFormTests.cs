/*
 * Drives the main window against the test server and game folder. One test reads the window's
 * add-on list and sorts it; the other runs a full unattended update through Program's static
 * flags. InstallOld first puts an add-on with an Old.lua file in place at a given version, so it
 * can be seen in the list or replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PelriRex.Tests
{
	public class MainFormTests
	{
		public MainFormTests()
		{
			GameFolder.Use();
			FilesServerTests.UseServer();
		}

		static ListView FindList(Control parent)
		{
			// Depth-first search that returns the first ListView among the control and its
			// descendants, or null if there is none.
			return parent as ListView ?? parent.Controls.Cast<Control>().Select(FindList).FirstOrDefault(l => l != null);
		}

		static string[] Column(ListView list, int column)
		{
			// Rows are counted by VirtualListSize and fetched by index, so the list is read as a
			// virtual list.
			return Enumerable.Range(0, list.VirtualListSize).Select(i => list.Items[i].SubItems[column].Text).ToArray();
		}

		void InstallOld(string name, string version)
		{
			// The toc's Version line and the index item both carry the given version; Old.lua is
			// the file that an update must remove.
			string zip = GameFolder.MakeZip(name, name + "/" + name + ".toc", "## Version: " + version, name + "/Old.lua", "old");
			WowEnvironment.InstallAddon(zip, name, GameFolder.Item(name, version), new StringWriter(), new List<string>(), new object());
		}

		[Fact]
		public void TheWindowListsTheServersAddonsAndSortsByInstalledVersion()
		{
			InstallOld("TestNine", "9");
			InstallOld("TestTen", "10");
			using (MainForm form = new MainForm())
			{
				form.Show();
				// DoEvents processes the window's pending messages before the list is read.
				Application.DoEvents();
				ListView list = FindList(form);

				string[] names = Column(list, 0);
				Assert.Contains("TooltipKit", names);
				// Column 2 shows +31 for TooltipKit, and column 1 shows TestTen's installed +10.
				Assert.Equal("+31", list.Items[Array.IndexOf(names, "TooltipKit")].SubItems[2].Text);
				Assert.Equal("+10", list.Items[Array.IndexOf(names, "TestTen")].SubItems[1].Text);

				// OnColumnClick is protected, so it is invoked by reflection to sort column 1 as a
				// header click would.
				typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new ColumnClickEventArgs(1) });
				// Rows showing n/a are left out; the rest must be in numeric order once the sign
				// is stripped, so +9 precedes +10, which text order would not give.
				string[] installed = Column(list, 1).Where(v => v != "n/a").ToArray();
				Assert.Equal(installed.OrderBy(v => int.Parse(v.Substring(1))), installed);
				Assert.True(Array.IndexOf(Column(list, 0), "TestNine") < Array.IndexOf(Column(list, 0), "TestTen"));
				form.Close();
			}
		}

		[Fact]
		public void UnattendedUpdateBringsTheAddonAndItsMissingDependencyAndExits()
		{
			// Leaving RaidFrames alone at version 20, with BagSorter and TooltipKit absent, gives
			// the update dependencies to fetch.
			foreach (string name in new[] { "RaidFrames", "BagSorter", "TooltipKit" })
			{
				if (Directory.Exists(Path.Combine(GameFolder.Addons, name)))
					WowEnvironment.UninstallAddon(name, new StringWriter(), new List<string>(), new object());
			}
			InstallOld("RaidFrames", "20");
			string changelog = Path.Combine(FileSystem.TempDirectory, "changelog.html");
			File.Delete(changelog);
			// With all four static flags set, the form is expected to update without prompts,
			// fetch dependencies and close, so Application.Run returns. The flags are reset in
			// finally so later forms run normally.
			Program.bUpdate = Program.bAutoExit = Program.bNoPrompts = Program.bDeps = true;
			try
			{
				Application.Run(new MainForm());
			}
			finally
			{
				Program.bUpdate = Program.bAutoExit = Program.bNoPrompts = Program.bDeps = false;
			}

			// RaidFrames went from 20 to 21 and lost Old.lua, its dependencies were installed, and
			// the change log covers 20 to 21.
			Assert.Equal("+21", WowEnvironment.GetAddonRevision("RaidFrames").ToString("e", null));
			Assert.False(File.Exists(Path.Combine(GameFolder.Addons, "RaidFrames", "Old.lua")));
			Assert.Equal("+12", WowEnvironment.GetAddonRevision("BagSorter").ToString("e", null));
			Assert.True(WowEnvironment.IsInstalled("TooltipKit"));
			Assert.Contains("RaidFrames - Changes from 20 to 21", File.ReadAllText(changelog));
		}
	}
}
