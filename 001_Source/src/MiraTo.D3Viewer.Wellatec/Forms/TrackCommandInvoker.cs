/*
 * Shares one integer value among registered track bars and runs the command whenever it changes;
 * bUpdating_ suppresses the ValueChanged events caused while the setter pushes the value to each
 * bar.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using MiraTo.D3Viewer.Wellatec.Command;

namespace MiraTo.D3Viewer.Wellatec.Forms
{
	/// <summary>
	/// スライダーで数値を選ぶインボーカー。値が変わるとコマンドを実行する
	/// </summary>
	public class TrackCommandInvoker : BaseCommandInvoker
	{
		private int iValue_;
		private bool bUpdating_;
		private ArrayList tbList_ = new ArrayList();

		public TrackCommandInvoker()
		{
		}

		public TrackCommandInvoker(ICommand command) : base(command)
		{
		}

		/// <summary>
		/// 現在の値。変わるとコマンドを実行する
		/// </summary>
		public int Value
		{
			get { return iValue_; }
			set
			{
				if (iValue_ == value)
				{
					return;
				}
				iValue_ = value;
				bUpdating_ = true;
				try
				{
					foreach (TrackBar tb in tbList_)
					{
						// Each bar gets the value clamped to its own range: 120 on a 1..50 bar
						// shows 50, while iValue_ keeps 120.
						tb.Value = Math.Max(tb.Minimum, Math.Min(tb.Maximum, value));
					}
				}
				finally
				{
					bUpdating_ = false;
				}
				InvokeCommand();
			}
		}

		public void Add(TrackBar tb)
		{
			// The bar is set before the handler is attached, so this ValueChanged runs no command.
			tb.Value = Math.Max(tb.Minimum, Math.Min(tb.Maximum, iValue_));
			tb.ValueChanged += new EventHandler(InvokeTrackCommand);
			tbList_.Add(tb);
		}

		protected override void EnableControls()
		{
			foreach (TrackBar tb in tbList_)
			{
				tb.Enabled = Enabled;
			}
		}

		private void InvokeTrackCommand(object sender, EventArgs e)
		{
			if (!bUpdating_)
			{
				Value = ((TrackBar)sender).Value;
			}
		}
	}
}
