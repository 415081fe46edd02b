/*
 * The LanlaVel.U4N example: a list of hosts sorted on column click by a ListViewSortManager, each
 * column in its own ColumnSortMode, and a LayoutSaver that remembers the window, the list's
 * columns and the sort between runs (in ~/.local/share/LanlaVel/SortAndLayout/LayoutSaver.xml).
 */
using System;
using System.Windows.Forms;
using LanlaVel.U4N.Forms;

namespace SortAndLayout
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Form form = new Form { Name = "HostsForm", Text = "Hosts", Width = 520, Height = 260 };
			ListView list = new ListView { Name = "HostsList", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
			form.Controls.Add(list);

			string[] titles = { "Host", "Users", "Last seen", "Address" };
			foreach (string title in titles)
			{
				list.Columns.Add(title, 120);
			}
			list.Items.Add(new ListViewItem(new[] { "gamma", "12", "2026-03-01", "10.0.0.25" }));
			list.Items.Add(new ListViewItem(new[] { "Alpha", "7", "2025-11-30", "10.0.0.3" }));
			list.Items.Add(new ListViewItem(new[] { "beta", "120", "2026-01-15", "192.168.1.9" }));
			list.Items.Add(new ListViewItem(new[] { "Delta", "45", "2024-07-04", "10.0.1.1" }));

			ListViewSortManager sortManager = new ListViewSortManager();
			ColumnSortMode[] modes = { ColumnSortMode.TextCaseInsensitive, ColumnSortMode.Number, ColumnSortMode.DateTime, ColumnSortMode.IPAddress };
			for (int index = 0; index < modes.Length; index++)
			{
				sortManager.SetColumnSortMode(list.Columns[index], modes[index]);
			}
			// joined to the list as the form loads, before the layout is restored: under Mono, a
			// list view whose handle is made before its form shows draws no header
			form.Load += delegate { sortManager.ListView = list; };

			LayoutSaver layoutSaver = new LayoutSaver(LayoutSaverRootFolder.CurrentUser_Company_Title, form);
			layoutSaver.SetLayoutSaverKey(form, @"\");
			layoutSaver.SetLayoutSaverKey(list, @"\");
			layoutSaver.SetLayoutSaverKey(sortManager, "HostsForm.HostsSort");
			Application.Run(form);
		}
	}
}
