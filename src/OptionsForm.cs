/*
 * Options dialog for a Windows CE Mahjongg game. On load it copies language, game number, tileset
 * and layout from Settings into the controls, and on closing it writes the tileset, layout and
 * game number back. A language change writes Settings.Language at once and relabels the controls
 * through UpdateUI. The game number box takes only digits and backspace: KeyPress classifies each
 * key, and the TextChanged that follows either keeps the new text or restores the last accepted
 * text. The on-screen input panel is enabled only while the game number box has focus.
 */
using System;
using System.Drawing;
using Microsoft.WindowsCE.Forms;
using System.ComponentModel;
using System.Windows.Forms;

namespace SmartMahjongg
{
	public class OptionsForm : System.Windows.Forms.Form
	{
		#region Form Variables
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label labelWindowTitle;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label labelLayout;
		private System.Windows.Forms.RadioButton radioButtonTurrets;
		private System.Windows.Forms.RadioButton radioButtonFlat;
		private System.Windows.Forms.RadioButton radioButtonPyramid;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.RadioButton radioButtonEgypt;
		private System.Windows.Forms.RadioButton radioButtonYingyang;
		private System.Windows.Forms.RadioButton radioButtonCards;
		private System.Windows.Forms.RadioButton radioButtonClassic;
		private System.Windows.Forms.Label labelTileset;
		private System.Windows.Forms.ComboBox listLanguage;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.TextBox textGameNumber;
        private System.Windows.Forms.Label labelGameNumber;
        private System.Windows.Forms.Label labelLanguage;
        #endregion

        #region Variables
        /// <summary>
        /// True while UpdateUI rewrites the language list, so listLanguage_SelectedIndexChanged
        /// ignores the events that rewrite raises.
        /// </summary>
        private bool _updatingui = false;

		/// <summary>
		/// Set by KeyPress and consumed by the next TextChanged; Nothing means no key is pending,
		/// so text assigned from code is not checked.
		/// </summary>
		private enum GameNumberValidator : byte 
		{ 
			Nothing = 0, 
			Valid = 1, 
			Invalid = 2 
		}
		private GameNumberValidator _gameNumberValidator = 
			GameNumberValidator.Nothing;
		/// <summary>
		/// Last accepted game number text, put back when a rejected key changes the box.
		/// </summary>
		private string _backupGameNumber = "";
        #endregion

        #region Construction, Dispose, Initialization

        public OptionsForm()
		{
            InitializeComponent();
            // Items start as the raw language codes so UpdateUI can replace each one by its index
            // in SupportedLanguages; the two lists must keep the same order and count.
            foreach (string supportedLanguage in Settings.SupportedLanguages)
                listLanguage.Items.Add(supportedLanguage);
            // Length of "2147483647", i.e. ten characters.
            textGameNumber.MaxLength = Int32.MaxValue.ToString().Length;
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OptionsForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.textGameNumber = new System.Windows.Forms.TextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelWindowTitle = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.labelLayout = new System.Windows.Forms.Label();
            this.radioButtonTurrets = new System.Windows.Forms.RadioButton();
            this.radioButtonFlat = new System.Windows.Forms.RadioButton();
            this.radioButtonPyramid = new System.Windows.Forms.RadioButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.radioButtonEgypt = new System.Windows.Forms.RadioButton();
            this.radioButtonYingyang = new System.Windows.Forms.RadioButton();
            this.radioButtonCards = new System.Windows.Forms.RadioButton();
            this.radioButtonClassic = new System.Windows.Forms.RadioButton();
            this.labelTileset = new System.Windows.Forms.Label();
            this.listLanguage = new System.Windows.Forms.ComboBox();
            this.labelGameNumber = new System.Windows.Forms.Label();
            this.labelLanguage = new System.Windows.Forms.Label();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.panel1.Controls.Add(this.textGameNumber);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.labelWindowTitle);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.listLanguage);
            this.panel1.Controls.Add(this.labelGameNumber);
            this.panel1.Controls.Add(this.labelLanguage);
            this.panel1.Location = new System.Drawing.Point(8, 8);
            this.panel1.Size = new System.Drawing.Size(210, 256);
            // 
            // textGameNumber
            // 
            this.textGameNumber.Location = new System.Drawing.Point(80, 78);
            this.textGameNumber.MaxLength = 10;
            this.textGameNumber.Text = "";
            this.textGameNumber.LostFocus += new System.EventHandler(this.textGameNumber_LostFocus);
            this.textGameNumber.GotFocus += new System.EventHandler(this.textGameNumber_GotFocus);
            this.textGameNumber.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textGameNumber_KeyPress);
            this.textGameNumber.TextChanged += new System.EventHandler(this.textGameNumber_TextChanged);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(8, 4);
            this.pictureBox1.Size = new System.Drawing.Size(40, 40);
            // 
            // labelWindowTitle
            // 
            this.labelWindowTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.labelWindowTitle.Location = new System.Drawing.Point(48, 12);
            this.labelWindowTitle.Size = new System.Drawing.Size(120, 20);
            this.labelWindowTitle.Text = "Options";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.labelLayout);
            this.panel3.Controls.Add(this.radioButtonTurrets);
            this.panel3.Controls.Add(this.radioButtonFlat);
            this.panel3.Controls.Add(this.radioButtonPyramid);
            this.panel3.Location = new System.Drawing.Point(0, 186);
            this.panel3.Size = new System.Drawing.Size(208, 68);
            // 
            // labelLayout
            // 
            this.labelLayout.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.labelLayout.Location = new System.Drawing.Point(2, 6);
            this.labelLayout.Size = new System.Drawing.Size(80, 50);
            this.labelLayout.Text = "Layout:";
            // 
            // radioButtonTurrets
            // 
            this.radioButtonTurrets.Location = new System.Drawing.Point(90, 42);
            this.radioButtonTurrets.Size = new System.Drawing.Size(112, 20);
            this.radioButtonTurrets.Text = "Turrets";
            // 
            // radioButtonFlat
            // 
            this.radioButtonFlat.Location = new System.Drawing.Point(90, 24);
            this.radioButtonFlat.Size = new System.Drawing.Size(112, 20);
            this.radioButtonFlat.Text = "Flat";
            // 
            // radioButtonPyramid
            // 
            this.radioButtonPyramid.Checked = true;
            this.radioButtonPyramid.Location = new System.Drawing.Point(90, 6);
            this.radioButtonPyramid.Size = new System.Drawing.Size(112, 20);
            this.radioButtonPyramid.Text = "Pyramid";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.radioButtonEgypt);
            this.panel2.Controls.Add(this.radioButtonYingyang);
            this.panel2.Controls.Add(this.radioButtonCards);
            this.panel2.Controls.Add(this.radioButtonClassic);
            this.panel2.Controls.Add(this.labelTileset);
            this.panel2.Location = new System.Drawing.Point(0, 102);
            this.panel2.Size = new System.Drawing.Size(208, 84);
            // 
            // radioButtonEgypt
            // 
            this.radioButtonEgypt.Location = new System.Drawing.Point(90, 60);
            this.radioButtonEgypt.Size = new System.Drawing.Size(112, 20);
            this.radioButtonEgypt.Text = "Egypt";
            // 
            // radioButtonYingyang
            // 
            this.radioButtonYingyang.Location = new System.Drawing.Point(90, 42);
            this.radioButtonYingyang.Size = new System.Drawing.Size(112, 20);
            this.radioButtonYingyang.Text = "Ying Yang";
            // 
            // radioButtonCards
            // 
            this.radioButtonCards.Location = new System.Drawing.Point(90, 24);
            this.radioButtonCards.Size = new System.Drawing.Size(112, 20);
            this.radioButtonCards.Text = "Cards";
            // 
            // radioButtonClassic
            // 
            this.radioButtonClassic.Checked = true;
            this.radioButtonClassic.Location = new System.Drawing.Point(90, 6);
            this.radioButtonClassic.Size = new System.Drawing.Size(112, 20);
            this.radioButtonClassic.Text = "Classic";
            // 
            // labelTileset
            // 
            this.labelTileset.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.labelTileset.Location = new System.Drawing.Point(2, 6);
            this.labelTileset.Size = new System.Drawing.Size(80, 50);
            this.labelTileset.Text = "Tileset:";
            // 
            // listLanguage
            // 
            this.listLanguage.Location = new System.Drawing.Point(80, 48);
            this.listLanguage.Size = new System.Drawing.Size(128, 21);
            this.listLanguage.SelectedIndexChanged += new System.EventHandler(this.listLanguage_SelectedIndexChanged);
            // 
            // labelGameNumber
            // 
            this.labelGameNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.labelGameNumber.Location = new System.Drawing.Point(2, 78);
            this.labelGameNumber.Size = new System.Drawing.Size(86, 20);
            this.labelGameNumber.Text = "Game:";
            // 
            // labelLanguage
            // 
            this.labelLanguage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.labelLanguage.Location = new System.Drawing.Point(2, 48);
            this.labelLanguage.Size = new System.Drawing.Size(80, 20);
            this.labelLanguage.Text = "Language:";
            // 
            // OptionsForm
            // 
            this.ClientSize = new System.Drawing.Size(240, 293);
            this.Controls.Add(this.panel1);
            this.Menu = this.mainMenu1;
            this.Text = "Smart Mahjongg";
            this.Resize += new System.EventHandler(this.OptionsForm_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OptionsForm_Closing);
            this.GotFocus += new System.EventHandler(this.OptionsForm_GotFocus);
            this.Load += new System.EventHandler(this.OptionsForm_Load);

        }
		#endregion
		#endregion

		#region Event Handlers
		private void OptionsForm_Load(object sender, System.EventArgs e)
		{
			this.Text = Settings.ApplicationName;
			// Setting SelectedIndex below raises SelectedIndexChanged with _updatingui false, so
			// the handler stores the selected code back into Settings.Language and runs UpdateUI a
			// second time.
			UpdateUI();

			int currentLanguageIndex = 
				Settings.SupportedLanguages.IndexOf(Settings.Language);
			if (currentLanguageIndex < 0) // not found, default to English
                currentLanguageIndex =
                    Settings.SupportedLanguages.IndexOf("en");

			listLanguage.SelectedIndex = currentLanguageIndex;

            // A stored number of zero or less, such as the -1 written on closing, shows as an
            // empty box.
            if (Settings.GameNumber > 0)
                _backupGameNumber = Settings.GameNumber.ToString();
            else
                _backupGameNumber = "";
            // Cleared so the assignment on the next line is not treated as a keystroke by
            // textGameNumber_TextChanged.
            _gameNumberValidator = GameNumberValidator.Nothing;
            textGameNumber.Text = _backupGameNumber;

			// Set tileset radio buttons
			switch (Settings.Tileset)
			{
				// Codes "a" to "d" map to the four tileset buttons, the same codes
				// OptionsForm_Closing writes; any other value selects Classic.
				case "b":
					radioButtonCards.Checked = true;
					break;
				case "c":
					radioButtonYingyang.Checked = true;
					break;
				case "d":
					radioButtonEgypt.Checked = true;
					break;
				default:
					radioButtonClassic.Checked = true;
					break;
			}

			// Set layout radio buttons
			switch (Settings.Layout)
			{
				// Codes "0" to "2" map to the layout buttons; any other value selects Pyramid.
				case "1":
					radioButtonFlat.Checked = true;
					break;
				case "2":
					radioButtonTurrets.Checked = true;
					break;
				default:
					radioButtonPyramid.Checked = true;
					break;
			}
		}

		private void UpdateUI()
		{
			_updatingui = true;
			
			foreach (string culture in Settings.SupportedLanguages)
			{
				// For "en" the key is "cultureEN"; each entry shows the language's name looked up
				// with its own code, then in brackets the plain lookup of the same key.
				string cultureKey = 
					"culture" + culture.ToUpper();
				this.listLanguage.Items[Settings.SupportedLanguages.IndexOf(culture)] = 
					string.Format("{0} ({1})", 
					Settings.GetString(cultureKey, culture), 
					Settings.GetString(cultureKey));
			}

			int currentLanguageIndex = 
				Settings.SupportedLanguages.IndexOf(Settings.Language);
			if (currentLanguageIndex < 0) // not found, default to English
				currentLanguageIndex = 
                    Settings.SupportedLanguages.IndexOf("en");
			// Uses the same fallback to "en" as OptionsForm_Load.
			listLanguage.Text = listLanguage.Items[currentLanguageIndex].ToString();

			// Update text
			labelWindowTitle.Text = Settings.GetString("formOptions");
			labelLanguage.Text = Settings.GetString("optionLanguage");
            labelGameNumber.Text = Settings.GetString("optionGameNumber");
			labelTileset.Text = Settings.GetString("optionTileset");
			labelLayout.Text = Settings.GetString("optionLayout");

			radioButtonClassic.Text = Settings.GetString("optionTilesetClassic");
			radioButtonCards.Text = Settings.GetString("optionTilesetCards");
			radioButtonYingyang.Text = Settings.GetString("optionTilesetYingyang");
			radioButtonEgypt.Text = Settings.GetString("optionTilesetEgyptain");

			radioButtonPyramid.Text = Settings.GetString("optionLayoutPyramid");
			radioButtonFlat.Text = Settings.GetString("optionLayoutFlat");
			radioButtonTurrets.Text = Settings.GetString("optionLayoutTurrets");

			_updatingui = false;
		}

		private void OptionsForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The buttons in each panel are one radio group, so exactly one of each set of checks
			// assigns a value.
			Cursor.Current = Cursors.WaitCursor;
			// Set tileset based on value of selected radio button
			if (radioButtonClassic.Checked)
				Settings.Tileset = "a";
			if (radioButtonCards.Checked)
				Settings.Tileset = "b";
			if (radioButtonYingyang.Checked)
				Settings.Tileset = "c";
			if (radioButtonEgypt.Checked)
				Settings.Tileset = "d";

			// Set layout based on value of selected radio button
			if (radioButtonPyramid.Checked)
				Settings.Layout = "0";
			if (radioButtonFlat.Checked)
				Settings.Layout = "1";
			if (radioButtonTurrets.Checked)
				Settings.Layout = "2";

            try
            {
                // An empty box, or ten digits above 2147483647, makes int.Parse throw, and -1 is
                // stored instead.
                Settings.GameNumber = int.Parse(textGameNumber.Text);
            }
            catch
            {
                Settings.GameNumber = -1;
            }

            // uncover the game menu
			inputPanel1.Enabled = false;
			Cursor.Current = Cursors.Default;
		}
        #endregion

        /// <summary>
        /// Maps the list index straight back to a code, relying on Items having the order of
        /// SupportedLanguages.
        /// </summary>
        private void listLanguage_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (_updatingui)
                return;
            Settings.Language =
                Settings.SupportedLanguages[listLanguage.SelectedIndex].ToString();
            UpdateUI();
        }

        private void textGameNumber_GotFocus(object sender, System.EventArgs e)
        {
            inputPanel1.Enabled = true;
        }

        private void textGameNumber_LostFocus(object sender, System.EventArgs e)
        {
            inputPanel1.Enabled = false;
        }

        private void textGameNumber_TextChanged(object sender, System.EventArgs e)
        {
            // Acts only after a KeyPress. Restoring the backup raises TextChanged again, but by
            // then the state is Nothing, so it does not loop.
            if (_gameNumberValidator != GameNumberValidator.Nothing)
                if (_gameNumberValidator == GameNumberValidator.Valid)
                {
                    _gameNumberValidator = GameNumberValidator.Nothing;
                    _backupGameNumber = textGameNumber.Text;
                }
                else
                {
                    _gameNumberValidator = GameNumberValidator.Nothing;
                    textGameNumber.Text = _backupGameNumber;
                }
        }
 
        /// <summary>
        /// Runs before the text changes. Typing "a" after "12" marks Invalid, and the following
        /// TextChanged puts "12" back; typing "3" marks Valid and "123" becomes the new backup.
        /// </summary>
        private void textGameNumber_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            switch (e.KeyChar)
            {
                case '\b':
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    _gameNumberValidator = GameNumberValidator.Valid;
                    break;
                default:
                    _gameNumberValidator = GameNumberValidator.Invalid;
                    break;
            }
        }

        private void OptionsForm_GotFocus(object sender, System.EventArgs e)
        {

        }

        private void OptionsForm_Resize(object sender, System.EventArgs e)
        {
            // Centres the panel horizontally: a width of 240 and a panel of 210 give a Left of 15.
            panel1.Left = (Width - panel1.Width) / 2;
        }

	}
}
