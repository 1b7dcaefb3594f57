/*
 * Application entry point and holder of the single app instance. Main enables visual styles, uses
 * a mutex named after the product to refuse a second running instance, derives the help file path
 * from the executable path, records an existing file named on the command line as InitFile, and
 * runs MainForm. Any exception ends in an ErrorMessageDialog. Load reads a file through a
 * persister chosen by FilePersisterFactory, swaps the data into the form while disposing the
 * previous data, then resets view settings and command states.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using MiraTo.D3Viewer.Wellatec.Forms;
using MiraTo.D3Viewer.Wellatec.Resources;
using MiraTo.D3Viewer.Core;

namespace MiraTo.D3Viewer.Wellatec
{
	public class D3ViewerApp
	{
		/// <summary>
		/// Zの最大値
		/// </summary>
		public const int MaxZAxis = 10;
		/// <summary>
		/// Zの最小値
		/// </summary>
		public const int MinZAxis = 0;

		/// <summary>
		/// Zの最大値（数値入力指定でのANY用）
		/// </summary>
		public const double MaxZAxisAny = 10000.0;

		/// <summary>
		/// Zの最小値（数値入力指定でのANY用）
		/// </summary>
		public const double MinZAxisAny = 0.0;
	
		/// <summary>
		/// Image size given to persisters that implement IFilePersisterExtend.
		/// </summary>
		private static readonly Size D2ImageSize = new Size(1280, 1024);

		/// <summary>
		/// The one instance, created in Main and reached through Instance.
		/// </summary>
		private static D3ViewerApp app_;
		private static string helpFileName_ = null;

		private MainForm frm_;
		private string strInitFile_;
		
		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		private static void Main() 
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// A named mutex is shared across processes, so a second launch fails WaitOne(0) at
			// once and shows an error instead of opening another window.
			using(System.Threading.Mutex hMutex = new System.Threading.Mutex(false, Application.ProductName))
			{
				try
				{
					// Created before the mutex check so D3ViewerMB.ShowError can reach Instance on
					// the error paths too.
					app_ = new D3ViewerApp();
					if(!hMutex.WaitOne(0, false))
					{
						D3ViewerMB.ShowError(Messages.ErrMultiBoot);
					}
					else
					{
						try
						{
							string[] args = Environment.GetCommandLineArgs();
							// Replaces the last three characters of the executable path, e.g.
							// Viewer.exe becomes Viewer.CHM.
							helpFileName_ = args[0];
							helpFileName_ = 
								helpFileName_.Substring(0, helpFileName_.Length-3) + "CHM";

							if(args != null)
							{
								if(1 < args.Length)
								{
									// Only the first argument is used; a missing file shows an
									// error but the form still opens, just without an initial
									// file.
									string strFileName = args[1];
									if(!File.Exists(strFileName))
									{
										D3ViewerMB.ShowError(Messages.ErrNotSupportedFile);
									}
									else
									{
										app_.strInitFile_ = strFileName;
									}
								}
							}

							app_.frm_ = new MainForm();
							Application.Run(app_.frm_);

							// Keeps the mutex object reachable until the message loop ends, so it
							// stays held while the app runs.
							GC.KeepAlive(hMutex);
						}
						catch(Exception ex)
						{
							throw ex;
						}
					}
				}
				catch(Exception ex)
				{
					// Any exception from startup or the message loop is shown in a dialog titled
					// with the app name.
					ErrorMessageDialog dlg = new ErrorMessageDialog();
					dlg.Text = D3ViewerApp.AppName;
					dlg.Exception = ex;
					dlg.ShowDialog();
				}
				finally
				{
					// Releases the mutex handle so a later launch can acquire it.
					hMutex.Close();
				}
			}
		}

		public static D3ViewerApp Instance
		{
			get{return app_;}
		}

		/// <summary>
		/// アプリケーションの名称
		/// </summary>
		public static string AppName
		{
			get
			{
				return Application.ProductName;
			}
		}
		/// <summary>
		/// ヘルプファイル
		/// </summary>
		public static string HelpFile
		{
			get
			{
				return D3ViewerApp.helpFileName_;
			}
		}

		/// <summary>
		/// デフォルト言語(英語)用LCID
		/// </summary>
		public static int DefaultLanguegeLCID
		{
			get
			{
				return 0x409;
			}
		}


			
		/// <summary>
		/// Private, so only Main creates the instance.
		/// </summary>
		private D3ViewerApp()
		{
		}

		public string InitFile
		{
			get { return this.strInitFile_; }
		}

		public MainForm Form
		{
			get
			{
				return this.frm_;
			}
		}

		public void Load(string strFileName)
		{
			// The previous cursor is restored in finally whatever the outcome, while the wait
			// cursor shows during loading.
			Cursor oldCursor = frm_.Cursor;
			try
			{
				frm_.Cursor = Cursors.WaitCursor;

				IFilePersister p = FilePersisterFactory.GetInstance(strFileName);
				///もし拡張インタフェースならば、
				///イメージサイズの指定対応を行う
				if(p is IFilePersisterExtend)
				{
					// Extended persisters receive the fixed 2D image size before Load is called.
					IFilePersisterExtend wp = (IFilePersisterExtend)p;
					wp.D2ImageSize = D2ImageSize;
				}

				D3ViewerData data = p.Load(strFileName);

				if(data != null)
				{
					// The old data is detached from the form before it is disposed, so the control
					// never holds disposed data.
					if(frm_.D3ViewerControl.D3ViewerData != null)
					{
						D3ViewerData d = frm_.D3ViewerControl.D3ViewerData;
						frm_.SetData(null);
						d.Dispose();
					}
					frm_.SetData(data);
				}

				//３次元画像操作は矢印表示OFF＆軸テキスト表示＆光源OFF
				frm_.D3ViewerControl.D3ViewerData.ApplicationData.D3DispArrow = false;
				frm_.D3ViewerControl.D3ViewerData.ApplicationData.D3AxesHideText = false;
				frm_.D3ViewerControl.D3ViewerData.ApplicationData.LightData.Enabled = false;
				// Installs a new operation object on the viewer control after the display flags
				// are set.
				frm_.D3ViewerControl.SetOperation(new OmronD3Operation(frm_.D3ViewerControl));
				
				// Runs the reset command exactly as if its control had been clicked.
				frm_.ResetInvoker.PerformClick();

				FileInfo info = new FileInfo(strFileName);
				// The title shows only the file name, without its directory.
				frm_.SetTitle(info.Name);
				frm_.UpdateInvokers();
			}
			catch(UnsupportedFileException)
			{
				D3ViewerMB.ShowError(Messages.ErrNotSupportedFile);
			}
			catch(FileNotFoundException)
			{
				D3ViewerMB.ShowError(Messages.ErrNotFoundFile);
			}
			catch(Exception)
			{
				// Any other failure, including one after the data was set, shows the generic load
				// error.
				D3ViewerMB.ShowError(Messages.ErrLoadFile);
			}
			finally
			{
				frm_.Cursor = oldCursor;
			}
		}
	}
}
