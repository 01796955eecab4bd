/*
 * Main window and entry point. Main first loads the key data. File > Open picks a map through
 * MapSelector and shows its entries in a grid. Double-clicking a row edits that entry, and File >
 * Save writes changed values into an existing map file.
 */
using System;
using System.IO;
using System.Net;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.ComponentModel;

namespace Cartographer
{
	public class MainUI : Form
	{
		private const string MapFilter = "All Map Files (*.map)|*.map|All Files (*.*)|*.*";
		private Map map;
		private MapSelector mapSelector;
		private ElementEntryEditor editor;
		private StatusBar sbMain;
		private StatusBarPanel pnlStatus;
		private MainMenu mnuMain;
		private MenuItem mnuFile;
		private MenuItem mnuFileOpen;
		private MenuItem mnuFileSave;
		private MenuItem mnuFileSep1;
		private MenuItem mnuFileExit;
		private DataGrid dgMap;
		private DataGridTableStyle styElementEntry;
		private DataGridTextBoxColumn colOriginal;
		private DataGridTextBoxColumn colCurrent;
		private SaveFileDialog sfdMain;
		private MenuItem mnuHelp;
		private MenuItem mnuHelpAbout;
		private Container components = null;

		public MainUI()
		{
			InitializeComponent();
			mapSelector = new MapSelector();
			editor = new ElementEntryEditor();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainUI));
			this.mnuMain = new System.Windows.Forms.MainMenu();
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuFileOpen = new System.Windows.Forms.MenuItem();
			this.mnuFileSave = new System.Windows.Forms.MenuItem();
			this.mnuFileSep1 = new System.Windows.Forms.MenuItem();
			this.mnuFileExit = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.mnuHelpAbout = new System.Windows.Forms.MenuItem();
			this.dgMap = new System.Windows.Forms.DataGrid();
			this.styElementEntry = new System.Windows.Forms.DataGridTableStyle();
			this.colOriginal = new System.Windows.Forms.DataGridTextBoxColumn();
			this.colCurrent = new System.Windows.Forms.DataGridTextBoxColumn();
			this.sbMain = new System.Windows.Forms.StatusBar();
			this.pnlStatus = new System.Windows.Forms.StatusBarPanel();
			this.sfdMain = new System.Windows.Forms.SaveFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.dgMap)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlStatus)).BeginInit();
			this.SuspendLayout();
			// 
			// mnuMain
			// 
			this.mnuMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuFile,
																					this.mnuHelp});
			// 
			// mnuFile
			// 
			this.mnuFile.Index = 0;
			this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuFileOpen,
																					this.mnuFileSave,
																					this.mnuFileSep1,
																					this.mnuFileExit});
			this.mnuFile.Text = "&File";
			this.mnuFile.Popup += new System.EventHandler(this.mnuFile_Popup);
			// 
			// mnuFileOpen
			// 
			this.mnuFileOpen.Index = 0;
			this.mnuFileOpen.Text = "&Open...";
			this.mnuFileOpen.Click += new System.EventHandler(this.mnuFileOpen_Click);
			// 
			// mnuFileSave
			// 
			this.mnuFileSave.Enabled = false;
			this.mnuFileSave.Index = 1;
			this.mnuFileSave.Text = "&Save...";
			this.mnuFileSave.Click += new System.EventHandler(this.mnuFileSave_Click);
			// 
			// mnuFileSep1
			// 
			this.mnuFileSep1.Index = 2;
			this.mnuFileSep1.Text = "-";
			// 
			// mnuFileExit
			// 
			this.mnuFileExit.Index = 3;
			this.mnuFileExit.Text = "E&xit";
			this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
			// 
			// mnuHelp
			// 
			this.mnuHelp.Index = 1;
			this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuHelpAbout});
			this.mnuHelp.Text = "&Help";
			// 
			// mnuHelpAbout
			// 
			this.mnuHelpAbout.Index = 0;
			this.mnuHelpAbout.Text = "&About";
			this.mnuHelpAbout.Click += new System.EventHandler(this.mnuHelpAbout_Click);
			// 
			// dgMap
			// 
			this.dgMap.DataMember = "";
			this.dgMap.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgMap.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgMap.Location = new System.Drawing.Point(0, 0);
			this.dgMap.Name = "dgMap";
			this.dgMap.Size = new System.Drawing.Size(592, 353);
			this.dgMap.TabIndex = 0;
			this.dgMap.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																							  this.styElementEntry});
			this.dgMap.DoubleClick += new System.EventHandler(this.dgMap_DoubleClick);
			// 
			// styElementEntry
			// 
			this.styElementEntry.DataGrid = this.dgMap;
			this.styElementEntry.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																											  this.colOriginal,
																											  this.colCurrent});
			this.styElementEntry.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.styElementEntry.MappingName = "ElementEntryCollection";
			this.styElementEntry.ReadOnly = true;
			// 
			// colOriginal
			// 
			this.colOriginal.Format = "";
			this.colOriginal.FormatInfo = null;
			this.colOriginal.HeaderText = "Original";
			this.colOriginal.MappingName = "Original";
			this.colOriginal.NullText = "";
			this.colOriginal.ReadOnly = true;
			this.colOriginal.Width = 268;
			// 
			// colCurrent
			// 
			this.colCurrent.Format = "";
			this.colCurrent.FormatInfo = null;
			this.colCurrent.HeaderText = "Current";
			this.colCurrent.MappingName = "Current";
			this.colCurrent.NullText = "";
			this.colCurrent.ReadOnly = true;
			this.colCurrent.Width = 268;
			// 
			// sbMain
			// 
			this.sbMain.Location = new System.Drawing.Point(0, 353);
			this.sbMain.Name = "sbMain";
			this.sbMain.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																					  this.pnlStatus});
			this.sbMain.ShowPanels = true;
			this.sbMain.Size = new System.Drawing.Size(592, 20);
			this.sbMain.TabIndex = 1;
			this.sbMain.Text = "statusBar1";
			// 
			// pnlStatus
			// 
			this.pnlStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.pnlStatus.Width = 576;
			// 
			// sfdMain
			// 
			this.sfdMain.CheckFileExists = true;
			this.sfdMain.DefaultExt = "map";
			this.sfdMain.Filter = "Map Files (*.map)|*.map|All Files (*.*)|*.*";
			this.sfdMain.OverwritePrompt = false;
			this.sfdMain.Title = "Save Map";
			// 
			// MainUI
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(592, 373);
			this.Controls.Add(this.dgMap);
			this.Controls.Add(this.sbMain);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mnuMain;
			this.Name = "MainUI";
			this.Text = "Cartographer 1.0 Beta 2";
			this.Load += new System.EventHandler(this.MainUI_Load);
			((System.ComponentModel.ISupportInitialize)(this.dgMap)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlStatus)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		[STAThread]
		static void Main() 
		{
			try
			{
				// Without this data no window opens: the failure is reported and Main returns.
				MapKeys.LoadData();
			}
			catch (Exception ex)
			{
				string msg = String.Format(Resources.Strings.DataLoadFailed,ex.Message);
				MessageBox.Show(msg,"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}

			Application.Run(new MainUI());
		}

		/// <summary>
		/// Asks before saving when the chosen file's name differs from FileName, ignoring case, or
		/// when its length differs from FileSize. A FileSize of 0 skips the size check. Any No
		/// answer returns false.
		/// </summary>
		private bool VerifyMap(string path, Map map)
		{
			FileInfo fileInfo = new FileInfo(path);
			
			if (string.Compare(map.FileName,fileInfo.Name,true) != 0)
			{
				if (MessageBox.Show(this,Resources.Strings.FileNameMismatch,"Warning",MessageBoxButtons.YesNo) != DialogResult.Yes)
				{
					return false;
				}
			}

			if (map.FileSize != 0)
			{
				if (map.FileSize != fileInfo.Length)
				{
					if (MessageBox.Show(this,Resources.Strings.FileSizeMismatch,"Warning",MessageBoxButtons.YesNo) != DialogResult.Yes)
					{
						return false;
					}
				}
			}

			return true;
		}

		private void Bind()
		{
			// The grid's table style maps the type name ElementEntryCollection, so its Original
			// and Current columns show each element's Title.
			dgMap.DataSource = map.Entries;
		}

		private void OpenMap()
		{
			if (mapSelector.ShowDialog(this) != DialogResult.OK)
				return;

			map = mapSelector.SelectedMap.Clone();
			Bind();
		}

		private void SaveMap(FileStream stream)
		{
			BinaryWriter writer = new BinaryWriter(stream);

			// Only changed entries are written, each as 4 bytes at its original offset. On a
			// little-endian host a Value of 0x102 becomes 0x02010000 and is written as bytes 00 00
			// 01 02, so the file holds big-endian values.
			foreach (ElementEntry current in map.Entries)
			{
				if (current.Changed)
				{
					writer.Seek(current.Original.Offset,SeekOrigin.Begin);
					writer.Write(IPAddress.NetworkToHostOrder(current.Current.Value));
				}
			}

			writer.Flush();
			writer.Close();
			MessageBox.Show(this,Resources.Strings.Complete);
		}

		private void SaveMap()
		{
			if (map.FileName != string.Empty)
			{
				// A FileName of "a.map" gives "a.map|a.map|" followed by MapFilter, so the first
				// filter lists only files with that exact name.
				sfdMain.Filter = string.Format("{0}|{0}|{1}",map.FileName,MapFilter);
			}
			else
			{
				sfdMain.Filter = MapFilter;
			}

			if (sfdMain.ShowDialog(this) != DialogResult.OK)
				return;

			if (!VerifyMap(sfdMain.FileName,map))
				return;

			try
			{
				// OpenOrCreate does not truncate the file, so every byte SaveMap does not
				// overwrite keeps its old value. CheckFileExists on the dialog requires the chosen
				// file to already exist.
				FileStream stream = File.Open(sfdMain.FileName,FileMode.OpenOrCreate,FileAccess.Write,FileShare.None);
				SaveMap(stream);
			}
			catch (Exception ex)
			{
				string msg = string.Format(Resources.Strings.SaveError,ex.Message);
				MessageBox.Show(this,msg,"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private void MainUI_Load(object sender, EventArgs e)
		{
		}

		private void dgMap_DoubleClick(object sender, EventArgs e)
		{
			if (map == null)
				return;

			// CurrentRowIndex is -1 when the grid has no current row.
			if (dgMap.CurrentRowIndex < 0)
				return;

			ElementEntry entry = map.Entries[dgMap.CurrentRowIndex];

			editor.Bind(map.Elements,entry);
			editor.ShowDialog(this);
		}

		private void mnuFileOpen_Click(object sender, EventArgs e)
		{
			OpenMap();
		}

		private void mnuFileSave_Click(object sender, EventArgs e)
		{
			SaveMap();
		}

		private void mnuFile_Popup(object sender, EventArgs e)
		{
			// Checked each time the File menu opens, so Save is enabled only while a loaded map
			// reports a change.
			mnuFileSave.Enabled = map != null && map.Changed;
		}

		private void mnuFileExit_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void mnuHelpAbout_Click(object sender, EventArgs e)
		{
			AboutDialog about = new AboutDialog();
			about.ShowDialog();
		}
	}
}
