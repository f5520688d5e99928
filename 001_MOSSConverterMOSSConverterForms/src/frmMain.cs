using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MOSSAccessors.Designs;

namespace MOSSConverter.MOSSConverterForms
{
	/// <summary>
	/// メイン画面です。移行プロファイル(フォルダ)を作成・開き・保存し、移行先サイトと
	/// フォームごとの移行先リストを設定します。
	/// </summary>
	public class frmMain : Form
	{
		#region フィールド
		private Label label1;
		private Label label2;
		private Label label3;
		private Label lbSite;
		private TextBox tbProfile;
		private TextBox tbNtsServer;
		private TextBox tbNtsDatabase;
		private Button btBrowse;
		private Button btOpen;
		private Button btSave;
		private Button btNew;
		private Button btSiteSelect;
		private PropertyGrid pgEntry;
		private ListView lvForms;
		private ColumnHeader cFormName;
		private ColumnHeader cListName;
		private ColumnHeader cListTemplate;

		/// <summary>
		/// 開いているプロファイル(OSSConvertEntryDataStoreの共有データセット)
		/// </summary>
		private OSSConvertEntryDataSet _dsConv;
		/// <summary>
		/// プロファイルフォルダ(convertSetting.xmlとNotesフォルダを持つ)
		/// </summary>
		private string _ConvSetForderPath;
		/// <summary>
		/// マージオプションのデフォルトフォーム確定済みフラグ(フォームの設定画面の間で引き継ぐ)
		/// </summary>
		private bool _FlgConvOption_Marg_DefTekiou;
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.lbSite = new Label();
			this.tbProfile = new TextBox();
			this.tbNtsServer = new TextBox();
			this.tbNtsDatabase = new TextBox();
			this.btBrowse = new Button();
			this.btOpen = new Button();
			this.btSave = new Button();
			this.btNew = new Button();
			this.btSiteSelect = new Button();
			this.pgEntry = new PropertyGrid();
			this.lvForms = new ListView();
			this.cFormName = new ColumnHeader();
			this.cListName = new ColumnHeader();
			this.cListTemplate = new ColumnHeader();
			this.SuspendLayout();
			//
			// プロファイル
			//
			this.label1.AutoSize = true;
			this.label1.Location = new Point(12, 15);
			this.label1.Text = "プロファイル：";
			this.tbProfile.Location = new Point(100, 12);
			this.tbProfile.Size = new Size(336, 19);
			this.btBrowse.Location = new Point(442, 10);
			this.btBrowse.Size = new Size(75, 23);
			this.btBrowse.Text = "参照...";
			this.btBrowse.Click += new EventHandler(this.btBrowse_Click);
			this.btOpen.Location = new Point(523, 10);
			this.btOpen.Size = new Size(75, 23);
			this.btOpen.Text = "開く";
			this.btOpen.Click += new EventHandler(this.btOpen_Click);
			this.btSave.Enabled = false;
			this.btSave.Location = new Point(604, 10);
			this.btSave.Size = new Size(90, 23);
			this.btSave.Text = "保存";
			this.btSave.Click += new EventHandler(this.btSave_Click);
			//
			// 新規作成 (Notesデータベース)
			//
			this.label2.AutoSize = true;
			this.label2.Location = new Point(12, 43);
			this.label2.Text = "Notesサーバー：";
			this.tbNtsServer.Location = new Point(100, 40);
			this.tbNtsServer.Size = new Size(150, 19);
			this.label3.AutoSize = true;
			this.label3.Location = new Point(262, 43);
			this.label3.Text = "データベース：";
			this.tbNtsDatabase.Location = new Point(340, 40);
			this.tbNtsDatabase.Size = new Size(177, 19);
			this.btNew.Location = new Point(523, 38);
			this.btNew.Size = new Size(171, 23);
			this.btNew.Text = "新規作成";
			this.btNew.Click += new EventHandler(this.btNew_Click);
			//
			// pgEntry (移行オプション)
			//
			this.pgEntry.Location = new Point(12, 72);
			this.pgEntry.Size = new Size(300, 380);
			this.pgEntry.ToolbarVisible = false;
			//
			// 移行先サイト
			//
			this.lbSite.Location = new Point(324, 77);
			this.lbSite.Size = new Size(274, 12);
			this.lbSite.Text = "サイト：";
			this.btSiteSelect.Enabled = false;
			this.btSiteSelect.Location = new Point(604, 72);
			this.btSiteSelect.Size = new Size(90, 23);
			this.btSiteSelect.Text = "サイトの選択";
			this.btSiteSelect.Click += new EventHandler(this.btSiteSelect_Click);
			//
			// lvForms (フォーム一覧)
			//
			this.lvForms.Columns.AddRange(new ColumnHeader[] { this.cFormName, this.cListName, this.cListTemplate });
			this.lvForms.FullRowSelect = true;
			this.lvForms.Location = new Point(324, 104);
			this.lvForms.MultiSelect = false;
			this.lvForms.Size = new Size(370, 348);
			this.lvForms.View = View.Details;
			this.lvForms.DoubleClick += new EventHandler(this.lvForms_DoubleClick);
			this.cFormName.Text = "フォーム名";
			this.cFormName.Width = 120;
			this.cListName.Text = "リスト名";
			this.cListName.Width = 120;
			this.cListTemplate.Text = "テンプレート";
			this.cListTemplate.Width = 110;
			//
			// frmMain
			//
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.FromArgb(233, 241, 252);
			this.ClientSize = new Size(706, 464);
			this.Controls.AddRange(new Control[] { this.label1, this.tbProfile, this.btBrowse, this.btOpen, this.btSave,
				this.label2, this.tbNtsServer, this.label3, this.tbNtsDatabase, this.btNew,
				this.pgEntry, this.lbSite, this.btSiteSelect, this.lvForms });
			this.ForeColor = Color.FromArgb(21, 66, 139);
			this.Name = "frmMain";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "MOSSConverter";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		public frmMain()
		{
			InitializeComponent();
		}

		private string SettingFile
		{
			get { return Path.Combine(_ConvSetForderPath, "convertSetting.xml"); }
		}

		#region イベント処理
		private void btBrowse_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					this.tbProfile.Text = dlg.SelectedPath;
				}
			}
		}

		/// <summary>
		/// 新規作成：フォルダとNotes/Database.xml(エクスポート先のサーバー名とデータベースパス)を作成して開きます
		/// </summary>
		private void btNew_Click(object sender, EventArgs e)
		{
			if (this.tbProfile.Text == "" || this.tbNtsDatabase.Text == "")
			{
				MessageBox.Show("プロファイルのフォルダとNotesのデータベースを指定してください。", "新規作成", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			try
			{
				string notesFolder = Path.Combine(this.tbProfile.Text, "Notes");
				Directory.CreateDirectory(notesFolder);
				// ConvertToXMLFiles reads the server and database path from this seed file.
				XNamespace ns = "http://tempuri.org/Database.xsd";
				new XElement(ns + "database",
					new XElement(ns + "serverName", this.tbNtsServer.Text),
					new XElement(ns + "databasePath", this.tbNtsDatabase.Text)).Save(Path.Combine(notesFolder, "Database.xml"));
				this.OpenProfile(this.tbProfile.Text);
				OSSConvertEntryDataStore.Save(this.SettingFile);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "新規作成", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btOpen_Click(object sender, EventArgs e)
		{
			if (!Directory.Exists(this.tbProfile.Text))
			{
				MessageBox.Show("プロファイルのフォルダが存在しません。", "開く", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			this.OpenProfile(this.tbProfile.Text);
		}

		private void btSave_Click(object sender, EventArgs e)
		{
			OSSConvertEntryDataStore.Save(this.SettingFile);
		}

		/// <summary>
		/// サイトの選択：選んだサイトを移行先としてエントリーに設定します
		/// </summary>
		private void btSiteSelect_Click(object sender, EventArgs e)
		{
			frmSitesSelect frm = new frmSitesSelect();
			// With no cache the dialog has told the user and closed itself in its constructor.
			if (frm.IsDisposed || frm.ShowDialog(this) != DialogResult.OK || frm.SelectSiteURL == "")
			{
				return;
			}
			OSSConvertEntryDataSet.ConvertEntryListRow entry = this._dsConv.ConvertEntryList[0];
			entry.SpsSiteName = frm.SelectSiteTitle;
			entry.SpsSiteURL = frm.SelectSiteURL;
			entry.SpsWebApplicationName = frm.WebApplicationName;
			this.RefreshEntry();
		}

		/// <summary>
		/// フォームの詳細設定を開きます
		/// </summary>
		private void lvForms_DoubleClick(object sender, EventArgs e)
		{
			if (this.lvForms.SelectedItems.Count == 0)
			{
				return;
			}
			frmConvertSetForm frm = new frmConvertSetForm(this._dsConv, (int)this.lvForms.SelectedItems[0].Tag, this._ConvSetForderPath);
			frm.FlgConvOption_Marg_DefTekiou = this._FlgConvOption_Marg_DefTekiou;
			frm.ShowDialog(this);
			this._FlgConvOption_Marg_DefTekiou = frm.FlgConvOption_Marg_DefTekiou;
			this.RefreshForms();
		}
		#endregion

		#region メソッド
		/// <summary>
		/// プロファイルを開きます。フォーム一覧がなくエクスポートがあれば、フォーム一覧を作成します。
		/// </summary>
		private void OpenProfile(string folder)
		{
			this._ConvSetForderPath = folder;
			this._FlgConvOption_Marg_DefTekiou = false;
			OSSConvertEntryDataStore.Load(this.SettingFile);
			this._dsConv = OSSConvertEntryDataStore.ConvertEntryDataSet;
			if (this._dsConv.ConvertEntryList.Count == 0)
			{
				this._dsConv.ConvertEntryList.AddConvertEntryListRow(this._dsConv.ConvertEntryList.NewConvertEntryListRow());
			}
			if (this._dsConv.ConvertFormList.Count == 0
				&& Directory.Exists(Path.Combine(folder, "Notes", "designs", "Form")))
			{
				this.CreateFormList();
			}
			this.btSave.Enabled = true;
			this.btSiteSelect.Enabled = true;
			this.RefreshEntry();
			this.RefreshForms();
		}

		/// <summary>
		/// エクスポートした設計情報(Notes/designs)からフォーム一覧を作成し、プロファイルに保存します
		/// </summary>
		private void CreateFormList()
		{
			string designFolder = Path.Combine(this._ConvSetForderPath, "Notes", "designs");
			NotesConvertDesign designConverter = new NotesConvertDesign();
			designConverter.ConvertProfilePath = this.SettingFile;
			designConverter.ConvertFormFolder = Path.Combine(designFolder, "Form");
			designConverter.ConvertViewFolder = Path.Combine(designFolder, "View");
			// Not opened, so it writes nothing.
			designConverter.Logger = new XmlLogWriter();
			designConverter.TargetEntry = this._dsConv.ConvertEntryList[0];
			designConverter.TargetFormTable = this._dsConv.ConvertFormList;
			try
			{
				designConverter.CreateNotesIndex();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "フォーム一覧の作成", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void RefreshEntry()
		{
			this.pgEntry.SelectedObject = this._dsConv.ConvertEntryList.DefaultView[0];
			this.lbSite.Text = "サイト：" + this._dsConv.ConvertEntryList[0].SpsSiteName;
		}

		private void RefreshForms()
		{
			this.lvForms.Items.Clear();
			foreach (OSSConvertEntryDataSet.ConvertFormListRow row in this._dsConv.ConvertFormList)
			{
				ListViewItem item = new ListViewItem(row.NtsFormName);
				item.SubItems.Add(row.SpsListName);
				item.SubItems.Add(row.SpsListTemplateName);
				item.Tag = row.FormID;
				this.lvForms.Items.Add(item);
			}
		}
		#endregion
	}
}
