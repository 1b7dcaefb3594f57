/*
 * Keeps one on/off state in step across registered menu items and check boxes, and calls
 * InvokeCommand when the user toggles one. A menu click flips the state, pushes it to every
 * control, then invokes once; a check box change copies its state to the menu items and invokes
 * unless that change came from the menu path.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using MiraTo.D3Viewer.Wellatec.Command;

namespace MiraTo.D3Viewer.Wellatec.Forms
{
	public class OnOffCommandInvoker : BaseCommandInvoker
	{
		private bool			bChecked_;
		/// <summary>
		/// True only while a menu click sets the check boxes, so the CheckedChanged events this
		/// raises do not invoke the command a second time.
		/// </summary>
		private bool			bUpdating_;
		private ArrayList		miList_ = new ArrayList();
		private ArrayList		cbxList_ = new ArrayList();

		public OnOffCommandInvoker()
		{
		}


		public OnOffCommandInvoker( ICommand command ) : base( command )
		{
		}


		public bool Checked
		{
			get 
			{
				return bChecked_;
			}
			set
			{
				bChecked_ = value;

				SetMenuItemChecked();
				SetCheckBoxChecked();
			}
		}


		public void Add( MenuItem mi )
		{
			mi.Checked = bChecked_;
			mi.Click += new EventHandler( InvokeMenuCommand );

			miList_.Add( mi );
		}


		public void Add( CheckBox cbx )
		{
			cbx.Checked = bChecked_;
			cbx.CheckedChanged += new EventHandler( InvokeCheckCommand );

			cbxList_.Add( cbx );
		}


		protected override void EnableControls()
		{
			foreach ( MenuItem mi in miList_ )
			{
				mi.Enabled = Enabled;
			}

			foreach ( CheckBox cbx in cbxList_ )
			{
				cbx.Enabled = Enabled;
			}
		}


		private void InvokeMenuCommand( object sender, EventArgs e )
		{
			MenuItem mi = (MenuItem)sender;

			// The new state is the inverse of the clicked item's mark: a checked item turns
			// everything off.
			bChecked_ = !mi.Checked;

			SetMenuItemChecked();
			bUpdating_ = true;
			SetCheckBoxChecked();
			bUpdating_ = false;
			InvokeCommand();
		}


		private void InvokeCheckCommand( object sender, EventArgs e )
		{
			CheckBox cbx = (CheckBox)sender;
			bChecked_ = cbx.Checked;

			SetMenuItemChecked();

			// Skipped during a menu click, because InvokeMenuCommand calls InvokeCommand itself
			// once the boxes are set.
			if ( !bUpdating_ )
			{
				InvokeCommand();
			}
		}



		private void SetMenuItemChecked()
		{
			foreach ( MenuItem mi in miList_ )
			{
				mi.Checked = bChecked_;
			}
		}


		private void SetCheckBoxChecked()
		{
			foreach ( CheckBox cbx in cbxList_ )
			{
				cbx.Checked = bChecked_;
			}
		}
	}
}
