/*
 * Implements the main viewer window's menu and toolbar actions as ICommand classes. Each Execute
 * casts the receiver to MainForm, and where a typed control drives it, casts the invoker to an
 * on/off, radio or track invoker. Most view commands read the loaded D3ViewerData from the form's
 * viewer control, skip their change when no data is loaded, and otherwise write one setting into
 * its ApplicationData. The two screenshot commands share a base that captures the viewer image,
 * scales it to the page margins in the print handler and disposes it in finally. The two palette
 * commands build a 256-colour user table from the top row of a chosen image.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using MiraTo.D3Viewer.Core;
using MiraTo.D3Viewer.Wellatec.Forms;
using MiraTo.D3Viewer.Wellatec.Resources;

namespace MiraTo.D3Viewer.Wellatec.Command
{
	/// <summary>
	/// Copies the viewer's current image to the clipboard. An InvalidOperationException or an
	/// ExternalException is reported with the copy-bitmap error message instead of propagating.
	/// </summary>
	public class EditCopyCommand : ICommand
	{
		#region Public Constructors

		public EditCopyCommand()
		{
		}
		#endregion Public Constructors
		public void Execute(object invoker, Object receiver)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				MainForm form = (MainForm)receiver;
				Image image = form.D3ViewerControl.GetImage();
				Clipboard.SetDataObject(image);
			}
			catch (InvalidOperationException)
			{
				D3ViewerMB.ShowError(Messages.ErrCopyBitmap);
			}
			catch (System.Runtime.InteropServices.ExternalException)
			{
				D3ViewerMB.ShowError(Messages.ErrCopyBitmap);
			}
			// Reached after success or after either caught exception, so the wait cursor is
			// cleared in all three cases.
			Cursor.Current = Cursors.Default;
		}
	}
	public class FileCloseCommand : ICommand
	{
		#region Public Constructors

		public FileCloseCommand()
		{
		}
		#endregion Public Constructors
		#region ICommand Implements
		public void Execute(object invoker, Object receiver)
		{
			MainForm form = (MainForm)receiver;
			if (form.D3ViewerControl.D3ViewerData != null)
			{
				D3ViewerData data = form.D3ViewerControl.D3ViewerData;
				// The form is detached from the data before the data is disposed, so the form no
				// longer refers to it at the moment it is released.
				form.SetData(null);
				data.Dispose();
			}
			// Runs even when no data was loaded, so closing with nothing open still clears the
			// title and refreshes the invokers.
			form.SetTitle(null);
			form.UpdateInvokers();
		}
		#endregion
	}
	public class FileOpenCommand : ICommand
	{
		#region Public Constructors

		public FileOpenCommand()
		{
		}
		#endregion Public Constructors
		#region ICommand Implements
		/// <summary>
		/// Cancelling the dialog returns with no change. Otherwise the chosen path goes to the
		/// application singleton's Load.
		/// </summary>
		public void Execute(object invoker, Object receiver)
		{
			MainForm form = (MainForm)receiver;

			if (form.OpenTdvFileDialog.ShowDialog(form) != DialogResult.OK)
			{
				return;
			}

			// The form's own cursor is saved and put back in finally, so it returns even if Load
			// throws; the exception itself still propagates to the caller.
			Cursor oldCursor = form.Cursor;
			form.Cursor = Cursors.WaitCursor;
			try
			{
				D3ViewerApp.Instance.Load(form.OpenTdvFileDialog.FileName);
			}
			finally
			{
				form.Cursor = oldCursor;
			}
		}
		#endregion

	}
	/// <summary>
	/// Base for the print and preview commands. A subclass calls PrevExecute to capture the image,
	/// attaches pd_PrintPage to a PrintDocument, and calls AfterExecute in finally to dispose
	/// whatever image image_ holds at that point.
	/// </summary>
	public abstract class ScreenShotBaseCommand : ICommand
	{
		#region Public Constructors

		public ScreenShotBaseCommand()
		{
		}
		#endregion Public Constructors

		/// <summary>
		/// Holds the captured image, which pd_PrintPage may swap for a scaled copy. It is kept in a
		/// field rather than a local so that AfterExecute disposes the latest one.
		/// </summary>
		protected Image image_;

		protected void PrevExecute(MainForm form)
		{
			image_ = form.D3ViewerControl.GetImage();
		}

		protected void AfterExecute()
		{
			if (image_ != null)
			{
				image_.Dispose();
				image_ = null;
			}
		}
		#region ICommand Implements

		public abstract void Execute(object invoker, object receiver);
		#endregion
		/// <summary>
		/// Draws image_ at the top-left of the page margins, at a size equal to its pixel width and
		/// height, first shrinking it if either side exceeds the margins; the image is never
		/// enlarged. The smaller of the two ratios is used so that both sides fit. For margins
		/// 650x900 and an image 1300x600, the ratios are 0.5 and 1.5, so the scale is 0.5 and the
		/// result is 650x300.
		/// </summary>
		protected void pd_PrintPage(object sender, PrintPageEventArgs e)
		{
			Rectangle rect = e.MarginBounds;

			if (rect.Width < image_.Width || rect.Height < image_.Height)
			{
				double scaleHorz = (double)rect.Width / image_.Width;
				double scaleVert = (double)rect.Height / image_.Height;

				double scale = scaleHorz < scaleVert ? scaleHorz : scaleVert;

				Image temp = StretchImage(image_, scale);

				// The unscaled image is disposed and replaced. A second PrintPage call, as when a
				// preview renders again, then finds an image that already fits and does not scale
				// it again.
				image_.Dispose();
				image_ = null;
				image_ = temp;
			}

			rect.Width = image_.Width;
			rect.Height = image_.Height;
			e.Graphics.DrawImage(image_, rect);
			// The whole screenshot is a single page.
			e.HasMorePages = false;
		}

		/// <summary>
		/// Returns a new bitmap scaled by dRatio, with each side truncated to int: 1300x600 at 0.5
		/// gives 650x300. The original is not modified, and the caller owns the returned bitmap.
		/// </summary>
		private Image StretchImage(Image orgImage, double dRatio)
		{
			Size szNew = new Size((int)(orgImage.Size.Width * dRatio), (int)(orgImage.Size.Height * dRatio));
			Image stretchImage = new Bitmap(szNew.Width, szNew.Height);
			using (Graphics grp = Graphics.FromImage(stretchImage))
			{
				grp.DrawImage(orgImage, 0, 0, stretchImage.Width, stretchImage.Height);
			}

			return stretchImage;
		}
	}
	public class FilePreviewScreenShotCommand : ScreenShotBaseCommand
	{
		#region Public Constructors

		public FilePreviewScreenShotCommand()
		{
		}
		#endregion Public Constructors

		#region CommandPattern Methods
		/// <summary>
		/// Shows the captured image in the form's shared preview dialog. Any exception is shown as
		/// a message, and the image is released in finally.
		/// </summary>
		public override void Execute(object invoker, Object receiver)
		{
			try
			{
				MainForm form = (MainForm)receiver;

				PrevExecute(form);

				PrintDocument pd = new PrintDocument();
				pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);

				PrintPreviewDialog dialog = form.ScreenShotPreviewDialog;
				dialog.Document = pd;

				dialog.ShowDialog();

				// The dialog is held by the form and reused, so its document is detached after
				// each showing.
				dialog.Document = null;
			}
			catch (Exception e)
			{
				D3ViewerMB.ShowError(e.Message);
			}
			finally
			{
				AfterExecute();
			}
		}
		#endregion
	}
	public class FilePrintScreenShotCommand : ScreenShotBaseCommand
	{
		#region Public Constructors

		public FilePrintScreenShotCommand()
		{
		}
		#endregion Public Constructors
		#region CommandPattern Methods
		/// <summary>
		/// Uses the same capture and page handler as the preview, but prints through a new print
		/// dialog, and only when the user confirms with OK.
		/// </summary>
		public override void Execute(object invoker, Object receiver)
		{
			try
			{
				PrevExecute((MainForm)receiver);

				PrintDocument pd = new PrintDocument();
				pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);
		
				PrintDialog dialog = new PrintDialog();
				dialog.Document = pd;

				if (dialog.ShowDialog() == DialogResult.OK)
				{
					pd.Print();
				}
			}
			catch (Exception e)
			{
				D3ViewerMB.ShowError(e.Message);
			}
			finally
			{
				AfterExecute();
			}
		}
		#endregion
	}
	public class ViewAnyZAxixMagCommand : ICommand
	{
		#region Public Constructors

		public ViewAnyZAxixMagCommand()
		{
		}
		#endregion Public Constructors
		#region ICommand Implements
		/// <summary>
		/// Switches the Z magnification between free entry and the track bar. While the invoker is
		/// checked, the track bar is disabled. When it is unchecked, the track bar's own command is
		/// run with its current value and ZMag is copied from it, so the track bar value takes
		/// effect again.
		/// </summary>
		public void Execute(object invoker, Object receiver)
		{
			OnOffCommandInvoker invoker_ = (OnOffCommandInvoker)invoker;
			MainForm form = (MainForm)receiver;

			form.CanInputZAxixMag = invoker_.Checked;
			form.ZAxisInvoker.Enabled = !invoker_.Checked;
			if (!invoker_.Checked)
			{
				form.ZAxisInvoker.Value = form.ZAxisInvoker.Value;
				form.ZAxisInvoker.Command.Execute(form.ZAxisInvoker, form);

				form.ZMag = form.ZAxisInvoker.Value;
			}
		}
		#endregion
	}
	public class ViewD2DispMethodCommand : ICommand
	{
		#region Public Constructors

		public ViewD2DispMethodCommand()
		{
		}
		#endregion Public Constructors
		#region ICommand Implements
		/// <summary>
		/// Applies the radio selection as the 2D display method when ApplicationData accepts it.
		/// Otherwise the radio is set back to the current mode, so the control matches what is
		/// shown.
		/// </summary>
		public void Execute(object invoker, Object receiver)
		{
			RadioCommandInvoker invoker_ = (RadioCommandInvoker)invoker;
			MainForm form = (MainForm)receiver;
			D3ViewerData data = form.D3ViewerControl.D3ViewerData;
			if (data != null)
			{
				DisplayMethods method = (DisplayMethods)invoker_.Selected;
				if (data.ApplicationData.IsValidD2DispMode(method))
				{
					data.ApplicationData.D2DispMode = method;
				}
				else
				{
					invoker_.Selected = data.ApplicationData.D2DispMode;
				}
			}
		}
		#endregion
	}
	public class ViewD2PseudoUserCommand : ICommand
	{
		#region Public Constructors

		public ViewD2PseudoUserCommand()
		{
		}
		#endregion Public Constructors

		#region ICommand Implements
		/// <summary>
		/// Builds a 256-entry palette in which entry i is the pixel at (i, 0) of a chosen image;
		/// pixels past column 255 and all other rows are ignored. The palette is then applied as
		/// the 2D user pseudo colour with surface display.
		/// </summary>
		public void Execute(object invoker, Object receiver)
		{
			OpenFileDialog od = new OpenFileDialog();
			od.Filter = "画像ファイル|*.jpg;*.png;*.gif;*.bmp";
			DialogResult rt = od.ShowDialog();
			if (rt == DialogResult.OK)
			{
				Bitmap myImage = null;
				try
				{
					// Create a new image.
					myImage = (Bitmap)Image.FromFile(od.FileName);
				}
				catch
				{
					// Any failure to load the file or cast it to Bitmap ends the command with a
					// message and no change.
					MessageBox.Show(MessageResource.GetMessage("ErrLoadFile"));
					return;
				}
				
				// 画像は256px 必要
				if (myImage.Width < 256)
				{
					myImage.Dispose();
					MessageBox.Show(MessageResource.GetMessage("ImageWidthTooSmall"));
					return;
				}

				// パレット色の配列を作成
				Color[] tmpPalette = new Color[256];
				for (int i = 0; i < 256; i++)
				{
					tmpPalette[i] = myImage.GetPixel(i, 0);
				}
				myImage.Dispose();
				
				// The loaded data is looked up only after the file has been read. Without data,
				// the palette that was built is discarded.
				MainForm form = (MainForm)receiver;
				D3ViewerData data = form.D3ViewerControl.D3ViewerData;
				if (data != null)
				{
					// ユーザーパレットを作成、ユーザパレットに設定
					data.ApplicationData.D2PseudoPalette = tmpPalette;
					data.ApplicationData.D2PseudoColor = PseudoColors.User;
					data.ApplicationData.D2DispMode = DisplayMethods.Surface;
				}
			}
		}
		#endregion
	}
	public class ViewD2VisibleOnOffCommand : ICommand
	{
		#region Public Constructors

		public ViewD2VisibleOnOffCommand()
		{
		}
		#endregion Public Constructors
		#region ICommand Implements
		public void Execute(object invoker, Object receiver)
		{
			OnOffCommandInvoker invoker_ = (OnOffCommandInvoker)invoker;
			MainForm form = (MainForm)receiver;
			D3ViewerData data = form.D3ViewerControl.D3ViewerData;
			if (data != null)
			{
				data.ApplicationData.D2Visible = invoker_.Checked;
			}
		}
		#endregion
	}
	public class ViewDispMethodCommand : ICommand
	{
		#region Public Constructors

		public ViewDispMethodCommand()
		{
		}
		#endregion Public Constructors
		#region ICommand Implements
		/// <summary>
		/// Same accept-or-revert rule as the 2D display method command, but checked and stored
		/// against the 3D display mode.
		/// </summary>
		public void Execute(object invoker, Object receiver)
		{
			RadioCommandInvoker invoker_ = (RadioCommandInvoker)invoker;
			MainForm form = (MainForm)receiver;
			D3ViewerData data = form.D3ViewerControl.D3ViewerData;
			if (data != null)
			{
				DisplayMethods method = (DisplayMethods)invoker_.Selected;
				if (data.ApplicationData.IsValidD3DispMode(method))
				{
					data.ApplicationData.D3DispMode = method;
				}
				else
				{
					invoker_.Selected = data.ApplicationData.D3DispMode;
				}
			}
		}
		#endregion
	}
	public class ViewInvertZOnOffCommand : ICommand
	{
		#region Public Constructors

		public ViewInvertZOnOffCommand()
		{
		}
		#endregion Public Constructors
		#region ICommand Implements
		public void Execute(object invoker, Object receiver)
		{
			OnOffCommandInvoker invoker_ = (OnOffCommandInvoker)invoker;
			MainForm form = (MainForm)receiver;
			D3ViewerData data = form.D3ViewerControl.D3ViewerData;
			if (data != null)
			{
				data.ApplicationData.InvertZ = invoker_.Checked;
			}
		}
		#endregion
	}

	public class ViewMeshColorCommand : ICommand
	{
		#region Public Constructors

		public ViewMeshColorCommand()
		{
		}
		#endregion Public Constructors
		#region ICommand Implements
		/// <summary>
		/// The colour dialog is offered only when data is loaded. Cancelling leaves the mesh colour
		/// as it was.
		/// </summary>
		public void Execute(object invoker, Object receiver)
		{
			MainForm form = (MainForm)receiver;
			D3ViewerData data = form.D3ViewerControl.D3ViewerData;
			if (data != null)
			{
				ColorDialog dialog = new ColorDialog();
				DialogResult result = dialog.ShowDialog(form);
				if (result == DialogResult.OK)
				{
					data.ApplicationData.MeshColor = dialog.Color;
				}
			}
		}
		#endregion
	}
	public class ViewMeshDivideCountCommand : ICommand
	{
		#region Public Constructors

		public ViewMeshDivideCountCommand()
		{
		}
		#endregion Public Constructors
		#region ICommand Implements
		public void Execute(object invoker, Object receiver)
		{
			TrackCommandInvoker invoker_ = (TrackCommandInvoker)invoker;
			MainForm form = (MainForm)receiver;
			D3ViewerData data = form.D3ViewerControl.D3ViewerData;
			if (data != null)
			{
				// One track value sets both the X and the Y division counts, so this command keeps
				// the mesh divided equally in both directions.
				data.ApplicationData.MeshDivideCountX = invoker_.Value;
				data.ApplicationData.MeshDivideCountY = invoker_.Value;
			}
		}
		#endregion
	}
	public class ViewMeshOnOffCommand : ICommand
	{
		#region Public Constructors

		public ViewMeshOnOffCommand()
		{
		}
		#endregion Public Constructors
		#region ICommand Implements
		public void Execute(object invoker, Object receiver)
		{
			OnOffCommandInvoker invoker_ = (OnOffCommandInvoker)invoker;
			MainForm form = (MainForm)receiver;
			D3ViewerData data = form.D3ViewerControl.D3ViewerData;
			if (data != null)
			{
				data.ApplicationData.MeshEnable = invoker_.Checked;
			}
			// Runs after the change and even without data, so the invokers are refreshed to the
			// new mesh state.
			form.UpdateInvokers();
		}
		#endregion
	}
	public class ViewPerspectiveOnOffCommand : ICommand
	{
		#region Public Constructors

		public ViewPerspectiveOnOffCommand()
		{
		}
		#endregion Public Constructors
		#region ICommand Implements
		public void Execute(object invoker, Object receiver)
		{
			OnOffCommandInvoker invoker_ = (OnOffCommandInvoker)invoker;
			MainForm form = (MainForm)receiver;
			D3ViewerData data = form.D3ViewerControl.D3ViewerData;
			if (data != null)
			{
				data.ApplicationData.EnablePerspective = invoker_.Checked;
			}
		}
		#endregion
	}
	public class ViewPseudoUserCommand : ICommand
	{
		#region Public Constructors

		public ViewPseudoUserCommand()
		{
		}
		#endregion Public Constructors

		#region ICommand Implements
		/// <summary>
		/// Reads the palette the same way as the 2D variant, but sets the 3D palette and pseudo
		/// colour. It switches to surface display by setting the form's radio invoker rather than
		/// writing the mode directly.
		/// </summary>
		public void Execute(object invoker, Object receiver)
		{
			OpenFileDialog od = new OpenFileDialog();
			od.Filter = "画像ファイル|*.jpg;*.png;*.gif;*.bmp";
			DialogResult rt = od.ShowDialog();
			if (rt == DialogResult.OK)
			{
				Bitmap myImage = null;
				try
				{
					// Create a new image.
					myImage = (Bitmap)Image.FromFile(od.FileName);
				}
				catch
				{
					MessageBox.Show(MessageResource.GetMessage("ErrLoadFile"));
					return;
				}
				
				// 画像は256px 必要
				if (myImage.Width < 256)
				{
					myImage.Dispose();
					MessageBox.Show(MessageResource.GetMessage("ImageWidthTooSmall"));
					return;
				}

				// パレット色の配列を作成
				Color[] tmpPalette = new Color[256];
				for (int i = 0; i < 256; i++)
				{
					tmpPalette[i] = myImage.GetPixel(i, 0);
				}
				myImage.Dispose();
				
				MainForm form = (MainForm)receiver;
				D3ViewerData data = form.D3ViewerControl.D3ViewerData;
				if (data != null)
				{
					// ユーザーパレットを作成、ユーザパレットに設定
					data.ApplicationData.PseudoPalette = tmpPalette;
					data.ApplicationData.PseudoColor = PseudoColors.User;
					form.DispMethodInvoker.Selected = DisplayMethods.Surface;
				}
			}
		}
		#endregion
	}
	public class ViewResetCommand : ICommand
	{
		#region Public Constructors

		public ViewResetCommand()
		{
		}
		#endregion Public Constructors
		#region ICommand Implements
		/// <summary>
		/// Returns the invokers to their defaults: texture display, a Z magnification of 1 in both
		/// the track bar and ZMag, the Z option off and the scale on. The viewer control is reset
		/// last.
		/// </summary>
		public void Execute(object invoker, Object receiver)
		{
			MainForm form = (MainForm)receiver;
			form.DispMethodInvoker.Selected = DisplayMethods.Texture;
			form.ZAxisInvoker.Value = 1;
			form.ZMag = 1;
			form.ZOptionInvoker.Checked = false;
			form.ScaleInvoker.Checked = true;
			form.D3ViewerControl.Reset();
		}
		#endregion
	}
	public class ViewScaleOnOffCommand : ICommand
	{
		#region Public Constructors

		public ViewScaleOnOffCommand()
		{
		}
		#endregion Public Constructors

		#region ICommand Implements
		public void Execute(object invoker, Object receiver)
		{
			OnOffCommandInvoker invoker_ = (OnOffCommandInvoker)invoker;
			MainForm form = (MainForm)receiver;
			D3ViewerData data = form.D3ViewerControl.D3ViewerData;
			if (data != null)
			{
				// A single check turns the axes and the scale lines on or off together.
				data.ApplicationData.D3DispAxes = invoker_.Checked;
				data.ApplicationData.D3DispScaleLine = invoker_.Checked;
			}
		}
		#endregion
	}
	public class ViewZAxis1xCommand : ICommand
	{
		#region Public Constructors

		public ViewZAxis1xCommand()
		{
		}
		#endregion Public Constructors
		#region ICommand Implements
		/// <summary>
		/// Sets the Z magnification back to 1 through whichever input is active: the track bar
		/// while free entry is off, otherwise ZMag directly.
		/// </summary>
		public void Execute(object invoker, Object receiver)
		{
			MainForm form = (MainForm)receiver;
			if (!form.CanInputZAxixMag)
			{
				// Track Barの値をリセット
				form.ZAxisInvoker.Value = 1;
			}
			else
			{
				form.ZMag = 1;
			}
		}
		#endregion
	}
	public class ViewZAxisCommand : ICommand
	{
		#region Public Constructors

		public ViewZAxisCommand()
		{
		}
		#endregion Public Constructors
		#region ICommand Implements
		public void Execute(object invoker, Object receiver)
		{
			TrackCommandInvoker invoker_ = (TrackCommandInvoker)invoker;
			MainForm form = (MainForm)receiver;
			D3ViewerData data = form.D3ViewerControl.D3ViewerData;
			if (data != null)
			{
				// Writes the track value as the Z ratio under a wait cursor. With no data loaded,
				// the value is ignored.
				Cursor.Current = Cursors.WaitCursor;
				data.ApplicationData.D3RatioZ = invoker_.Value;
				Cursor.Current = Cursors.Default;
			}
		}
		#endregion
	}
}
