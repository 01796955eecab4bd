/*
 * Modal dialog that edits one ElementEntry. Bind fills the read-only original side and points the
 * combo at the element list. The selection handler then redraws the current side, and OK writes
 * the picked element into Current.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Cartographer
{
	public class ElementEntryEditor : Form
	{
		/// <summary>
		/// Set by Bind and written by btnOK_Click. MainUI reuses one editor for every row, so this
		/// holds whichever entry was bound last.
		/// </summary>
		private ElementEntry elementEntry;
		private PictureBox picOriginal;
		private GroupBox groupBox1;
		private Label lblOriginal;
		private TextBox txtOriginal;
		private TextBox txtCurrent;
		private PictureBox picCurrent;
		private ComboBox cboCurrent;
		private Button btnOK;
		private Button btnCancel;

		private Container components = null;

		public ElementEntryEditor()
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
			this.picOriginal = new System.Windows.Forms.PictureBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblOriginal = new System.Windows.Forms.Label();
			this.txtOriginal = new System.Windows.Forms.TextBox();
			this.txtCurrent = new System.Windows.Forms.TextBox();
			this.picCurrent = new System.Windows.Forms.PictureBox();
			this.cboCurrent = new System.Windows.Forms.ComboBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// picOriginal
			// 
			this.picOriginal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picOriginal.Location = new System.Drawing.Point(8, 12);
			this.picOriginal.Name = "picOriginal";
			this.picOriginal.Size = new System.Drawing.Size(160, 120);
			this.picOriginal.TabIndex = 0;
			this.picOriginal.TabStop = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(8, 140);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(524, 8);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			// 
			// lblOriginal
			// 
			this.lblOriginal.AutoSize = true;
			this.lblOriginal.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblOriginal.Location = new System.Drawing.Point(176, 16);
			this.lblOriginal.Name = "lblOriginal";
			this.lblOriginal.Size = new System.Drawing.Size(133, 22);
			this.lblOriginal.TabIndex = 2;
			this.lblOriginal.Text = "Original Element";
			// 
			// txtOriginal
			// 
			this.txtOriginal.Location = new System.Drawing.Point(176, 44);
			this.txtOriginal.Multiline = true;
			this.txtOriginal.Name = "txtOriginal";
			this.txtOriginal.ReadOnly = true;
			this.txtOriginal.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtOriginal.Size = new System.Drawing.Size(360, 88);
			this.txtOriginal.TabIndex = 3;
			this.txtOriginal.Text = "";
			// 
			// txtCurrent
			// 
			this.txtCurrent.Location = new System.Drawing.Point(175, 196);
			this.txtCurrent.Multiline = true;
			this.txtCurrent.Name = "txtCurrent";
			this.txtCurrent.ReadOnly = true;
			this.txtCurrent.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtCurrent.Size = new System.Drawing.Size(361, 88);
			this.txtCurrent.TabIndex = 6;
			this.txtCurrent.Text = "";
			// 
			// picCurrent
			// 
			this.picCurrent.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picCurrent.Location = new System.Drawing.Point(7, 164);
			this.picCurrent.Name = "picCurrent";
			this.picCurrent.Size = new System.Drawing.Size(160, 120);
			this.picCurrent.TabIndex = 4;
			this.picCurrent.TabStop = false;
			// 
			// cboCurrent
			// 
			this.cboCurrent.DisplayMember = "Title";
			this.cboCurrent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboCurrent.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cboCurrent.Location = new System.Drawing.Point(176, 164);
			this.cboCurrent.Name = "cboCurrent";
			this.cboCurrent.Size = new System.Drawing.Size(360, 28);
			this.cboCurrent.TabIndex = 7;
			this.cboCurrent.SelectedValueChanged += new System.EventHandler(this.cboCurrent_SelectedValueChanged);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(376, 292);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 8;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(460, 292);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 9;
			this.btnCancel.Text = "Cancel";
			// 
			// ElementEntryEditor
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(542, 319);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.cboCurrent);
			this.Controls.Add(this.txtCurrent);
			this.Controls.Add(this.picCurrent);
			this.Controls.Add(this.txtOriginal);
			this.Controls.Add(this.lblOriginal);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.picOriginal);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ElementEntryEditor";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Element Editor";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// With a null entry only the original side is cleared, and the combo keeps its earlier
		/// list and selection.
		/// </summary>
		public void Bind(ElementCollection elements, ElementEntry entry)
		{
			elementEntry = entry;

			if (elementEntry == null)
			{
				picOriginal.Image = null;
				lblOriginal.Text = String.Empty;
				txtOriginal.Text = String.Empty;
				return;
			}

			picOriginal.Image = elementEntry.Original.Image;
			lblOriginal.Text = elementEntry.Original.Title;
			txtOriginal.Text = elementEntry.Original.Description;

			// The list is rebound only when it differs, so reopening the editor with the same list
			// doesn't reload the combo's items.
			if (cboCurrent.DataSource != elements)
				cboCurrent.DataSource = elements;

			// IndexOf gives -1 when Current is not in the list, which leaves nothing selected.
			cboCurrent.SelectedIndex = elements.IndexOf(elementEntry.Current);
		}

		private void cboCurrent_SelectedValueChanged(object sender, EventArgs e)
		{
			// With DisplayMember set and no ValueMember, SelectedValue is the chosen Element
			// itself.
			Element newElement = (Element)cboCurrent.SelectedValue;
			// Nothing is selected when Current is not in the list: the current side is cleared.
			if (newElement == null)
			{
				picCurrent.Image = null;
				txtCurrent.Text = String.Empty;
				return;
			}
			picCurrent.Image = newElement.Image;
			txtCurrent.Text = newElement.Description;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// The entry changes only on OK with an element picked. Cancel leaves Current as it
			// was, whatever the combo showed.
			if (cboCurrent.SelectedValue != null)
				elementEntry.Current = (Element)cboCurrent.SelectedValue;
			// Setting DialogResult closes the modal dialog and ends ShowDialog with OK.
			DialogResult = DialogResult.OK;
		}
	}
}
