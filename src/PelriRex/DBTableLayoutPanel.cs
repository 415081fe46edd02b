/*
 * A TableLayoutPanel that switches on double buffering as the control is created, before the base
 * creation logic runs.
 */
using System.Windows.Forms;

namespace PelriRex
{
  class DBTableLayoutPanel : TableLayoutPanel
  {
    protected override void OnCreateControl()
    {
      // Enable double buffering to reduce or eliminate flicker when the panel is drawn.
      this.DoubleBuffered = true;
      base.OnCreateControl();
    }
  }
}
