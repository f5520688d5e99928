/*
 * Lets the user edit the shared conversion options in three grids, save them to an XML file, and
 * build a cache of web applications and their sites. The grids are bound straight to the Flags,
 * Numbers and Strings tables of ConvertOptionDataStore.ConvertOptionDataSet, so every edit changes
 * the shared data at once. OK validates and saves to OptionFile. Closing any other way calls
 * LoadOptions, which reloads the saved file over the edits. CreateCache, run from the cache
 * button, writes the application list and then one site list per application under CacheFolder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.ConverterUtilities;

namespace MOSSConverter.MOSSConverterForms
{
	/// <summary>
	/// オプション設定画面です。オプション情報(ConvertOptionDataStore)を編集して保存し、
	/// サイトの選択(frmSitesSelect)が読むサイトのキャッシュファイルを生成します。
	/// </summary>
	public class frmOption : Form
	{
		/// <summary>
		/// オプション情報のファイル。frmSitesSelect のキャッシュと同じく作業フォルダ(プログラムのフォルダ)からの相対パスです。
		/// </summary>
		internal static readonly string OptionFile = Path.Combine("OptionSetting", "SPSConverter.xml");
		/// <summary>
		/// Relative to the working folder like OptionFile, so the cache is only found when the
		/// program runs from its own folder.
		/// </summary>
		private static readonly string CacheFolder = Path.Combine("OptionSetting", "cache");

		private Label lbCache;
		private DataGridView dgFlags;
		private DataGridView dgNumbers;
		private DataGridView dgStrings;
		private Button btCache;
		private Button btOK;
		private Button btCancel;

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.lbCache = new Label();
			this.dgFlags = new DataGridView();
			this.dgNumbers = new DataGridView();
			this.dgStrings = new DataGridView();
			this.btCache = new Button();
			this.btOK = new Button();
			this.btCancel = new Button();
			this.SuspendLayout();
			//
			// dgFlags, dgNumbers, dgStrings (オプション情報の3つの表。名前は変えられません)
			//
			this.dgFlags.Location = new Point(12, 12);
			this.dgFlags.Size = new Size(400, 290);
			this.dgNumbers.Location = new Point(12, 308);
			this.dgNumbers.Size = new Size(400, 95);
			this.dgStrings.Location = new Point(12, 409);
			this.dgStrings.Size = new Size(400, 95);
			foreach (DataGridView dg in new DataGridView[] { this.dgFlags, this.dgNumbers, this.dgStrings })
			{
				dg.AllowUserToAddRows = false;
				dg.AllowUserToDeleteRows = false;
				dg.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
				dg.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.dg_DataBindingComplete);
			}
			//
			// キャッシュファイルの生成
			//
			this.btCache.Location = new Point(12, 514);
			this.btCache.Size = new Size(150, 23);
			this.btCache.Text = "キャッシュファイルの生成";
			this.btCache.Click += new EventHandler(this.btCache_Click);
			this.lbCache.Location = new Point(168, 519);
			this.lbCache.Size = new Size(244, 12);
			//
			// OK / キャンセル
			//
			this.btOK.Location = new Point(256, 546);
			this.btOK.Size = new Size(75, 23);
			this.btOK.Text = "OK";
			this.btOK.Click += new EventHandler(this.btOK_Click);
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(337, 546);
			this.btCancel.Size = new Size(75, 23);
			this.btCancel.Text = "キャンセル";
			//
			// frmOption
			//
			this.AcceptButton = this.btOK;
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.FromArgb(233, 241, 252);
			this.CancelButton = this.btCancel;
			this.ClientSize = new Size(424, 581);
			this.Controls.AddRange(new Control[] { this.dgFlags, this.dgNumbers, this.dgStrings, this.btCache, this.lbCache, this.btOK, this.btCancel });
			this.ForeColor = Color.FromArgb(21, 66, 139);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmOption";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "オプション設定";
			this.ResumeLayout(false);
		}
		#endregion

		public frmOption()
		{
			InitializeComponent();
			// Binding the shared tables, not copies, means edits are live before OK, which is why
			// OnFormClosed has to reload on cancel.
			this.dgFlags.DataSource = ConvertOptionDataStore.ConvertOptionDataSet.Flags;
			this.dgNumbers.DataSource = ConvertOptionDataStore.ConvertOptionDataSet.Numbers;
			this.dgStrings.DataSource = ConvertOptionDataStore.ConvertOptionDataSet.Strings;
		}

		/// <summary>
		/// オプション情報を読み込み、CommonValues のすべてのオプションの行を揃えます(ないものは GetOptionSetting が既定値で追加します)。
		/// 保存したことがなければ、ログは ProcessItem と XmlLogWriter の既定(XML形式・Normal)にします。
		/// </summary>
		internal static void LoadOptions()
		{
			ConvertOptionDataStore.Load(OptionFile);
			// Each call adds a row with its default value when the loaded file lacks that option,
			// so a file saved before an option existed still gets every row.
			foreach (CommonValues.OptionSettingNameFlags name in Enum.GetValues(typeof(CommonValues.OptionSettingNameFlags)))
			{
				CommonFunctions.GetOptionSetting(name);
			}
			foreach (CommonValues.OptionSettingNameNumbers name in Enum.GetValues(typeof(CommonValues.OptionSettingNameNumbers)))
			{
				CommonFunctions.GetOptionSetting(name);
			}
			foreach (CommonValues.OptionSettingNameStrings name in Enum.GetValues(typeof(CommonValues.OptionSettingNameStrings)))
			{
				CommonFunctions.GetOptionSetting(name);
			}
			// Checked after Load, so the defaults override only the freshly added rows, never a
			// saved choice.
			if (!File.Exists(OptionFile))
			{
				CommonFunctions.GetOptionSetting(CommonValues.OptionSettingNameFlags.LogFileTypeXML).Value = true;
				CommonFunctions.GetOptionSetting(CommonValues.OptionSettingNameNumbers.LogLevel).Value = (int)LogWriter.LogLevel.Normal;
			}
		}

		/// <summary>
		/// サイトのキャッシュファイルを生成します：Webアプリケーションの一覧(wepApp.xml)と、
		/// アプリケーションごとのサイト一覧(アプリケーション名のcp932のBase64.xml、frmSitesSelect が読む名前)。
		/// </summary>
		internal static void CreateCache()
		{
			Directory.CreateDirectory(CacheFolder);
			string appFile = Path.Combine(CacheFolder, "wepApp.xml");
			CommonFunctions.GetSPSWebApplications(appFile);
			XmlDocument webApp = new XmlDocument();
			webApp.Load(appFile);
			foreach (XmlNode node in webApp.DocumentElement.ChildNodes)
			{
				string appName = node.Attributes["appName"].InnerText;
				// The file name is the Base64 of the name's code page 932 bytes, for example "ABC"
				// gives bytes 41 42 43 and so "QUJD.xml".
				CommonFunctions.GetSPSSiteLists(Path.Combine(CacheFolder, Convert.ToBase64String(Encoding.GetEncoding(932).GetBytes(appName)) + ".xml"), appName, false);
			}
		}

		private void dg_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
		{
			((DataGridView)sender).Columns["Name"].ReadOnly = true;
		}

		private void btCache_Click(object sender, EventArgs e)
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;
				CreateCache();
				this.lbCache.Text = "キャッシュファイルを生成しました。";
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "キャッシュファイル", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			try
			{
				// Validate commits a cell still being edited into the bound table; without it the
				// last typed value would be missing from the save.
				this.Validate();
				Directory.CreateDirectory(Path.GetDirectoryName(OptionFile));
				ConvertOptionDataStore.Save(OptionFile);
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "オプション設定", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// OKで閉じなかったときは、編集を捨てて保存した値を読み直します
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Covers Cancel, Esc and the title bar close button, since only btOK_Click sets OK.
			if (this.DialogResult != DialogResult.OK)
			{
				LoadOptions();
			}
			base.OnFormClosed(e);
		}
	}
}
