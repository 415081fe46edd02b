/*
 * The main window: the files server's add-ons beside the installed ones, with menus to install,
 * update and uninstall the checked add-ons, the backup and clean-up tools and the options. The
 * work runs on the UI thread with Application.DoEvents between steps, and each step is shown in
 * the log box. The static members serve BriraLinFilesServer's downloads: the bandwidth total and
 * the two index downloads' progress go to the open window's status bar, and failed downloads to
 * the diagnostic log and the window's log; they work when no window is open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using LanlaVel.U4N.Forms;
using PelriRex.Properties;

namespace PelriRex
{
	/// <summary>
	/// Backs a virtual ListView with the _Items list: FillList rebuilds and sorts it,
	/// RetrieveVirtualItem copies a row on demand, and the stored items' Checked flags record which
	/// add-ons are chosen. UpdateChecked turns the checked names into a queue that UpdateAddon may
	/// extend with dependencies while the loop runs, then writes the change log and refills the
	/// list. Output from this class and from the WowEnvironment calls goes through _Feedback into
	/// the log box. The constructor registers the window in _Window and OnFormClosed clears it, so
	/// the static download callbacks reach only a live window.
	/// </summary>
	class MainForm : Form
	{
		/// <summary>
		/// Set by the constructor; the static feedback members do nothing on screen while it is
		/// null.
		/// </summary>
		static MainForm _Window = null;
		/// <summary>
		/// Static, so downloads are counted even when no window exists; ShowBandwidth reads it.
		/// </summary>
		static long _BandwidthUsed = 0;
		/// <summary>
		/// Percent, 0 to 100, of the first index download; summed with the next field in
		/// ShowIndexProgress.
		/// </summary>
		static int _IndexProgress = 0;
		static int _NoExtIndexProgress = 0;

		/// <summary>
		/// Handed to the WowEnvironment install, repack and uninstall calls and held while
		/// UpdateAddon appends a dependency to the queue.
		/// </summary>
		readonly object oLock = new object();
		/// <summary>
		/// The rows of the virtual list: row i shows _Items[i], so any change must be followed by
		/// setting VirtualListSize or invalidating the list.
		/// </summary>
		readonly List<ListViewItem> _Items = new List<ListViewItem>();
		/// <summary>
		/// Its Compare orders _Items directly; the list itself is never given a sorter.
		/// </summary>
		readonly ListViewColumnSorter _Sorter = new ListViewColumnSorter();
		readonly VirtualListView _List = new VirtualListView();
		readonly TextBox _Log = new TextBox();
		/// <summary>
		/// A LogWriter on this form, assigned in the constructor because it needs this; passed to
		/// WowEnvironment so its messages land in the log box.
		/// </summary>
		readonly TextWriter _Feedback;
		readonly ToolStripStatusLabel _State = new ToolStripStatusLabel();
		readonly ToolStripProgressBar _Progress = new ToolStripProgressBar();
		readonly ToolStripStatusLabel _Bandwidth = new ToolStripStatusLabel();
		readonly ToolStripComboBox _FilesServer = new ToolStripComboBox();
		readonly LayoutSaver _LayoutSaver = new LayoutSaver();

		public MainForm()
		{
			Name = "MainForm";
			Text = Application.ProductName;
			Size = new Size(760, 540);
			// Must be set before any menu handler can log.
			_Feedback = new LogWriter(this);

			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			file.DropDownItems.Add("&Refresh", null, delegate { Refill(true); });
			file.DropDownItems.Add("E&xit", null, delegate { Close(); });
			ToolStripMenuItem addons = new ToolStripMenuItem("&Add-ons");
			addons.DropDownItems.Add(Resources.UpdateInstallSelected, null, delegate { UpdateChecked(); });
			addons.DropDownItems.Add("Update &all", null, delegate { UpdateAll(); });
			addons.DropDownItems.Add(Resources.UninstallSelected, null, delegate { UninstallChecked(); });
			ToolStripMenuItem tools = new ToolStripMenuItem("&Tools");
			tools.DropDownItems.Add("Backup add-on &configuration", null, delegate { Log(string.Format(Resources.CurrentAddonSnapshotSavedTo, WowEnvironment.BackupAddonConfiguration())); });
			tools.DropDownItems.Add("Backup &SavedVariables", null, delegate { Log(WowEnvironment.BackupSavedVariables(_Feedback).FullName); });
			tools.DropDownItems.Add("C&lean SavedVariables", null, delegate { CleanSavedVariables(); });
			ToolStripMenuItem options = new ToolStripMenuItem("&Options");
			// The mirror list is read again each time the Options menu opens.
			options.DropDownOpening += delegate { FillMirrors(); };
			options.DropDownItems.Add("&WoW folder...", null, delegate { ChooseWowFolder(); });
			options.DropDownItems.Add(new ToolStripLabel("Files server:"));
			_FilesServer.DropDownStyle = ComboBoxStyle.DropDown;
			_FilesServer.Size = new Size(300, 23);
			// Picking a mirror applies it; the KeyDown handler applies an address typed into the
			// DropDown box when Enter is pressed.
			_FilesServer.SelectedIndexChanged += delegate { SetFilesServer(); };
			_FilesServer.KeyDown += delegate(object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Enter) SetFilesServer(); };
			options.DropDownItems.Add(_FilesServer);
			options.DropDownItems.Add(new ToolStripSeparator());
			AddOption(options, "&Unpack add-ons", Settings.Default.UnpackAddons, delegate(bool on) { Settings.Default.UnpackAddons = on; Settings.Default.Save(); });
			// Only rebuilds the rows from the cached index; nothing is downloaded.
			AddOption(options, "With &externals", BriraLinFilesServer.WithExternals, delegate(bool on) { BriraLinFilesServer.WithExternals = on; FillList(); });
			AddOption(options, "&Diagnostic logging", Settings.Default.DiagnosticLogging, delegate(bool on) { Settings.Default.DiagnosticLogging = on; Settings.Default.Save(); });
			menu.Items.AddRange(new ToolStripItem[] { file, addons, tools, options });

			_List.Name = "AddonList";
			_List.Dock = DockStyle.Fill;
			_List.View = View.Details;
			_List.FullRowSelect = true;
			// Rows come from List_RetrieveVirtualItem; FillList sets VirtualListSize.
			_List.VirtualMode = true;
			// OwnerDraw stays off: under Mono, VirtualListView.OnDrawItem's Checked changes on a
			// virtual item raise ItemChecked and invalidate the row, so the list repaints forever.
			// The check boxes show the stored state, which RetrieveVirtualItem copies.
			_List.Columns.Add("Add-on", 180);
			_List.Columns.Add("Installed", 90);
			_List.Columns.Add("Available", 90);
			_List.Columns.Add("Notes", 360);
			_List.RetrieveVirtualItem += List_RetrieveVirtualItem;
			_List.ItemChecked += List_ItemChecked;
			_List.ColumnClick += List_ColumnClick;
			_Log.Multiline = true;
			_Log.ReadOnly = true;
			_Log.ScrollBars = ScrollBars.Both;
			_Log.WordWrap = false;
			_Log.Dock = DockStyle.Fill;
			DBTableLayoutPanel table = new DBTableLayoutPanel();
			table.Dock = DockStyle.Fill;
			table.ColumnCount = 1;
			table.RowCount = 2;
			// The list gets 70% of the height and the log box the other 30%.
			table.RowStyles.Add(new RowStyle(SizeType.Percent, 70));
			table.RowStyles.Add(new RowStyle(SizeType.Percent, 30));
			table.Controls.Add(_List, 0, 0);
			table.Controls.Add(_Log, 0, 1);

			StatusStrip status = new StatusStrip();
			_State.Text = Resources.Idle;
			_State.Spring = true;
			_State.TextAlign = ContentAlignment.MiddleLeft;
			status.Items.AddRange(new ToolStripItem[] { _State, _Progress, _Bandwidth });

			// Added first, so the Fill table is docked last and takes only the space the status
			// strip and menu strip leave.
			Controls.Add(table);
			Controls.Add(status);
			Controls.Add(menu);
			MainMenuStrip = menu;

			_LayoutSaver.ParentForm = this;
			_LayoutSaver.SetLayoutSaverKey(this, @"\");
			_LayoutSaver.SetLayoutSaverKey(_List, @"\");
			_Window = this;
			// Shows the running total at once; it may already be above zero from downloads made
			// before this window existed.
			ShowBandwidth();
		}

		#region Download feedback
		/// <summary>
		/// The downloaded bytes since the program started.
		/// </summary>
		internal static long BandwidthUsed
		{
			get { return _BandwidthUsed; }
		}

		internal static void AddBandwidthUsed(long bytes)
		{
			_BandwidthUsed += bytes;
			// Without a window only the total changes.
			if (_Window != null)
			{
				_Window.ShowBandwidth();
			}
		}

		internal static void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			_IndexProgress = e.ProgressPercentage;
			ShowIndexProgress();
		}

		internal static void wc2_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			_NoExtIndexProgress = e.ProgressPercentage;
			ShowIndexProgress();
		}

		internal static void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			DownloadCompleted(e);
		}

		internal static void wc2_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			DownloadCompleted(e);
		}

		static void ShowIndexProgress()
		{
			if (_Window != null)
			{
				// Each download adds up to 100 of the 200: at 100% and 40% the bar shows 140 of
				// 200, that is 70%.
				_Window.ShowProgress(_IndexProgress + _NoExtIndexProgress, 200);
			}
		}

		static void DownloadCompleted(AsyncCompletedEventArgs e)
		{
			// A null Error means the download succeeded and nothing is reported.
			if (e.Error != null)
			{
				string message = string.Format(Resources.ErrorDuringDownload, e.Error.Message);
				Program.LogDbg(message);
				if (_Window != null)
				{
					_Window.Log(message);
				}
			}
		}

		void ShowBandwidth()
		{
			// Picks the unit by size: 1536 bytes fails the first test and shows 1.5 in the KB
			// text, and 3221225472 bytes reaches the last branch and shows 3 in the GB text.
			if (_BandwidthUsed < 1024)
			{
				_Bandwidth.Text = string.Format(Resources.YourBandwidthBytes, _BandwidthUsed);
			}
			else if (_BandwidthUsed < 1024 * 1024)
			{
				_Bandwidth.Text = string.Format(Resources.YourBandwidthKB, _BandwidthUsed / 1024d);
			}
			else if (_BandwidthUsed < 1024 * 1024 * 1024)
			{
				_Bandwidth.Text = string.Format(Resources.YourBandwidthMB, _BandwidthUsed / (1024d * 1024));
			}
			else
			{
				_Bandwidth.Text = string.Format(Resources.YourBandwidthGB, _BandwidthUsed / (1024d * 1024 * 1024));
			}
		}

		void ShowProgress(int value, int maximum)
		{
			// Maximum is set first and kept at least 1, and Value is clamped into 0..Maximum, so
			// the bar never gets a value outside its range.
			_Progress.Maximum = Math.Max(1, maximum);
			_Progress.Value = Math.Min(_Progress.Maximum, Math.Max(0, value));
		}
		#endregion

		#region Start
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// During OnLoad the form is not yet visible, so ChooseWowFolder skips its own FillList
			// and the Refill below fills the list.
			if (!WowEnvironment.WowDirectoryExists())
			{
				ChooseWowFolder();
			}
			BriraLinFilesServer.GetMirrors();
			_FilesServer.Text = Settings.Default.AceFilesPath;
			// Program.bRefresh decides whether the index is downloaded again before the first
			// fill.
			Refill(Program.bRefresh);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Runs after the window is on screen; UpdateAll works synchronously, so Close comes
			// only after every update is done.
			if (Program.bUpdate)
			{
				UpdateAll();
				if (Program.bAutoExit)
				{
					Close();
				}
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Cleared only when it still points at this window, so a later window stays
			// registered.
			if (_Window == this)
			{
				_Window = null;
			}
			base.OnFormClosed(e);
		}
		#endregion

		#region The list
		/// <summary>
		/// Downloads the index again when asked to, then fills the list.
		/// </summary>
		void Refill(bool bypassCache)
		{
			if (bypassCache)
			{
				Log(Resources.BypassingCache);
				_State.Text = Resources.DownloadingIndex;
				BriraLinFilesServer.UpdateIndexFile(true);
			}
			FillList();
		}

		/// <summary>
		/// Makes one item for each add-on of the index and for each installed one that it lacks.
		/// </summary>
		void FillList()
		{
			SortedDictionary<string, rssAddonItem> lookup = BriraLinFilesServer.FilesLookup;
			_Items.Clear();
			// With no index the list still gets the installed add-ons below, after the error is
			// logged.
			if (lookup == null)
			{
				Log(Resources.ErrorLoadingAddonList);
			}
			else
			{
				foreach (KeyValuePair<string, rssAddonItem> addon in lookup)
				{
					_Items.Add(MakeItem(addon.Key, addon.Value));
				}
			}
			if (WowEnvironment.WowDirectoryExists())
			{
				foreach (string dir in Directory.GetDirectories(WowEnvironment.AddonsDirectory))
				{
					string name = Path.GetFileName(dir);
					// Installed folders the index lacks get a null source: no available version
					// and empty notes.
					if (lookup == null || !lookup.ContainsKey(name))
					{
						_Items.Add(MakeItem(name, null));
					}
				}
			}
			// Sorted before the new size is set, so rows appear in the current sort order.
			_Items.Sort(_Sorter.Compare);
			_List.VirtualListSize = _Items.Count;
			_List.Invalidate();
			ShowState();
		}

		static ListViewItem MakeItem(string name, rssAddonItem source)
		{
			ListViewItem item = new ListViewItem(name);
			AddVersion(item, WowEnvironment.GetAddonRevision(name));
			// Sub-item order is name, installed, available, notes, matching the columns; UpdateAll
			// reads the versions from indexes 1 and 2.
			AddVersion(item, source == null ? VersionNumber.NO_VERSION : BriraLinFilesServer.GetAddonRevision(source));
			item.SubItems.Add(source == null ? string.Empty : BriraLinFilesServer.GetComments(source));
			return item;
		}

		static void AddVersion(ListViewItem item, VersionNumber version)
		{
			ListViewItem.ListViewSubItem subItem = item.SubItems.Add(version.ToString("e", null));
			// The VersionNumber in Tag is what comparisons use; the text is only for display.
			subItem.Tag = version;
		}

		void List_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			// A new ListViewItem is built on each request; its Tag points back to the stored item
			// so List_ItemChecked can find it.
			ListViewItem stored = _Items[e.ItemIndex];
			string[] texts = new string[stored.SubItems.Count];
			for (int i = 0; i < texts.Length; i++)
			{
				texts[i] = stored.SubItems[i].Text;
			}
			e.Item = new ListViewItem(texts);
			e.Item.Checked = stored.Checked;
			e.Item.Tag = stored;
		}

		void List_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			ListViewItem stored = e.Item.Tag as ListViewItem;
			if (stored != null)
			{
				// Flips the stored flag each time the event is raised for the row, instead of
				// copying the row's state.
				stored.Checked = !stored.Checked;
			}
		}

		void List_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Clicking the sorted column reverses the order; clicking another column sorts it
			// ascending.
			if (_Sorter.SortColumn == e.Column)
			{
				_Sorter.Order = _Sorter.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
			}
			else
			{
				_Sorter.SortColumn = e.Column;
				_Sorter.Order = SortOrder.Ascending;
			}
			// The data is resorted and the list invalidated, so the visible rows are fetched again
			// in the new order.
			_Items.Sort(_Sorter.Compare);
			_List.Invalidate();
		}

		List<string> CheckedAddons()
		{
			List<string> names = new List<string>();
			foreach (ListViewItem item in _Items)
			{
				if (item.Checked)
				{
					names.Add(item.Text);
				}
			}
			return names;
		}

		void ShowState()
		{
			TimeSpan age = BriraLinFilesServer.CacheAge;
			// MaxValue stands for no cached index. A 90-minute age passes the minute test, fails
			// the hour test and shows 1 hour.
			if (age == TimeSpan.MaxValue)
			{
				_State.Text = Resources.Idle;
				return;
			}
			string ageText;
			if (age.TotalMinutes < 1)
				ageText = Resources.Under1Min;
			else if (age.TotalHours < 1)
				ageText = string.Format(Resources.Min, (int)age.TotalMinutes);
			else if (age.TotalDays < 1)
				ageText = string.Format(Resources.Hours, (int)age.TotalHours);
			else
				ageText = string.Format(Resources.Day, (int)age.TotalDays);
			_State.Text = string.Format(Resources.ReadyDataIs0Old, ageText);
		}
		#endregion

		#region Install, update and uninstall
		/// <summary>
		/// Checks every installed add-on that the server has newer, then updates the checked ones.
		/// </summary>
		void UpdateAll()
		{
			foreach (ListViewItem item in _Items)
			{
				VersionNumber local = (VersionNumber)item.SubItems[1].Tag;
				// The OR keeps rows already checked by hand; it adds only installed add-ons whose
				// available version is strictly newer.
				item.Checked |= WowEnvironment.IsInstalled(item.Text) && (VersionNumber)item.SubItems[2].Tag > local;
			}
			_List.Invalidate();
			UpdateChecked();
		}

		void UpdateChecked()
		{
			List<string> queue = CheckedAddons();
			if (queue.Count == 0)
			{
				return;
			}
			DateTime start = DateTime.Now;
			_State.Text = Resources.Updating;
			ChangeLog.ClearAddons();
			HashSet<string> done = new HashSet<string>();
			// Count is read on each pass, so dependencies appended by UpdateAddon are processed in
			// this same loop, and done skips names queued twice.
			for (int i = 0; i < queue.Count; i++)
			{
				// The maximum follows the queue, so the bar can step back when dependencies are
				// added.
				ShowProgress(i, queue.Count);
				if (done.Add(queue[i]))
				{
					try
					{
						UpdateAddon(queue[i], queue);
					}
					catch (Exception e)
					{
						// A failing add-on is logged and the loop goes on with the next one.
						Log(string.Format(Resources.ErrorDuringUpdate, queue[i], e.Message));
						Program.LogDbg(e.ToString());
					}
				}
				Application.DoEvents();
			}
			ShowProgress(queue.Count, queue.Count);
			StringBuilder page = ChangeLog.CreateChangeLog();
			string changelog = Path.Combine(FileSystem.TempDirectory, "changelog.html");
			// A null page still leaves an empty changelog.html, whose path is logged next.
			File.WriteAllText(changelog, page == null ? string.Empty : page.ToString());
			Log(changelog);
			Log(string.Format(Resources.UpdateCompleteTotalSeconds, (DateTime.Now - start).TotalSeconds));
			FillList();
		}

		void UpdateAddon(string name, List<string> queue)
		{
			bool installed = WowEnvironment.IsInstalled(name);
			VersionNumber local = WowEnvironment.GetAddonRevision(name);
			// An installed add-on uses the source matching its installed revision; a new one is
			// looked up by name in the index, which throws for a name the index lacks, and
			// UpdateChecked logs that.
			rssAddonItem source = installed ? BriraLinFilesServer.GetCurrentAddonSource(name, local) : BriraLinFilesServer.FilesLookup[name];
			VersionNumber remote = BriraLinFilesServer.GetAddonRevision(source);
			// An installed add-on is skipped unless the server revision is strictly newer.
			if (installed && !(remote > local))
			{
				Log(string.Format(Resources.AlreadyAtRev1ESkipping, name, local));
				return;
			}
			// Dependencies are checked for new installs, and for updates only when Program.bDeps
			// is set.
			if (!installed || Program.bDeps)
			{
				foreach (string dep in BriraLinFilesServer.GetAddonDependancies(source))
				{
					// Skips dependencies that are installed, that a package provides or that are
					// already queued.
					if (!WowEnvironment.IsInstalled(dep) && WowEnvironment.PartOfPackage(dep) == null && !queue.Contains(dep))
					{
						Log(string.Format(Resources.AddingDependency01, dep, name));
						lock (oLock)
						{
							queue.Add(dep);
						}
					}
				}
			}
			FileSystem.EnsureDirExists(FileSystem.TempDirectory);
			string zip = Path.Combine(FileSystem.TempDirectory, BriraLinFilesServer.GetZipFileName(name, remote));
			Log(string.Format(Resources.Downloading, name));
			BriraLinFilesServer.DownloadAddon(source, zip);
			Application.DoEvents();
			// For an installed add-on the zip's entry names are listed and passed to RepackAddon
			// before the new files are installed.
			if (installed)
			{
				List<string> entries = new List<string>();
				using (ZipFile z = new ZipFile(zip))
				{
					foreach (ZipEntry entry in z)
					{
						entries.Add(entry.Name);
					}
				}
				WowEnvironment.RepackAddon(name, _Feedback, queue, entries, oLock, true);
			}
			WowEnvironment.InstallAddon(zip, name, source, _Feedback, queue, oLock);
			ChangeLog.AddAddon(name, local, remote);
			using (new TextWriterMessageWrapper(Resources.DeletingZIPFile, _Feedback))
			{
				File.Delete(zip);
			}
			Log(string.Format(Resources.UpdatedToRev1E, name, remote));
		}

		void UninstallChecked()
		{
			List<string> names = CheckedAddons();
			// Nothing happens when no row is checked or the user answers No.
			if (names.Count == 0 || !Confirm(Resources.AreYouSureYouWantToUninstall))
			{
				return;
			}
			bool failed = false;
			foreach (string name in names)
			{
				try
				{
					WowEnvironment.UninstallAddon(name, _Feedback, new List<string>(), oLock);
				}
				catch (Exception e)
				{
					// the failure is already in the log
					Program.LogDbg(e.ToString());
					failed = true;
				}
				Application.DoEvents();
			}
			// Completion is reported only when no add-on failed.
			if (!failed)
			{
				Log(Resources.UninstallComplete);
			}
			FillList();
		}
		#endregion

		#region Tools and options
		void CleanSavedVariables()
		{
			if (Confirm(Resources.ThisWillRemoveWoWSavedVariable + "\n\n" + Resources.YouShouldBackUpYourAddonsDirectoryBeforeProceeding))
			{
				WowEnvironment.CleanSavedVariables(_Feedback);
			}
		}

		void ChooseWowFolder()
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.SelectedPath = Settings.Default.WowInstallDirectory;
				// Only an OK answer saves the folder and tells WowEnvironment it changed.
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					Settings.Default.WowInstallDirectory = dialog.SelectedPath;
					Settings.Default.Save();
					WowEnvironment.WowInstallDirChanged();
					// Not visible while OnLoad runs, when Refill fills the list afterwards.
					if (Visible)
					{
						FillList();
					}
				}
			}
		}

		void FillMirrors()
		{
			_FilesServer.Items.Clear();
			_FilesServer.Items.AddRange(BriraLinFilesServer.MirrorList);
		}

		void SetFilesServer()
		{
			string address = _FilesServer.Text.Trim();
			// An empty or unchanged address is ignored; a new one marks the cache dirty before the
			// list is rebuilt.
			if (address.Length > 0 && address != Settings.Default.AceFilesPath)
			{
				Settings.Default.AceFilesPath = address;
				Settings.Default.Save();
				BriraLinFilesServer.CacheDirty = true;
				FillList();
			}
		}

		static void AddOption(ToolStripMenuItem menu, string text, bool on, Action<bool> changed)
		{
			ToolStripMenuItem option = new ToolStripMenuItem(text);
			option.CheckOnClick = true;
			// Set before the handler is attached, so the initial state does not call changed.
			option.Checked = on;
			option.CheckedChanged += delegate { changed(option.Checked); };
			menu.DropDownItems.Add(option);
		}

		bool Confirm(string question)
		{
			// Program.bNoPrompts answers Yes to every question without a dialog.
			return Program.bNoPrompts || MessageBox.Show(this, question, Resources.Confirm, MessageBoxButtons.YesNo) == DialogResult.Yes;
		}
		#endregion

		#region Log
		/// <summary>
		/// Shows a line in the window's log.
		/// </summary>
		internal void Log(string line)
		{
			_Feedback.WriteLine(line);
		}

		/// <summary>
		/// Writes into the log box as the text comes.
		/// </summary>
		class LogWriter : TextWriter
		{
			readonly MainForm _Form;

			public LogWriter(MainForm form)
			{
				_Form = form;
				// Fixed to "\r\n" instead of the platform's line end, so each WriteLine starts a
				// new line in the TextBox.
				NewLine = "\r\n";
			}

			public override Encoding Encoding
			{
				get { return Encoding.UTF8; }
			}

			public override void Write(char value)
			{
				// Single characters take the string path, so all text reaches the log box through
				// AppendText.
				Write(value.ToString());
			}

			public override void Write(string value)
			{
				// AppendText adds at the end of the text.
				_Form._Log.AppendText(value);
			}
		}
		#endregion
	}
}
