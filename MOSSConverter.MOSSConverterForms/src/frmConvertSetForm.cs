/*
 * A modal dialog that edits the target list settings of one form row in an OSSConvertEntryDataSet:
 * title, description, template, quick launch, and whether to create a new list or use an existing
 * one. The constructor looks the row up by form ID, and OnLoad calls refreshForm to fill the
 * controls and set which ones are enabled. "Confirm" saves the settings and locks them, which
 * opens the field/view dialog; "Clear" deletes the form's field and view rows and unlocks them.
 * Under the merge option, a non-default form shows the default form's settings read-only.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MOSSConverter.ConverterSchemas;

namespace MOSSConverter.MOSSConverterForms
{
	/// <summary>
	/// HPフォームとOffice形式ファイルのパラメータ指定を行うフォームです。
	/// </summary>
	public class frmConvertSetForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.LinkLabel lbCancel;
		private System.Windows.Forms.LinkLabel lbOK;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton rbUpList;
		private System.Windows.Forms.RadioButton rbNewList;
		private System.Windows.Forms.Button btListSelect;
		private System.Windows.Forms.Button btFieldView;
		private System.Windows.Forms.Button btApp;
		private System.Windows.Forms.Button btClear;
		private System.Windows.Forms.CheckBox cbQuick;
		private System.Windows.Forms.ComboBox cmbListTemplate;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbListDes;
		private System.Windows.Forms.TextBox tbListTitle;
		private System.Windows.Forms.GroupBox gbFormSet;

        /// <summary>
        /// Parallel arrays: saveFormData finds the chosen display name's index in the first array
        /// and stores the type at the same index of the second. Both arrays must keep the same
        /// order and length.
        /// </summary>
        public string[] listTemplateName = new String[5] { "カスタム リスト", "お知らせ", "ディスカッション掲示板", "ドキュメントライブラリ", "画像ライブラリ"};
        public string[] listTemplateType = new String[5] { "GenericList", "Announcements", "DiscussionBoard", "DocumentLibrary", "PictureLibrary" };

        private OSSConvertEntryDataSet _dsConv;
		private OSSConvertEntryDataSet.ConvertFormListRow _rwForm;
		private string _ConvSetForderPath;

        private System.Windows.Forms.ToolTip toolTipBalloon;

        /// <summary>
        /// True once the list settings count as confirmed. While it is true, the settings group and
        /// "Confirm" are disabled and "Clear" and the field/view button are enabled.
        /// </summary>
        private bool tekiouFlg;

		/// <summary>
		/// 添付形式指定(マージオプション)
		/// </summary>
		private bool _FlgConvOption_Marg;
		/// <summary>
		/// 添付形式指定(マージオプション)
		/// </summary>
		private bool _FlgConvOption_Marg_DefTekiou;

		/// <summary>
		/// Disposes of the resources (other than memory) used by the <see cref="T:System.Windows.Forms.Form"/>.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmConvertSetForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.lbCancel = new System.Windows.Forms.LinkLabel();
            this.lbOK = new System.Windows.Forms.LinkLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.rbUpList = new System.Windows.Forms.RadioButton();
            this.rbNewList = new System.Windows.Forms.RadioButton();
            this.btListSelect = new System.Windows.Forms.Button();
            this.btClear = new System.Windows.Forms.Button();
            this.btApp = new System.Windows.Forms.Button();
            this.btFieldView = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbListDes = new System.Windows.Forms.TextBox();
            this.tbListTitle = new System.Windows.Forms.TextBox();
            this.cmbListTemplate = new System.Windows.Forms.ComboBox();
            this.cbQuick = new System.Windows.Forms.CheckBox();
            this.gbFormSet = new System.Windows.Forms.GroupBox();
            this.toolTipBalloon = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.gbFormSet.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(218)))), ((int)(((byte)(241)))));
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panel1.Controls.Add(this.lbCancel);
            this.panel1.Controls.Add(this.lbOK);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new System.Drawing.Point(-1, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(515, 43);
            this.panel1.TabIndex = 4;
            // 
            // lbCancel
            // 
            this.lbCancel.ActiveLinkColor = System.Drawing.Color.DarkOrange;
            this.lbCancel.Image = ((System.Drawing.Image)(resources.GetObject("lbCancel.Image")));
            this.lbCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbCancel.Location = new System.Drawing.Point(415, 9);
            this.lbCancel.Name = "lbCancel";
            this.lbCancel.Size = new System.Drawing.Size(100, 23);
            this.lbCancel.TabIndex = 2;
            this.lbCancel.TabStop = true;
            this.lbCancel.Text = "キャンセル";
            this.lbCancel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.toolTipBalloon.SetToolTip(this.lbCancel, "設定をキャンセルしてダイアログを閉じます");
            this.lbCancel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbCancel_LinkClicked);
            // 
            // lbOK
            // 
            this.lbOK.ActiveLinkColor = System.Drawing.Color.DarkOrange;
            this.lbOK.Image = ((System.Drawing.Image)(resources.GetObject("lbOK.Image")));
            this.lbOK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbOK.Location = new System.Drawing.Point(347, 9);
            this.lbOK.Name = "lbOK";
            this.lbOK.Size = new System.Drawing.Size(76, 23);
            this.lbOK.TabIndex = 1;
            this.lbOK.TabStop = true;
            this.lbOK.Text = "決定";
            this.lbOK.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.toolTipBalloon.SetToolTip(this.lbOK, "設定を確定してダイアログを閉じます");
            this.lbOK.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbOK_LinkClicked);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(5, 4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 11;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(48, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(265, 24);
            this.label1.TabIndex = 0;
            this.label1.Text = "フォームの変換設定を行ってください\r\n必要に応じて、フィールド/ビューの設定も行ってください。\r\n";
            // 
            // rbUpList
            // 
            this.rbUpList.AutoSize = true;
            this.rbUpList.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.rbUpList.Location = new System.Drawing.Point(42, 40);
            this.rbUpList.Name = "rbUpList";
            this.rbUpList.Size = new System.Drawing.Size(184, 16);
            this.rbUpList.TabIndex = 1;
            this.rbUpList.Text = "既存のリストを選択して移行を行う";
            this.toolTipBalloon.SetToolTip(this.rbUpList, "既存のリストに対して移行を行います");
            this.rbUpList.UseVisualStyleBackColor = true;
            this.rbUpList.CheckedChanged += new System.EventHandler(this.rbUpList_CheckedChanged);
            // 
            // rbNewList
            // 
            this.rbNewList.AutoSize = true;
            this.rbNewList.Checked = true;
            this.rbNewList.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.rbNewList.Location = new System.Drawing.Point(42, 18);
            this.rbNewList.Name = "rbNewList";
            this.rbNewList.Size = new System.Drawing.Size(184, 16);
            this.rbNewList.TabIndex = 0;
            this.rbNewList.TabStop = true;
            this.rbNewList.Text = "新規のリストを作成して移行を行う";
            this.toolTipBalloon.SetToolTip(this.rbNewList, "新規のリストを作成して移行します");
            this.rbNewList.UseVisualStyleBackColor = true;
            // 
            // btListSelect
            // 
            this.btListSelect.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.btListSelect.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btListSelect.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(66)))), ((int)(((byte)(139)))));
            this.btListSelect.Location = new System.Drawing.Point(385, 37);
            this.btListSelect.Name = "btListSelect";
            this.btListSelect.Size = new System.Drawing.Size(89, 23);
            this.btListSelect.TabIndex = 2;
            this.btListSelect.Text = "リストの選択";
            this.toolTipBalloon.SetToolTip(this.btListSelect, "移行先のサイトから既存のリストを選択します");
            this.btListSelect.UseVisualStyleBackColor = false;
            this.btListSelect.Click += new System.EventHandler(this.btListSelect_Click);
            // 
            // btClear
            // 
            this.btClear.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.btClear.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btClear.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(66)))), ((int)(((byte)(139)))));
            this.btClear.Location = new System.Drawing.Point(236, 268);
            this.btClear.Name = "btClear";
            this.btClear.Size = new System.Drawing.Size(89, 23);
            this.btClear.TabIndex = 2;
            this.btClear.Text = "リストを修正";
            this.toolTipBalloon.SetToolTip(this.btClear, "リストの変換設定を修正します\r\n※フィールド/ビューの設定はクリアーされます");
            this.btClear.UseVisualStyleBackColor = false;
            this.btClear.Click += new System.EventHandler(this.btClear_Click);
            // 
            // btApp
            // 
            this.btApp.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.btApp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btApp.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(66)))), ((int)(((byte)(139)))));
            this.btApp.Location = new System.Drawing.Point(136, 268);
            this.btApp.Name = "btApp";
            this.btApp.Size = new System.Drawing.Size(89, 23);
            this.btApp.TabIndex = 1;
            this.btApp.Text = "リストを確定";
            this.toolTipBalloon.SetToolTip(this.btApp, "フォームの変換設定を確定させます");
            this.btApp.UseVisualStyleBackColor = false;
            this.btApp.Click += new System.EventHandler(this.btApp_Click);
            // 
            // btFieldView
            // 
            this.btFieldView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.btFieldView.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btFieldView.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(66)))), ((int)(((byte)(139)))));
            this.btFieldView.Location = new System.Drawing.Point(338, 268);
            this.btFieldView.Name = "btFieldView";
            this.btFieldView.Size = new System.Drawing.Size(152, 23);
            this.btFieldView.TabIndex = 3;
            this.btFieldView.Text = "フィールド/ビューの詳細設定";
            this.toolTipBalloon.SetToolTip(this.btFieldView, "フィールド/ビューの詳細設定を行います\r\nフォームの変換設定を確定させる必要があります");
            this.btFieldView.UseVisualStyleBackColor = false;
            this.btFieldView.Click += new System.EventHandler(this.btFieldView_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.label4.Location = new System.Drawing.Point(62, 125);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(35, 12);
            this.label4.TabIndex = 7;
            this.label4.Text = "説明：";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.label3.Location = new System.Drawing.Point(6, 97);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(91, 12);
            this.label3.TabIndex = 5;
            this.label3.Text = "テンプレートタイプ：";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.label2.Location = new System.Drawing.Point(17, 70);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 12);
            this.label2.TabIndex = 3;
            this.label2.Text = "リストのタイトル：";
            // 
            // tbListDes
            // 
            this.tbListDes.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tbListDes.Location = new System.Drawing.Point(113, 122);
            this.tbListDes.Multiline = true;
            this.tbListDes.Name = "tbListDes";
            this.tbListDes.Size = new System.Drawing.Size(354, 62);
            this.tbListDes.TabIndex = 8;
            this.toolTipBalloon.SetToolTip(this.tbListDes, "移行先のリストの説明文になります\r\n移行後のリストの説明文には対象DBのレプリカIDが追加されます");
            // 
            // tbListTitle
            // 
            this.tbListTitle.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tbListTitle.Location = new System.Drawing.Point(113, 67);
            this.tbListTitle.Name = "tbListTitle";
            this.tbListTitle.Size = new System.Drawing.Size(354, 19);
            this.tbListTitle.TabIndex = 4;
            this.toolTipBalloon.SetToolTip(this.tbListTitle, "移行先のリストのタイトルです");
            // 
            // cmbListTemplate
            // 
            this.cmbListTemplate.BackColor = System.Drawing.Color.White;
            this.cmbListTemplate.ForeColor = System.Drawing.Color.Black;
            this.cmbListTemplate.FormattingEnabled = true;
            this.cmbListTemplate.ItemHeight = 12;
            this.cmbListTemplate.Location = new System.Drawing.Point(113, 94);
            this.cmbListTemplate.Name = "cmbListTemplate";
            this.cmbListTemplate.Size = new System.Drawing.Size(204, 20);
            this.cmbListTemplate.TabIndex = 6;
            this.toolTipBalloon.SetToolTip(this.cmbListTemplate, "移行先のリストのテンプレートタイプです");
            // 
            // cbQuick
            // 
            this.cbQuick.AutoSize = true;
            this.cbQuick.Location = new System.Drawing.Point(113, 190);
            this.cbQuick.Name = "cbQuick";
            this.cbQuick.Size = new System.Drawing.Size(133, 16);
            this.cbQuick.TabIndex = 9;
            this.cbQuick.Text = "クイック起動バーに追加";
            this.toolTipBalloon.SetToolTip(this.cbQuick, "移行先のリストを新規に作成した場合にクイックランチャーに追加するオプションです");
            this.cbQuick.UseVisualStyleBackColor = true;
            // 
            // gbFormSet
            // 
            this.gbFormSet.Controls.Add(this.label3);
            this.gbFormSet.Controls.Add(this.tbListDes);
            this.gbFormSet.Controls.Add(this.cbQuick);
            this.gbFormSet.Controls.Add(this.label2);
            this.gbFormSet.Controls.Add(this.tbListTitle);
            this.gbFormSet.Controls.Add(this.btListSelect);
            this.gbFormSet.Controls.Add(this.rbUpList);
            this.gbFormSet.Controls.Add(this.cmbListTemplate);
            this.gbFormSet.Controls.Add(this.label4);
            this.gbFormSet.Controls.Add(this.rbNewList);
            this.gbFormSet.Location = new System.Drawing.Point(7, 49);
            this.gbFormSet.Name = "gbFormSet";
            this.gbFormSet.Size = new System.Drawing.Size(492, 212);
            this.gbFormSet.TabIndex = 0;
            this.gbFormSet.TabStop = false;
            this.gbFormSet.Text = "フォーム → リストの変換設定";
            // 
            // toolTipBalloon
            // 
            this.toolTipBalloon.IsBalloon = true;
            // 
            // frmConvertSetForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(252)))));
            this.CancelButton = this.lbCancel;
            this.ClientSize = new System.Drawing.Size(502, 303);
            this.ControlBox = false;
            this.Controls.Add(this.gbFormSet);
            this.Controls.Add(this.btClear);
            this.Controls.Add(this.btApp);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btFieldView);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(66)))), ((int)(((byte)(139)))));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConvertSetForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "フォームの詳細設定";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.gbFormSet.ResumeLayout(false);
            this.gbFormSet.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// 別々の設定で一つのリストへ移行するオプションを設定します
        /// </summary>
        public void ConvOption_Marg()
        {
            // Turns on the merge option. Call it before the dialog is shown, so that the first
            // refreshForm in OnLoad already sees it.
            _FlgConvOption_Marg = true;
        }

        /// <summary>
        /// 添付形式指定(マージオプション)
        /// </summary>
        public bool FlgConvOption_Marg_DefTekiou
        {
            get
            {
                // Set to true when settings are confirmed under the merge option and set to false
                // by "Clear". A caller can read it after the dialog closes.
                return _FlgConvOption_Marg_DefTekiou;
            }
            set
            {
                _FlgConvOption_Marg_DefTekiou = value;
            }
        }

        /// <summary>
        /// フォーム
        /// </summary>
        /// <param name="convSetting"></param>
        /// <param name="FormID"></param>
        /// <param name="ConvSetForderPath"></param>
        public frmConvertSetForm(MOSSConverter.ConverterSchemas.OSSConvertEntryDataSet convSetting, int FormID, String ConvSetForderPath)
		{
			InitializeComponent();
			// The template names must be in the combo before refreshForm assigns a saved template
			// name to its Text.
			this.cmbListTemplate.Items.AddRange(listTemplateName);
			_ConvSetForderPath	= ConvSetForderPath;
			_dsConv				= convSetting;
			_rwForm				= convSetting.ConvertFormList.FindByFormID(FormID);
		}

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            try
            {
                // Offsets the dialog from its owner. Without an owner the exception is swallowed
                // and the CenterScreen start position stays.
                Location = new Point(Owner.Location.X + 50, Owner.Location.Y + 20);
            }
            catch (Exception ex) { }

            
            this.refreshForm();
        }

        /// <summary>
        /// 設定をキャンセルして閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbCancel_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

        /// <summary>
        /// 設定を確定して閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbOK_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Both fields are required. For an existing list they are filled by the list-selection
			// dialog, since the text boxes are disabled then.
			if (this.tbListTitle.Text == "" || this.cmbListTemplate.Text == "")
			{
				MessageBox.Show("移行先のリストの設定が行われていません。\n\n" +
					"設定を行ってください。",
					"フォーム設定",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (_FlgConvOption_Marg)
			{
				_FlgConvOption_Marg_DefTekiou = true;
			}
			// The row is written before DialogResult.OK, so the caller reads the updated row.
			this.saveFormData();
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
        
        /// <summary>
        /// リストを確定ボタンで、フォームの指定を確定させます
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btApp_Click(object sender, EventArgs e)
		{
			if (this.tbListTitle.Text == "" || this.cmbListTemplate.Text == "")
			{
				MessageBox.Show("移行先のリストの設定が行われていません。\n\n" +
					"設定を行ってください。",
					"フォーム設定",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			try
			{
				// refreshForm keeps this value unless the merge option applies. In that case it
				// uses _FlgConvOption_Marg_DefTekiou, which the next lines set to true.
				tekiouFlg = true;
				if (_FlgConvOption_Marg)
				{
					_FlgConvOption_Marg_DefTekiou = true;
				}

				this.saveFormData();
			}
			catch (Exception err){}
			this.refreshForm();
		}

        /// <summary>
        /// リストを修正ボタンでフォームの指定を修正できるようにします
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btClear_Click(object sender, EventArgs e)
		{
			// Under the merge option, clearing empties the field and view tables of the whole
			// dataset, for every form, and resets the default-confirmed flag.
			if (_FlgConvOption_Marg)
			{
				if(MessageBox.Show("フォーム設定を修正するには、フィールド/ビューの詳細設定がクリアーされます。\n\n" +
                    "また、別々の設定で一つのリストへ移行のオプションが設定されているので\n" +
                    "他のフォームのフィールド/ビューの詳細設定がクリアーされます。\n\n" +
					"このまま処理を継続してよろしいでしょうか？",
					"フォーム設定",
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
					MessageBoxDefaultButton.Button2) == DialogResult.No)
				{
					return;
				}
				try
				{
					_FlgConvOption_Marg_DefTekiou = false;
					this._dsConv.ConvertDocumentFieldList.Clear();
					this._dsConv.ConvertViewList.Clear();
				}
				catch (Exception err){}
			}
			else if(MessageBox.Show("フォーム設定を修正するには、フィールド/ビューの詳細設定がクリアーされます。\n" +
				"このまま処理を継続してよろしいでしょうか？",
				"フォーム設定",
				MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
				MessageBoxDefaultButton.Button2) == DialogResult.No)
			{
				return;
			}

			try
			{
				tekiouFlg = false;
				// Deletes only this form's child rows. After the merge-option branch above, the
				// tables are already empty and these loops find nothing.
				foreach(OSSConvertEntryDataSet.ConvertDocumentFieldListRow row in _rwForm.GetConvertDocumentFieldListRows())
				{
					row.Delete();
				}
				foreach(OSSConvertEntryDataSet.ConvertViewListRow row in _rwForm.GetConvertViewListRows())
				{
					row.Delete();
				}
			}
			catch (Exception err){}
			this.refreshForm();
		}

        /// <summary>
        /// フィールド/ビューの設定画面へ移行します
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btFieldView_Click(object sender, EventArgs e)
		{
			// The field/view dialog edits the same dataset and row in place.
			frmConvertSetFieldView frm = new frmConvertSetFieldView(_dsConv,_rwForm,_ConvSetForderPath);
			try
			{
				frm.ShowDialog(this);
			}
			catch (Exception err){}
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
			frm.Dispose();
		}

        /// <summary>
        /// リストの選択画面へ移行します
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btListSelect_Click(object sender, EventArgs e)
		{
			frmConvertSelectList frm = new frmConvertSelectList(_dsConv);
			try
			{
				if(frm.ShowDialog(this) == DialogResult.OK)
				{
					this.tbListTitle.Text	= frm.ListTitle;
					this.cmbListTemplate.Text	= frm.ListTempName;
					this.tbListDes.Text		= frm.ListDes;
					// Quick launch counts as on whenever the selected list reports a non-empty
					// ListQuick string.
					this.cbQuick.Checked	= (frm.ListQuick != "");
				}
			}
			catch (Exception err){}
			frm.Dispose();
		}
        #region ビジュアル

        private void refreshForm()
		{
			try
			{
				// The first entry row decides the mode: with neither DefaultForm nor SeparateForm
				// set, the merge option is forced on. If this throws, the outer catch leaves the
				// controls as they are.
				if (!_dsConv.ConvertEntryList[0].DefaultForm
					&& !_dsConv.ConvertEntryList[0].SeparateForm)
				{
					_FlgConvOption_Marg = true;
				}
				if (_FlgConvOption_Marg 
                    && !_rwForm.DefaultForm)
				{
					try
					{
						OSSConvertEntryDataSet.ConvertFormListRow rowDef =
							(OSSConvertEntryDataSet.ConvertFormListRow)this._dsConv.ConvertFormList.Select("DefaultForm = true")[0];

						// The radio buttons are set before the text fields because changing them
						// fires rbUpList_CheckedChanged, which rewrites the fields from _rwForm.
						// The later assignments then win.
						this.rbNewList.Checked				= rowDef.SpsListCreate;
						this.rbUpList.Checked				= !rowDef.SpsListCreate;
						this.tbListTitle.Text				= rowDef.SpsListName;
						this.tbListDes.Text					= rowDef.SpsListDesc;
						this.cbQuick.Checked				= rowDef.SpsListQuickLaunch;
						this.cmbListTemplate.Text			= rowDef.SpsListTemplateName;
					}
					catch (Exception err){}
					// A non-default form under the merge option can only open field/view settings;
					// its list settings come from the default form.
					this.gbFormSet.Enabled = false;
					this.btApp.Enabled			= false;
					this.btClear.Enabled		= false;
					this.btFieldView.Enabled	= true;
				}
				else
				{
					this.rbNewList.Checked				= _rwForm.SpsListCreate;
					this.rbUpList.Checked				= !_rwForm.SpsListCreate;
					this.tbListTitle.Text				= _rwForm.SpsListName;
					this.tbListDes.Text					= _rwForm.SpsListDesc;
					this.cbQuick.Checked				= _rwForm.SpsListQuickLaunch;
					this.cmbListTemplate.Text			= _rwForm.SpsListTemplateName;
					this.btListSelect.Enabled	= this.rbUpList.Checked;
					this.tbListTitle.Enabled	= this.rbNewList.Checked;
					this.tbListDes.Enabled		= this.rbNewList.Checked;
					this.cbQuick.Enabled		= this.rbNewList.Checked;
					this.cmbListTemplate.Enabled = this.rbNewList.Checked;
					try
					{
						// Existing field or view rows mean the settings were confirmed earlier, so
						// they load locked.
						if (_rwForm.GetConvertDocumentFieldListRows().Length > 0
							|| _rwForm.GetConvertViewListRows().Length > 0)
						{
							tekiouFlg = true;
							if (_FlgConvOption_Marg)
							{
								_FlgConvOption_Marg_DefTekiou = true;
							}
						}
						else
						{
							if (_FlgConvOption_Marg)
							{
								tekiouFlg = _FlgConvOption_Marg_DefTekiou;
							}
						}
					}
					catch (Exception err){}
					// Example: with tekiouFlg true, "Confirm" and the group are disabled, while
					// "Clear" and the field/view button are enabled. With it false, the reverse
					// holds.
					this.btApp.Enabled			= !this.tekiouFlg;
					this.btClear.Enabled		= tekiouFlg;
					this.btFieldView.Enabled	= tekiouFlg;
					this.gbFormSet.Enabled		= !this.tekiouFlg;
				}
			}
			catch (Exception err){}
		}
		private void saveFormData()
		{
			// Example: "お知らせ" stops the loop at idx 1 and stores "Announcements". A name not in
			// the list leaves idx at 5, so the index throws and the type is stored as "".
			int idx = 0;
			try
			{
				_rwForm.SpsListName				= this.tbListTitle.Text;
				_rwForm.SpsListDesc				= this.tbListDes.Text;
				_rwForm.SpsListQuickLaunch		= this.cbQuick.Checked;
				_rwForm.SpsListTemplateName		= this.cmbListTemplate.Text;
				foreach (string name in listTemplateName)
				{
					if (name == this.cmbListTemplate.Text)
					{
						break;
					}
					idx++;
				}
				try
				{
					_rwForm.SpsListTemplateType	= listTemplateType[idx];
				}
				catch
				{
					_rwForm.SpsListTemplateType	= "";
				}
				_rwForm.SpsListCreate			= this.rbNewList.Checked;
			}
			catch (Exception err){}
		}

        /// <summary>
        /// 新規リストを作成か、既存リストを選択かのチェックに合わせてオプション設定項目の表示を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbUpList_CheckedChanged(object sender, EventArgs e)
		{
			// This handler is wired only to rbUpList. Since both radio buttons are in one group,
			// checking either one changes rbUpList and runs it.
			this.btListSelect.Enabled	= this.rbUpList.Checked;
			this.tbListTitle.Enabled	= !this.rbUpList.Checked;
			this.tbListDes.Enabled		= !this.rbUpList.Checked;
			this.cbQuick.Enabled		= !this.rbUpList.Checked;
			this.cmbListTemplate.Enabled = !this.rbUpList.Checked;
			// Choosing an existing list blanks the fields so that the list-selection dialog can
			// fill them.
			if (this.rbUpList.Checked)
			{
				this.tbListTitle.Text		= "";
				this.tbListDes.Text			= "";
				this.cbQuick.Checked		= false;
				this.cmbListTemplate.Text	= "";
			}
			// Switching back restores the values saved in the row, not what was typed before.
			if (this.rbNewList.Checked)
			{
				this.tbListTitle.Text		= _rwForm.SpsListName;
				this.tbListDes.Text			= _rwForm.SpsListDesc;
				this.cbQuick.Checked		= _rwForm.SpsListQuickLaunch;
				this.cmbListTemplate.Text	= _rwForm.SpsListTemplateName;
			}
		}
        #endregion
	}
}
