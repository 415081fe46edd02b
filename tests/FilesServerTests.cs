/*
 * Exercises the files-server client against the server named by PELRIREX_TEST_SERVER: index
 * caching, the two externals indexes, dependency resolution, download accounting and installing a
 * package that holds a module. Each test starts from the test game folder and a freshly updated
 * index in with-externals mode. Dispose sets that mode back and turns UnpackAddons off, so the
 * next test starts with externals on and unpacking off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace PelriRex.Tests
{
	/// <summary>
	/// Against the files-server stand-in that test.sh starts at PELRIREX_TEST_SERVER.
	/// </summary>
	public class FilesServerTests : IDisposable
	{
		/// <summary>
		/// MainFormTests uses this too; it fills FilesLookup before any test reads it.
		/// </summary>
		internal static void UseServer()
		{
			Properties.Settings.Default.AceFilesPath = Environment.GetEnvironmentVariable("PELRIREX_TEST_SERVER");
			BriraLinFilesServer.WithExternals = true;
			BriraLinFilesServer.UpdateIndexFile(true);
		}

		public FilesServerTests()
		{
			GameFolder.Use();
			UseServer();
		}

		public void Dispose()
		{
			BriraLinFilesServer.WithExternals = true;
			Properties.Settings.Default.UnpackAddons = false;
		}

		[Fact]
		public void TheIndexFollowsTheExternalsMode()
		{
			Assert.Equal(new[] { "BagSorter", "ChatSuite", "ChatSuite_Timestamps", "RaidFrames", "TooltipKit" }, BriraLinFilesServer.FilesLookup.Keys);
			// In the "e" format a leading + marks a with-externals version and - a
			// without-externals one, so +21 is RaidFrames at 21 with externals.
			Assert.Equal("+21", BriraLinFilesServer.GetAddonRevision(BriraLinFilesServer.FilesLookup["RaidFrames"]).ToString("e", null));
			Assert.Same(BriraLinFilesServer.WithExtFilesIndex, BriraLinFilesServer.FilesIndex);

			// Setting the flag alone is expected to switch FilesIndex and FilesLookup to the
			// no-externals index, where TooltipKit is at 31.
			BriraLinFilesServer.WithExternals = false;

			Assert.Equal("-31", BriraLinFilesServer.GetAddonRevision(BriraLinFilesServer.FilesLookup["TooltipKit"]).ToString("e", null));
			Assert.Same(BriraLinFilesServer.WithoutExtFilesIndex, BriraLinFilesServer.FilesIndex);
			Assert.EndsWith("/noext/TooltipKit-r31.zip", BriraLinFilesServer.GetZipFileUrl("TooltipKit"));
		}

		[Fact]
		public void AnOldCacheIsDownloadedAgainAndAFreshOneIsNot()
		{
			string cache = Path.Combine(FileSystem.TempDirectory, "latest.xml");
			// The first write time is two minutes inside the cache limit, so UpdateIndexFile must
			// leave the file and its time as they are. The second is one minute past the limit, so
			// the index is fetched again and CacheAge drops under a minute.
			DateTime fresh = DateTime.UtcNow.AddMinutes(-BriraLinFilesServer.CACHE_MIN_MINUTES + 2);
			File.SetLastWriteTimeUtc(cache, fresh);
			BriraLinFilesServer.UpdateIndexFile();
			Assert.Equal(fresh, File.GetLastWriteTimeUtc(cache));

			File.SetLastWriteTimeUtc(cache, DateTime.UtcNow.AddMinutes(-BriraLinFilesServer.CACHE_MIN_MINUTES - 1));
			BriraLinFilesServer.UpdateIndexFile();
			Assert.True(BriraLinFilesServer.CacheAge < TimeSpan.FromMinutes(1));
			Assert.NotNull(BriraLinFilesServer.FilesLookup);
		}

		[Fact]
		public void DependenciesResolveProvidedLibrariesAndDropUnknownOnes()
		{
			// A library name resolves to the add-on that provides it, as ProviderAddon shows for
			// LibStub, and the result is compared in order.
			List<string> deps = BriraLinFilesServer.GetAddonDependancies(BriraLinFilesServer.FilesLookup["RaidFrames"]);

			Assert.Equal(new[] { "BagSorter", "TooltipKit" }, deps);
			Assert.Equal("BagSorter", BriraLinFilesServer.ProviderAddon["LibStub"].title);
		}

		[Fact]
		public void DownloadAndInstallFromTheServerQueuesThePublishedModule()
		{
			string zip = Path.Combine(GameFolder.Root, "ChatSuite-r41.zip");
			// BandwidthUsed is a static counter; the download is expected to raise it by exactly
			// the zip's size on disk.
			long before = MainForm.BandwidthUsed;

			BriraLinFilesServer.DownloadAddon("ChatSuite", zip);

			Assert.Equal(before + new FileInfo(zip).Length, MainForm.BandwidthUsed);
			Properties.Settings.Default.UnpackAddons = true;
			List<string> queue = new List<string>();
			// With UnpackAddons on, the install moves ChatSuite's module out to a top-level
			// ChatSuite_Timestamps folder and queues that name.
			WowEnvironment.InstallAddon(zip, "ChatSuite", BriraLinFilesServer.FilesLookup["ChatSuite"], new StringWriter(), queue, new object());
			Assert.Equal(new[] { "ChatSuite_Timestamps" }, queue);
			Assert.True(File.Exists(Path.Combine(GameFolder.Addons, "ChatSuite_Timestamps", "Timestamps.lua")));
			// Uninstalling afterwards keeps ChatSuite out of the shared game folder for later
			// tests.
			WowEnvironment.UninstallAddon("ChatSuite", new StringWriter(), queue, new object());
		}

		[Fact]
		public void GetInstallFolderFindsTheRegisteredGameFolder()
		{
			// The result is compared with the PELRIREX_TEST_WOW variable, not with the folder that
			// GameFolder sets in the settings.
			Assert.Equal(Environment.GetEnvironmentVariable("PELRIREX_TEST_WOW"), WowEnvironment.GetInstallFolder());
		}
	}
}
