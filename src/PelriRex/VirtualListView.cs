/*
 * A checkbox list view whose checked state is taken from the ListViewItem kept in each row's Tag.
 * A click in the checkbox area raises ItemChecked and redraws that row, and each draw copies the
 * stored state onto the row.
 */
using System;
using System.Windows.Forms;

namespace PelriRex
{
	class VirtualListView : DoubleBufferedListView
	{
		protected override void OnCreateControl()
		{
			CheckBoxes = true;
			base.OnCreateControl();
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			ListViewItem Item = GetItemAt(e.X, e.Y);
			if (Item != null)
			{
				// A click between the left edge of the item's bounds and the item's position falls
				// in the checkbox area.
				if (e.X < Item.Position.X && e.X > Item.Bounds.Left)
				{
					OnItemChecked(new ItemCheckedEventArgs(Item));
					RedrawItems(Item.Index, Item.Index, false);
				}
			}

			base.OnMouseClick(e);
		}

		protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
		{
			e.DrawDefault = true;
			base.OnDrawColumnHeader(e);
		}

		protected override void OnDrawItem(DrawListViewItemEventArgs e)
		{
			e.DrawDefault = true;
			if (!e.Item.Checked) { e.Item.Checked = true; e.Item.Checked = false; }
			e.Item.Checked = ((ListViewItem)e.Item.Tag).Checked;
			base.OnDrawItem(e);
		}
	}
}
