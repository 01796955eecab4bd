/*
 * A modal dialog that lists the maps held in the shared static MapKeys.Maps collection in a
 * read-only grid with Title, File Name and File Size columns. The grid is bound when the form
 * loads. Both the OK button and a double-click on the grid go through OnOK, which closes the
 * dialog with OK only when SelectedMap finds a current row and otherwise shows a warning. Cancel
 * closes the dialog through its preset DialogResult.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Cartographer
{
	/// <summary>
	/// Dialog for choosing one of the known maps.
	/// </summary>
	public class MapSelector : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.DataGrid dgMaps;
		private System.Windows.Forms.DataGridTableStyle styMaps;
		private System.Windows.Forms.DataGridTextBoxColumn colTitle;
		private System.Windows.Forms.DataGridTextBoxColumn colFileName;
		private System.Windows.Forms.DataGridTextBoxColumn colFileSize;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MapSelector()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		private void InitializeComponent()
		{
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.dgMaps = new System.Windows.Forms.DataGrid();
			this.styMaps = new System.Windows.Forms.DataGridTableStyle();
			this.colTitle = new System.Windows.Forms.DataGridTextBoxColumn();
			this.colFileName = new System.Windows.Forms.DataGridTextBoxColumn();
			this.colFileSize = new System.Windows.Forms.DataGridTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dgMaps)).BeginInit();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(332, 308);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 11;
			this.btnCancel.Text = "Cancel";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(248, 308);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 10;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// dgMaps
			// 
			this.dgMaps.AllowNavigation = false;
			this.dgMaps.DataMember = "";
			this.dgMaps.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgMaps.Location = new System.Drawing.Point(8, 8);
			this.dgMaps.Name = "dgMaps";
			this.dgMaps.Size = new System.Drawing.Size(400, 296);
			this.dgMaps.TabIndex = 12;
			this.dgMaps.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																								this.styMaps});
			this.dgMaps.DoubleClick += new System.EventHandler(this.dgMaps_DoubleClick);
			// 
			// styMaps
			// 
			this.styMaps.DataGrid = this.dgMaps;
			this.styMaps.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																									   this.colTitle,
																									   this.colFileName,
																									   this.colFileSize});
			this.styMaps.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.styMaps.MappingName = "MapCollection";
			this.styMaps.ReadOnly = true;
			// 
			// colTitle
			// 
			this.colTitle.Format = "";
			this.colTitle.FormatInfo = null;
			this.colTitle.HeaderText = "Title";
			this.colTitle.MappingName = "Title";
			this.colTitle.NullText = "";
			this.colTitle.ReadOnly = true;
			this.colTitle.Width = 200;
			// 
			// colFileName
			// 
			this.colFileName.Format = "";
			this.colFileName.FormatInfo = null;
			this.colFileName.HeaderText = "File Name";
			this.colFileName.MappingName = "FileName";
			this.colFileName.NullText = "";
			this.colFileName.ReadOnly = true;
			this.colFileName.Width = 75;
			// 
			// colFileSize
			// 
			this.colFileSize.Format = "";
			this.colFileSize.FormatInfo = null;
			this.colFileSize.HeaderText = "File Size";
			this.colFileSize.MappingName = "FileSize";
			this.colFileSize.NullText = "";
			this.colFileSize.ReadOnly = true;
			this.colFileSize.Width = 75;
			// 
			// MapSelector
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(414, 335);
			this.Controls.Add(this.dgMaps);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MapSelector";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Map";
			this.Load += new System.EventHandler(this.MapSelector_Load);
			((System.ComponentModel.ISupportInitialize)(this.dgMaps)).EndInit();
			this.ResumeLayout(false);

		}
		#region Private Methods

		private void OnOK()
		{
			if (SelectedMap == null)
			{
				MessageBox.Show(
					this,
					Resources.Strings.NoSelection,
					"Warning",
					MessageBoxButtons.OK,
					MessageBoxIcon.Information
					);
			}
			else
			{
				DialogResult = DialogResult.OK;
			}
		}

		#endregion
		#region Event Handlers

		private void MapSelector_Load(object sender, System.EventArgs e)
		{
			// The table style's MappingName "MapCollection" matches the bound list's type name,
			// which is how the DataGrid applies these columns to it.
			dgMaps.DataSource = MapKeys.Maps;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			OnOK();
		}

		private void dgMaps_DoubleClick(object sender, System.EventArgs e)
		{
			OnOK();
		}

		#endregion
		#region Public Properties

		public Map SelectedMap
		{
			get
			{
				// There is no current row when CurrentRowIndex is -1, or, under Mono, when it is past
				// the last row, for example with an empty catalogue.
				if (dgMaps.CurrentRowIndex == -1 || dgMaps.CurrentRowIndex >= MapKeys.Maps.Count) return null;
				// The grid is bound to this same collection, so its row index is used directly as
				// the collection index.
				return MapKeys.Maps[dgMaps.CurrentRowIndex];
			}
		}

		#endregion
	}
}
