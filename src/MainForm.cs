/*
 * Hosts the Mahjongg game object in the main window and turns menu choices into calls on it,
 * keeping the game area sized to the client area minus the status bar. On load it restores the
 * game saved in mygame.dat beside the assembly, or deals a new one from a random game number. On
 * Exit or close it stops autoplay, saves settings and writes the game back to that same file. The
 * game number lives both in a field and in Settings.GameNumber, and the options handler compares
 * the two to choose between a new deal and a tile redraw. Menu captions are replaced at load with
 * strings from Settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace SmartMahjongg
{
	public class MainForm : Form
	{
		private MainMenu mainMenu1;
		private MenuItem menuAction;
		private MenuItem menuItemNew;
		private MenuItem menuItemRestart;
		private MenuItem menuItemQuit;
		private MenuItem menuHelp;
		private MenuItem menuItemMoves;
		private MenuItem menuItem5;
		private MenuItem menuItemHint;
		private MenuItem menuItemHelp;
		private MenuItem menuItemAbout;
		private MenuItem menuItem10;
		private MenuItem menuItemUndo;
		private MenuItem menuItemAutoplay;
		private MenuItem menuItemOptions;
		private MenuItem menuItemStatistic;
		private StatusBar statusBar1;
		private MenuItem menuItemPause;
		/// <summary>
		/// Created only in MainForm_Load, so the menu handlers assume Load has already run; Resize
		/// checks it for null because it can fire before Load.
		/// </summary>
		private MahjonggCore _mahjongg;
		private Random _random;
		/// <summary>
		/// Seed passed to MahjonggCore.New; Restart passes it again to replay the same deal, and it
		/// is mirrored into Settings.GameNumber.
		/// </summary>
		private int _gamenumber;
		private OptionsForm _frmOptions;
		private StatisticForm _frmStatistic;
		private AboutForm _frmAbout;
		
		public MainForm()
		{
			LogManager.Write("Enter MainForm.MainForm()");
			InitializeComponent();
			
			System.Threading.Thread.Sleep(1);
			// The unseeded Random takes its seed from the system clock, so the first random game
			// number differs from run to run.
			_random = new Random();
			
			LogManager.Write("Quit MainForm.MainForm()");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support. Do not change the 
		/// contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuAction = new System.Windows.Forms.MenuItem();
			this.menuItemNew = new System.Windows.Forms.MenuItem();
			this.menuItemRestart = new System.Windows.Forms.MenuItem();
			this.menuItemUndo = new System.Windows.Forms.MenuItem();
			this.menuItemPause = new System.Windows.Forms.MenuItem();
			this.menuItemAutoplay = new System.Windows.Forms.MenuItem();
			this.menuItemOptions = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItemQuit = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuItemMoves = new System.Windows.Forms.MenuItem();
			this.menuItemHint = new System.Windows.Forms.MenuItem();
			this.menuItemStatistic = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuAction);
			this.mainMenu1.MenuItems.Add(this.menuHelp);
			// 
			// menuAction
			// 
			this.menuAction.MenuItems.Add(this.menuItemNew);
			this.menuAction.MenuItems.Add(this.menuItemRestart);
			this.menuAction.MenuItems.Add(this.menuItemUndo);
			this.menuAction.MenuItems.Add(this.menuItemPause);
			this.menuAction.MenuItems.Add(this.menuItemAutoplay);
			this.menuAction.MenuItems.Add(this.menuItemOptions);
			this.menuAction.MenuItems.Add(this.menuItem5);
			this.menuAction.MenuItems.Add(this.menuItemQuit);
			this.menuAction.Text = "Action";
			this.menuAction.Popup += new System.EventHandler(this.menuAction_Popup);
			// 
			// menuItemNew
			// 
			this.menuItemNew.Text = "New";
			this.menuItemNew.Click += new System.EventHandler(this.menuItemNew_Click);
			// 
			// menuItemRestart
			// 
			this.menuItemRestart.Text = "Restart";
			this.menuItemRestart.Click += new System.EventHandler(this.menuItemRestart_Click);
			// 
			// menuItemUndo
			// 
			this.menuItemUndo.Text = "Undo";
			this.menuItemUndo.Click += new System.EventHandler(this.menuItemUndo_Click);
			// 
			// menuItemPause
			// 
			this.menuItemPause.Text = "Pause";
			this.menuItemPause.Click += new System.EventHandler(this.menuItemPause_Click);
			// 
			// menuItemAutoplay
			// 
			this.menuItemAutoplay.Text = "Auto Play";
			this.menuItemAutoplay.Click += new System.EventHandler(this.menuItemAutoplay_Click);
			// 
			// menuItemOptions
			// 
			this.menuItemOptions.Text = "Options...";
			this.menuItemOptions.Click += new System.EventHandler(this.menuItemOptions_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "-";
			// 
			// menuItemQuit
			// 
			this.menuItemQuit.Text = "Exit";
			this.menuItemQuit.Click += new System.EventHandler(this.menuItemQuit_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.MenuItems.Add(this.menuItemMoves);
			this.menuHelp.MenuItems.Add(this.menuItemHint);
			this.menuHelp.MenuItems.Add(this.menuItemStatistic);
			this.menuHelp.MenuItems.Add(this.menuItem10);
			this.menuHelp.MenuItems.Add(this.menuItemHelp);
			this.menuHelp.MenuItems.Add(this.menuItemAbout);
			this.menuHelp.Text = "Help";
			// 
			// menuItemMoves
			// 
			this.menuItemMoves.Text = "Moves";
			this.menuItemMoves.Click += new System.EventHandler(this.menuItemMoves_Click);
			// 
			// menuItemHint
			// 
			this.menuItemHint.Text = "Hint";
			this.menuItemHint.Click += new System.EventHandler(this.menuItemHint_Click);
			// 
			// menuItemStatistic
			// 
			this.menuItemStatistic.Text = "Statistic...";
			this.menuItemStatistic.Click += new System.EventHandler(this.menuItemStatistic_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Text = "-";
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.Text = "Help";
			this.menuItemHelp.Click += new System.EventHandler(this.menuItemHelp_Click);
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Text = "About...";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 248);
			this.statusBar1.Size = new System.Drawing.Size(240, 22);
			// 
			// MainForm
			// 
			this.Controls.Add(this.statusBar1);
			this.Menu = this.mainMenu1;
			this.Text = "Smart Mahjongg";
			this.Resize += new System.EventHandler(this.MainForm_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.MainForm_Load);
		}
		#endregion

		/// <summary>
		/// Der Haupteinstiegspunkt für die Anwendung.
		/// </summary>
		static void Main()
		{
			LogManager.Write("Enter MainForm.Main()");
			
			try
			{
				Application.Run(new MainForm());
			}
			catch (Exception ex)
			{
				Exception e = ex;
				// Walks the InnerException chain so every nested cause is logged, outermost first,
				// before the exception is rethrown.
				while (e != null)
				{
					LogManager.Write("EXCEPTION : " + e.ToString());
					e = e.InnerException;
				}
                throw ex;
			}
			
			// Reached only when Application.Run returns normally.
			LogManager.Write("Quit MainForm.Main()");
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			LogManager.Write("Enter MainForm.MainForm_Load()");
			
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				UpdateUI();
				this.Text = Settings.ApplicationName;
				if (statusBar1 != null)
				{
					statusBar1.Text = Settings.GetString("statusLoading");
				}
				this.Refresh();
				// The status bar can already be null here, because Resize disposes it when the
				// window is under 240 pixels high.
				if (statusBar1 == null)
				{
					_mahjongg = new MahjonggCore(ClientSize);
				}
				else
				{
					_mahjongg = new MahjonggCore(new Size(ClientSize.Width, ClientSize.Height - statusBar1.Height));
				}
				_mahjongg.Statusbar = statusBar1;
				_mahjongg.Parent = this;
				this.Refresh();
				
				// LoadFromFile returns the saved game number, or -1 when nothing was loaded, in
				// which case a fresh random deal is started.
				_gamenumber = _mahjongg.LoadFromFile(Path.Combine(Settings.AssemblyPath, "mygame.dat"));
				if (_gamenumber == -1)
				{
					_gamenumber = _random.Next();
					_mahjongg.New(_gamenumber);
				}
				// Keeps Settings in step with the field, so the options handler sees no change
				// unless the user edits the number.
				Settings.GameNumber = _gamenumber;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
			
			LogManager.Write("Quit MainForm.MainForm_Load()");
		}

		private void UpdateUI()
		{
			LogManager.Write("Enter MainForm.UpdateUI()");
			
			menuAction.Text = Settings.GetString("menuAction");
			menuItemNew.Text = Settings.GetString("menuItemNew");
			menuItemRestart.Text = Settings.GetString("menuItemRestart");
			menuItemUndo.Text = Settings.GetString("menuItemUndo");
			menuItemAutoplay.Text = Settings.GetString("menuItemAutoplay");
			menuItemOptions.Text = Settings.GetString("menuItemOptions");
			menuItemPause.Text = Settings.GetString("menuItemPause");
			menuItemQuit.Text = Settings.GetString("menuItemExit");
			menuHelp.Text = Settings.GetString("menuHelp");
			menuItemMoves.Text = Settings.GetString("menuItemMoves");
			menuItemHint.Text = Settings.GetString("menuItemHint");
			menuItemStatistic.Text = Settings.GetString("menuItemStatistic");
			menuItemHelp.Text = Settings.GetString("menuItemHelp");
			menuItemAbout.Text = Settings.GetString("menuItemAbout");
			
			LogManager.Write("Quit MainForm.UpdateUI()");
		}
		
		private void menuItemNew_Click(object sender, System.EventArgs e)
		{
			LogManager.Write("Menu item 'New Game' clicked.");
			
			try
			{
				this.Refresh();
				Cursor.Current = Cursors.WaitCursor;
				// The number is stored in Settings before New so both copies agree for the next
				// options comparison.
				_gamenumber = _random.Next();
				Settings.GameNumber = _gamenumber;
				_mahjongg.New(_gamenumber);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		
		private void menuItemRestart_Click(object sender, System.EventArgs e)
		{
			LogManager.Write("Menu item 'Restart Game' clicked.");
			
			try
			{
				this.Refresh();
				Cursor.Current = Cursors.WaitCursor;
			
				// Reusing the current game number deals the same layout again.
				_mahjongg.New(_gamenumber);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void menuItemUndo_Click(object sender, System.EventArgs e)
		{
			LogManager.Write("Menu item 'Undo Move' clicked.");
			_mahjongg.Undo();
		}
		
		private void menuItemPause_Click(object sender, System.EventArgs e)
		{
			LogManager.Write("Menu item 'Pause' clicked.");
			_mahjongg.Pause();
			// The check mark is read back from the game rather than flipped locally, so it shows
			// whatever state Pause leaves behind.
			menuItemPause.Checked = _mahjongg.IsPause;
		}

		private void menuItemAutoplay_Click(object sender, System.EventArgs e)
		{
			LogManager.Write("Menu item 'Autoplay' clicked.");
			_mahjongg.Autoplay();
			menuItemAutoplay.Checked = _mahjongg.IsAutoplay;
		}

		private void menuAction_Popup(object sender, System.EventArgs e)
		{
			// Refreshing the checks whenever the menu opens shows any pause or autoplay state that
			// changed outside these two handlers.
			menuItemAutoplay.Checked = _mahjongg.IsAutoplay;
			menuItemPause.Checked = _mahjongg.IsPause;
		}

		private void menuItemOptions_Click(object sender, System.EventArgs e)
		{
			LogManager.Write("Menu item 'Options...' clicked.");
			try
			{
				this.Refresh();
				Cursor.Current = Cursors.WaitCursor;
				if (_frmOptions == null)
				{
					_frmOptions = new OptionsForm();
				}
				Cursor.Current = Cursors.Default;
				// The title is cleared while the dialog is open and restored in the finally block,
				// even if the dialog throws.
				this.Text = "";
				_frmOptions.ShowDialog();
				this.Refresh();
				Cursor.Current = Cursors.WaitCursor;
				UpdateUI();
				// A tileset change alone only redraws the tiles; a layout change or a new positive
				// game number forces a fresh deal, which takes precedence over the redraw.
				bool refreshTileset = false;
				if (_mahjongg.Tileset != Settings.Tileset)
				{
					refreshTileset = true;
					_mahjongg.Tileset = Settings.Tileset;
				}
				bool newGame = false;
				if (_mahjongg.Layout != Settings.Layout)
				{
					newGame = true;
					_mahjongg.Layout = Settings.Layout;
				}
				if (_gamenumber != Settings.GameNumber)
				{
					// A number of zero or below is rejected by writing the current number back
					// into Settings, so no new game starts.
					if (Settings.GameNumber > 0)
					{
						newGame = true;
						_gamenumber = Settings.GameNumber;
					}
					else
					{
						Settings.GameNumber = _gamenumber;
					}
				}
				// Settings are saved before New runs, so the chosen layout and number persist even
				// if dealing fails.
				Settings.Save();
				if (newGame)
				{
					_mahjongg.New(_gamenumber);
				}
				else if (refreshTileset)
				{
					_mahjongg.RefreshTileset();
				}
				Cursor.Current = Cursors.Default;
			}
			finally
			{
				this.Text = Settings.ApplicationName;
				this.Show();
				this.BringToFront();
				Cursor.Current = Cursors.Default;
			}
		}

		private void menuItemQuit_Click(object sender, System.EventArgs e)
		{
			LogManager.Write("Menu item 'Exit' clicked.");
			try
			{
				this.Refresh();
				Cursor.Current = Cursors.WaitCursor;
				
				QuitGame();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
				// Exit is in the finally block, so the application closes even if QuitGame throws.
				Application.Exit();
			}
		}

		private void menuItemMoves_Click(object sender, System.EventArgs e)
		{
			LogManager.Write("Menu item 'Count Moves' clicked.");
			_mahjongg.CountMoves();
		}

		private void menuItemHint_Click(object sender, System.EventArgs e)
		{
			LogManager.Write("Menu item 'Show Hint' clicked.");
			_mahjongg.ShowHint();
		}

		private void menuItemStatistic_Click(object sender, System.EventArgs e)
		{
			LogManager.Write("Menu item 'Statistic...' clicked.");
			try
			{
				this.Refresh();
				Cursor.Current = Cursors.WaitCursor;
				if (_frmStatistic == null)
				{
					_frmStatistic = new StatisticForm();
				}
				Cursor.Current = Cursors.Default;
				this.Text = "";
				_frmStatistic.ShowDialog();
			}
			finally
			{
				this.Text = Settings.ApplicationName;
				this.Show();
				this.BringToFront();
				Cursor.Current = Cursors.Default;
			}
		}

		private void menuItemHelp_Click(object sender, System.EventArgs e)
		{
			LogManager.Write("Menu item 'Help' clicked.");
			
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				
				// Hilfedatei anzeigen
				string path;
				// The help file is looked up in three places in order; with Language "de" these
				// are de\help.htm, then help-de.htm, then help.htm, all under the assembly path.
				path = Path.Combine(Settings.AssemblyPath, Settings.Language + "\\help.htm");
				if (!File.Exists(path))
				{
					path = Path.Combine(Settings.AssemblyPath, "help-" + Settings.Language + ".htm");
				}
				if (!File.Exists(path))
				{
					path = Path.Combine(Settings.AssemblyPath, "help.htm");
				}
				if (File.Exists(path))
				{
					// The found page is opened by starting peghelp.exe with the file path as its
					// argument.
					SysWin32.CreateProcess("\\windows\\peghelp.exe", path, null);
				}
				else
				{
					MessageBox.Show(Settings.GetString("messageHelpfileNotFound"));
				}
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			LogManager.Write("Menu item 'About...' clicked.");
			try
			{
				this.Refresh();
				Cursor.Current = Cursors.WaitCursor;
				if (_frmAbout == null)
				{
					_frmAbout = new AboutForm();
				}
				Cursor.Current = Cursors.Default;
				this.Text = "";
				_frmAbout.ShowDialog();
			}
			finally
			{
				this.Text = Settings.ApplicationName;
				this.Show();
				this.BringToFront();
				Cursor.Current = Cursors.Default;
			}
		}

		private void MainForm_Resize(object sender, System.EventArgs e)
		{
			LogManager.Write("Enter MainForm.MainForm_Resize()");
			
			// Below 240 pixels the status bar is disposed and the game is told to drop its
			// reference; at 240 or more a new bar is created and handed back to the game.
			if (Height < 240)
			{
				if (statusBar1 != null)
				{
					statusBar1.Dispose();
					statusBar1 = null;
					if (_mahjongg != null)
					{
						_mahjongg.Statusbar = null;
					}
					LogManager.Write("Statusbar disabled");
				}
			}
			else
			{
				if (statusBar1 == null)
				{
					statusBar1 = new StatusBar();
					statusBar1.Parent = this;
					statusBar1.BringToFront();
					if (_mahjongg != null)
					{
						_mahjongg.Statusbar = statusBar1;
					}
					LogManager.Write("Statusbar enabled");
				}
			}
			// The game is resized after the bar decision; with a 268-pixel client height and a
			// 22-pixel bar, the game gets 246 pixels.
			if (_mahjongg != null)
			{
				if (statusBar1 == null)
				{
					_mahjongg.Size = ClientSize;
				}
				else
				{
					_mahjongg.Size = new Size(ClientSize.Width, ClientSize.Height - statusBar1.Height);
				}
			}
			this.Refresh();
			
			LogManager.Write("Quit MainForm.MainForm_Resize()");
		}
		
		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			LogManager.Write("Event MainForm_Closing received.");
			
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				
				// Saving here as well covers closes that do not come through the Exit menu item.
				QuitGame();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		
		private void QuitGame()
		{
			LogManager.Write("Enter MainForm.QuitGame()");
			
			// After asking autoplay to stop, the loop pumps messages with DoEvents every 200 ms so
			// autoplay can wind down; it has no timeout and waits as long as IsAutoplay stays
			// true.
			_mahjongg.AutoplayAbort(true);
			while (_mahjongg.IsAutoplay)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(200);
			}
			
			Settings.Save();
			// Written to the same file that MainForm_Load reads, so the next start resumes this
			// game.
			_mahjongg.SaveToFile(Path.Combine(Settings.AssemblyPath, "mygame.dat"));
			
			LogManager.Write("Quit MainForm.QuitGame()");
		}
	}
}
