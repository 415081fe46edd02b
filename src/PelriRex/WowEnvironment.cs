/*
 * Manages the game's local addon folder: finding the install directory, reading and writing each
 * addon's source.wau description, caching those descriptions, and installing, repacking and
 * uninstalling addons from zip files. A lazily built cache, guarded by oLookLock, maps addon
 * folder names to their deserialized source items, with null for folders that have none. A second
 * cache indexes those items by the packages they provide, and _RepackAddon resets both. Install
 * unzips into the Addons folder, saves the source, records the zip's entry names in ziplist.wau
 * and may unpack content, queuing matching names into a caller's list under the caller's lock.
 * Repack uses that inventory to delete files missing from a new version, and uninstall repacks
 * without it and then deletes the folder. Separate helpers rotate gzip backups of the merged
 * source files, and zip or prune the SavedVariables under WTF\Account.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;
using PelriRex.Properties;
using ICSharpCode.SharpZipLib.Zip;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace PelriRex
{
	static class WowEnvironment
	{
        internal enum PackOperation { UNPACK = 1, PACK=2 };
        #region addon info

		/// <summary>
		/// Legacy name of the per-addon source file; GetAddonObject renames it to source.wau when
		/// only the old one exists.
		/// </summary>
		private const string OLD_ADDON_SOURCE_INFO_FILE = ".source";
		private const string ADDON_SOURCE_INFO_FILE = "source.wau";
		private const string NOPACK_TRAILER = ".nopack";
		private const string NOUNPACK_TRAILER = ".nounpack";
		/// <summary>
		/// Holds one zip entry name per line, written on install; _RepackAddon reads the names back
		/// as paths relative to the Addons folder.
		/// </summary>
		private const string ZIP_INVENTORY_FILE = "ziplist.wau";

        /// <summary>
        /// Cache of addon folder name to source item, filled on first access by LocalLookup and
        /// guarded by oLookLock; values can be null for folders without a source file.
        /// </summary>
        private static SortedDictionary<string, rssAddonItem> _LocalLookup = null;
		static readonly XmlReaderSettings _xmlReaderSettings = new XmlReaderSettings();
		/// <summary>
		/// Backups rotate through backup000 to backup009, and BackupAddonConfiguration writes the
		/// newest one to 000.
		/// </summary>
		static readonly int MAX_BACKUPS_TO_KEEP = 10;

		/// <summary>
		/// Configures the shared reader settings to accept XML fragments with several top-level
		/// elements and to skip whitespace and comments.
		/// </summary>
		static WowEnvironment()
		{
			_xmlReaderSettings.ConformanceLevel = ConformanceLevel.Fragment;
			_xmlReaderSettings.IgnoreWhitespace = true;
			_xmlReaderSettings.IgnoreComments = true;
		}
		#endregion
		#region Static members and properties

		/// <summary>
		/// Gets or sets the addons directory.
		/// </summary>
		/// <value>The addons directory.</value>
		public static string AddonsDirectory
		{
			get
			{
				// An empty value derives <install>\Interface\Addons through the setter, which also
				// creates that folder.
				if (string.IsNullOrEmpty(_AddonsDirectory))
				{
                    AddonsDirectory = Path.Combine(Path.Combine(FileSystem.CheckPathString(Settings.Default.WowInstallDirectory), "Interface"), "Addons");
				}
				return _AddonsDirectory;
			}
			set
			{
				// Clearing the path also clears BackupDirectory, so both are derived again from
				// the install setting on the next read; WowInstallDirChanged relies on this.
				_AddonsDirectory = FileSystem.CheckPathString(value);
				if (string.IsNullOrEmpty(_AddonsDirectory))
					BackupDirectory = null;
				else
					FileSystem.EnsureDirExists(_AddonsDirectory);
			}
		}

		public static string BackupDirectory
		{
			get
			{
				// Defaults to a WauBackups folder directly under the install directory.
				if (string.IsNullOrEmpty(_BackupDirectory)) _BackupDirectory = Path.Combine(Settings.Default.WowInstallDirectory, "WauBackups");
				return _BackupDirectory;
			}
			set
			{
				_BackupDirectory = value;
			}
		}
		public static FileInfo LastBackupFile
		{
			get
			{
				if (_LastBackupFile == null)
				{
					// Defaults to backup000.xml.gz, the slot that receives the newest backup.
					_LastBackupFile = new FileInfo(Path.Combine(BackupDirectory, string.Format("backup{0:000}.xml.gz", 0)));
				}
				return _LastBackupFile;
			}
			set
			{
				_LastBackupFile = value;
			}
		}

		/// <summary>
		/// Gets a lookup of the local addon files in the addons directory
		/// </summary>
		private static SortedDictionary<string, rssAddonItem> LocalLookup
		{
			get
			{
				lock (oLookLock)
				{
					if (_LocalLookup == null)
					{
						// The field is assigned before the loop, so when SetLocalAddonSource
						// re-enters this getter it finds the field non-null and does not rebuild;
						// the same thread may re-enter oLookLock.
						_LocalLookup = new SortedDictionary<string, rssAddonItem>();
						foreach (string d in Directory.GetDirectories(AddonsDirectory))
						{
							// d is a full path, and Path.Combine inside GetAddonObject returns a
							// rooted second argument unchanged, so the folder itself is read.
							SetLocalAddonSource(Path.GetFileName(d), GetAddonObject(d));
						}
					}
				}
				return _LocalLookup;
			}
		}

		internal static void SetLocalAddonSource(string addonName, rssAddonItem addonSource)
		{
			lock (oLookLock)
			{
				// Null is stored as well, and GetAddonItem later treats it as a cached answer; the
				// provider index keeps its old contents until it is set to null.
				LocalLookup[addonName] = addonSource;
			}
		}
		private static SortedDictionary<string, rssAddonItem> _providerList = null;
		/// <summary>
		/// Gets a lookup of the local addons by the packages they provide
		/// </summary>
		public static SortedDictionary<string, rssAddonItem> LocalProviderAddon
		{
			get
			{
				lock(oLookLock)
				{
					if (_providerList == null)
					{
                        Program.LogDbg("Rebuilding Local Providers");
						_providerList = new SortedDictionary<string, rssAddonItem>();
						foreach (rssAddonItem addon in LocalLookup.Values)
						{
							if (addon != null)
							{
                                if (addon.provides != null)
								{
									foreach (string prov in addon.provides)
									{
										// Values are visited in sorted addon-name order, so the
										// alphabetically first addon keeps a shared package: if
										// Alpha and Beta both provide Lib, Lib maps to Alpha.
										if (!_providerList.ContainsKey(prov)) _providerList.Add(prov, addon);
									}
								}
							}
						}
					}
					return _providerList;
				}
			}
			set
			{
				// Assigning null makes the next read rebuild the index from LocalLookup.
				_providerList = value;
			}
		}

		#region Xml Addon Source storage object
		private static FileInfo _LastBackupFile;
        private static string _AddonsDirectory = null;
        private static string _BackupDirectory;

        /// <summary>
		/// Backups up the addon configuration.
		/// </summary>
		internal static string BackupAddonConfiguration()
		{
			// get the list of addon directories
			string[] addonDirectories = Directory.GetDirectories(AddonsDirectory);
			// read in their source documents
			StringBuilder sb = new StringBuilder();
            foreach (string addonDirectory in addonDirectories)
			{
				{
					// append the source file to the merged document
					string local = Path.Combine(addonDirectory, ADDON_SOURCE_INFO_FILE);
					if (File.Exists(local))
					{
						string src = File.ReadAllText(local);
						if (!string.IsNullOrEmpty(src))
						{
							// Each source file is a complete document; only this exact declaration
							// text is stripped, so the pieces can be concatenated under one wau
							// root.
							sb.Append(src.Replace(@"<?xml version=""1.0"" encoding=""utf-8""?>", string.Empty));
						}
					}
				}
			}
			string backupDir = BackupDirectory;
			FileSystem.EnsureDirExists(BackupDirectory);
			int backupCount = Directory.GetFiles(backupDir, "backup???.xml.gz").Length;
			// Example with ten backups: backup009 is deleted and the count becomes 9, so the loop
			// below starts at a free slot.
			if (backupCount >= MAX_BACKUPS_TO_KEEP)
			{
				string oldestBackup = string.Format("backup{0:000}.xml.gz", MAX_BACKUPS_TO_KEEP - 1);
				File.Delete(Path.Combine(backupDir, oldestBackup));
				backupCount = MAX_BACKUPS_TO_KEEP - 1;
			}
			// Walking down from the count renames higher numbers first, so no rename lands on an
			// existing file; with three files, i=3 finds nothing, then 002->003, 001->002 and
			// 000->001.
			for (int i = backupCount; i >= 0; i--)
			{
				string backupName = string.Format("backup{0:000}.xml.gz", i);
				string newname = string.Format("backup{0:000}.xml.gz", i + 1);
				if (File.Exists(Path.Combine(backupDir, backupName)))
				{
					File.Move(Path.Combine(backupDir, backupName), Path.Combine(backupDir, newname));
				}
			}
			// delete the newest one
			string file = string.Format("backup{0:000}.xml.gz", 0);
			// Slot 000 has already been renamed away, and this delete makes sure the writer starts
			// from an empty file.
			File.Delete(Path.Combine(backupDir, file));
			using (StreamWriter sw = new StreamWriter(Path.Combine(backupDir, file)))
			{
				using (GZipOutputStream sos = new GZipOutputStream(sw.BaseStream))
				{
					// sw closes the file; under Mono it cannot flush a stream the zip stream closed
					sos.IsStreamOwner = false;
                    using (XmlWriter xw = new XmlTextWriter(sos, Encoding.UTF8))
					{
						xw.WriteStartDocument();
						xw.WriteStartElement("wau");
						// WriteRaw inserts the merged fragments unescaped, so the result is well
						// formed only if each source file was.
						xw.WriteRaw(sb.ToString());
						xw.WriteEndElement();
						xw.WriteEndDocument();
					}
					return Path.Combine(backupDir, file);
				}
			}
		}

        #region Queries about addons
		/// <summary>
		/// Gets the specific addon directory on the local system.
		/// </summary>
		/// <param name="addonName">Name of the addon.</param>
		/// <returns></returns>
		internal static string GetAddonDirectory(string addonName)
		{
			return Path.Combine(AddonsDirectory, addonName);
		}

		/// <summary>
		/// Gets the local addon object from a Downloaded File List.
		/// </summary>
		/// <param name="addonName">Name of the addon.</param>
		/// <returns></returns>
		internal static rssAddonItem GetAddonItem(string addonName)
		{
            rssAddonItem item = null;
			// return it from the dictionary first!
			lock (oLookLock)
			{
				if (LocalLookup.ContainsKey(addonName))
				{
					// A cached entry is returned even when its value is null, so a folder once
					// found without a source is not read again until its entry changes.
					return LocalLookup[addonName];
				}
			}
			// get the xml file from the location.
			string location = WowEnvironment.GetAddonDirectory(addonName);
			lock (addonName)
			{
				if (System.IO.Directory.Exists(location))
				{
					// create the item
					item = WowEnvironment.GetAddonObject(addonName);
				}
			}
			// Caches the result, including null when the folder or its source file is missing.
			SetLocalAddonSource(addonName, item);
			return item;
		}

		/// <summary>
		/// Gets the local addon object.
		/// </summary>
		/// <param name="AddonName">Name of the addon.</param>
		/// <returns></returns>
		private static rssAddonItem GetAddonObject(string AddonName)
		{
			rssAddonItem item = null;
			string location = WowEnvironment.GetAddonDirectory(AddonName);
			string old_location = Path.Combine(location, OLD_ADDON_SOURCE_INFO_FILE);
			string new_location = Path.Combine(location, ADDON_SOURCE_INFO_FILE);
			try
			{
				lock (AddonName)
				{
					// Migrates the legacy file only when no source.wau exists, so an existing new
					// file is never overwritten.
					if (File.Exists(old_location) && !File.Exists(new_location))
					{
						File.Move(old_location, new_location);
					}
					if (File.Exists(new_location))
					{
						lock (AddonName)
						{
							XmlSerializer serializer = new XmlSerializer(typeof(rssAddonItem));
							using (FileStream rdr = new FileStream(new_location, FileMode.Open))
							{
								item = (rssAddonItem)serializer.Deserialize(rdr);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// Missing, locked or malformed files end here, and the caller receives null.
				Program.LogDbg(e.ToString());
			}
			return item;
		}

		/// <summary>
		/// Saves the addon source.
		/// </summary>
		internal static void SaveAddonSource(rssAddonItem addonSource)
		{
			lock (addonSource.title)
			{
				// The path comes from the item's title, so the title must equal the addon's folder
				// name; any existing source.wau is replaced.
				using (XmlWriter xw = new XmlTextWriter(Path.Combine(WowEnvironment.GetAddonDirectory(addonSource.title), ADDON_SOURCE_INFO_FILE), System.Text.Encoding.UTF8))
				{
					_serializerAddonItem.Serialize(xw, addonSource);
				}
				WowEnvironment.SetLocalAddonSource(addonSource.title, addonSource);
			}
		}

		internal static void SaveAddonSource(string addonName, XmlNode addonSource)
		{
			lock (addonName)
			{
				using (XmlWriter xw = new XmlTextWriter(Path.Combine(WowEnvironment.GetAddonDirectory(addonName), ADDON_SOURCE_INFO_FILE), System.Text.Encoding.UTF8))
				{
					// The node is written as it stands, without an XML declaration, and the cache
					// then receives the item that BriraLinFilesServer builds from the same node.
					xw.WriteRaw(addonSource.OuterXml);
				}
				rssAddonItem item = BriraLinFilesServer.GetItemFromSource(addonSource);
				WowEnvironment.SetLocalAddonSource(addonName, item);
			}
		}
		#endregion
		#region Member functions

		/// <summary>
		/// Backups the SavedVariables.
		/// </summary>
		/// <param name="feedback">The feedback.</param>
		/// <returns></returns>
		internal static System.IO.FileInfo BackupSavedVariables(TextWriter feedback)
		{
			DirectoryInfo wtf = new DirectoryInfo(Path.Combine(Settings.Default.WowInstallDirectory, "WTF"));
			DirectoryInfo wtfAccount = new DirectoryInfo(Path.Combine(wtf.FullName, "Account"));
			FileInfo backup = new FileInfo(Path.Combine(wtf.FullName, "account-backup.zip"));
			FastZip z = new FastZip();
			// Zips the whole WTF\Account tree recursively into WTF\account-backup.zip and returns
			// that file.
			z.CreateZip(backup.FullName, wtfAccount.FullName, true, string.Empty);
			return backup;
		}

		internal static void CleanSavedVariables(TextWriter feedback)
		{
			DirectoryInfo addons = new DirectoryInfo(AddonsDirectory);

			DirectoryInfo[] installedAddons = addons.GetDirectories();
			List<string> importantNames = new List<string>(installedAddons.Length);
			foreach (DirectoryInfo installedAddon in installedAddons)
				importantNames.Add(installedAddon.Name);
			// A file is kept when its base name matches an installed addon folder or
			// SavedVariables.
			importantNames.Add("SavedVariables");

			DirectoryInfo wtf = new DirectoryInfo(Path.Combine(Settings.Default.WowInstallDirectory, "WTF"));
			DirectoryInfo wtfAccount = new DirectoryInfo(Path.Combine(wtf.FullName, "Account"));

			int nRemoved = 0;
			long nSizeOfRemovedFiles = 0;
			// Only subfolders of Account, at any depth, are scanned; files lying directly in
			// Account are not checked.
			foreach (DirectoryInfo account in wtfAccount.GetDirectories("*", SearchOption.AllDirectories))
			{
				feedback.WriteLine("Checking {0}", account.FullName);
				foreach (FileInfo sv in account.GetFiles("*.*"))
				{
					// if it is a SavedVariable
                    if (sv.Extension == ".lua" || sv.Extension == ".bak")
					{
						// Stripping two extensions handles backup names: "Foo.lua.bak" gives
						// "Foo.lua" and then "Foo", while "Foo.lua" gives "Foo" twice. The match
						// is case-sensitive.
						if (importantNames.Contains(Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(sv.Name))))
						{
							continue;
						}
						feedback.WriteLine(string.Format(Resources.Removing, sv.Name));
						nSizeOfRemovedFiles += sv.Length;
						nRemoved++;
						sv.Delete();
					}
				}
			}
			feedback.WriteLine();
			// The size is reported in kilobytes, so 3072 removed bytes show as 3.
			feedback.WriteLine(Resources.SVCleanupFilesDeleted, nRemoved, (decimal)(nSizeOfRemovedFiles / 1024d));
		}

		/// <summary>
		/// Gets the addon revision.
		/// </summary>
		/// <param name="addonName">Name of the addon.</param>
		/// <returns></returns>
		internal static VersionNumber GetAddonRevision(string addonName)
		{
			lock (addonName) { return _GetAddonRevision(addonName); }
		}

        static readonly XmlSerializer _serializerAddonItem = new XmlSerializer(typeof(rssAddonItem));
		/// <summary>
		/// Gets the addon source.
		/// </summary>
		/// <param name="addonName">Name of the addon.</param>
		/// <returns></returns>
		internal static XmlDocument GetAddonSource(string addonName)
		{
			lock (addonName)
			{
				XmlDocument xml = new XmlDocument();
				// With no resolver, DTDs or external entities referenced by the file are not
				// fetched.
				xml.XmlResolver = null;
				string location = GetAddonDirectory(addonName);
				string file = Path.Combine(location, ADDON_SOURCE_INFO_FILE);
				if (Directory.Exists(location) && File.Exists(file))
				{
					xml.Load(file);
				}
				// Returns an empty document, not null, when the folder or the file is missing.
				return xml;
			}
		}

		#endregion
		#endregion
		#endregion
		#region Registry queries
		/// <summary>
		/// Searches the windows registry for the correct installation directory for the given game
		/// </summary>
		internal static string GetInstallFolder()
		{
            #region Retail
            // open key
            Microsoft.Win32.RegistryKey r = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Blizzard Entertainment\\World of Warcraft", false);
            if (r != null)
            {
                // A missing InstallPath yields an empty string, and a non-string value yields null
                // through the as cast.
                using (r) return r.GetValue("InstallPath", string.Empty) as string;
            }
            // open key
            r = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\wow6432node\Blizzard Entertainment\World of Warcraft", false);
            if (r != null)
            {
                using (r) return r.GetValue("InstallPath", string.Empty) as string;
            }
            #endregion
			// no idea
			return null;
		}

		#endregion

		#region Install/Uninstall
		internal static void InstallAddon(string zipFile, string addonName, rssAddonItem addonSource, TextWriter feedback, System.Collections.Generic.ICollection<string> list, object oLock)
		{
			lock (addonName) { _InstallAddon(zipFile, addonName, addonSource, feedback, list, oLock); }
		}
		internal static bool IsInstalled(string addonName)
		{
			lock (addonName) { return Directory.Exists(GetAddonDirectory(addonName)); }
		}

		internal static string ModulesFile(string addonName)
		{
			return Path.Combine(GetAddonDirectory(addonName), "modules.xml");
		}

		internal static string PartOfPackage(string p)
		{
			try
			{
				// LocalProviderAddon may rebuild its index during this call; any failure returns
				// null, the same as a miss.
				if (LocalProviderAddon.ContainsKey(p))
				{
					string s = LocalProviderAddon[p].title;
					Program.LogDbg(string.Format("{0} Part of {1}", p, s));
					return s;
				}
			}
			catch (Exception e)
			{
				Program.LogDbg(e.ToString());
			}
			return null;
		}

		internal static void RepackAddon(string addonName, TextWriter feedback, System.Collections.Generic.ICollection<string> list, System.Collections.Generic.ICollection<string> zipfiles, object oLock, bool bPreserveContents)
		{
			lock (addonName) { _RepackAddon(addonName, feedback, list, zipfiles, oLock, bPreserveContents); }
		}

		internal static bool SupportsPackOperation(PackOperation type, string addonName)
		{
			lock (addonName)
			{
				try
				{
					bool bHasPackableContent = (PseudoBatchFiles.GetFileListName(addonName) != null);
					// A folder literally named .nounpack in the Addons folder, or the UnpackAddons
					// setting being off, disables unpacking for every addon.
					bool bUnpackDisabled = (Directory.Exists(GetAddonDirectory(NOUNPACK_TRAILER)) || !Settings.Default.UnpackAddons);
					// A folder named after the addon plus the trailer, such as Foo.nounpack for
					// Foo, disables unpacking for that addon alone.
					bool bNoUnpackSpecified = (Directory.Exists(GetAddonDirectory(addonName + NOUNPACK_TRAILER)));
					// The .nopack and <addon>.nopack folders work the same way for packing.
					bool bPackDisabled = (Directory.Exists(GetAddonDirectory(NOPACK_TRAILER)));
					bool bNoPackOverride = (Directory.Exists(GetAddonDirectory(addonName + NOPACK_TRAILER)));
					if (type == PackOperation.UNPACK)
					{
						if (bNoUnpackSpecified || bUnpackDisabled)
						{
							return false;
						}
					}
					if (type == PackOperation.PACK)
					{
						if (bPackDisabled || bNoPackOverride)
						{
							return false;
						}
					}
					// When not vetoed, the result is whether PseudoBatchFiles reports a file list
					// for the addon; enum values other than these two skip both vetoes.
					return bHasPackableContent;
				}
				catch (Exception e)
				{
					Program.LogDbg(e.ToString());
				}
				return false;
			}
		}

		internal static void UninstallAddon(string addonName, TextWriter feedback, System.Collections.Generic.ICollection<string> list, object oLock)
		{
			lock (addonName) { _UninstallAddon(addonName, feedback, list, oLock); }
		}

		internal static void ValidatePackage(string addonName, TextWriter feedback)
		{
		}
		#endregion

		internal static bool WowDirectoryExists()
		{
			// True only when the setting is non-empty and the folder exists.
			return (!string.IsNullOrEmpty(Settings.Default.WowInstallDirectory) && Directory.Exists(Settings.Default.WowInstallDirectory));
		}

		/// <summary>
		/// Resets the addons directory after the install directory has been changed
		/// </summary>
		internal static void WowInstallDirChanged()
		{
			// Clears both the addons path and the backup path, so they are recomputed from the new
			// install directory.
			AddonsDirectory = null;
		}

		private static VersionNumber _GetAddonRevision(string addonName)
		{
            try
            {
                // search XML file first
                string location = GetAddonDirectory(addonName);
                // Starts at NO_VERSION and keeps the highest of the source revision and every
                // changelog revision found.
                VersionNumber local = VersionNumber.NO_VERSION;
                if (Directory.Exists(location))
                {
                    rssAddonItem addonSource = WowEnvironment.GetAddonObject(addonName);
                    if (addonSource != null)
                    {
                        // is there a file version specified?
                        VersionNumber sourceRevision = BriraLinFilesServer.GetAddonRevision(addonSource);
                        if (sourceRevision > local)
                        {
                            local = sourceRevision;
                        }
                    }
                    // search changelog next
                    string[] changelogs = Directory.GetFiles(location, "Changelog*.txt");
                    foreach (string changelogName in changelogs)
                    {
                        string name = Path.GetFileName(changelogName);
                        // Takes the digits and dots after an r and ends on a digit:
                        // "Changelog-Foo-r1234.txt" gives 1234, and "Changelog-r2.1.txt" gives
                        // 2.1, because the final \d drops the dot before txt.
                        Match match = System.Text.RegularExpressions.Regex.Match(name, @"(?<=r)[\d\.]+\d");
                        if (match.Success)
                        {
                            VersionNumber revision = VersionNumber.Parse(match.ToString());
                            if (revision > local)
                            {
                                local = revision;
                            }
                        }
                    }
                }
                return local;
            }
            catch
            {
                // Any I/O or parse failure reports NO_VERSION instead of throwing.
                return VersionNumber.NO_VERSION;
            }
		}


		private static void _InstallAddon(string zipFile, string addonName, rssAddonItem addonSource, TextWriter feedback, System.Collections.Generic.ICollection<string> list, object oLock)
		{
			try
			{
				using (TextWriterMessageWrapper m = new TextWriterMessageWrapper("\tExtracting ZIP file...", feedback))
				{
					// Extracts the whole archive into the Addons folder, so the addon's folder
					// must be a top-level entry in the zip.
					FileSystem.UnzipAll(zipFile, AddonsDirectory);
				}
				// Confirms that the zip actually produced a folder named addonName.
				if (!IsInstalled(addonName))
				{
					throw new FileNotFoundException("The addon was not unzipped to the expected location.");
				}
				// sourece info
				WowEnvironment.SaveAddonSource(addonSource);
				// create our local zip inventory
				StreamWriter wr = null;
				ZipFile zip = new ZipFile(zipFile);
				try
				{
					wr = new StreamWriter(Path.Combine(GetAddonDirectory(addonName), ZIP_INVENTORY_FILE));
					// Entry names are written as stored in the zip, relative to the Addons folder.
					foreach (ZipEntry ze in zip)
					{
						wr.WriteLine(ze.Name);
					}
				}
				finally
				{
					if (wr != null) wr.Close();
					if (zip != null) zip.Close();
				}
				// create pseudo batch files
				// if it has one it wants to be and shall be packed
				if (WowEnvironment.SupportsPackOperation(PackOperation.UNPACK, addonName))
				{
					// data
					using (TextWriterMessageWrapper pseudopackComment = new TextWriterMessageWrapper(Resources.UnpackingAddonContents, feedback))
					{
						using (PseudoBatchFiles pbf = new PseudoBatchFiles(addonName, feedback))
						{
							// Only returned names present in BriraLinFilesServer.FilesLookup are
							// queued, and because the caller shares the list, the additions happen
							// under the caller's oLock.
							List<string> itemsToInstall = pbf.Install();
							lock (oLock)
							{
								foreach (string item in itemsToInstall)
								{
									if (BriraLinFilesServer.FilesLookup.ContainsKey(item))
									{
										Program.LogDbg("Queuing: " + item);
										list.Add(item);
									}
								}
							}
						}
					}
					if (File.Exists(ModulesFile(addonName)))
					{
						using (TextWriterMessageWrapper modulesRemovalComment = new TextWriterMessageWrapper(Resources.RemovingReferencesToUnpackedModules, feedback))
						{
							// Keeps the modules.xml root element but removes all of its children.
							EmptyXMLFileContents(ModulesFile(addonName));
						}
					}
				}
			}
			catch (Exception e)
			{
				feedback.WriteLine("FAILED: " + e.Message);
				// The failure is reported to feedback and then propagated; files already extracted
				// stay in place.
				throw;	//	rethrow exception
			}
		}

		private static void _RepackAddon(string addonName, TextWriter feedback, System.Collections.Generic.ICollection<string> changedList, System.Collections.Generic.ICollection<string> filesInNewVersion, object oLock, bool bPreserveContents)
		{
			// unpack data files into PBFS
			if (WowEnvironment.SupportsPackOperation(PackOperation.PACK, addonName))
			{
				List<string> itemsToInstall = null;
				// Exceptions from the pack step are logged and swallowed, so the removal of stale
				// content and the cache reset below still run.
				try
				{
					feedback.WriteLine(Resources.Repacking0, addonName);
					using (PseudoBatchFiles pbf = new PseudoBatchFiles(addonName, feedback))
					{
						itemsToInstall = pbf.Uninstall(oLock);
					}
				}
				catch (Exception e)
				{
					Program.LogDbg(e.ToString());
				}
				if (itemsToInstall != null)
				{
					lock (oLock)
					{
						foreach (string item in itemsToInstall)
						{
							if (BriraLinFilesServer.FilesLookup.ContainsKey(item))
							{
								changedList.Add(item);
							}
						}
					}
				}
			}
			DirectoryInfo addonDIR = new DirectoryInfo(GetAddonDirectory(addonName));
			// remove content?
			string inventoryFile = Path.Combine(addonDIR.FullName, ZIP_INVENTORY_FILE);
			if (bPreserveContents && File.Exists(inventoryFile))
			{
				List<string> contentOfZip = new List<string>(File.ReadAllLines(inventoryFile));
				// only delete file if it is not a file of the new version
				foreach (string s in contentOfZip)
				{
					// Only entries missing from the new version's list are deleted: with an
					// inventory of Foo/a.lua and Foo/b.lua and a new list holding Foo/a.lua, only
					// Foo/b.lua goes.
					if (!filesInNewVersion.Contains(s))
					{
						try
						{
							String location = Path.Combine(AddonsDirectory, s);
							Program.LogDbg(String.Format("{0}: content {1} -> removing", addonName, s));
							// Skips any entry whose resolved path leaves the Addons folder, and
							// any entry whose parent folder is already gone.
							if (IsInsideDirectory(AddonsDirectory, location) && Directory.Exists(Path.GetDirectoryName(location)))
							{
								File.Delete(location);
							}
						}
						catch (Exception e)
						{
							Program.LogDbg(e.ToString());
						}
					}
				}
				// delete all empty folders
				List<string> subDirectories = new List<string>();
				foreach (DirectoryInfo di in addonDIR.GetDirectories("*", SearchOption.AllDirectories))
				{
					subDirectories.Add(di.FullName);
				}
				// backwards the list to visit subdirs first!
				subDirectories.Sort();
				// Sorting then reversing puts each folder before its parent, e.g. Foo\a\b before
				// Foo\a, so a parent emptied by deleting its child is removed in the same pass.
				subDirectories.Reverse();
				// visit the subdirs
				for(int i=0; i<subDirectories.Count; ++i)
				{
					// if the directory is empty -> remove it!
					if (Directory.GetFileSystemEntries(subDirectories[i]).Length == 0)
					{
						try
						{
							Directory.Delete(subDirectories[i]);
						}
						catch (Exception e)
						{
							Program.LogDbg(e.ToString());
						}
					}
				}
			}
			// re enable the local list to get the correct file lists
			lock (oLookLock)
			{
				// The entry is set to null rather than removed, and the provider index is cleared
				// so that its next read rebuilds it.
				LocalLookup[addonName] = null;
				LocalProviderAddon = null;
			}
			// remove source and file info if necessary
			if (bPreserveContents && Directory.Exists(addonDIR.FullName))
			{
				// The folder remains, but its source and inventory files are deleted, so later
				// GetAddonObject calls find no source.
				File.Delete(Path.Combine(addonDIR.FullName, ADDON_SOURCE_INFO_FILE));
				File.Delete(inventoryFile);
			}
		}

		private static void _UninstallAddon(string addonName, TextWriter feedback, System.Collections.Generic.ICollection<string> list, object oLock)
		{
			try
			{
				feedback.WriteLine(Resources.Uninstalling0, addonName);
				// Repacks without preserving contents, so no inventory-based deletion happens, and
				// the whole folder is deleted next.
				RepackAddon(addonName, feedback, list, WowEnvironment.EMPTY_LIST, oLock, false);
				FileSystem.DeleteDirectory(GetAddonDirectory(addonName));
			}
			catch (Exception e)
			{
				feedback.WriteLine("FAILED: " + e.Message);
				throw;
			}
		}
		/// <summary>
		/// Guards _LocalLookup and _providerList; Monitor locks are re-entrant, so the nested
		/// getters do not deadlock on one thread.
		/// </summary>
		static readonly object oLookLock = new object();

		private static bool IsInsideDirectory(string baseDir, string path)
		{
			// The added separator keeps sibling names from matching: with base C:\X\Addons, the
			// path C:\X\Addons\Foo\a.lua passes, but C:\X\Addons2\a and C:\X\Addons\..\b fail. The
			// comparison ignores case, and an empty base means the current directory.
			string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		private static void EmptyXMLFileContents(string xmlFile)
		{
			try
			{
				XmlDocument xd = new XmlDocument();
				using (XmlReader xr = XmlReader.Create(xmlFile))
				{
					xd.Load(xr);
				}
				XmlNode n = xd.DocumentElement;
				// Removes children from the front until none are left; the root's attributes are
				// kept.
				while (n.ChildNodes.Count > 0)
				{
					n.RemoveChild(n.FirstChild);
				}
				using (XmlWriter xw = XmlWriter.Create(xmlFile))
				{
					xd.WriteTo(xw);
				}
			}
			catch (Exception e)
			{
				// A missing file, unreadable XML or a document with no root ends here before any
				// write, leaving the file unchanged.
				Program.LogDbg(e.ToString());
			}
		}
		/// <summary>
		/// Shared empty file list that uninstall passes as the new version's contents.
		/// </summary>
		static readonly List<string> EMPTY_LIST = new List<string>(0);
	}
}
