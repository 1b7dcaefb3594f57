/*
 * Base for objects that bind a command to UI controls: it stores an ICommand and a receiver,
 * passes itself and the receiver to Execute when InvokeCommand runs, and calls the subclass's
 * EnableControls whenever Enabled is set.
 */
using MiraTo.D3Viewer.Wellatec.Command;

namespace MiraTo.D3Viewer.Wellatec.Forms
{
	public abstract class BaseCommandInvoker
	{
		protected object receiver_;
		private bool bEnabled_ = true;
		private ICommand command_;
		
		public BaseCommandInvoker()
		{
		}
		public BaseCommandInvoker(ICommand command)
		{
			command_ = command;
		}

		public object Receiver
		{
			get{return receiver_;}
			set{receiver_ = value;}
		}
		
		public bool Enabled
		{
			get{return bEnabled_;}
			set
			{
				bEnabled_ = value;
				// Runs on every set, even when the value is unchanged.
				EnableControls();
			}
		}

		public ICommand Command
		{
			get{return command_;}
			set{command_ = value;}
		}

		
		
		protected void InvokeCommand()
		{
			// Does nothing when no command is set.
			if(command_ != null)
			{
				command_.Execute(this, receiver_);
			}
		}
		protected abstract void EnableControls();
	}


}
