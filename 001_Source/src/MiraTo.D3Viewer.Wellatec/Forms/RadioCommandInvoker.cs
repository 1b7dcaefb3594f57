/*
 * Keeps one selected value shared by a set of menu items and radio buttons, each mapped to its
 * value in values_. A user click sets Selected; the setter ignores an equal value, re-checks every
 * registered control to match, then runs the command through InvokeCommand. bUpdating_ stops the
 * CheckedChanged events raised during that re-check from feeding back into Selected.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using MiraTo.D3Viewer.Wellatec.Command;

namespace MiraTo.D3Viewer.Wellatec.Forms
{
	/// <summary>
	/// 複数の選択肢から1つを選ぶインボーカー。選択が変わるとコマンドを実行する
	/// </summary>
	public class RadioCommandInvoker : BaseCommandInvoker
	{
		private object selected_;
		private bool bUpdating_;
		private Hashtable values_ = new Hashtable();
		private ArrayList miList_ = new ArrayList();
		private ArrayList rbList_ = new ArrayList();

		public RadioCommandInvoker()
		{
		}

		public RadioCommandInvoker(ICommand command) : base(command)
		{
		}

		/// <summary>
		/// 選択されている値。変わるとコマンドを実行する
		/// </summary>
		public object Selected
		{
			get { return selected_; }
			set
			{
				// This is the static object.Equals, so boxed enum values compare by value and null
				// equals null; no command runs when the value is unchanged.
				if (Equals(selected_, value))
				{
					return;
				}
				selected_ = value;
				SetControlsChecked();
				InvokeCommand();
			}
		}

		public void Add(MenuItem mi, object value)
		{
			values_[mi] = value;
			mi.RadioCheck = true;
			mi.Checked = Equals(selected_, value);
			mi.Click += new EventHandler(InvokeMenuCommand);
			miList_.Add(mi);
		}

		public void Add(RadioButton rb, object value)
		{
			values_[rb] = value;
			rb.Checked = Equals(selected_, value);
			rb.CheckedChanged += new EventHandler(InvokeRadioCommand);
			rbList_.Add(rb);
		}

		protected override void EnableControls()
		{
			foreach (MenuItem mi in miList_)
			{
				mi.Enabled = Enabled;
			}
			foreach (RadioButton rb in rbList_)
			{
				rb.Enabled = Enabled;
			}
		}

		private void InvokeMenuCommand(object sender, EventArgs e)
		{
			Selected = values_[sender];
		}

		private void InvokeRadioCommand(object sender, EventArgs e)
		{
			// A radio button raises CheckedChanged both when it becomes checked and when it
			// becomes unchecked; only the newly checked one selects its value.
			if (!bUpdating_ && ((RadioButton)sender).Checked)
			{
				Selected = values_[sender];
			}
		}

		private void SetControlsChecked()
		{
			bUpdating_ = true;
			try
			{
				foreach (MenuItem mi in miList_)
				{
					mi.Checked = Equals(selected_, values_[mi]);
				}
				foreach (RadioButton rb in rbList_)
				{
					rb.Checked = Equals(selected_, values_[rb]);
				}
			}
			finally
			{
				bUpdating_ = false;
			}
		}
	}
}
