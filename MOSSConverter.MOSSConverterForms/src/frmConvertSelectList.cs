/*
 * Modal dialog that lists the existing lists of the profile's first target site and returns the
 * chosen list's title, template name, description and quick-launch mark. Each view row carries its
 * source DataRow in Tag. The 決定 link or a double-click stores the selected row in _drSelect, and
 * the public properties read from that row, giving empty strings until a choice is confirmed.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.ConverterUtilities;

namespace MOSSConverter.MOSSConverterForms
{
	/// <summary>
	/// 移行先サイトにある既存リストを選択するダイアログです。
	/// </summary>
	public class frmConvertSelectList : Form
	{
		#region フィールド
		private IContainer components;
		private Panel panel1;
		private LinkLabel lbCancel;
		private LinkLabel lbOK;
		private PictureBox pictureBox1;
		private Label label1;
		private ListView lvSelectList;
		private ColumnHeader cListTitle;
		private ColumnHeader cListTemplate;
		private ColumnHeader cListDes;
		private ToolTip toolTipBalloon;

		private DataRow _drSelect;
		#endregion

		#region public プロパティ
		/// <summary>選択されたリストのタイトル</summary>
		public string ListTitle { get { return Value("ListTitle"); } }
		/// <summary>選択されたリストのテンプレート名</summary>
		public string ListTempName { get { return Value("ListTemplateName"); } }
		/// <summary>選択されたリストの説明</summary>
		public string ListDes { get { return Value("ListDes"); } }
		/// <summary>選択されたリストのクイック起動("○"または"")</summary>
		public string ListQuick { get { return Value("ListQuick"); } }

		/// <summary>
		/// All four properties share this null check. The column is read straight from the row, so
		/// ListQuick is available even though the view does not show it.
		/// </summary>
		private string Value(string column)
		{
			return (_drSelect == null) ? "" : _drSelect[column].ToString();
		}
		#endregion

		#region protected Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region private InitializeComponent
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(frmConvertSelectList));
			this.panel1 = new Panel();
			this.lbCancel = new LinkLabel();
			this.lbOK = new LinkLabel();
			this.pictureBox1 = new PictureBox();
			this.label1 = new Label();
			this.lvSelectList = new ListView();
			this.cListTitle = new ColumnHeader();
			this.cListTemplate = new ColumnHeader();
			this.cListDes = new ColumnHeader();
			this.toolTipBalloon = new ToolTip(this.components);
			this.panel1.SuspendLayout();
			((ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			//
			// panel1
			//
			this.panel1.BackColor = Color.FromArgb(194, 218, 241);
			this.panel1.Controls.Add(this.lbCancel);
			this.panel1.Controls.Add(this.lbOK);
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Location = new Point(-1, 0);
			this.panel1.Size = new Size(515, 43);
			//
			// lbCancel
			//
			this.lbCancel.ActiveLinkColor = Color.DarkOrange;
			this.lbCancel.Image = (Image)resources.GetObject("lbCancel.Image");
			this.lbCancel.ImageAlign = ContentAlignment.MiddleLeft;
			this.lbCancel.Location = new Point(410, 9);
			this.lbCancel.Size = new Size(100, 23);
			this.lbCancel.TabIndex = 3;
			this.lbCancel.Text = "キャンセル";
			this.lbCancel.TextAlign = ContentAlignment.MiddleCenter;
			this.toolTipBalloon.SetToolTip(this.lbCancel, "キャンセルしてダイアログを閉じます");
			this.lbCancel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lbCancel_LinkClicked);
			//
			// lbOK
			//
			this.lbOK.ActiveLinkColor = Color.DarkOrange;
			this.lbOK.Image = (Image)resources.GetObject("lbOK.Image");
			this.lbOK.ImageAlign = ContentAlignment.MiddleLeft;
			this.lbOK.Location = new Point(342, 9);
			this.lbOK.Size = new Size(76, 23);
			this.lbOK.TabIndex = 2;
			this.lbOK.Text = "決定";
			this.lbOK.TextAlign = ContentAlignment.MiddleCenter;
			this.toolTipBalloon.SetToolTip(this.lbOK, "リストを確定してダイアログを閉じます");
			this.lbOK.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lbOK_LinkClicked);
			//
			// pictureBox1
			//
			this.pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
			this.pictureBox1.Location = new Point(5, 4);
			this.pictureBox1.Size = new Size(32, 32);
			//
			// label1
			//
			this.label1.AutoSize = true;
			this.label1.Location = new Point(43, 14);
			this.label1.Text = "リストを選択してください";
			//
			// lvSelectList
			//
			this.lvSelectList.BackColor = Color.White;
			this.lvSelectList.Columns.AddRange(new ColumnHeader[] { this.cListTitle, this.cListTemplate, this.cListDes });
			this.lvSelectList.ForeColor = Color.Black;
			this.lvSelectList.FullRowSelect = true;
			this.lvSelectList.Location = new Point(4, 49);
			this.lvSelectList.MultiSelect = false;
			this.lvSelectList.Size = new Size(485, 352);
			this.lvSelectList.TabIndex = 1;
			this.lvSelectList.View = View.Details;
			this.lvSelectList.DoubleClick += new EventHandler(this.lbOK_LinkClicked);
			this.cListTitle.Text = "リスト名";
			this.cListTitle.Width = 180;
			this.cListTemplate.Text = "種類";
			this.cListTemplate.Width = 120;
			this.cListDes.Text = "説明";
			this.cListDes.Width = 160;
			this.toolTipBalloon.IsBalloon = true;
			//
			// frmConvertSelectList
			//
			this.AcceptButton = this.lbOK;
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.FromArgb(233, 241, 252);
			this.CancelButton = this.lbCancel;
			this.ClientSize = new Size(494, 406);
			this.ControlBox = false;
			this.Controls.Add(this.lvSelectList);
			this.Controls.Add(this.panel1);
			this.ForeColor = Color.FromArgb(21, 66, 139);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmConvertSelectList";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "リストの選択";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="convSetting">移行先サイトを持つ移行設定</param>
		public frmConvertSelectList(OSSConvertEntryDataSet convSetting)
		{
			InitializeComponent();
			// The caller has no try around the constructor: a site that cannot be read leaves the
			// list empty.
			try
			{
				// Only the site of the first entry row is listed.
				foreach (DataRow dr in CommonFunctions.GetSpsListTable(convSetting.ConvertEntryList[0]).Rows)
				{
					ListViewItem lstItem = new ListViewItem(dr["ListTitle"].ToString());
					lstItem.SubItems.Add(dr["ListTemplateName"].ToString());
					lstItem.SubItems.Add(dr["ListDes"].ToString());
					lstItem.Tag = dr;
					this.lvSelectList.Items.Add(lstItem);
				}
			}
			catch (Exception)
			{
				//エラーは表示しない
			}
		}
		#endregion

		#region イベント処理
		//■OK (決定、またはダブルクリック)
		private void lbOK_LinkClicked(object sender, EventArgs e)
		{
			// With nothing selected, the dialog stays open after the message.
			if (this.lvSelectList.SelectedItems.Count == 0)
			{
				MessageBox.Show("リストが選択されていません");
				return;
			}
			// This is the row that the constructor stored in Tag.
			_drSelect = (DataRow)this.lvSelectList.SelectedItems[0].Tag;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		//■キャンセル
		private void lbCancel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		#endregion
	}
}
