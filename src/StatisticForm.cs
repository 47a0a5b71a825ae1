/*
 * Shows a statistics window filled from the static Settings store. UpdateUI writes localized
 * captions and stored counters into the labels, and derives the win rate and average hints and
 * undos per started game. Load sets the window title and fills the form. Reset asks for
 * confirmation, clears the counters and refills the labels. Resize keeps the panel centred
 * horizontally.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SmartMahjongg {
	public class StatisticForm : Form {
		private Panel panel1;
		private Label txtMinTime;
		private Label labelMinTime;
		private Label txtWinRate;
		private Label labelWinRate;
		private Label labelWindowTitle;
		private PictureBox pictureBox1;
		private Label txtUsedHints;
		private Label txtUsedUndos;
		private Label txtGamesWon;
		private Label txtGamesStarted;
		private Label txtHighscore;
		private Button buttonReset;
		private Label labelUsedHints;
		private Label labelUsedUndos;
		private Label labelHighscore;
		private Label labelGamesWon;
		private Label labelGamesStarted;

		public StatisticForm() {
			InitializeComponent();
		}

		protected override void Dispose( bool disposing ) {
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StatisticForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.txtMinTime = new System.Windows.Forms.Label();
			this.labelMinTime = new System.Windows.Forms.Label();
			this.txtWinRate = new System.Windows.Forms.Label();
			this.labelWinRate = new System.Windows.Forms.Label();
			this.labelWindowTitle = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.txtUsedHints = new System.Windows.Forms.Label();
			this.txtUsedUndos = new System.Windows.Forms.Label();
			this.txtGamesWon = new System.Windows.Forms.Label();
			this.txtGamesStarted = new System.Windows.Forms.Label();
			this.txtHighscore = new System.Windows.Forms.Label();
			this.buttonReset = new System.Windows.Forms.Button();
			this.labelUsedHints = new System.Windows.Forms.Label();
			this.labelUsedUndos = new System.Windows.Forms.Label();
			this.labelHighscore = new System.Windows.Forms.Label();
			this.labelGamesWon = new System.Windows.Forms.Label();
			this.labelGamesStarted = new System.Windows.Forms.Label();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.txtMinTime);
			this.panel1.Controls.Add(this.labelMinTime);
			this.panel1.Controls.Add(this.txtWinRate);
			this.panel1.Controls.Add(this.labelWinRate);
			this.panel1.Controls.Add(this.labelWindowTitle);
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Controls.Add(this.txtUsedHints);
			this.panel1.Controls.Add(this.txtUsedUndos);
			this.panel1.Controls.Add(this.txtGamesWon);
			this.panel1.Controls.Add(this.txtGamesStarted);
			this.panel1.Controls.Add(this.txtHighscore);
			this.panel1.Controls.Add(this.buttonReset);
			this.panel1.Controls.Add(this.labelUsedHints);
			this.panel1.Controls.Add(this.labelUsedUndos);
			this.panel1.Controls.Add(this.labelHighscore);
			this.panel1.Controls.Add(this.labelGamesWon);
			this.panel1.Controls.Add(this.labelGamesStarted);
			this.panel1.Location = new System.Drawing.Point(8, 8);
			this.panel1.Size = new System.Drawing.Size(208, 275);
			// 
			// txtMinTime
			// 
			this.txtMinTime.Location = new System.Drawing.Point(160, 82);
			this.txtMinTime.Size = new System.Drawing.Size(40, 20);
			this.txtMinTime.Text = "0";
			this.txtMinTime.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelMinTime
			// 
			this.labelMinTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.labelMinTime.Location = new System.Drawing.Point(8, 82);
			this.labelMinTime.Size = new System.Drawing.Size(160, 20);
			this.labelMinTime.Text = "Minimum Time (sec)";
			// 
			// txtWinRate
			// 
			this.txtWinRate.Location = new System.Drawing.Point(160, 162);
			this.txtWinRate.Size = new System.Drawing.Size(40, 20);
			this.txtWinRate.Text = "0,0";
			this.txtWinRate.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelWinRate
			// 
			this.labelWinRate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.labelWinRate.Location = new System.Drawing.Point(8, 162);
			this.labelWinRate.Size = new System.Drawing.Size(160, 20);
			this.labelWinRate.Text = "Win rate (%)";
			// 
			// labelWindowTitle
			// 
			this.labelWindowTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
			this.labelWindowTitle.Location = new System.Drawing.Point(48, 18);
			this.labelWindowTitle.Size = new System.Drawing.Size(120, 20);
			this.labelWindowTitle.Text = "Statistic";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(8, 10);
			this.pictureBox1.Size = new System.Drawing.Size(40, 40);
			// 
			// txtUsedHints
			// 
			this.txtUsedHints.Location = new System.Drawing.Point(160, 194);
			this.txtUsedHints.Size = new System.Drawing.Size(40, 20);
			this.txtUsedHints.Text = "0,00";
			this.txtUsedHints.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtUsedUndos
			// 
			this.txtUsedUndos.Location = new System.Drawing.Point(160, 218);
			this.txtUsedUndos.Size = new System.Drawing.Size(40, 20);
			this.txtUsedUndos.Text = "0,00";
			this.txtUsedUndos.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtGamesWon
			// 
			this.txtGamesWon.Location = new System.Drawing.Point(160, 138);
			this.txtGamesWon.Size = new System.Drawing.Size(40, 20);
			this.txtGamesWon.Text = "0";
			this.txtGamesWon.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtGamesStarted
			// 
			this.txtGamesStarted.Location = new System.Drawing.Point(160, 114);
			this.txtGamesStarted.Size = new System.Drawing.Size(40, 20);
			this.txtGamesStarted.Text = "0";
			this.txtGamesStarted.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtHighscore
			// 
			this.txtHighscore.Location = new System.Drawing.Point(160, 58);
			this.txtHighscore.Size = new System.Drawing.Size(40, 20);
			this.txtHighscore.Text = "0";
			this.txtHighscore.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// buttonReset
			// 
			this.buttonReset.Location = new System.Drawing.Point(96, 250);
			this.buttonReset.Size = new System.Drawing.Size(104, 22);
			this.buttonReset.Text = "Reset";
			this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
			// 
			// labelUsedHints
			// 
			this.labelUsedHints.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.labelUsedHints.Location = new System.Drawing.Point(8, 194);
			this.labelUsedHints.Size = new System.Drawing.Size(160, 20);
			this.labelUsedHints.Text = "Avg usage of Hint";
			// 
			// labelUsedUndos
			// 
			this.labelUsedUndos.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.labelUsedUndos.Location = new System.Drawing.Point(8, 218);
			this.labelUsedUndos.Size = new System.Drawing.Size(160, 20);
			this.labelUsedUndos.Text = "Avg usage of Undo";
			// 
			// labelHighscore
			// 
			this.labelHighscore.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.labelHighscore.Location = new System.Drawing.Point(8, 58);
			this.labelHighscore.Size = new System.Drawing.Size(160, 20);
			this.labelHighscore.Text = "Highscore";
			// 
			// labelGamesWon
			// 
			this.labelGamesWon.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.labelGamesWon.Location = new System.Drawing.Point(8, 138);
			this.labelGamesWon.Size = new System.Drawing.Size(160, 20);
			this.labelGamesWon.Text = "Games won";
			// 
			// labelGamesStarted
			// 
			this.labelGamesStarted.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.labelGamesStarted.Location = new System.Drawing.Point(8, 114);
			this.labelGamesStarted.Size = new System.Drawing.Size(160, 20);
			this.labelGamesStarted.Text = "Games started";
			// 
			// StatisticForm
			// 
			this.ClientSize = new System.Drawing.Size(240, 293);
			this.Controls.Add(this.panel1);
			this.Text = "Smart Mahjongg";
			this.Resize += new System.EventHandler(this.StatisticForm_Resize);
			this.GotFocus += new System.EventHandler(this.StatisticForm_GotFocus);
			this.Load += new System.EventHandler(this.StatisticForm_Load);
		}

		private void StatisticForm_Load(object sender, System.EventArgs e) {
			this.Text = Settings.ApplicationName;
			UpdateUI();
		}

		private void buttonReset_Click(object sender, System.EventArgs e) {
			// Only a Yes answer goes on; No leaves every counter untouched.
			if (MessageBox.Show(Settings.GetString("statisticResetWarning"), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.No)
				return;
			Settings.Highscore = 0;
			Settings.MinTime = 0;
			// Set to 1 rather than 0 because UpdateUI divides by GamesStarted, so after a reset
			// the ratios come out as 0/1 and show 0.0 and 0.00.
			Settings.GamesStarted = 1;
			Settings.GamesWon = 0;
			Settings.UsedHints = 0;
			Settings.UsedUndos= 0;
			UpdateUI();
		}

		private void UpdateUI() {
			this.labelWindowTitle.Text = Settings.GetString("formStatistic");
			this.buttonReset.Text = Settings.GetString("statisticReset");
			this.labelHighscore.Text = Settings.GetString("statisticHighscore");
			this.txtHighscore.Text = Settings.Highscore.ToString();
			this.labelMinTime.Text = Settings.GetString("statisticMinTime");
			this.txtMinTime.Text = Settings.MinTime.ToString();
			this.labelGamesStarted.Text = Settings.GetString("statisticGamesStarted");
			this.txtGamesStarted.Text = Settings.GamesStarted.ToString();
			this.labelGamesWon.Text = Settings.GetString("statisticGamesWon");
			this.txtGamesWon.Text = Settings.GamesWon.ToString();
			this.labelWinRate.Text = Settings.GetString("statisticWinRate");
			// GamesStarted is the divisor for all three ratios; for example, 3 won of 8 started
			// gives 37.5.
			double rate = ((double)Settings.GamesWon / (double)Settings.GamesStarted) * 100.0;
			// Settings.Culture picks the decimal separator used in the text.
			this.txtWinRate.Text = Math.Round(rate, 1).ToString("F1", Settings.Culture);
			this.labelUsedHints.Text = Settings.GetString("statisticUsedHints");
			// Hints per started game; for example, 5 hints over 4 games gives 1.25.
			double avgHint = (double)Settings.UsedHints / (double)Settings.GamesStarted;
			this.txtUsedHints.Text = Math.Round(avgHint, 2).ToString("F2", Settings.Culture);
			this.labelUsedUndos.Text = Settings.GetString("statisticUsedUndos");
			double avgUndo = (double)Settings.UsedUndos / (double)Settings.GamesStarted;
			this.txtUsedUndos.Text = Math.Round(avgUndo, 2).ToString("F2", Settings.Culture);
		}

		private void StatisticForm_GotFocus(object sender, System.EventArgs e) {
		}

		private void StatisticForm_Resize(object sender, System.EventArgs e) {
			// Centres by leftover width; for example, a width of 240 and a panel of 208 put the
			// panel at 16.
			this.panel1.Left = (Width - panel1.Width)/2;
		}
	}
}
