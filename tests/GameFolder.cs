using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelriRex.Tests
{
	/// <summary>
	/// A game folder for the whole test run, made under a new temporary folder and set as the
	/// program's WowInstallDirectory, with the recycle bin pointed beside it.
	/// </summary>
	static class GameFolder
	{
		public static readonly string Root = Path.Combine(Path.GetTempPath(), "pelrirex-tests-" + Guid.NewGuid().ToString("N"));
		public static readonly string Wow = Path.Combine(Root, "wow");
		public static readonly string Trash = Path.Combine(Root, "data", "Trash", "files");

		static GameFolder()
		{
			Directory.CreateDirectory(Path.Combine(Wow, "Interface", "Addons"));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
			Use();
		}

		public static string Addons
		{
			get { return Path.Combine(Wow, "Interface", "Addons"); }
		}

		/// <summary>
		/// Points the program at the test game folder.
		/// </summary>
		public static void Use()
		{
			Properties.Settings.Default.WowInstallDirectory = Wow;
			WowEnvironment.WowInstallDirChanged();
		}

		/// <summary>
		/// Writes files (relative path, content) under a new folder and zips that folder.
		/// </summary>
		public static string MakeZip(string name, params string[] pathsAndContents)
		{
			string staging = Path.Combine(Root, "staging-" + Guid.NewGuid().ToString("N"));
			for (int i = 0; i < pathsAndContents.Length; i += 2)
			{
				string file = Path.Combine(staging, pathsAndContents[i]);
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, pathsAndContents[i + 1]);
			}
			string zip = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N") + ".zip");
			new FastZip().CreateZip(zip, staging, true, null);
			return zip;
		}

		/// <summary>
		/// An index item as the files server publishes it.
		/// </summary>
		public static rssAddonItem Item(string name, string version)
		{
			return new rssAddonItem { title = name, guid = "http://localhost/" + name, version = version, link = "http://localhost/" + name, enclosure = new rssAddonItem.rssEnclosure { url = "http://localhost/" + name + ".zip" } };
		}
	}
}
