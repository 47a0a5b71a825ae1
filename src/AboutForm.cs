#region Using directives

using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

#endregion

namespace SmartMahjongg
{
	public class AboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelDebugVersion;
		private System.Windows.Forms.Label labelBuildNumber;
		private System.Windows.Forms.Label labelSmartmahjonggUrl;
		private System.Windows.Forms.Label labelCopyright;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label labelWindowTitle;

		public AboutForm()
		{
			InitializeComponent();
			// The debug label starts hidden and only DebugMarking turns it on.
			labelDebugVersion.Visible = false;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.labelDebugVersion = new System.Windows.Forms.Label();
			this.labelBuildNumber = new System.Windows.Forms.Label();
			this.labelSmartmahjonggUrl = new System.Windows.Forms.Label();
			this.labelCopyright = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.labelWindowTitle = new System.Windows.Forms.Label();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.labelDebugVersion);
			this.panel1.Controls.Add(this.labelBuildNumber);
			this.panel1.Controls.Add(this.labelSmartmahjonggUrl);
			this.panel1.Controls.Add(this.labelCopyright);
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Controls.Add(this.labelWindowTitle);
			this.panel1.Location = new System.Drawing.Point(8, 32);
			this.panel1.Size = new System.Drawing.Size(220, 208);
			// 
			// labelDebugVersion
			// 
			this.labelDebugVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.labelDebugVersion.ForeColor = System.Drawing.Color.Red;
			this.labelDebugVersion.Location = new System.Drawing.Point(6, 152);
			this.labelDebugVersion.Size = new System.Drawing.Size(208, 20);
			this.labelDebugVersion.Text = "THIS  IS  A  DEBUG  VERSION !!";
			this.labelDebugVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.labelDebugVersion.Visible = false;
			// 
			// labelBuildNumber
			// 
			this.labelBuildNumber.Location = new System.Drawing.Point(6, 176);
			this.labelBuildNumber.Size = new System.Drawing.Size(208, 20);
			this.labelBuildNumber.Text = "Version xx";
			this.labelBuildNumber.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// labelSmartmahjonggUrl
			// 
			this.labelSmartmahjonggUrl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.labelSmartmahjonggUrl.Location = new System.Drawing.Point(6, 112);
			this.labelSmartmahjonggUrl.Size = new System.Drawing.Size(208, 20);
			this.labelSmartmahjonggUrl.Text = "www.tile-puzzle.example";
			this.labelSmartmahjonggUrl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// labelCopyright
			// 
			this.labelCopyright.Location = new System.Drawing.Point(6, 80);
			this.labelCopyright.Size = new System.Drawing.Size(208, 20);
			this.labelCopyright.Text = "(c) Sample Author 2004-2006";
			this.labelCopyright.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(6, 8);
			this.pictureBox1.Size = new System.Drawing.Size(40, 40);
			// 
			// labelWindowTitle
			// 
			this.labelWindowTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.labelWindowTitle.Location = new System.Drawing.Point(46, 16);
			this.labelWindowTitle.Size = new System.Drawing.Size(152, 32);
			this.labelWindowTitle.Text = "Smart Mahjongg";
			this.labelWindowTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// AboutForm
			// 
			this.ClientSize = new System.Drawing.Size(240, 293);
			this.Controls.Add(this.panel1);
			this.Text = "About";
			this.Resize += new System.EventHandler(this.AboutForm_Resize);
			this.GotFocus += new System.EventHandler(this.AboutForm_GotFocus);
			this.Load += new System.EventHandler(this.AboutForm_Load);

		}

		private void AboutForm_Load(object sender, System.EventArgs e)
		{
			this.Text = Settings.ApplicationName;
			labelSmartmahjonggUrl.Text = Settings.GetString("aboutSmartmahjonggUrl");
			// The "aboutBuild" resource is a format string whose {0} placeholder receives the
			// assembly version.
			labelBuildNumber.Text = String.Format(Settings.GetString("aboutBuild"), Settings.AssemblyVersion);
		}

		/// <summary>
		/// Debug-Version
		/// </summary>
		[Conditional("DEBUG")]
		void DebugMarking()
		{
			// Calls to this method are compiled in only when DEBUG is defined, so the red label
			// can appear only in debug builds.
			labelDebugVersion.Visible = true;
		}

		private void AboutForm_GotFocus(object sender, System.EventArgs e)
		{

		}

		private void AboutForm_Resize(object sender, System.EventArgs e)
		{
			// Uses the outer form size, e.g. a form width of 240 and a panel width of 220 give
			// Left = (240 - 220) / 2 = 10.
			panel1.Left = (this.Width - panel1.Width) / 2;
			panel1.Top = (this.Height - panel1.Height) / 2;
		}

	}

}
