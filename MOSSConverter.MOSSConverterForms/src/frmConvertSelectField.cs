/*
 * Shows a modal dialog that lists fields from a DataTable, with a name and a type column, and
 * returns the chosen field name through SelectNtsDocField. The constructor builds the controls,
 * keeps the table and fills the list. OnLoad moves the window near the mouse pointer. The OK link
 * or a double-click copies the first column of the focused row into _NtsDocField and closes with
 * DialogResult.OK. Cancel closes with DialogResult.Cancel and does not touch the stored name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace MOSSConverter.MOSSConverterForms
{
	public class frmConvertSelectField : Form
	{
		#region フィールド
		private IContainer components;
		private Panel panel1;
		private LinkLabel lbCancel;
		private LinkLabel lbOK;
		private PictureBox pictureBox1;
		private Label label1;
		private ListView lvSelectField;
		private ColumnHeader cFieldName;
		private ColumnHeader cFieldType;
		private ToolTip toolTipBalloon;

		/// <summary>
		/// Read only by initList, which expects the columns NtsDocField and NtsDocFieldType on each
		/// row.
		/// </summary>
		private DataTable _dtSelectField;
		/// <summary>
		/// Stays an empty string unless OK or a double-click stores a field name before closing.
		/// </summary>
		private string _NtsDocField = string.Empty;
	    #endregion

        //■■プロパティ■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■

        #region public プロパティ <SelectNtsDocField>
        /// <summary>
        /// 選択されたインストサービスフィールド
        /// </summary>
        public string SelectNtsDocField
        {
            get { return _NtsDocField; }
        }
        #endregion

        //■■メソッド■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■

        #region 基本メソッド <フォーム系>
        //===============================================
        // フォーム系
        //===============================================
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmConvertSelectField));
            this.panel1 = new Panel();
            this.lbCancel = new LinkLabel();
            this.lbOK = new LinkLabel();
            this.pictureBox1 = new PictureBox();
            this.label1 = new Label();
            this.lvSelectField = new ListView();
            this.cFieldName = new ColumnHeader();
            this.cFieldType = new ColumnHeader();
            this.toolTipBalloon = new ToolTip(this.components);
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.BackColor = Color.FromArgb(194, 218, 241);
            this.panel1.BackgroundImageLayout = ImageLayout.None;
            this.panel1.Controls.Add(this.lbCancel);
            this.panel1.Controls.Add(this.lbOK);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new Point(-1, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(515, 43);
            this.panel1.TabIndex = 15;
            //
            // lbCancel
            //
            this.lbCancel.ActiveLinkColor = Color.DarkOrange;
            this.lbCancel.Image = (Image)resources.GetObject("lbCancel.Image");
            this.lbCancel.ImageAlign = ContentAlignment.MiddleLeft;
            this.lbCancel.Location = new Point(258, 9);
            this.lbCancel.Name = "lbCancel";
            this.lbCancel.Size = new Size(100, 23);
            this.lbCancel.TabIndex = 3;
            this.lbCancel.TabStop = true;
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
            this.lbOK.Location = new Point(190, 9);
            this.lbOK.Name = "lbOK";
            this.lbOK.Size = new Size(76, 23);
            this.lbOK.TabIndex = 2;
            this.lbOK.TabStop = true;
            this.lbOK.Text = "決定";
            this.lbOK.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTipBalloon.SetToolTip(this.lbOK, "フィールドを確定してダイアログを閉じます");
            this.lbOK.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lbOK_LinkClicked);
            //
            // pictureBox1
            //
            this.pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new Point(5, 4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(32, 32);
            this.pictureBox1.TabIndex = 11;
            this.pictureBox1.TabStop = false;
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new Point(43, 14);
            this.label1.Name = "label1";
            this.label1.Size = new Size(133, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "フィールドを選択してください";
            //
            // lvSelectField
            //
            this.lvSelectField.BackColor = Color.White;
            this.lvSelectField.Columns.AddRange(new ColumnHeader[] {
            this.cFieldName,
            this.cFieldType});
            this.lvSelectField.ForeColor = Color.Black;
            this.lvSelectField.FullRowSelect = true;
            this.lvSelectField.Location = new Point(4, 49);
            this.lvSelectField.MultiSelect = false;
            this.lvSelectField.Name = "lvSelectField";
            this.lvSelectField.Size = new Size(333, 352);
            this.lvSelectField.TabIndex = 1;
            this.lvSelectField.UseCompatibleStateImageBehavior = false;
            this.lvSelectField.View = View.Details;
            this.lvSelectField.DoubleClick += new EventHandler(this.lvSelectField_DoubleClick);
            //
            // cFieldName
            //
            this.cFieldName.Text = "フィールド名";
            this.cFieldName.Width = 200;
            //
            // cFieldType
            //
            this.cFieldType.Text = "タイプ";
            this.cFieldType.Width = 120;
            //
            // toolTipBalloon
            //
            this.toolTipBalloon.IsBalloon = true;
            //
            // frmConvertSelectField
            //
            this.AcceptButton = this.lbOK;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(233, 241, 252);
            this.CancelButton = this.lbCancel;
            this.ClientSize = new Size(342, 406);
            this.ControlBox = false;
            this.Controls.Add(this.lvSelectField);
            this.Controls.Add(this.panel1);
            this.ForeColor = Color.FromArgb(21, 66, 139);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConvertSelectField";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "フィールドの選択";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dtSelectField">インストサービスフィールド</param>
        public frmConvertSelectField(DataTable dtSelectField)
		{
			InitializeComponent();

			//-------------------------
			// 初期化
			//-------------------------
			_dtSelectField = dtSelectField;
			// Must follow InitializeComponent, because initList calls lvSelectField.Items.Clear
			// outside its try block, and a null list view would throw there.
			initList();
		}
		#endregion

        #region protected OnLoad
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // With the pointer at (500, 400), the top-left corner lands at (460, 300). If this
            // fails, the exception is swallowed and the earlier location is kept.
            try
            {
                //マウス位置
                this.Location = new Point(Cursor.Position.X - 40, Cursor.Position.Y - 100);
            }
            catch (Exception)
            {
                //取得できない場合は、その値を使用しない
            }
        }
        #endregion

        #region イベント処理 <フィールド一覧系>
        //===============================================
        // フォーム項目系
        //===============================================

        //■OK
        private void lbOK_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Uses the focused row, not the selection. With no focused row, a message is shown and
            // the dialog stays open.
            if (this.lvSelectField.FocusedItem == null)
            {
                MessageBox.Show("リストが選択されていません");
                return;
            }

            //新しいフィールド（内部値）の格納
            _NtsDocField = lvSelectField.FocusedItem.SubItems[0].Text;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }


        #region イベント <Cancel押下>
        //-----------------------------------------
        // イベント <Cancel押下>
        //-----------------------------------------
        private void lbCancel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The stored field name is left as it was, so callers should check DialogResult before
			// reading SelectNtsDocField.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		#endregion

		#region イベント <Listビューをダブルクリック>
		//-----------------------------------------
		// イベント <Listビューをダブルクリック>
		//-----------------------------------------
		private void lvSelectField_DoubleClick(object sender, EventArgs e)
		{
			// Unlike the OK link, a double-click with no focused row is ignored without a message.
			if ( lvSelectField.FocusedItem == null )
			{
				return;
			}

            //新しいフィールド（内部値）の格納
			this._NtsDocField = lvSelectField.FocusedItem.SubItems[0].Text;

			this.DialogResult = DialogResult.OK;
			this.Close();

		}
		#endregion
		#endregion

		#region Private Function
		//-----------------------------------------
		// List表示
		//-----------------------------------------
		private void initList()
		{
			this.lvSelectField.Items.Clear();

			try
			{
				ListViewItem lstItem;

				// A null table or a missing column throws inside the try. The exception is
				// swallowed and only the rows added before the failure stay in the list.
				foreach ( DataRow dr in this._dtSelectField.Rows )
				{
					lstItem = new ListViewItem();
					lstItem.UseItemStyleForSubItems = false;
					// The first column holds the value that OK and double-click return. The second
					// column, the type, is for display only.
					lstItem.SubItems[0].Text	= dr["NtsDocField"].ToString();
					lstItem.SubItems.Add(dr["NtsDocFieldType"].ToString());

					this.lvSelectField.Items.AddRange(new ListViewItem[] { lstItem });
				}
			}
			catch (Exception)
			{
				//エラーは表示しない
			}
		}
		#endregion
	}
}
