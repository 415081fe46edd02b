/*
 * Exercises WowEnvironment's install, update, uninstall and backup paths in the shared test game
 * folder. Each add-on is built as a zip with GameFolder.MakeZip, together with a matching index
 * item. One feedback writer, one queue and one lock object are passed to every call. The
 * constructor turns UnpackAddons off, so modules stay inside their package unless a test turns it
 * on. Results are checked on disk: the add-on folder with its ziplist.wau and source.wau, the
 * recycle bin folder, and the backup files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using System.Linq;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace PelriRex.Tests
{
	public class WowEnvironmentTests
	{
		readonly StringWriter feedback = new StringWriter();
		readonly List<string> queue = new List<string>();
		readonly object oLock = new object();

		public WowEnvironmentTests()
		{
			GameFolder.Use();
			Properties.Settings.Default.UnpackAddons = false;
		}

		/// <summary>
		/// pathsAndContents alternates a relative path and that file's content, which MakeZip reads
		/// in pairs.
		/// </summary>
		void Install(string name, string version, params string[] pathsAndContents)
		{
			WowEnvironment.InstallAddon(GameFolder.MakeZip(name, pathsAndContents), name, GameFolder.Item(name, version), feedback, queue, oLock);
		}

		[Fact]
		public void InstallWritesTheFilesTheSourceAndTheZipList()
		{
			Install("TestInstall", "15", "TestInstall/TestInstall.toc", "## Version: 15", "TestInstall/Core.lua", "core");

			string dir = Path.Combine(GameFolder.Addons, "TestInstall");
			Assert.Equal("core", File.ReadAllText(Path.Combine(dir, "Core.lua")));
			// ziplist.wau holds the zip's entry names, one per line, with forward slashes;
			// source.wau holds the index item as XML.
			Assert.Contains("TestInstall/Core.lua", File.ReadAllLines(Path.Combine(dir, "ziplist.wau")));
			Assert.Contains("<title>TestInstall</title>", File.ReadAllText(Path.Combine(dir, "source.wau")));
			// Version 15 from the item is read back from source.wau as a with-externals version,
			// shown as +15.
			Assert.Equal("+15", WowEnvironment.GetAddonRevision("TestInstall").ToString("e", null));
		}

		[Fact]
		public void UpdateRemovesTheFilesThatTheNewVersionLacks()
		{
			// Version 10 has Old.lua and Keep/Keep.lua; the new zip drops Old.lua, changes
			// Keep.lua and adds New.lua.
			Install("TestUpdate", "10", "TestUpdate/TestUpdate.toc", "old", "TestUpdate/Old.lua", "old", "TestUpdate/Keep/Keep.lua", "old");
			string zip = GameFolder.MakeZip("TestUpdate", "TestUpdate/TestUpdate.toc", "new", "TestUpdate/Keep/Keep.lua", "new", "TestUpdate/New.lua", "new");
			List<string> entries;
			using (ZipFile z = new ZipFile(zip))
			{
				entries = z.Cast<ZipEntry>().Select(e => e.Name).ToList();
			}

			// Given the new zip's entry names, RepackAddon is expected to delete installed files
			// not among them before the new zip is installed over the folder.
			WowEnvironment.RepackAddon("TestUpdate", feedback, queue, entries, oLock, true);
			Assert.False(File.Exists(Path.Combine(GameFolder.Addons, "TestUpdate", "Old.lua")));
			WowEnvironment.InstallAddon(zip, "TestUpdate", GameFolder.Item("TestUpdate", "11"), feedback, queue, oLock);

			string dir = Path.Combine(GameFolder.Addons, "TestUpdate");
			Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "Keep", "Keep.lua")));
			Assert.True(File.Exists(Path.Combine(dir, "New.lua")));
			Assert.False(File.Exists(Path.Combine(dir, "Old.lua")));
			// Version 11 is read back from source.wau as with externals, with minor 0.
			Assert.Equal(new VersionNumber(VersionNumber.ExternalsType.WITH, 11, 0), WowEnvironment.GetAddonRevision("TestUpdate"));
		}

		[Fact]
		public void UninstallSendsTheFolderToTheRecycleBin()
		{
			Install("TestUninstall", "12", "TestUninstall/TestUninstall.toc", "toc", "TestUninstall/Gone.lua", "gone");

			WowEnvironment.UninstallAddon("TestUninstall", feedback, queue, oLock);

			Assert.False(Directory.Exists(Path.Combine(GameFolder.Addons, "TestUninstall")));
			// The folder goes to the recycle bin under the XDG_DATA_HOME that GameFolder set,
			// instead of being deleted; the feedback text is shown if the file is missing.
			Assert.True(File.Exists(Path.Combine(GameFolder.Trash, "TestUninstall", "Gone.lua")), feedback.ToString());
			// A second uninstall of the now-missing folder throws after writing FAILED to the
			// feedback.
			Assert.ThrowsAny<Exception>(() => WowEnvironment.UninstallAddon("TestUninstall", feedback, queue, oLock));
			Assert.Contains("FAILED", feedback.ToString());
		}

		[Fact]
		public void AnUninstalledAddonNoLongerProvidesItsLibraries()
		{
			rssAddonItem item = GameFolder.Item("TestProvider", "16");
			item.provides = new[] { "LibTestProvided" };
			WowEnvironment.InstallAddon(GameFolder.MakeZip("TestProvider", "TestProvider/TestProvider.toc", "toc"), "TestProvider", item, feedback, queue, oLock);
			// as on a new start, the installed add-ons are read from the folder
			typeof(WowEnvironment).GetField("_LocalLookup", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			WowEnvironment.LocalProviderAddon = null;
			// PartOfPackage maps a library name to the installed add-on whose saved item lists it
			// under provides.
			Assert.Equal("TestProvider", WowEnvironment.PartOfPackage("LibTestProvided"));

			WowEnvironment.UninstallAddon("TestProvider", feedback, queue, oLock);

			// After the uninstall the library maps to no add-on, so the provider lookup must
			// forget the removed add-on.
			Assert.Null(WowEnvironment.PartOfPackage("LibTestProvided"));
		}

		[Fact]
		public void UnpackAddonsMovesModulesOutAndUninstallBringsThemBack()
		{
			Properties.Settings.Default.UnpackAddons = true;
			// The hand-written index lists only TestModule, at version 20, and both index files
			// get the same content. Under that index Modules/TestModule is expected to move out as
			// its own add-on, while Skin, which the index does not list, stays in the package.
			BriraLinFilesServer.CacheEmpty = true;
			string index = "<rss version=\"2.0\" xmlns:wowaddon=\"" + rssAddonItem.WOWADDON_NAMESPACE + "\"><channel>"
				+ "<item><title>TestModule</title><guid>g</guid><wowaddon:version>20</wowaddon:version></item></channel></rss>";
			FileSystem.EnsureDirExists(FileSystem.TempDirectory);
			File.WriteAllText(Path.Combine(FileSystem.TempDirectory, "latest.xml"), index);
			File.WriteAllText(Path.Combine(FileSystem.TempDirectory, "latest-noext.xml"), index);
			try
			{
				Install("TestPack", "20", "TestPack/TestPack.toc", "toc",
					"TestPack/modules.xml", "<Ui><Include file=\"Modules\\TestModule\\TestModule.xml\"/><Include file=\"Skin\\Skin.xml\"/></Ui>",
					"TestPack/Modules/TestModule/TestModule.toc", "toc", "TestPack/Modules/TestModule/TestModule.xml", "<Ui/>",
					"TestPack/Skin/Skin.xml", "<Ui/>");

				Assert.True(File.Exists(Path.Combine(GameFolder.Addons, "TestModule", "TestModule.toc")));
				Assert.False(Directory.Exists(Path.Combine(GameFolder.Addons, "TestPack", "Modules", "TestModule")));
				Assert.False(Directory.Exists(Path.Combine(GameFolder.Addons, "Skin")));
				// modules.xml must keep no Include element at all, the one for Skin included.
				Assert.DoesNotContain("Include", File.ReadAllText(Path.Combine(GameFolder.Addons, "TestPack", "modules.xml")));
				// Only the moved module's name is queued.
				Assert.Equal(new[] { "TestModule" }, queue);

				WowEnvironment.UninstallAddon("TestPack", feedback, queue, oLock);
				// Uninstalling the package also removes the moved module, and the package's copy
				// in the recycle bin has it back under Modules/TestModule.
				Assert.False(Directory.Exists(Path.Combine(GameFolder.Addons, "TestModule")));
				Assert.True(File.Exists(Path.Combine(GameFolder.Trash, "TestPack", "Modules", "TestModule", "TestModule.toc")));
			}
			finally
			{
				BriraLinFilesServer.CacheEmpty = true;
			}
		}

		[Fact]
		public void BackupAddonConfigurationHoldsEachSourceAndKeepsTen()
		{
			Install("TestBackup", "13", "TestBackup/TestBackup.toc", "toc");

			// The backup is a gzipped XML that holds each installed add-on's source item. The
			// first call here is expected to return backup000.xml.gz under WauBackups in the game
			// folder.
			string backup = WowEnvironment.BackupAddonConfiguration();
			using (GZipInputStream gz = new GZipInputStream(File.OpenRead(backup)))
			{
				string xml = new StreamReader(gz).ReadToEnd();
				Assert.Contains("<title>TestBackup</title>", xml);
			}
			// Twelve more calls make thirteen backups, of which ten files are expected to remain.
			for (int i = 0; i < 12; i++)
			{
				WowEnvironment.BackupAddonConfiguration();
			}
			Assert.Equal(Path.Combine(GameFolder.Wow, "WauBackups", "backup000.xml.gz"), backup);
			Assert.Equal(10, Directory.GetFiles(Path.GetDirectoryName(backup), "backup*.xml.gz").Length);
		}

		[Fact]
		public void CleanSavedVariablesRemovesOnlyThoseOfRemovedAddonsAndBackupZipsTheAccount()
		{
			Install("TestKept", "14", "TestKept/TestKept.toc", "toc");
			string account = Path.Combine(GameFolder.Wow, "WTF", "Account", "ACC");
			// Files named after the installed TestKept stay, .bak copies and files that are not
			// Lua included. Those of TestGone, which is not installed, go, both under
			// SavedVariables and for the character.
			string[] kept = { "SavedVariables/TestKept.lua", "SavedVariables/TestKept.lua.bak", "SavedVariables/notes.txt", "Realm/Char/TestKept.lua" };
			string[] removed = { "SavedVariables/TestGone.lua", "SavedVariables/TestGone.lua.bak", "Realm/Char/TestGone.lua" };
			foreach (string file in kept.Concat(removed))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(account, file)));
				File.WriteAllText(Path.Combine(account, file), "x");
			}

			// The backup is taken before cleaning, so the zip still holds TestGone's character
			// file; its entry paths start at the account folder name.
			FileInfo zip = WowEnvironment.BackupSavedVariables(feedback);
			WowEnvironment.CleanSavedVariables(feedback);

			Assert.All(kept, f => Assert.True(File.Exists(Path.Combine(account, f)), f));
			Assert.All(removed, f => Assert.False(File.Exists(Path.Combine(account, f)), f));
			using (ZipFile z = new ZipFile(zip.FullName))
			{
				Assert.NotNull(z.GetEntry("ACC/Realm/Char/TestGone.lua"));
			}
		}
	}
}
