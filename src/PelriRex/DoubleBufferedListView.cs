/*
 * A list view that turns on double buffering as its control is created.
 */
using System.Windows.Forms;

namespace PelriRex
{
	class DoubleBufferedListView : ListView
	{
		protected override void OnCreateControl()
		{
			DoubleBuffered = true;
			base.OnCreateControl();
		}
	}
}
