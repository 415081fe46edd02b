/*
 * Round-trips a window layout through LayoutSaver. One window is shown, changed and closed; then a
 * second window, with a new saver over the same store, is shown and must come back with the saved
 * layout. File mode and registry mode are both checked, as is the RestoreTagMismatch event, whose
 * handler can abort the restore. Each test ends by deleting what it saved.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanlaVel.U4N.Forms;
using Xunit;

namespace PelriRex.Tests
{
	public class LayoutSaverTests
	{
		/// <summary>
		/// A form with a list view, a split container and a sort manager, each registered with a
		/// LayoutSaver that saves in a file of its own for this test.
		/// </summary>
		class Window : IDisposable
		{
			/// <summary>
			/// Manual start position with fixed bounds gives a known 400 by 300 size, which the
			/// abort test expects to see unchanged.
			/// </summary>
			public readonly Form Form = new Form { Name = "TestForm", StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(40, 50, 400, 300) };
			public readonly ListView List = new ListView { Name = "TestList", View = View.Details };
			/// <summary>
			/// FixedPanel.Panel1 keeps Panel1's size when the container resizes, so a restored form
			/// size does not shift the saved splitter distance.
			/// </summary>
			public readonly SplitContainer Split = new SplitContainer { Name = "TestSplit", Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
			public readonly ListViewSortManager Sorter;
			public readonly LayoutSaver Saver;

			public Window(LayoutSaver saver)
			{
				Form.Controls.Add(Split);
				Split.Panel1.Controls.Add(List);
				List.Columns.Add("A", 50);
				List.Columns.Add("B", 60);
				List.Columns.Add("C", 70);
				Sorter = new ListViewSortManager(List);
				Saver = saver;
				Saver.LocationAssembly = typeof(LayoutSaverTests).Assembly;
				Saver.ParentForm = Form;
				// Every component must get a key to take part; the sort manager's key names its
				// own entry.
				Saver.SetLayoutSaverKey(Form, @"\");
				Saver.SetLayoutSaverKey(List, @"\");
				Saver.SetLayoutSaverKey(Split, @"\");
				Saver.SetLayoutSaverKey(Sorter, "TestForm.Sort");
			}

			public void Dispose()
			{
				Form.Dispose();
			}
		}

		static LayoutSaver FileSaver(string file)
		{
			// Each test passes its own GUID-named file, so tests and runs do not read each other's
			// layout.
			return new LayoutSaver(LayoutSaverRootFolder.CurrentUser_Company_Title) { LayoutFileName = file };
		}

		[Fact]
		public void FileModeRestoresFormListSplitAndSortOnANewSaver()
		{
			string file = Guid.NewGuid().ToString("N") + ".xml";
			using (Window first = new Window(FileSaver(file)))
			{
				first.Form.Show();
				// The changes are made after Show so they are not overwritten by a restore. No
				// save call is made: closing the form is expected to write the layout.
				first.Form.Bounds = new Rectangle(60, 70, 520, 410);
				first.List.Columns[1].Width = 111;
				first.List.Columns[2].DisplayIndex = 0;
				first.Split.SplitterDistance = 123;
				first.Sorter.Sort(2, SortOrder.Descending);
				first.Form.Close();
			}

			using (Window second = new Window(FileSaver(file)))
			{
				second.Form.Show();
				Assert.Equal(new Size(520, 410), second.Form.Size);
				Assert.Equal(111, second.List.Columns[1].Width);
				Assert.Equal(0, second.List.Columns[2].DisplayIndex);
				Assert.Equal(123, second.Split.SplitterDistance);
				Assert.Equal(2, second.Sorter.SortIndex);
				Assert.Equal(SortOrder.Descending, second.Sorter.SortOrder);
				// The assertion requires the deletion to succeed, which also leaves no layout
				// behind for later runs.
				Assert.True(second.Saver.DeleteAllSavedValues());
			}
		}

		[Fact]
		public void AMismatchedTagRaisesRestoreTagMismatchAndAbortKeepsTheLayout()
		{
			string file = Guid.NewGuid().ToString("N") + ".xml";
			using (Window first = new Window(FileSaver(file)))
			{
				first.Saver.SetLayoutSaverTag(first.Form, "1.0");
				first.Form.Show();
				first.Form.Size = new Size(530, 420);
				first.Form.Close();
			}

			using (Window second = new Window(FileSaver(file)))
			{
				second.Saver.SetLayoutSaverTag(second.Form, "2.0");
				RestoreTagMismatchEventArgs raised = null;
				// The handler records the event and sets AbortRestore, so the saved 530 by 420
				// size must not be applied and the form keeps 400 by 300.
				second.Saver.RestoreTagMismatch += delegate(object sender, RestoreTagMismatchEventArgs e) { raised = e; e.AbortRestore = true; };
				second.Form.Show();
				// SavedTag comes from the stored layout, CurrentTag from the second saver, and
				// Component is the form whose tags differ.
				Assert.Equal("1.0", raised.SavedTag);
				Assert.Equal("2.0", raised.CurrentTag);
				Assert.Same(second.Form, raised.Component);
				Assert.Equal(new Size(400, 300), second.Form.Size);
				second.Saver.DeleteAllSavedValues();
			}
		}

		[Fact]
		public void RegistryModeRestoresTheForm()
		{
			// The constructor that takes a LayoutSaverParentKey selects registry storage with no
			// file name, so both savers here use the same key under the current user.
			using (Window first = new Window(new LayoutSaver(LayoutSaverParentKey.CurrentUser_Company_Title)))
			{
				first.Form.Show();
				first.Form.Size = new Size(540, 430);
				first.Form.Close();
			}

			using (Window second = new Window(new LayoutSaver(LayoutSaverParentKey.CurrentUser_Company_Title)))
			{
				second.Form.Show();
				Assert.Equal(new Size(540, 430), second.Form.Size);
				Assert.True(second.Saver.DeleteAllSavedValues());
			}
		}
	}
}
