/*
 * Shows a fixed-size About box with an image from the form's resources above a credits label;
 * MainUI creates a new one for each Help > About.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Cartographer
{
	public class AboutDialog : Form
	{
		private PictureBox pbIco;
		private Label lblCredits;
		private Container components = null;
		
		public AboutDialog()
		{
			InitializeComponent();

		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutDialog));
			this.pbIco = new System.Windows.Forms.PictureBox();
			this.lblCredits = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// pbIco
			// 
			this.pbIco.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pbIco.Image = ((System.Drawing.Image)(resources.GetObject("pbIco.Image")));
			this.pbIco.Location = new System.Drawing.Point(12, 12);
			this.pbIco.Name = "pbIco";
			this.pbIco.Size = new System.Drawing.Size(320, 240);
			this.pbIco.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbIco.TabIndex = 0;
			this.pbIco.TabStop = false;
			// 
			// lblCredits
			// 
			this.lblCredits.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCredits.Location = new System.Drawing.Point(16, 260);
			this.lblCredits.Name = "lblCredits";
			this.lblCredits.Size = new System.Drawing.Size(316, 84);
			this.lblCredits.TabIndex = 1;
			this.lblCredits.Text = "Greets and many thanks go out to the real people that made this possible. Without" +
				" the hard work of contributors to the scene like Pell and Vorn, this little prog" +
				"gy would only write random bits. I hope you all get some use out of this. I will" +
				" open-source it soon if there is interest. – Quillon";
			// 
			// AboutDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(342, 355);
			this.Controls.Add(this.lblCredits);
			this.Controls.Add(this.pbIco);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About Cartographer";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
