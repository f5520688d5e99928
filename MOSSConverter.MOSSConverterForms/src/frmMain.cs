/*
 * Main window of the converter. It opens or creates a profile folder, edits that profile's first
 * conversion entry and form list, and queues export, text-dump and migration jobs that a
 * background thread runs one after another. The profile is OSSConvertEntryDataStore's shared data
 * set: runs and deletes read it from convertSetting.xml, so it is saved before and reopened after
 * them. Job events arrive on the worker thread and write into _CurrentJob, and they reach the job
 * list only through BeginInvoke to RefreshJob. Notes is initialised on the first Notes job and
 * shut down when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.ConverterUtilities;
using MOSSConverter.MiviVio;
using MOSSConverter.MiviVio.Convert;
using MOSSConverter.MOSSAccessors.Convert;
using MOSSConverter.MOSSAccessors.Designs;

namespace MOSSConverter.MOSSConverterForms
{
	/// <summary>
	/// メイン画面です。移行プロファイル(フォルダ)を作成・開き・保存し、移行先サイトと
	/// フォームごとの移行先リストを設定します。プロファイルの処理(エクスポート・テキスト出力・移行)を
	/// 処理一覧に追加し、順に実行します。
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
		private ComboBox cbJobKind;
		private Button btAdd;
		private Button btRun;
		private Button btSkip;
		private Button btAbort;
		private Button btLog;
		private Button btDeleteList;
		private Button btDeleteItem;
		private Button btOption;
		private ListView lvJobs;
		private ColumnHeader cJobNo;
		private ColumnHeader cJobProfile;
		private ColumnHeader cJobKind;
		private ColumnHeader cJobStatus;
		private ColumnHeader cJobMessage;
		private ColumnHeader cJobProgress;
		private ColumnHeader cJobLog;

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

		/// <summary>
		/// ProcessItem.Status の値。ProcessItem が定めるのは待機の"00"だけなので、ほかはここで定めます。
		/// 失敗は、DoProcess が Complete も Abort も出さずに戻った(または例外を投げた)処理です。
		/// </summary>
		private const string STATUS_WAIT = "00";		// 待機中
		private const string STATUS_RUN = "10";			// 実行中
		private const string STATUS_COMPLETE = "20";	// 完了
		private const string STATUS_ABORT = "30";		// 中止
		private const string STATUS_SKIP = "40";		// スキップ
		private const string STATUS_ERROR = "90";		// 失敗
		/// <summary>
		/// The combo box is filled from this array, so SelectedIndex 0, 1 or 2 is the kind number
		/// that CreateJob expects.
		/// </summary>
		private static readonly string[] JobKindName = { "エクスポート", "テキスト出力", "移行" };
		/// <summary>
		/// Lets ShowJob marshal RefreshJob onto the UI thread.
		/// </summary>
		private delegate void JobDelegate(ProcessItem item);

		/// <summary>
		/// 追加した順の処理(この順に実行します)
		/// </summary>
		private List<ProcessItem> _Jobs = new List<ProcessItem>();
		/// <summary>
		/// 列がまだ選ばれていないので -1 (最初にクリックした列は降順になります)
		/// </summary>
		private ListViewSorter _JobSorter = new ListViewSorter(-1);
		/// <summary>
		/// At most one worker runs at a time, because btRun_Click returns while it is alive.
		/// </summary>
		private Thread _JobThread;
		/// <summary>
		/// Set by the worker for the job in progress and read by the event handlers and by
		/// btAbort_Click on the UI thread. It is null between jobs.
		/// </summary>
		private ProcessItem _CurrentJob;
		/// <summary>
		/// Set once on the first Notes job and checked on close, so Terminate runs only after
		/// Initialize.
		/// </summary>
		private bool _IsNotesInitialized;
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
			this.cbJobKind = new ComboBox();
			this.btAdd = new Button();
			this.btRun = new Button();
			this.btSkip = new Button();
			this.btAbort = new Button();
			this.btLog = new Button();
			this.btDeleteList = new Button();
			this.btDeleteItem = new Button();
			this.btOption = new Button();
			this.lvJobs = new ListView();
			this.cJobNo = new ColumnHeader();
			this.cJobProfile = new ColumnHeader();
			this.cJobKind = new ColumnHeader();
			this.cJobStatus = new ColumnHeader();
			this.cJobMessage = new ColumnHeader();
			this.cJobProgress = new ColumnHeader();
			this.cJobLog = new ColumnHeader();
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
			// 処理 (Ctrl+Shiftを押しながら追加すると試行の処理)
			//
			this.cbJobKind.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbJobKind.Items.AddRange(JobKindName);
			this.cbJobKind.SelectedIndex = 0;
			this.cbJobKind.Location = new Point(12, 465);
			this.cbJobKind.Size = new Size(100, 20);
			this.btAdd.Enabled = false;
			this.btAdd.Location = new Point(118, 463);
			this.btAdd.Size = new Size(60, 23);
			this.btAdd.Text = "追加";
			this.btAdd.Click += new EventHandler(this.btAdd_Click);
			this.btRun.Location = new Point(181, 463);
			this.btRun.Size = new Size(60, 23);
			this.btRun.Text = "実行";
			this.btRun.Click += new EventHandler(this.btRun_Click);
			this.btSkip.Location = new Point(244, 463);
			this.btSkip.Size = new Size(60, 23);
			this.btSkip.Text = "スキップ";
			this.btSkip.Click += new EventHandler(this.btSkip_Click);
			this.btAbort.Location = new Point(307, 463);
			this.btAbort.Size = new Size(60, 23);
			this.btAbort.Text = "中止";
			this.btAbort.Click += new EventHandler(this.btAbort_Click);
			this.btLog.Location = new Point(370, 463);
			this.btLog.Size = new Size(60, 23);
			this.btLog.Text = "ログ";
			this.btLog.Click += new EventHandler(this.btLog_Click);
			this.btDeleteList.Enabled = false;
			this.btDeleteList.Location = new Point(442, 463);
			this.btDeleteList.Size = new Size(80, 23);
			this.btDeleteList.Text = "リスト削除";
			this.btDeleteList.Click += new EventHandler(this.btDelete_Click);
			this.btDeleteItem.Enabled = false;
			this.btDeleteItem.Location = new Point(525, 463);
			this.btDeleteItem.Size = new Size(80, 23);
			this.btDeleteItem.Text = "アイテム削除";
			this.btDeleteItem.Click += new EventHandler(this.btDelete_Click);
			this.btOption.Location = new Point(608, 463);
			this.btOption.Size = new Size(86, 23);
			this.btOption.Text = "オプション設定";
			this.btOption.Click += new EventHandler(this.btOption_Click);
			//
			// lvJobs (処理一覧)
			//
			this.lvJobs.Columns.AddRange(new ColumnHeader[] { this.cJobNo, this.cJobProfile, this.cJobKind, this.cJobStatus,
				this.cJobMessage, this.cJobProgress, this.cJobLog });
			this.lvJobs.FullRowSelect = true;
			this.lvJobs.Location = new Point(12, 492);
			this.lvJobs.Size = new Size(682, 180);
			this.lvJobs.View = View.Details;
			this.lvJobs.ColumnClick += new ColumnClickEventHandler(this.lvJobs_ColumnClick);
			this.lvJobs.DoubleClick += new EventHandler(this.btLog_Click);
			this.cJobNo.Text = "No.";
			this.cJobNo.Width = 36;
			this.cJobProfile.Text = "プロファイル";
			this.cJobProfile.Width = 90;
			this.cJobKind.Text = "処理";
			this.cJobKind.Width = 75;
			this.cJobStatus.Text = "状態";
			this.cJobStatus.Width = 55;
			this.cJobMessage.Text = "内容";
			this.cJobMessage.Width = 180;
			this.cJobProgress.Text = "進捗";
			this.cJobProgress.Width = 70;
			this.cJobLog.Text = "ログ";
			this.cJobLog.Width = 170;
			//
			// frmMain
			//
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.FromArgb(233, 241, 252);
			this.ClientSize = new Size(706, 684);
			this.Controls.AddRange(new Control[] { this.label1, this.tbProfile, this.btBrowse, this.btOpen, this.btSave,
				this.label2, this.tbNtsServer, this.label3, this.tbNtsDatabase, this.btNew,
				this.pgEntry, this.lbSite, this.btSiteSelect, this.lvForms,
				this.cbJobKind, this.btAdd, this.btRun, this.btSkip, this.btAbort, this.btLog, this.btDeleteList, this.btDeleteItem, this.btOption, this.lvJobs });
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
			// Runs once while the window is built, before any button can add a job.
			frmOption.LoadOptions();
		}

		private string SettingFile
		{
			// Path.Combine throws if no profile is open. The buttons that reach this stay disabled
			// until OpenProfile sets the folder.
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
			// The server may be left empty; only the folder and the database are required.
			if (this.tbProfile.Text == "" || this.tbNtsDatabase.Text == "")
			{
				MessageBox.Show("プロファイルのフォルダとNotesのデータベースを指定してください。", "新規作成", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			try
			{
				string notesFolder = Path.Combine(this.tbProfile.Text, "Notes");
				// Also creates the profile folder itself, and does not fail if the folder exists.
				Directory.CreateDirectory(notesFolder);
				// ConvertToXMLFiles reads the server and database path from this seed file.
				XNamespace ns = "http://tempuri.org/Database.xsd";
				// Overwrites any existing Database.xml. CreateJob reads the same two elements back
				// under the same namespace for the text dump.
				new XElement(ns + "database",
					new XElement(ns + "serverName", this.tbNtsServer.Text),
					new XElement(ns + "databasePath", this.tbNtsDatabase.Text)).Save(Path.Combine(notesFolder, "Database.xml"));
				// Opening first sets the folder and ensures an entry row, so SettingFile is valid
				// and the save writes convertSetting.xml.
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
			// With no cache the dialog has told the user and closes itself with Cancel.
			if (frm.ShowDialog(this) != DialogResult.OK || frm.SelectSiteURL == "")
			{
				return;
			}
			// Always entry row 0; OpenProfile guarantees that it exists.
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
			// Tag holds the FormID set by RefreshForms.
			frmConvertSetForm frm = new frmConvertSetForm(this._dsConv, (int)this.lvForms.SelectedItems[0].Tag, this._ConvSetForderPath);
			frm.FlgConvOption_Marg_DefTekiou = this._FlgConvOption_Marg_DefTekiou;
			frm.ShowDialog(this);
			// The merge flag is read back so that a default form confirmed in one form dialog
			// carries to the next. OpenProfile resets it.
			this._FlgConvOption_Marg_DefTekiou = frm.FlgConvOption_Marg_DefTekiou;
			this.RefreshForms();
		}

		/// <summary>
		/// 追加：選んだ処理を処理一覧に追加します。Ctrl+Shiftを押しながらのときは試行の処理(VirtualConverter)です。
		/// </summary>
		private void btAdd_Click(object sender, EventArgs e)
		{
			// Exact equality: Ctrl+Shift with any other modifier, or with only one of the two
			// keys, adds the normal job.
			if (Control.ModifierKeys == (Keys.Control | Keys.Shift))
			{
				this.AddJob(new VirtualConverter(), "試行");
				return;
			}
			try
			{
				// An error while building the job, such as an unreadable Database.xml, is shown,
				// and no job is added.
				this.AddJob(this.CreateJob(this.cbJobKind.SelectedIndex), this.cbJobKind.Text);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "追加", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 実行：待機中の処理を別スレッドで一つずつ実行します
		/// </summary>
		private void btRun_Click(object sender, EventArgs e)
		{
			// A second click during a run is ignored. The button also stays disabled until
			// JobsEnded.
			if (this._JobThread != null && this._JobThread.IsAlive)
			{
				return;
			}
			// 移行はプロファイルをファイルから読むので、先に保存します
			if (this._ConvSetForderPath != null)
			{
				OSSConvertEntryDataStore.Save(this.SettingFile);
			}
			// Re-enabled by JobsEnded on the UI thread.
			this.btRun.Enabled = false;
			this._JobThread = new Thread(new ThreadStart(this.RunJobs));
			// A background thread does not keep the process alive. OnFormClosing still joins it,
			// so a running job ends before Notes is terminated.
			this._JobThread.IsBackground = true;
			this._JobThread.Start();
		}

		/// <summary>
		/// スキップ：選んだ待機中の処理を、実行のときに飛ばします
		/// </summary>
		private void btSkip_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem row in this.lvJobs.SelectedItems)
			{
				ProcessItem item = (ProcessItem)row.Tag;
				// Only waiting jobs are marked. The status stays "00" until RunJobs reaches the
				// job and records the skip, and StatusName meanwhile shows スキップ.
				if (item.Status == STATUS_WAIT)
				{
					item.Skip();
					this.RefreshJob(item);
				}
			}
		}

		/// <summary>
		/// 中止：実行中の処理を中止します
		/// </summary>
		private void btAbort_Click(object sender, EventArgs e)
		{
			// Copied to a local variable because the worker can set _CurrentJob to null between
			// the check and the call.
			ProcessItem item = this._CurrentJob;
			if (item != null)
			{
				item.ConvertProcess.AbortProcess();
			}
		}

		/// <summary>
		/// ログ：選んだ処理(終わったもの)のログを開きます
		/// </summary>
		private void btLog_Click(object sender, EventArgs e)
		{
			if (this.lvJobs.SelectedItems.Count == 0)
			{
				return;
			}
			ProcessItem item = (ProcessItem)this.lvJobs.SelectedItems[0].Tag;
			string log = Path.Combine(item.LogFilePath, item.LogFileName);
			// Waiting and running jobs are refused even if a file of that name exists.
			if (item.Status == STATUS_WAIT || item.Status == STATUS_RUN || !File.Exists(log))
			{
				MessageBox.Show("ログファイルがありません。", "ログ", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			try
			{
				// Opens the log with the program that the shell associates with .xml.
				Process.Start(log);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message + "\r\n" + log, "ログ", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void lvJobs_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// No.の列は数値で並べます
			this._JobSorter.ListViewSorterSet(e.Column, e.Column == 0);
			this.lvJobs.ListViewItemSorter = this._JobSorter;
			this.lvJobs.Sort();
		}

		/// <summary>
		/// リスト削除・アイテム削除：プロファイルで移行したリスト、またはそのアイテムを削除します
		/// </summary>
		private void btDelete_Click(object sender, EventArgs e)
		{
			// Both delete buttons share this handler, and the sender tells which one was clicked.
			bool bDeleteList = (sender == this.btDeleteList);
			if (MessageBox.Show(bDeleteList ? "移行したリストを削除します。よろしいですか？" : "移行したリストのアイテムを削除します。よろしいですか？",
				"削除", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}
			try
			{
				this.DeleteConverted(bDeleteList);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "削除", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btOption_Click(object sender, EventArgs e)
		{
			using (frmOption frm = new frmOption())
			{
				frm.ShowDialog(this);
			}
		}

		/// <summary>
		/// 閉じるときは、待機中の処理を飛ばし実行中の処理を中止して終わるのを待ち、NNotesの終了処理をします
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (this._JobThread != null && this._JobThread.IsAlive)
			{
				// Marking every job skipped stops RunJobs from starting another one after the
				// current job. Jobs that are not waiting are unaffected.
				foreach (ProcessItem item in this._Jobs)
				{
					item.Skip();
				}
				this.btAbort_Click(null, null);
				// Blocks the UI thread until RunJobs returns. The worker's BeginInvoke calls only
				// queue, so they do not wait on this.
				this._JobThread.Join();
			}
			if (this._IsNotesInitialized)
			{
				// Runs only if a Notes job called Initialize.
				NNotesDll.Terminate();
			}
			base.OnFormClosing(e);
		}
		#endregion

		#region 処理(ジョブ)
		/// <summary>
		/// 開いているプロファイルの処理を作ります
		/// </summary>
		private IConvertProcess CreateJob(int kind)
		{
			string notesFolder = Path.Combine(this._ConvSetForderPath, "Notes");
			// Kind 0 is export, 1 is text dump, and any other value is migration.
			if (kind == 0)
			{
				return new ConvertToXMLFiles(notesFolder);
			}
			if (kind == 1)
			{
				XNamespace ns = "http://tempuri.org/Database.xsd";
				// A missing element casts to null and is passed on as is.
				XElement db = XDocument.Load(Path.Combine(notesFolder, "Database.xml")).Root;
				return new TextDumpProcess((string)db.Element(ns + "serverName"), (string)db.Element(ns + "databasePath"),
					Path.Combine(this._ConvSetForderPath, "NotesDump.txt"));
			}
			ConvertToMoss conv = new ConvertToMoss(this._ConvSetForderPath);
			// The migration's document cap comes from the option settings when the job is added,
			// not when it runs.
			conv.IsDocumentMaxSetting = CommonFunctions.GetOptionSetting(CommonValues.OptionSettingNameFlags.IsDocMaxCountSetting).Value;
			conv.MaxDocumentConvertCount = CommonFunctions.GetOptionSetting(CommonValues.OptionSettingNameNumbers.ConvertDocumentMaxCount).Value;
			return conv;
		}

		/// <summary>
		/// 処理を処理一覧に追加します。ログの出力先・レベル・形式はオプション設定から取ります(出力先がなければプロファイルのフォルダ)。
		/// </summary>
		private void AddJob(IConvertProcess cp, string kind)
		{
			ProcessItem item = new ProcessItem();
			// The profile's last folder name, e.g. "prof" for a folder path ending in "\prof".
			item.ProfileId = new DirectoryInfo(this._ConvSetForderPath).Name;
			item.ConvertProcess = cp;
			// An empty option means the log goes to the profile folder.
			item.LogFilePath = CommonFunctions.GetOptionSetting(CommonValues.OptionSettingNameStrings.LogFilePath).Value;
			if (item.LogFilePath == "")
			{
				item.LogFilePath = this._ConvSetForderPath;
			}
			// A year-to-millisecond stamp keeps the names of jobs added in quick succession
			// distinct.
			item.LogFileName = CommonValues.LOG_FILE_NAME + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".xml";
			// The stored number is cast directly, so 0 to 3 map to None through Detail.
			item.LogLevel = (LogWriter.LogLevel)CommonFunctions.GetOptionSetting(CommonValues.OptionSettingNameNumbers.LogLevel).Value;
			item.flgXML = CommonFunctions.GetOptionSetting(CommonValues.OptionSettingNameFlags.LogFileTypeXML).Value;
			// Every process fires these handlers on the worker thread, and they act on _CurrentJob
			// rather than on the sender.
			cp.Start += new ConvertProcessEventHandler.Start(this.Job_Start);
			cp.ProgressCategory += new ConvertProcessEventHandler.ProgressCategory(this.Job_ProgressCategory);
			cp.ProgressDetail += new ConvertProcessEventHandler.ProgressDetail(this.Job_ProgressDetail);
			cp.Complete += new ConvertProcessEventHandler.Complete(this.Job_Complete);
			cp.Abort += new ConvertProcessEventHandler.Abort(this.Job_Abort);
			this._Jobs.Add(item);
			// No. is the 1-based count at the time the job is added. Columns 3 to 6 start empty
			// and are filled by RefreshJob.
			ListViewItem row = new ListViewItem(new string[] { this._Jobs.Count.ToString(), item.ProfileId, kind, "", "", "", "" });
			row.Tag = item;
			this.lvJobs.Items.Add(row);
			this.RefreshJob(item);
		}

		/// <summary>
		/// (実行スレッド) 待機中の処理を追加した順に実行し、スキップされたものは飛ばします
		/// </summary>
		private void RunJobs()
		{
			// A snapshot, so a job added on the UI thread during the run does not break the loop.
			// Such a job waits for the next run.
			foreach (ProcessItem item in this._Jobs.ToArray())
			{
				if (item.Status != STATUS_WAIT)
				{
					continue;
				}
				// A skipped job never reaches RunJob. Its status is recorded here and the list is
				// updated.
				if (item.IsSkip)
				{
					item.Status = STATUS_SKIP;
				}
				else
				{
					this.RunJob(item);
				}
				this.ShowJob(item);
			}
			// Posted to the UI thread, because JobsEnded touches controls and reopens the profile.
			this.BeginInvoke(new MethodInvoker(this.JobsEnded));
		}

		private void RunJob(ProcessItem item)
		{
			// Set before any event can fire, so the handlers always find the job.
			this._CurrentJob = item;
			item.Status = STATUS_RUN;
			this.ShowJob(item);
			// A new writer for every job, pointed at that job's own log file.
			XmlLogWriter logger = new XmlLogWriter();
			logger.LogFilePath = item.LogFilePath;
			logger.LogFileName = item.LogFileName;
			logger.OutputLogLevel = item.LogLevel;
			try
			{
				// NNotesはNotesの最初の処理の前に一度だけ初期化します(終了処理は閉じるとき)
				if (item.ConvertProcess is NotesRecursiver && !this._IsNotesInitialized)
				{
					NNotesDll.Initialize();
					this._IsNotesInitialized = true;
				}
				// The log folder must exist before the stylesheet copy and the log.
				Directory.CreateDirectory(item.LogFilePath);
				// ログはスタイルシートを同じフォルダから読みます
				string xsl = Path.Combine(item.LogFilePath, "MOSSConverter.xsl");
				if (!File.Exists(xsl))
				{
					// Copied from the program's own folder. A missing source throws, and the job
					// ends as failed.
					File.Copy(Path.Combine(Path.GetDirectoryName(typeof(frmMain).Assembly.Location), "MOSSConverter.xsl"), xsl);
				}
				item.ConvertProcess.DoProcess(logger);
			}
			catch (Exception ex)
			{
				// The message appears in the 内容 column, replacing the last category text.
				item.CategoryMessage = ex.Message;
			}
			// Only the Complete and Abort events set a final status. A process that returns
			// without raising either, or that throws, becomes 失敗.
			if (item.Status != STATUS_COMPLETE && item.Status != STATUS_ABORT)
			{
				item.Status = STATUS_ERROR;
			}
			string log = Path.Combine(item.LogFilePath, item.LogFileName);
			if (File.Exists(log))
			{
				// Size in bytes, shown beside the file name.
				item.LogFileSize = new FileInfo(log).Length;
			}
			// Cleared so that an abort click between jobs does nothing.
			this._CurrentJob = null;
		}

		/// <summary>
		/// (UIスレッド) 実行が終わったら、移行がプロファイルを読み直しているので開き直します
		/// </summary>
		private void JobsEnded()
		{
			this.btRun.Enabled = true;
			if (this._ConvSetForderPath != null)
			{
				this.OpenProfile(this._ConvSetForderPath);
			}
		}

		// 処理のイベント(実行スレッドで来ます)。実行中の処理の ProcessItem に入れ、一覧の更新はUIスレッドで行います。
		private void Job_Start(IConvertProcess sender)
		{
			// Also sets the status to running, which RunJob has already done.
			this._CurrentJob.Status = STATUS_RUN;
			this.ShowJob(this._CurrentJob);
		}

		private void Job_ProgressCategory(IConvertProcess sender, int iCurrent, int iMax, string sCategory)
		{
			this._CurrentJob.CategoryCurrent = iCurrent;
			this._CurrentJob.CategoryMax = iMax;
			this._CurrentJob.CategoryMessage = sCategory;
			this.ShowJob(this._CurrentJob);
		}

		private void Job_ProgressDetail(IConvertProcess sender, int iCurrent, int iMax, string sDetail)
		{
			this._CurrentJob.DetailCurrent = iCurrent;
			this._CurrentJob.DetailMax = iMax;
			this.ShowJob(this._CurrentJob);
		}

		private void Job_Complete(IConvertProcess sender)
		{
			// No refresh here; RunJobs shows the final state after RunJob returns.
			this._CurrentJob.Status = STATUS_COMPLETE;
		}

		private void Job_Abort(IConvertProcess sender)
		{
			this._CurrentJob.Status = STATUS_ABORT;
		}

		private void ShowJob(ProcessItem item)
		{
			// BeginInvoke does not wait, so RefreshJob later shows the field values as they are at
			// that moment, not as they were at the call.
			this.BeginInvoke(new JobDelegate(this.RefreshJob), item);
		}

		private void RefreshJob(ProcessItem item)
		{
			// Rows are found by reference to the ProcessItem in Tag.
			foreach (ListViewItem row in this.lvJobs.Items)
			{
				if (row.Tag == item)
				{
					row.SubItems[3].Text = StatusName(item);
					row.SubItems[4].Text = item.CategoryMessage;
					// Category and detail progress, e.g. "3/10 45/200".
					row.SubItems[5].Text = item.CategoryCurrent + "/" + item.CategoryMax + " " + item.DetailCurrent + "/" + item.DetailMax;
					row.SubItems[6].Text = item.LogFileName + " (" + item.LogFileSize + ")";
				}
			}
		}

		private static string StatusName(ProcessItem item)
		{
			switch (item.Status)
			{
				case STATUS_RUN: return "実行中";
				case STATUS_COMPLETE: return "完了";
				case STATUS_ABORT: return "中止";
				case STATUS_SKIP: return "スキップ";
				case STATUS_ERROR: return "失敗";
				// Covers "00": a waiting job that has been marked for skipping already reads スキップ.
				default: return item.IsSkip ? "スキップ" : "待機中";
			}
		}

		/// <summary>
		/// DeleteListOrItem はプロファイルをファイルから読み直すので、先に保存し、後で開き直します
		/// </summary>
		private void DeleteConverted(bool bDeleteList)
		{
			// DeleteListOrItem reads the profile from disk, so the shared data set is saved first,
			// and the profile is reopened afterwards to reload what it wrote.
			OSSConvertEntryDataStore.Save(this.SettingFile);
			CommonFunctions.DeleteListOrItem(this._ConvSetForderPath, bDeleteList);
			this.OpenProfile(this._ConvSetForderPath);
		}

		/// <summary>
		/// テキスト出力の処理：ConvertToTextWriter は書き込み先を閉じないので、実行の間だけファイルを開きます
		/// </summary>
		private class TextDumpProcess : ConvertToTextWriter
		{
			private string sFile;

			/// <summary>
			/// The base writer is null until DoProcess opens the file.
			/// </summary>
			public TextDumpProcess(string sServerName, string sDatabasePath, string sFile)
				: base(sServerName, sDatabasePath, null)
			{
				this.sFile = sFile;
			}

			public override void DoProcess(LogWriter logger)
			{
				// A StreamWriter on a path replaces any earlier dump.
				this.writer = new StreamWriter(this.sFile);
				try
				{
					base.DoProcess(logger);
				}
				finally
				{
					// Closed even when the dump throws, so the file is not left open.
					this.writer.Close();
				}
			}
		}
		#endregion

		#region メソッド
		/// <summary>
		/// プロファイルを開きます。フォーム一覧がなくエクスポートがあれば、フォーム一覧を作成します。
		/// </summary>
		private void OpenProfile(string folder)
		{
			this._ConvSetForderPath = folder;
			// A newly opened profile starts with no confirmed merge default.
			this._FlgConvOption_Marg_DefTekiou = false;
			// Load replaces the shared data set, so the reference is taken again on the next line.
			OSSConvertEntryDataStore.Load(this.SettingFile);
			this._dsConv = OSSConvertEntryDataStore.ConvertEntryDataSet;
			// Guarantees the row that every ConvertEntryList[0] access relies on.
			if (this._dsConv.ConvertEntryList.Count == 0)
			{
				this._dsConv.ConvertEntryList.AddConvertEntryListRow(this._dsConv.ConvertEntryList.NewConvertEntryListRow());
			}
			// The form list is built only when it is empty and an export has written the Form
			// designs.
			if (this._dsConv.ConvertFormList.Count == 0
				&& Directory.Exists(Path.Combine(folder, "Notes", "designs", "Form")))
			{
				this.CreateFormList();
			}
			// These buttons need an open profile and are disabled until this point.
			this.btSave.Enabled = true;
			this.btSiteSelect.Enabled = true;
			this.btAdd.Enabled = true;
			this.btDeleteList.Enabled = true;
			this.btDeleteItem.Enabled = true;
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
			// The design converter works on the open data set's first entry and form table; the
			// log writer is never opened.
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
				// A failure is only shown, and the profile stays open with whatever forms were
				// added.
				MessageBox.Show(ex.Message, "フォーム一覧の作成", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void RefreshEntry()
		{
			// The grid edits the entry row through its DataRowView, so changes go straight into
			// the shared data set.
			this.pgEntry.SelectedObject = this._dsConv.ConvertEntryList.DefaultView[0];
			this.lbSite.Text = "サイト：" + this._dsConv.ConvertEntryList[0].SpsSiteName;
		}

		private void RefreshForms()
		{
			// Rebuilt in full each time, so any list names or templates changed in the form dialog
			// appear.
			this.lvForms.Items.Clear();
			foreach (OSSConvertEntryDataSet.ConvertFormListRow row in this._dsConv.ConvertFormList)
			{
				ListViewItem item = new ListViewItem(row.NtsFormName);
				item.SubItems.Add(row.SpsListName);
				item.SubItems.Add(row.SpsListTemplateName);
				// lvForms_DoubleClick passes this FormID to the form dialog.
				item.Tag = row.FormID;
				this.lvForms.Items.Add(item);
			}
		}
		#endregion
	}
}
