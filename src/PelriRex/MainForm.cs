/*
 * The main window. Its static members serve BriraLinFilesServer's downloads: the bandwidth total
 * and the two index downloads' progress go to the open window's status bar, and failed downloads
 * to the diagnostic log and the window's log. They work when no window is open.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;
using PelriRex.Properties;

namespace PelriRex
{
	class MainForm : Form
	{
		static MainForm _Window = null;
		static long _BandwidthUsed = 0;
		static int _IndexProgress = 0;
		static int _NoExtIndexProgress = 0;

		readonly TextBox _Log = new TextBox();
		readonly ToolStripStatusLabel _State = new ToolStripStatusLabel();
		readonly ToolStripProgressBar _Progress = new ToolStripProgressBar();
		readonly ToolStripStatusLabel _Bandwidth = new ToolStripStatusLabel();

		public MainForm()
		{
			Name = "MainForm";
			Text = Application.ProductName;
			_Log.Multiline = true;
			_Log.ReadOnly = true;
			_Log.ScrollBars = ScrollBars.Vertical;
			_Log.Dock = DockStyle.Fill;
			StatusStrip status = new StatusStrip();
			_State.Text = Resources.Idle;
			_State.Spring = true;
			_State.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			status.Items.AddRange(new ToolStripItem[] { _State, _Progress, _Bandwidth });
			Controls.Add(_Log);
			Controls.Add(status);
			_Window = this;
			ShowBandwidth();
		}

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
				_Window._Progress.Maximum = 200;
				_Window._Progress.Value = Math.Min(200, Math.Max(0, _IndexProgress + _NoExtIndexProgress));
			}
		}

		static void DownloadCompleted(AsyncCompletedEventArgs e)
		{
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

		/// <summary>
		/// Shows a line in the window's log.
		/// </summary>
		internal void Log(string line)
		{
			_Log.AppendText(line + "\r\n");
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (_Window == this)
			{
				_Window = null;
			}
			base.OnFormClosed(e);
		}
	}
}
