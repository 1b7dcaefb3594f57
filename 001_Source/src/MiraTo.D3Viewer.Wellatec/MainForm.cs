/*
 * Main window that builds the 3D view, a bottom 2D view, a menu and a tabbed side panel, all
 * driven by command invokers whose Receiver is this form. A menu item and a side-panel control
 * that share an invoker stay in sync through it. SetData swaps the displayed data and moves the
 * ApplicationData.Change subscription to the new data; UpdateInvokers then enables the
 * data-dependent invokers and copies the data's settings into their checked, selected and slider
 * states. The numeric Z box writes D3RatioZ directly, only while any-magnification input is on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiraTo.D3Viewer.Core;
using MiraTo.D3Viewer.Wellatec.Command;
using MiraTo.D3Viewer.Wellatec.CustomControls;
using MiraTo.D3Viewer.Wellatec.Forms;

namespace MiraTo.D3Viewer.Wellatec
{
	/// <summary>
	/// メインウインドウ: 3D ビューワと、メニュー・サイドパネルのコマンド
	/// </summary>
	public class MainForm : Form
	{
		#region フィールド

		private D3ViewerControl d3ViewerControl_;
		private D2ViewerControl d2ViewerControl_;
		private OpenFileDialog openTdvFileDialog_;
		private PrintPreviewDialog screenShotPreviewDialog_;
		private NumericUpDown zMagInput_;
		private bool bCanInputZAxixMag_;

		private CommandInvoker fileOpenInvoker_;
		private CommandInvoker resetInvoker_;
		private OnOffCommandInvoker zOptionInvoker_;
		private OnOffCommandInvoker scaleInvoker_;
		private OnOffCommandInvoker meshInvoker_;
		private OnOffCommandInvoker perspectiveInvoker_;
		private OnOffCommandInvoker invertZInvoker_;
		private OnOffCommandInvoker d2VisibleInvoker_;
		private RadioCommandInvoker dispMethodInvoker_;
		private RadioCommandInvoker d2DispMethodInvoker_;
		private TrackCommandInvoker zAxisInvoker_;
		private TrackCommandInvoker meshDivideCountInvoker_;
		private CommandInvoker meshColorInvoker_;
		/// <summary>
		/// Invokers usable only while data is loaded; UpdateInvokers enables or disables them as a
		/// group. fileOpenInvoker_ is not among them, so Open stays available.
		/// </summary>
		private BaseCommandInvoker[] dataInvokers_;

		#endregion

		public MainForm()
		{
			InitializeComponent();
			SetTitle(null);
			// InitializeComponent must run first: UpdateInvokers reads dataInvokers_ and the
			// viewer control that it creates.
			UpdateInvokers();
		}

		#region プロパティ

		public D3ViewerControl D3ViewerControl
		{
			get { return d3ViewerControl_; }
		}

		public OpenFileDialog OpenTdvFileDialog
		{
			get { return openTdvFileDialog_; }
		}

		public PrintPreviewDialog ScreenShotPreviewDialog
		{
			get { return screenShotPreviewDialog_; }
		}

		public CommandInvoker ResetInvoker
		{
			get { return resetInvoker_; }
		}

		public TrackCommandInvoker ZAxisInvoker
		{
			get { return zAxisInvoker_; }
		}

		public OnOffCommandInvoker ZOptionInvoker
		{
			get { return zOptionInvoker_; }
		}

		public OnOffCommandInvoker ScaleInvoker
		{
			get { return scaleInvoker_; }
		}

		public RadioCommandInvoker DispMethodInvoker
		{
			get { return dispMethodInvoker_; }
		}

		/// <summary>
		/// 数値入力の高さ倍率 (D3ViewerApp.MinZAxisAny～MaxZAxisAny)
		/// </summary>
		public double ZMag
		{
			get { return (double)zMagInput_.Value; }
			// Clamped before conversion because NumericUpDown.Value throws
			// ArgumentOutOfRangeException outside Minimum..Maximum.
			set { zMagInput_.Value = (decimal)Math.Max(D3ViewerApp.MinZAxisAny, Math.Min(D3ViewerApp.MaxZAxisAny, value)); }
		}

		/// <summary>
		/// 高さ倍率を数値で入力できるかどうか
		/// </summary>
		public bool CanInputZAxixMag
		{
			get { return bCanInputZAxixMag_; }
			set
			{
				bCanInputZAxixMag_ = value;
				// The box stays disabled without data even when the option is on.
				zMagInput_.Enabled = value && d3ViewerControl_.D3ViewerData != null;
			}
		}

		#endregion

		#region メソッド

		public void SetData(D3ViewerData data)
		{
			if (d3ViewerControl_.D3ViewerData != null)
			{
				// Unsubscribe from the old data first so its changes no longer toggle the 2D view.
				d3ViewerControl_.D3ViewerData.ApplicationData.Change -= new D3ViewerApplicationDataChangedEventHandler(ApplicationData_Change);
			}
			d3ViewerControl_.SetData(data);
			d2ViewerControl_.SetData(data);
			if (data != null)
			{
				data.ApplicationData.Change += new D3ViewerApplicationDataChangedEventHandler(ApplicationData_Change);
			}
			d2ViewerControl_.Visible = data != null && data.ApplicationData.D2Visible;
		}

		public void SetTitle(string fileName)
		{
			Text = (fileName == null) ? D3ViewerApp.AppName : fileName + " - " + D3ViewerApp.AppName;
		}

		/// <summary>
		/// データの有無で使えるコマンドを決め、チェック状態をデータに合わせる
		/// </summary>
		public void UpdateInvokers()
		{
			D3ViewerData data = d3ViewerControl_.D3ViewerData;
			foreach (BaseCommandInvoker invoker in dataInvokers_)
			{
				invoker.Enabled = data != null;
			}
			if (data != null)
			{
				D3ViewerApplicationData app = data.ApplicationData;
				scaleInvoker_.Checked = app.D3DispAxes;
				perspectiveInvoker_.Checked = app.EnablePerspective;
				invertZInvoker_.Checked = app.InvertZ;
				meshInvoker_.Checked = app.MeshEnable;
				d2VisibleInvoker_.Checked = app.D2Visible;
				// Selected and Value run their commands when the data's value differs from the
				// invoker's current one.
				dispMethodInvoker_.Selected = app.D3DispMode;
				d2DispMethodInvoker_.Selected = app.D2DispMode;
				meshDivideCountInvoker_.Value = app.MeshDivideCountX;
				// Mesh color and divide count follow the mesh switch, overriding the blanket
				// enable above; the Z slider is disabled while numeric input is in use.
				meshColorInvoker_.Enabled = app.MeshEnable;
				meshDivideCountInvoker_.Enabled = app.MeshEnable;
				zAxisInvoker_.Enabled = !bCanInputZAxixMag_;
			}
			// Re-applies the property to refresh zMagInput_.Enabled for the current data.
			CanInputZAxixMag = bCanInputZAxixMag_;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (D3ViewerApp.Instance != null && D3ViewerApp.Instance.InitFile != null)
			{
				D3ViewerApp.Instance.Load(D3ViewerApp.Instance.InitFile);
			}
		}

		/// <summary>
		/// 2D 画像の表示・非表示をデータの設定に合わせる
		/// </summary>
		private void ApplicationData_Change(object sender, D3ViewerApplicationDataChangedEventArgs e)
		{
			d2ViewerControl_.Visible = ((D3ViewerApplicationData)sender).D2Visible;
		}

		private void zMagInput_ValueChanged(object sender, EventArgs e)
		{
			D3ViewerData data = d3ViewerControl_.D3ViewerData;
			// Typing into the box changes the data only when numeric input is on and data is
			// loaded.
			if (bCanInputZAxixMag_ && data != null)
			{
				data.ApplicationData.D3RatioZ = ZMag;
			}
		}

		private T NewInvoker<T>(T invoker) where T : BaseCommandInvoker
		{
			invoker.Receiver = this;
			return invoker;
		}

		private static MenuItem AddMenuItem(Menu parent, string text)
		{
			MenuItem mi = new MenuItem(text);
			parent.MenuItems.Add(mi);
			return mi;
		}

		private static T AddControl<T>(Control parent, T control, int x, int y, int width, int height, string text) where T : Control
		{
			control.SetBounds(x, y, width, height);
			control.Text = text;
			parent.Controls.Add(control);
			return control;
		}

		#endregion

		#region コンポーネントの初期化

		/// <summary>
		/// Creates the invokers first, then the menus and side-panel controls that Add registers
		/// with them; the file filter lists one lowercase *.ext pattern per FileTypes name, joined
		/// by semicolons.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			ClientSize = new Size(900, 620);
			StartPosition = FormStartPosition.CenterScreen;

			d3ViewerControl_ = new D3ViewerControl();
			d3ViewerControl_.Dock = DockStyle.Fill;
			d2ViewerControl_ = new D2ViewerControl();
			d2ViewerControl_.Dock = DockStyle.Bottom;
			d2ViewerControl_.Height = 240;
			d2ViewerControl_.Visible = false;
			d2ViewerControl_.Resize += delegate { d2ViewerControl_.AdjustFitRate(); };

			openTdvFileDialog_ = new OpenFileDialog();
			string patterns = string.Empty;
			foreach (string name in Enum.GetNames(typeof(FilePersisterFactory.FileTypes)))
			{
				patterns += (patterns.Length == 0 ? "" : ";") + "*." + name.ToLower();
			}
			openTdvFileDialog_.Filter = "3D data (" + patterns + ")|" + patterns + "|All files (*.*)|*.*";
			screenShotPreviewDialog_ = new PrintPreviewDialog();

			// インボーカー
			fileOpenInvoker_ = NewInvoker(new CommandInvoker(new FileOpenCommand()));
			CommandInvoker fileCloseInvoker = NewInvoker(new CommandInvoker(new FileCloseCommand()));
			CommandInvoker previewInvoker = NewInvoker(new CommandInvoker(new FilePreviewScreenShotCommand()));
			CommandInvoker printInvoker = NewInvoker(new CommandInvoker(new FilePrintScreenShotCommand()));
			CommandInvoker copyInvoker = NewInvoker(new CommandInvoker(new EditCopyCommand()));
			resetInvoker_ = NewInvoker(new CommandInvoker(new ViewResetCommand()));
			CommandInvoker zAxis1xInvoker = NewInvoker(new CommandInvoker(new ViewZAxis1xCommand()));
			meshColorInvoker_ = NewInvoker(new CommandInvoker(new ViewMeshColorCommand()));
			CommandInvoker pseudoUserInvoker = NewInvoker(new CommandInvoker(new ViewPseudoUserCommand()));
			CommandInvoker d2PseudoUserInvoker = NewInvoker(new CommandInvoker(new ViewD2PseudoUserCommand()));
			zOptionInvoker_ = NewInvoker(new OnOffCommandInvoker(new ViewAnyZAxixMagCommand()));
			scaleInvoker_ = NewInvoker(new OnOffCommandInvoker(new ViewScaleOnOffCommand()));
			meshInvoker_ = NewInvoker(new OnOffCommandInvoker(new ViewMeshOnOffCommand()));
			perspectiveInvoker_ = NewInvoker(new OnOffCommandInvoker(new ViewPerspectiveOnOffCommand()));
			invertZInvoker_ = NewInvoker(new OnOffCommandInvoker(new ViewInvertZOnOffCommand()));
			d2VisibleInvoker_ = NewInvoker(new OnOffCommandInvoker(new ViewD2VisibleOnOffCommand()));
			dispMethodInvoker_ = NewInvoker(new RadioCommandInvoker(new ViewDispMethodCommand()));
			d2DispMethodInvoker_ = NewInvoker(new RadioCommandInvoker(new ViewD2DispMethodCommand()));
			zAxisInvoker_ = NewInvoker(new TrackCommandInvoker(new ViewZAxisCommand()));
			meshDivideCountInvoker_ = NewInvoker(new TrackCommandInvoker(new ViewMeshDivideCountCommand()));
			dataInvokers_ = new BaseCommandInvoker[] {
				fileCloseInvoker, previewInvoker, printInvoker, copyInvoker, resetInvoker_, zAxis1xInvoker,
				meshColorInvoker_, pseudoUserInvoker, d2PseudoUserInvoker, zOptionInvoker_, scaleInvoker_, meshInvoker_,
				perspectiveInvoker_, invertZInvoker_, d2VisibleInvoker_, dispMethodInvoker_, d2DispMethodInvoker_,
				zAxisInvoker_, meshDivideCountInvoker_ };

			// メニュー
			MainMenu menu = new MainMenu();
			MenuItem file = AddMenuItem(menu, "&File");
			fileOpenInvoker_.Add(AddMenuItem(file, "&Open..."));
			fileCloseInvoker.Add(AddMenuItem(file, "&Close"));
			AddMenuItem(file, "-");
			previewInvoker.Add(AddMenuItem(file, "Print Pre&view..."));
			printInvoker.Add(AddMenuItem(file, "&Print..."));
			AddMenuItem(file, "-");
			AddMenuItem(file, "E&xit").Click += delegate { Close(); };
			MenuItem edit = AddMenuItem(menu, "&Edit");
			copyInvoker.Add(AddMenuItem(edit, "&Copy"));
			MenuItem view = AddMenuItem(menu, "&View");
			MenuItem dispMethod = AddMenuItem(view, "&Display Method");
			dispMethodInvoker_.Add(AddMenuItem(dispMethod, "&Raw Image"), DisplayMethods.Texture);
			dispMethodInvoker_.Add(AddMenuItem(dispMethod, "&Pseudo Color"), DisplayMethods.Surface);
			dispMethodInvoker_.Add(AddMenuItem(dispMethod, "&Wire Frame"), DisplayMethods.WireFrame);
			dispMethodInvoker_.Add(AddMenuItem(dispMethod, "&Brightness"), DisplayMethods.Brightness);
			pseudoUserInvoker.Add(AddMenuItem(view, "&User Palette..."));
			MenuItem d2DispMethod = AddMenuItem(view, "&2D Display Method");
			d2DispMethodInvoker_.Add(AddMenuItem(d2DispMethod, "&Raw Image"), DisplayMethods.Texture);
			d2DispMethodInvoker_.Add(AddMenuItem(d2DispMethod, "&Pseudo Color"), DisplayMethods.Surface);
			d2DispMethodInvoker_.Add(AddMenuItem(d2DispMethod, "&Brightness"), DisplayMethods.Brightness);
			d2PseudoUserInvoker.Add(AddMenuItem(view, "2D User Palette..."));
			d2VisibleInvoker_.Add(AddMenuItem(view, "2D &Visible"));
			AddMenuItem(view, "-");
			scaleInvoker_.Add(AddMenuItem(view, "&Scale"));
			perspectiveInvoker_.Add(AddMenuItem(view, "P&erspective"));
			invertZInvoker_.Add(AddMenuItem(view, "&Invert Z"));
			meshInvoker_.Add(AddMenuItem(view, "&Mesh"));
			meshColorInvoker_.Add(AddMenuItem(view, "Mesh &Color..."));
			AddMenuItem(view, "-");
			zAxis1xInvoker.Add(AddMenuItem(view, "Z &x1"));
			zOptionInvoker_.Add(AddMenuItem(view, "&Any Z Magnification"));
			resetInvoker_.Add(AddMenuItem(view, "&Reset"));
			Menu = menu;

			// サイドパネル
			Panel side = new Panel();
			side.Dock = DockStyle.Right;
			side.Width = 220;
			MenuTitlePanel title = new MenuTitlePanel();
			title.Dock = DockStyle.Top;
			title.Height = 60;
			fileOpenInvoker_.Add(AddControl(title, new LauncherMenuButton(), 8, 6, 64, 48, "Open"));
			copyInvoker.Add(AddControl(title, new LauncherMenuButton(), 76, 6, 64, 48, "Copy"));
			resetInvoker_.Add(AddControl(title, new LauncherMenuButton(), 144, 6, 64, 48, "Reset"));
			MenuTabControl tabs = new MenuTabControl();
			tabs.Dock = DockStyle.Fill;

			TabPage display = new TabPage("Display");
			MenuGroupBox method = AddControl(display, new MenuGroupBox(), 4, 4, 204, 126, "Display Method");
			dispMethodInvoker_.Add(AddControl(method, new CustomRadioButton(), 10, 22, 180, 22, "Raw Image"), DisplayMethods.Texture);
			dispMethodInvoker_.Add(AddControl(method, new CustomRadioButton(), 10, 46, 180, 22, "Pseudo Color"), DisplayMethods.Surface);
			dispMethodInvoker_.Add(AddControl(method, new CustomRadioButton(), 10, 70, 180, 22, "Wire Frame"), DisplayMethods.WireFrame);
			dispMethodInvoker_.Add(AddControl(method, new CustomRadioButton(), 10, 94, 180, 22, "Brightness"), DisplayMethods.Brightness);
			scaleInvoker_.Add(AddControl(display, new CustomCheckBox(), 14, 138, 180, 22, "Scale"));
			perspectiveInvoker_.Add(AddControl(display, new CustomCheckBox(), 14, 162, 180, 22, "Perspective"));
			invertZInvoker_.Add(AddControl(display, new CustomCheckBox(), 14, 186, 180, 22, "Invert Z"));
			pseudoUserInvoker.Add(AddControl(display, new StandardButton(), 14, 216, 180, 26, "User Palette..."));
			tabs.TabPages.Add(display);

			TabPage height = new TabPage("Height");
			MenuGroupBox ratio = AddControl(height, new MenuGroupBox(), 4, 4, 204, 190, "Z Magnification");
			CustomTrackBar zTrack = AddControl(ratio, new CustomTrackBar(), 10, 24, 184, 40, string.Empty);
			zTrack.Minimum = D3ViewerApp.MinZAxis;
			zTrack.Maximum = D3ViewerApp.MaxZAxis;
			zAxisInvoker_.Add(zTrack);
			zAxis1xInvoker.Add(AddControl(ratio, new StandardButton(), 10, 70, 80, 26, "x1"));
			zOptionInvoker_.Add(AddControl(ratio, new CustomCheckBox(), 10, 104, 184, 22, "Any Magnification"));
			zMagInput_ = AddControl(ratio, new NumericUpDown(), 10, 132, 120, 24, string.Empty);
			zMagInput_.DecimalPlaces = 2;
			zMagInput_.Minimum = (decimal)D3ViewerApp.MinZAxisAny;
			zMagInput_.Maximum = (decimal)D3ViewerApp.MaxZAxisAny;
			zMagInput_.Value = 1;
			zMagInput_.ValueChanged += new EventHandler(zMagInput_ValueChanged);
			tabs.TabPages.Add(height);

			TabPage mesh = new TabPage("Mesh");
			meshInvoker_.Add(AddControl(mesh, new CustomCheckBox(), 14, 10, 180, 22, "Mesh"));
			MenuGroupBox divide = AddControl(mesh, new MenuGroupBox(), 4, 40, 204, 80, "Divide Count");
			CustomTrackBar divideTrack = AddControl(divide, new CustomTrackBar(), 10, 24, 184, 40, string.Empty);
			divideTrack.Minimum = 1;
			divideTrack.Maximum = 50;
			meshDivideCountInvoker_.Add(divideTrack);
			meshColorInvoker_.Add(AddControl(mesh, new StandardButton(), 14, 130, 180, 26, "Mesh Color..."));
			tabs.TabPages.Add(mesh);

			TabPage d2 = new TabPage("2D");
			MenuGroupBox d2Method = AddControl(d2, new MenuGroupBox(), 4, 4, 204, 102, "2D Display Method");
			d2DispMethodInvoker_.Add(AddControl(d2Method, new CustomRadioButton(), 10, 22, 180, 22, "Raw Image"), DisplayMethods.Texture);
			d2DispMethodInvoker_.Add(AddControl(d2Method, new CustomRadioButton(), 10, 46, 180, 22, "Pseudo Color"), DisplayMethods.Surface);
			d2DispMethodInvoker_.Add(AddControl(d2Method, new CustomRadioButton(), 10, 70, 180, 22, "Brightness"), DisplayMethods.Brightness);
			d2VisibleInvoker_.Add(AddControl(d2, new CustomCheckBox(), 14, 114, 180, 22, "2D Visible"));
			d2PseudoUserInvoker.Add(AddControl(d2, new StandardButton(), 14, 142, 180, 26, "2D User Palette..."));
			tabs.TabPages.Add(d2);

			side.Controls.Add(tabs);
			side.Controls.Add(title);
			Controls.Add(d3ViewerControl_);
			Controls.Add(d2ViewerControl_);
			Controls.Add(side);
			ResumeLayout(false);
		}

		#endregion
	}
}
