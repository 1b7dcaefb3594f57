/*
 * Concrete invoker that attaches one command to any number of menu items and buttons. A click on
 * any added control, or a call to PerformClick, runs the command, and setting Enabled copies the
 * state onto every registered control.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using MiraTo.D3Viewer.Wellatec.Command;

namespace MiraTo.D3Viewer.Wellatec.Forms
{
	public class CommandInvoker : BaseCommandInvoker
	{
		ArrayList miList_ = new ArrayList();
		ArrayList btnList_ = new ArrayList();

		public CommandInvoker()
			: base()
		{
		}
		public CommandInvoker(ICommand command)
			: base(command)
		{
		}

		public void Add(MenuItem mi)
		{
			// Adding the same control twice subscribes twice, so one click would run the command
			// twice.
			mi.Click+= new EventHandler(InvokeCommand);
			miList_.Add(mi);
		}
		public void Add(Button btn)
		{
			btn.Click+= new EventHandler(InvokeCommand);
			// Added controls keep their own Enabled state until Enabled is next set.
			btnList_.Add(btn);
		}


		public void PerformClick()
		{
			// Runs the command without any control event, and does so even while Enabled is false.
			InvokeCommand();
		}
		protected override void EnableControls()
		{
			foreach(MenuItem mi in miList_)
			{
				mi.Enabled = Enabled;
			}
			foreach(Button btn in btnList_)
			{
				btn.Enabled = Enabled;
			}
		}
		private void CommandEnableChanged(object sender, EventArgs e)
		{
			EnableControls();
		}

		private void InvokeCommand(object sender, EventArgs e)
		{
			InvokeCommand();
		}
		
	}
}
