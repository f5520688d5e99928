/*
 * Lets the user match Notes document fields and views to a SharePoint list's columns and views for
 * one form entry of the conversion settings. The constructor stores the shared settings dataset,
 * the form row and the settings folder, decides the merge mode, and calls initListRefresh. That
 * method calls createDataSetFieldView to build any missing field or view rows from the list's info
 * and the exported Notes design XML, then refreshList copies them into local DataTables bound to
 * the grids. On OK, errorCheck must return zero before saveFieldViewData writes the edits back
 * into the shared rows, matched by FormID plus FieldID or ViewID. Rows added while loading stay in
 * the shared dataset even if the dialog is cancelled.
 */
namespace MOSSConverter.MOSSConverterForms
{
    using MOSSConverter.ConverterSchemas;
    using MOSSConverter.ConverterUtilities;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;

    public class frmConvertSetFieldView : Form
    {
        /// <summary>
        /// Holds FieldList1 and FieldList2 and, after the first double-click in dgFieldList1, a
        /// SelectField table rebuilt for each picker.
        /// </summary>
        private DataSet dsFieldList;
        /// <summary>
        /// Rows for existing list columns (ListFieldCreate false); the user gives each one a Notes
        /// field through the picker.
        /// </summary>
        private DataTable dtFieldList1;
        private DataColumn FieldID1;
        private DataColumn NtsDocField1;
        private DataColumn dspSpsListField1;
        /// <summary>
        /// Holds only ViewList1, whose rows are views to be created (ListViewCreate true); existing
        /// list views go to lvViewList.
        /// </summary>
        private DataSet dsViewList;
        private DataTable dtViewList1;
        private DataColumn ViewID1;
        private DataColumn ConvertView1;
        private DataColumn NtsViewName1;
        private DataColumn SpsViewName1;
        private DataColumn ThreadFormat;
        /// <summary>
        /// Rows for Notes fields that become new columns (ListFieldCreate true), with a convert
        /// check box and an editable column name.
        /// </summary>
        private DataTable dtFieldList2;
        private DataColumn FieldID2;
        private DataColumn ConvertField2;
        private DataColumn dspNtsDocField2;
        private DataColumn SpsListField2;
        private DataColumn NtsDocField2;
        private ContextMenuStrip ctMenu;
        private ToolStripMenuItem すべてチェックするToolStripMenuItem;
        private ToolStripMenuItem すべてチェックはずすToolStripMenuItem;
        private ContextMenuStrip ctMeuu2;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2;
        private DataColumn SpsListFieldType1;
        private DataColumn NtsDocFieldType2;
        private DataGridViewTextBoxColumn SelectNtsField1;
        private DataGridViewTextBoxColumn dspSpsField1;
        private DataGridViewTextBoxColumn SpsListFieldType;
        private DataColumn ErrorResult2;
        /// <summary>
        /// The caller's settings dataset; this dialog adds and changes rows in it directly.
        /// </summary>
        private OSSConvertEntryDataSet _dsConv;
        /// <summary>
        /// The form entry being edited; its child field and view rows feed every list in this
        /// dialog.
        /// </summary>
        private OSSConvertEntryDataSet.ConvertFormListRow _rwForm;
        /// <summary>
        /// Settings folder; Notes/designs/Form and Notes/designs/View under it are scanned for
        /// Document.xml files.
        /// </summary>
        private string _ConvSetForderPath;
        /// <summary>
        /// True when the first entry uses neither DefaultForm nor SeparateForm and this form is not
        /// the default; then the list info comes from the default form and views are not edited
        /// here.
        /// </summary>
        private bool convSetMargFlg;
        private DataGridView dgFieldList1;
        private DataGridView dgFieldList2;
        private DataGridView dgViewList;
        private GroupBox gbConvSet;
        private GroupBox groupBox1;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label7;
        private ListView lvViewList;
        private Panel panel1;
        private PictureBox pictureBox1;
        private ToolTip toolTipBalloon;
        private IContainer components;
        private LinkLabel lbCancel;
        private LinkLabel lbOK;
        private DataGridViewCheckBoxColumn ConvertField;
        private DataGridViewTextBoxColumn dspNtsFieldName;
        private DataGridViewTextBoxColumn SpsFieldName;
        private DataGridViewTextBoxColumn NtsDocFieldType;
        private DataGridViewTextBoxColumn NtsDocField;
        private DataGridViewCheckBoxColumn ErrorResult;
        private DataGridViewCheckBoxColumn ConvertView;
        private DataGridViewTextBoxColumn dspNtsViewName;
        private DataGridViewTextBoxColumn SpsViewName;
        private DataGridViewCheckBoxColumn EditThread1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataColumn ErrorResultView;
        private ColumnHeader columnHeader9;

        /// <summary>
        /// The three fields must be set before initListRefresh, which reads _rwForm,
        /// _ConvSetForderPath and convSetMargFlg.
        /// </summary>
        public frmConvertSetFieldView(OSSConvertEntryDataSet convSetting, OSSConvertEntryDataSet.ConvertFormListRow FormListRow, string ConvSetForderPath)
        {
            this.InitializeComponent();
            this._ConvSetForderPath = ConvSetForderPath;
            this._dsConv = convSetting;
            this._rwForm = FormListRow;
            // ConvertEntryList must have at least one row, or indexing [0] throws out of the
            // constructor.
            if ((!this._dsConv.ConvertEntryList[0].DefaultForm && !this._dsConv.ConvertEntryList[0].SeparateForm) && !this._rwForm.DefaultForm)
            {
                this.convSetMargFlg = true;
                this.lvViewList.Enabled = false;
                this.dgViewList.Enabled = false;
                // The gray background makes the disabled view grid look inactive, because Enabled
                // alone leaves it white.
                this.dgViewList.BackgroundColor = Color.FromArgb(214, 211, 206);
            }
            // Loads or builds the rows and fills the grids before the form is shown.
            this.initListRefresh();
        }

        /// <summary>
        /// Column 0 of dgViewList is the ConvertView check box; the value goes through the binding
        /// into dtViewList1 and reaches the settings only when OK saves.
        /// </summary>
        private void ctMenu2AllIn_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in this.dgViewList.Rows)
            {
                row.Cells[0].Value = true;
            }
        }

        /// <summary>
        /// Clears the ConvertView check box on every view row; unsaved until OK.
        /// </summary>
        private void ctMenu2AllOut_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in this.dgViewList.Rows)
            {
                row.Cells[0].Value = false;
            }
        }

        /// <summary>
        /// Column 0 of dgFieldList2 is ConvertField; checks every new-column row so each field is
        /// converted.
        /// </summary>
        private void ctMenuAllIn_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in this.dgFieldList2.Rows)
            {
                row.Cells[0].Value = true;
            }
        }

        /// <summary>
        /// Clears ConvertField on every new-column row, so errorCheck skips all of them.
        /// </summary>
        private void ctMenuAllOut_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in this.dgFieldList2.Rows)
            {
                row.Cells[0].Value = false;
            }
        }

        /// <summary>
        /// Opens frmConvertSelectField to choose which Notes field fills an existing list column,
        /// offering only the field types that suit the column's type.
        /// </summary>
        private void dgFieldList1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView view;
            string listFieldType = "";
            DataTable table = null;
            string filter = "";
            // Holding Ctrl and Shift together skips the type filter and offers every new-column
            // row.
            bool showAllFields = (ModifierKeys == (Keys.Shift | Keys.Control));
            try
            {
                // A cast failure or an empty selection throws here and the double-click is
                // ignored.
                view = (DataGridView) sender;
                // Only column 0, the Notes field name, opens the picker.
                if (view.SelectedCells[0].ColumnIndex != 0)
                {
                    return;
                }
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                // Cells[2] is the hidden SpsListFieldType column of the clicked row.
                listFieldType = this.dgFieldList1.Rows[view.SelectedCells[0].RowIndex].Cells[2].Value.ToString();
                // SelectField is reused, so its old rows are cleared instead of adding a second
                // table with the same name.
                if (this.dsFieldList.Tables.Contains("SelectField"))
                {
                    table = this.dsFieldList.Tables["SelectField"];
                    table.Rows.Clear();
                }
                else
                {
                    // Clone copies only the columns of FieldList2, giving the picker the same
                    // schema with no rows.
                    table = this.dtFieldList2.Clone();
                    table.TableName = "SelectField";
                    this.dsFieldList.Tables.Add(table);
                }
                // Example: a DateTime list column offers only Notes fields of type Time; Text
                // offers every type starting with Text plus Composite; any other type leaves the
                // filter empty.
                if (listFieldType == "Note")
                {
                    filter = "NtsDocFieldType = 'Composite' or NtsDocFieldType = 'Text'";
                }
                else if (listFieldType == "DateTime")
                {
                    filter = "NtsDocFieldType = 'Time'";
                }
                else if (listFieldType == "Text")
                {
                    filter = "NtsDocFieldType Like 'Text*' or NtsDocFieldType = 'Composite'";
                }
                else
                {
                    filter = "";
                }
                // Select with an empty filter returns every row, so unknown column types show all
                // fields. ErrorResult is not copied and stays null in the copy.
                foreach (DataRow row in this.dtFieldList2.Select(filter))
                {
                    DataRow copy = table.NewRow();
                    copy["FieldID"] = row["FieldID"];
                    copy["ConvertField"] = row["ConvertField"];
                    copy["dspNtsDocField"] = row["dspNtsDocField"];
                    copy["NtsDocField"] = row["NtsDocField"];
                    copy["NtsDocFieldType"] = row["NtsDocFieldType"];
                    copy["SpsListField"] = row["SpsListField"];
                    table.Rows.Add(copy);
                }
                try
                {
                    frmConvertSelectField selectForm;
                    if (showAllFields)
                    {
                        // Here the picker gets dtFieldList2 itself rather than the filtered copy.
                        selectForm = new frmConvertSelectField(this.dtFieldList2);
                    }
                    else
                    {
                        selectForm = new frmConvertSelectField(table);
                    }
                    if (selectForm.ShowDialog(this) == DialogResult.OK)
                    {
                        // The selected cell is bound to NtsDocField of dtFieldList1, so the choice
                        // lands in the row that saveFieldViewData writes back.
                        view.SelectedCells[0].Value = selectForm.SelectNtsDocField;
                        try
                        {
                            // Cells[4] is the hidden NtsDocField column; any new-column row for
                            // the chosen field is unchecked so the field maps to the existing
                            // column instead of also becoming a new one.
                            foreach (DataGridViewRow gridRow in this.dgFieldList2.Rows)
                            {
                                if (gridRow.Cells[4].Value.ToString() == selectForm.SelectNtsDocField)
                                {
                                    gridRow.Cells[0].Value = false;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Releases the components container, which owns the two context menus and the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds settings rows only for the part that has none. Example: fields already set but no
        /// views gives createDataSetFieldView(false, true). In merge mode no view rows are ever
        /// made, so each opening reads the list info again.
        /// </summary>
        private void initListRefresh()
        {
            bool formCreateDataSetFlg = false;
            bool viewCreateDataSetFlg = false;
            if (this._rwForm.GetConvertDocumentFieldListRows().Length == 0)
            {
                formCreateDataSetFlg = true;
            }
            if (this._rwForm.GetConvertViewListRows().Length == 0)
            {
                viewCreateDataSetFlg = true;
            }
            Cursor.Current = Cursors.WaitCursor;
            if (formCreateDataSetFlg || viewCreateDataSetFlg)
            {
                this.createDataSetFieldView(formCreateDataSetFlg, viewCreateDataSetFlg);
            }
            this.refreshList();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Builds the layout. Code elsewhere relies on these column positions: dgFieldList1 column
        /// 2 is the hidden SpsListFieldType, dgFieldList2 column 0 is ConvertField and column 4 the
        /// hidden NtsDocField, and dgViewList column 3 is the thread check box. The grids start
        /// bound to whole DataSets; refreshList rebinds them to single tables.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmConvertSetFieldView));
            DataGridViewCellStyle selectNtsField1Style = new DataGridViewCellStyle();
            DataGridViewCellStyle dspSpsField1Style = new DataGridViewCellStyle();
            DataGridViewCellStyle convertFieldStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle dspNtsFieldNameStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle convertViewStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle dspNtsViewNameStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle editThread1Style = new DataGridViewCellStyle();
            ListViewItem allItemsView = new ListViewItem("すべてのアイテム");
            this.panel1 = new Panel();
            this.lbCancel = new LinkLabel();
            this.lbOK = new LinkLabel();
            this.pictureBox1 = new PictureBox();
            this.label1 = new Label();
            this.gbConvSet = new GroupBox();
            this.dgFieldList1 = new DataGridView();
            this.SelectNtsField1 = new DataGridViewTextBoxColumn();
            this.dspSpsField1 = new DataGridViewTextBoxColumn();
            this.SpsListFieldType = new DataGridViewTextBoxColumn();
            this.dsFieldList = new DataSet();
            this.dtFieldList1 = new DataTable();
            this.FieldID1 = new DataColumn();
            this.NtsDocField1 = new DataColumn();
            this.dspSpsListField1 = new DataColumn();
            this.SpsListFieldType1 = new DataColumn();
            this.dtFieldList2 = new DataTable();
            this.FieldID2 = new DataColumn();
            this.ConvertField2 = new DataColumn();
            this.dspNtsDocField2 = new DataColumn();
            this.SpsListField2 = new DataColumn();
            this.NtsDocField2 = new DataColumn();
            this.NtsDocFieldType2 = new DataColumn();
            this.ErrorResult2 = new DataColumn();
            this.dgFieldList2 = new DataGridView();
            this.ConvertField = new DataGridViewCheckBoxColumn();
            this.ctMenu = new ContextMenuStrip(this.components);
            this.すべてチェックするToolStripMenuItem = new ToolStripMenuItem();
            this.すべてチェックはずすToolStripMenuItem = new ToolStripMenuItem();
            this.dspNtsFieldName = new DataGridViewTextBoxColumn();
            this.SpsFieldName = new DataGridViewTextBoxColumn();
            this.NtsDocFieldType = new DataGridViewTextBoxColumn();
            this.NtsDocField = new DataGridViewTextBoxColumn();
            this.ErrorResult = new DataGridViewCheckBoxColumn();
            this.label3 = new Label();
            this.label7 = new Label();
            this.groupBox1 = new GroupBox();
            this.dgViewList = new DataGridView();
            this.ConvertView = new DataGridViewCheckBoxColumn();
            this.ctMeuu2 = new ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripMenuItem();
            this.dspNtsViewName = new DataGridViewTextBoxColumn();
            this.SpsViewName = new DataGridViewTextBoxColumn();
            this.EditThread1 = new DataGridViewCheckBoxColumn();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dsViewList = new DataSet();
            this.dtViewList1 = new DataTable();
            this.ViewID1 = new DataColumn();
            this.ConvertView1 = new DataColumn();
            this.NtsViewName1 = new DataColumn();
            this.SpsViewName1 = new DataColumn();
            this.ThreadFormat = new DataColumn();
            this.ErrorResultView = new DataColumn();
            this.label4 = new Label();
            this.label2 = new Label();
            this.lvViewList = new ListView();
            this.columnHeader9 = new ColumnHeader();
            this.toolTipBalloon = new ToolTip(this.components);
            this.panel1.SuspendLayout();
            ((ISupportInitialize) this.pictureBox1).BeginInit();
            this.gbConvSet.SuspendLayout();
            ((ISupportInitialize) this.dgFieldList1).BeginInit();
            ((ISupportInitialize) this.dsFieldList).BeginInit();
            ((ISupportInitialize) this.dtFieldList1).BeginInit();
            ((ISupportInitialize) this.dtFieldList2).BeginInit();
            ((ISupportInitialize) this.dgFieldList2).BeginInit();
            this.ctMenu.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((ISupportInitialize) this.dgViewList).BeginInit();
            this.ctMeuu2.SuspendLayout();
            ((ISupportInitialize) this.dsViewList).BeginInit();
            ((ISupportInitialize) this.dtViewList1).BeginInit();
            this.SuspendLayout();
            this.panel1.BackColor = Color.FromArgb(0xc2, 0xda, 0xf1);
            this.panel1.BackgroundImageLayout = ImageLayout.None;
            this.panel1.Controls.Add(this.lbCancel);
            this.panel1.Controls.Add(this.lbOK);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new Point(-1, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(0x3eb, 0x2b);
            this.panel1.TabIndex = 13;
            this.lbCancel.ActiveLinkColor = Color.DarkOrange;
            this.lbCancel.Image = (Image) resources.GetObject("lbCancel.Image");
            this.lbCancel.ImageAlign = ContentAlignment.MiddleLeft;
            this.lbCancel.Location = new Point(0x387, 9);
            this.lbCancel.Name = "lbCancel";
            this.lbCancel.Size = new Size(100, 0x17);
            this.lbCancel.TabIndex = 5;
            this.lbCancel.TabStop = true;
            this.lbCancel.Text = "キャンセル";
            this.lbCancel.TextAlign = ContentAlignment.MiddleCenter;
            this.lbCancel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lbCancel_LinkClicked);
            this.lbOK.ActiveLinkColor = Color.DarkOrange;
            this.lbOK.Image = (Image) resources.GetObject("lbOK.Image");
            this.lbOK.ImageAlign = ContentAlignment.MiddleLeft;
            this.lbOK.Location = new Point(0x343, 9);
            this.lbOK.Name = "lbOK";
            this.lbOK.Size = new Size(0x4c, 0x17);
            this.lbOK.TabIndex = 4;
            this.lbOK.TabStop = true;
            this.lbOK.Text = "決定";
            this.lbOK.TextAlign = ContentAlignment.MiddleCenter;
            this.lbOK.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lbOK_LinkClicked);
            this.pictureBox1.Image = (Image) resources.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new Point(5, 4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(0x20, 0x20);
            this.pictureBox1.TabIndex = 11;
            this.pictureBox1.TabStop = false;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(0x30, 14);
            this.label1.Name = "label1";
            this.label1.Size = new Size(210, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "フィールド/ビューの詳細設定を行ってください";
            this.gbConvSet.Controls.Add(this.dgFieldList1);
            this.gbConvSet.Controls.Add(this.dgFieldList2);
            this.gbConvSet.Controls.Add(this.label3);
            this.gbConvSet.Controls.Add(this.label7);
            this.gbConvSet.Location = new Point(4, 0x36);
            this.gbConvSet.Name = "gbConvSet";
            this.gbConvSet.Size = new Size(490, 490);
            this.gbConvSet.TabIndex = 0x12;
            this.gbConvSet.TabStop = false;
            this.gbConvSet.Text = "フィールド設定";
            this.dgFieldList1.AllowUserToAddRows = false;
            this.dgFieldList1.AllowUserToDeleteRows = false;
            this.dgFieldList1.AllowUserToResizeRows = false;
            this.dgFieldList1.AutoGenerateColumns = false;
            this.dgFieldList1.BackgroundColor = Color.White;
            this.dgFieldList1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            DataGridViewColumn[] dataGridViewColumns = new DataGridViewColumn[] { this.SelectNtsField1, this.dspSpsField1, this.SpsListFieldType };
            this.dgFieldList1.Columns.AddRange(dataGridViewColumns);
            this.dgFieldList1.DataSource = this.dsFieldList;
            this.dgFieldList1.Location = new Point(6, 40);
            this.dgFieldList1.MultiSelect = false;
            this.dgFieldList1.Name = "dgFieldList1";
            this.dgFieldList1.RowHeadersVisible = false;
            this.dgFieldList1.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgFieldList1.RowTemplate.Height = 0x15;
            this.dgFieldList1.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dgFieldList1.ShowCellToolTips = false;
            this.dgFieldList1.Size = new Size(0x1da, 0x95);
            this.dgFieldList1.TabIndex = 1;
            this.dgFieldList1.CellDoubleClick += new DataGridViewCellEventHandler(this.dgFieldList1_CellDoubleClick);
            this.SelectNtsField1.DataPropertyName = "NtsDocField";
            selectNtsField1Style.ForeColor = Color.Black;
            this.SelectNtsField1.DefaultCellStyle = selectNtsField1Style;
            this.SelectNtsField1.FillWeight = 225f;
            this.SelectNtsField1.HeaderText = "Notesのフィールド名";
            this.SelectNtsField1.Name = "SelectNtsField1";
            this.SelectNtsField1.ReadOnly = true;
            this.SelectNtsField1.Resizable = DataGridViewTriState.True;
            this.SelectNtsField1.Width = 0xe1;
            this.dspSpsField1.DataPropertyName = "dspSpsListField";
            dspSpsField1Style.BackColor = Color.FromArgb(0xe0, 0xe0, 0xe0);
            dspSpsField1Style.ForeColor = Color.FromArgb(0x40, 0x40, 0x40);
            dspSpsField1Style.SelectionBackColor = Color.FromArgb(0xe0, 0xe0, 0xe0);
            dspSpsField1Style.SelectionForeColor = Color.FromArgb(0x40, 0x40, 0x40);
            this.dspSpsField1.DefaultCellStyle = dspSpsField1Style;
            this.dspSpsField1.FillWeight = 225f;
            this.dspSpsField1.HeaderText = "SharePointのフィールド名";
            this.dspSpsField1.Name = "dspSpsField1";
            this.dspSpsField1.ReadOnly = true;
            this.dspSpsField1.Width = 0xe1;
            this.SpsListFieldType.DataPropertyName = "SpsListFieldType";
            this.SpsListFieldType.HeaderText = "";
            this.SpsListFieldType.Name = "SpsListFieldType";
            this.SpsListFieldType.ReadOnly = true;
            this.SpsListFieldType.Visible = false;
            this.dsFieldList.DataSetName = "FieldList";
            this.dsFieldList.Tables.AddRange(new DataTable[] { this.dtFieldList1, this.dtFieldList2 });
            this.dtFieldList1.Columns.AddRange(new DataColumn[] { this.FieldID1, this.NtsDocField1, this.dspSpsListField1, this.SpsListFieldType1 });
            this.dtFieldList1.TableName = "FieldList1";
            this.FieldID1.Caption = "移行";
            this.FieldID1.ColumnName = "FieldID";
            this.FieldID1.DataType = typeof(int);
            this.NtsDocField1.ColumnName = "NtsDocField";
            this.dspSpsListField1.ColumnName = "dspSpsListField";
            this.SpsListFieldType1.ColumnName = "SpsListFieldType";
            this.dtFieldList2.Columns.AddRange(new DataColumn[] { this.FieldID2, this.ConvertField2, this.dspNtsDocField2, this.SpsListField2, this.NtsDocField2, this.NtsDocFieldType2, this.ErrorResult2 });
            this.dtFieldList2.TableName = "FieldList2";
            this.FieldID2.ColumnName = "FieldID";
            this.FieldID2.DataType = typeof(int);
            this.ConvertField2.ColumnName = "ConvertField";
            this.ConvertField2.DataType = typeof(bool);
            this.dspNtsDocField2.ColumnName = "dspNtsDocField";
            this.SpsListField2.ColumnName = "SpsListField";
            this.NtsDocField2.ColumnName = "NtsDocField";
            this.NtsDocFieldType2.ColumnName = "NtsDocFieldType";
            this.ErrorResult2.ColumnName = "ErrorResult";
            this.ErrorResult2.DataType = typeof(bool);
            this.dgFieldList2.AllowUserToAddRows = false;
            this.dgFieldList2.AllowUserToDeleteRows = false;
            this.dgFieldList2.AllowUserToResizeRows = false;
            this.dgFieldList2.AutoGenerateColumns = false;
            this.dgFieldList2.BackgroundColor = Color.White;
            this.dgFieldList2.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            DataGridViewColumn[] columnArray2 = new DataGridViewColumn[] { this.ConvertField, this.dspNtsFieldName, this.SpsFieldName, this.NtsDocFieldType, this.NtsDocField, this.ErrorResult };
            this.dgFieldList2.Columns.AddRange(columnArray2);
            this.dgFieldList2.DataSource = this.dsFieldList;
            this.dgFieldList2.Location = new Point(6, 0xd9);
            this.dgFieldList2.MultiSelect = false;
            this.dgFieldList2.Name = "dgFieldList2";
            this.dgFieldList2.RowHeadersVisible = false;
            this.dgFieldList2.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgFieldList2.RowTemplate.Height = 0x15;
            this.dgFieldList2.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dgFieldList2.ShowCellToolTips = false;
            this.dgFieldList2.Size = new Size(0x1da, 0x10b);
            this.dgFieldList2.TabIndex = 2;
            this.ConvertField.ContextMenuStrip = this.ctMenu;
            this.ConvertField.DataPropertyName = "ConvertField";
            convertFieldStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            convertFieldStyle.BackColor = Color.White;
            convertFieldStyle.NullValue = false;
            convertFieldStyle.SelectionBackColor = Color.White;
            this.ConvertField.DefaultCellStyle = convertFieldStyle;
            this.ConvertField.FillWeight = 30f;
            this.ConvertField.HeaderText = "";
            this.ConvertField.Name = "ConvertField";
            this.ConvertField.Width = 30;
            this.ctMenu.Items.AddRange(new ToolStripItem[] { this.すべてチェックするToolStripMenuItem, this.すべてチェックはずすToolStripMenuItem });
            this.ctMenu.Name = "ctMenu";
            this.ctMenu.Size = new Size(0xa1, 0x30);
            this.すべてチェックするToolStripMenuItem.Image = (Image) resources.GetObject("すべてチェックするToolStripMenuItem.Image");
            this.すべてチェックするToolStripMenuItem.Name = "すべてチェックするToolStripMenuItem";
            this.すべてチェックするToolStripMenuItem.Size = new Size(160, 0x16);
            this.すべてチェックするToolStripMenuItem.Text = "すべてチェックする";
            this.すべてチェックするToolStripMenuItem.Click += new EventHandler(this.ctMenuAllIn_Click);
            this.すべてチェックはずすToolStripMenuItem.Name = "すべてチェックはずすToolStripMenuItem";
            this.すべてチェックはずすToolStripMenuItem.Size = new Size(160, 0x16);
            this.すべてチェックはずすToolStripMenuItem.Text = "すべてチェックはずす";
            this.すべてチェックはずすToolStripMenuItem.Click += new EventHandler(this.ctMenuAllOut_Click);
            this.dspNtsFieldName.DataPropertyName = "dspNtsDocField";
            dspNtsFieldNameStyle.BackColor = Color.FromArgb(0xe0, 0xe0, 0xe0);
            dspNtsFieldNameStyle.ForeColor = Color.FromArgb(0x40, 0x40, 0x40);
            dspNtsFieldNameStyle.SelectionBackColor = Color.FromArgb(0xe0, 0xe0, 0xe0);
            dspNtsFieldNameStyle.SelectionForeColor = Color.FromArgb(0x40, 0x40, 0x40);
            this.dspNtsFieldName.DefaultCellStyle = dspNtsFieldNameStyle;
            this.dspNtsFieldName.FillWeight = 210f;
            this.dspNtsFieldName.HeaderText = "Notesのフィールド名";
            this.dspNtsFieldName.Name = "dspNtsFieldName";
            this.dspNtsFieldName.ReadOnly = true;
            this.dspNtsFieldName.Width = 210;
            this.SpsFieldName.DataPropertyName = "SpsListField";
            this.SpsFieldName.FillWeight = 210f;
            this.SpsFieldName.HeaderText = "SharePointのフィールド名";
            this.SpsFieldName.Name = "SpsFieldName";
            this.SpsFieldName.Width = 210;
            this.NtsDocFieldType.DataPropertyName = "NtsDocFieldType";
            this.NtsDocFieldType.HeaderText = "";
            this.NtsDocFieldType.Name = "NtsDocFieldType";
            this.NtsDocFieldType.ReadOnly = true;
            this.NtsDocFieldType.Visible = false;
            this.NtsDocField.DataPropertyName = "NtsDocField";
            this.NtsDocField.HeaderText = "";
            this.NtsDocField.Name = "NtsDocField";
            this.NtsDocField.Visible = false;
            this.ErrorResult.DataPropertyName = "ErrorResult";
            this.ErrorResult.HeaderText = "";
            this.ErrorResult.Name = "ErrorResult";
            this.ErrorResult.Resizable = DataGridViewTriState.True;
            this.ErrorResult.SortMode = DataGridViewColumnSortMode.Automatic;
            this.ErrorResult.Visible = false;
            this.label3.AutoSize = true;
            this.label3.ForeColor = Color.FromArgb(0x15, 0x42, 0x8b);
            this.label3.Location = new Point(8, 0xc5);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0xc5, 12);
            this.label3.TabIndex = 0x12;
            this.label3.Text = "Notesフィールドの移行設定をしてください";
            this.label7.AutoSize = true;
            this.label7.ForeColor = Color.FromArgb(0x15, 0x42, 0x8b);
            this.label7.Location = new Point(8, 20);
            this.label7.Name = "label7";
            this.label7.Size = new Size(0x12e, 12);
            this.label7.TabIndex = 0x11;
            this.label7.Text = "既定のSharePointの列へNotesのフィールドを割り当ててください";
            this.groupBox1.Controls.Add(this.dgViewList);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.lvViewList);
            this.groupBox1.Location = new Point(500, 0x36);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(490, 490);
            this.groupBox1.TabIndex = 19;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "ビュー設定";
            this.dgViewList.AllowUserToAddRows = false;
            this.dgViewList.AllowUserToDeleteRows = false;
            this.dgViewList.AllowUserToResizeRows = false;
            this.dgViewList.AutoGenerateColumns = false;
            this.dgViewList.BackgroundColor = Color.White;
            this.dgViewList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            DataGridViewColumn[] columnArray3 = new DataGridViewColumn[] { this.ConvertView, this.dspNtsViewName, this.SpsViewName, this.EditThread1, this.dataGridViewTextBoxColumn1 };
            this.dgViewList.Columns.AddRange(columnArray3);
            this.dgViewList.DataSource = this.dsViewList;
            this.dgViewList.Location = new Point(9, 0xd9);
            this.dgViewList.MultiSelect = false;
            this.dgViewList.Name = "dgViewList";
            this.dgViewList.RowHeadersVisible = false;
            this.dgViewList.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgViewList.RowTemplate.Height = 0x15;
            this.dgViewList.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dgViewList.ShowCellToolTips = false;
            this.dgViewList.Size = new Size(0x1da, 0x10b);
            this.dgViewList.TabIndex = 3;
            this.ConvertView.ContextMenuStrip = this.ctMeuu2;
            this.ConvertView.DataPropertyName = "ConvertView";
            convertViewStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            convertViewStyle.BackColor = Color.White;
            convertViewStyle.NullValue = false;
            convertViewStyle.SelectionBackColor = Color.White;
            this.ConvertView.DefaultCellStyle = convertViewStyle;
            this.ConvertView.FillWeight = 30f;
            this.ConvertView.HeaderText = "";
            this.ConvertView.MinimumWidth = 30;
            this.ConvertView.Name = "ConvertView";
            this.ConvertView.Width = 30;
            this.ctMeuu2.Items.AddRange(new ToolStripItem[] { this.toolStripMenuItem1, this.toolStripMenuItem2 });
            this.ctMeuu2.Name = "ctMenu";
            this.ctMeuu2.Size = new Size(0xa1, 0x30);
            this.toolStripMenuItem1.Image = (Image) resources.GetObject("toolStripMenuItem1.Image");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new Size(160, 0x16);
            this.toolStripMenuItem1.Text = "すべてチェックする";
            this.toolStripMenuItem1.Click += new EventHandler(this.ctMenu2AllIn_Click);
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new Size(160, 0x16);
            this.toolStripMenuItem2.Text = "すべてチェックはずす";
            this.toolStripMenuItem2.Click += new EventHandler(this.ctMenu2AllOut_Click);
            this.dspNtsViewName.DataPropertyName = "NtsViewName";
            dspNtsViewNameStyle.BackColor = Color.FromArgb(0xe0, 0xe0, 0xe0);
            dspNtsViewNameStyle.ForeColor = Color.FromArgb(0x40, 0x40, 0x40);
            dspNtsViewNameStyle.SelectionBackColor = Color.FromArgb(0xe0, 0xe0, 0xe0);
            dspNtsViewNameStyle.SelectionForeColor = Color.FromArgb(0x40, 0x40, 0x40);
            this.dspNtsViewName.DefaultCellStyle = dspNtsViewNameStyle;
            this.dspNtsViewName.FillWeight = 180f;
            this.dspNtsViewName.HeaderText = "Notesのビュー名";
            this.dspNtsViewName.Name = "dspNtsViewName";
            this.dspNtsViewName.ReadOnly = true;
            this.dspNtsViewName.Width = 180;
            this.SpsViewName.DataPropertyName = "SpsViewName";
            this.SpsViewName.FillWeight = 180f;
            this.SpsViewName.HeaderText = "SharePointのビュー名";
            this.SpsViewName.Name = "SpsViewName";
            this.SpsViewName.Width = 180;
            this.EditThread1.DataPropertyName = "ThreadFormat";
            editThread1Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            editThread1Style.BackColor = Color.White;
            editThread1Style.NullValue = false;
            editThread1Style.SelectionBackColor = Color.White;
            this.EditThread1.DefaultCellStyle = editThread1Style;
            this.EditThread1.FillWeight = 70f;
            this.EditThread1.HeaderText = "スレッド";
            this.EditThread1.Name = "EditThread1";
            this.EditThread1.Resizable = DataGridViewTriState.True;
            this.EditThread1.SortMode = DataGridViewColumnSortMode.Automatic;
            this.EditThread1.Width = 70;
            this.dataGridViewTextBoxColumn1.DataPropertyName = "ErrorResult";
            this.dataGridViewTextBoxColumn1.HeaderText = "";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.Visible = false;
            this.dsViewList.DataSetName = "ViewList";
            this.dsViewList.Tables.AddRange(new DataTable[] { this.dtViewList1 });
            this.dtViewList1.Columns.AddRange(new DataColumn[] { this.ViewID1, this.ConvertView1, this.NtsViewName1, this.SpsViewName1, this.ThreadFormat, this.ErrorResultView });
            this.dtViewList1.TableName = "ViewList1";
            this.ViewID1.Caption = "ViewID";
            this.ViewID1.ColumnName = "ViewID";
            this.ViewID1.DataType = typeof(int);
            this.ConvertView1.ColumnName = "ConvertView";
            this.ConvertView1.DataType = typeof(bool);
            this.NtsViewName1.ColumnName = "NtsViewName";
            this.SpsViewName1.ColumnName = "SpsViewName";
            this.ThreadFormat.ColumnName = "ThreadFormat";
            this.ThreadFormat.DataType = typeof(bool);
            this.ErrorResultView.ColumnName = "ErrorResult";
            this.label4.AutoSize = true;
            this.label4.ForeColor = Color.FromArgb(0x15, 0x42, 0x8b);
            this.label4.Location = new Point(7, 0xc5);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0xbb, 12);
            this.label4.TabIndex = 0x13;
            this.label4.Text = "Notesビューの移行設定をしてください。";
            this.label2.AutoSize = true;
            this.label2.ForeColor = Color.FromArgb(0x15, 0x42, 0x8b);
            this.label2.Location = new Point(7, 20);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0xb8, 12);
            this.label2.TabIndex = 0x12;
            this.label2.Text = "既定のSharePointのビューの一覧です";
            this.lvViewList.BackColor = Color.White;
            this.lvViewList.Columns.AddRange(new ColumnHeader[] { this.columnHeader9 });
            this.lvViewList.ForeColor = Color.Black;
            this.lvViewList.FullRowSelect = true;
            this.lvViewList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.lvViewList.Items.AddRange(new ListViewItem[] { allItemsView });
            this.lvViewList.Location = new Point(9, 40);
            this.lvViewList.MultiSelect = false;
            this.lvViewList.Name = "lvViewList";
            this.lvViewList.Size = new Size(0x1da, 0x95);
            this.lvViewList.TabIndex = 0x10;
            this.lvViewList.UseCompatibleStateImageBehavior = false;
            this.lvViewList.View = View.Details;
            this.columnHeader9.Text = "既定のビュー";
            this.columnHeader9.Width = 440;
            this.toolTipBalloon.IsBalloon = true;
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(0xe9, 0xf1, 0xfc);
            this.CancelButton = this.lbCancel;
            this.ClientSize = new Size(0x3e0, 0x227);
            this.ControlBox = false;
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.gbConvSet);
            base.Controls.Add(this.panel1);
            this.ForeColor = Color.FromArgb(0x15, 0x42, 0x8b);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            base.Name = "frmConvertSetFieldView";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "フォームの詳細設定　（フィールド/ビュー）";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((ISupportInitialize) this.pictureBox1).EndInit();
            this.gbConvSet.ResumeLayout(false);
            this.gbConvSet.PerformLayout();
            ((ISupportInitialize) this.dgFieldList1).EndInit();
            ((ISupportInitialize) this.dsFieldList).EndInit();
            ((ISupportInitialize) this.dtFieldList1).EndInit();
            ((ISupportInitialize) this.dtFieldList2).EndInit();
            ((ISupportInitialize) this.dgFieldList2).EndInit();
            this.ctMenu.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((ISupportInitialize) this.dgViewList).EndInit();
            this.ctMeuu2.ResumeLayout(false);
            ((ISupportInitialize) this.dsViewList).EndInit();
            ((ISupportInitialize) this.dtViewList1).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Closes with Cancel; nothing from the grids is written back, though rows built while
        /// loading remain in _dsConv.
        /// </summary>
        private void lbCancel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
            base.Close();
        }

        /// <summary>
        /// Saves and closes only when errorCheck finds no problem; otherwise the dialog stays open
        /// with the bad cells shaded.
        /// </summary>
        private void lbOK_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            int errorCount = this.errorCheck();
            if (errorCount > 0)
            {
                MessageBox.Show("移行対象のフィールド・ビューにて、空白/予約語が指定してあります。\nエラー項目を再設定してください。", "フィールド/ビューの詳細設定", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                this.saveFieldViewData();
                base.DialogResult = DialogResult.OK;
                base.Close();
            }
        }

        /// <summary>
        /// Splits the form's field rows by ListFieldCreate into the two field tables and its view
        /// rows by ListViewCreate into the view grid or the list view. It expects the local tables
        /// to be empty, as they are when the constructor calls it.
        /// </summary>
        private void refreshList()
        {
            DataRow row = null;
            try
            {
                OSSConvertEntryDataSet.ConvertDocumentFieldListRow[] convertDocumentFieldListRows = this._rwForm.GetConvertDocumentFieldListRows();
                // Unbinding while rows are added keeps the grids from redrawing for each row.
                this.dgFieldList1.DataSource = null;
                this.dgFieldList2.DataSource = null;
                foreach (OSSConvertEntryDataSet.ConvertDocumentFieldListRow fieldRow in convertDocumentFieldListRows)
                {
                    if (fieldRow.ListFieldCreate)
                    {
                        row = this.dtFieldList2.NewRow();
                        row["FieldID"] = fieldRow.FieldID;
                        row["ConvertField"] = fieldRow.ConvertField;
                        // Example: NtsDocField "Subject" with type "Text" shows as "Subject
                        // [Text]"; the bare name goes into the hidden NtsDocField column.
                        row["dspNtsDocField"] = fieldRow.NtsDocField + " [" + fieldRow.NtsDocFieldType + "]";
                        row["NtsDocField"] = fieldRow.NtsDocField;
                        row["NtsDocFieldType"] = fieldRow.NtsDocFieldType;
                        row["SpsListField"] = fieldRow.SpsListField;
                        // ErrorResult starts false; only FieldReservationChecker's result table
                        // carries real values.
                        row["ErrorResult"] = false;
                        this.dtFieldList2.Rows.Add(row);
                        continue;
                    }
                    row = this.dtFieldList1.NewRow();
                    row["FieldID"] = fieldRow.FieldID;
                    row["NtsDocField"] = fieldRow.NtsDocField;
                    // The shown text joins column name and type, while the bare type goes into the
                    // hidden column read by the double-click filter.
                    row["dspSpsListField"] = fieldRow.SpsListField + " [" + fieldRow.SpsListFieldType + "]";
                    row["SpsListFieldType"] = fieldRow.SpsListFieldType;
                    this.dtFieldList1.Rows.Add(row);
                }
                this.dgFieldList1.DataSource = this.dtFieldList1;
                this.dgFieldList2.DataSource = this.dtFieldList2;
            }
            catch (Exception)
            {
            }
            // The view part has its own try, so a failure in the fields above does not stop the
            // views loading.
            try
            {
                OSSConvertEntryDataSet.ConvertViewListRow[] convertViewListRows = this._rwForm.GetConvertViewListRows();
                // Removes the placeholder item that InitializeComponent adds.
                this.lvViewList.Items.Clear();
                this.dgViewList.DataSource = null;
                foreach (OSSConvertEntryDataSet.ConvertViewListRow viewRow in convertViewListRows)
                {
                    ListViewItem item;
                    if (viewRow.ListViewCreate)
                    {
                        row = this.dtViewList1.NewRow();
                        row["ViewID"] = viewRow.ViewID;
                        row["ConvertView"] = viewRow.ConvertView;
                        row["NtsViewName"] = viewRow.NtsViewName;
                        row["SpsViewName"] = viewRow.SpsViewName;
                        row["ThreadFormat"] = viewRow.ThreadFormat;
                        this.dtViewList1.Rows.Add(row);
                        continue;
                    }
                    // Existing list views are only listed by their SharePoint name; they cannot be
                    // edited.
                    item = new ListViewItem {
                        UseItemStyleForSubItems = false
                    };
                    item.SubItems[0].Text = viewRow.SpsViewName;
                    this.lvViewList.Items.AddRange(new ListViewItem[] { item });
                }
                this.dgViewList.DataSource = this.dtViewList1;
                // The thread column (index 3) stays visible only for the template name compared
                // here; for any other template it is hidden.
                if (this._rwForm.SpsListTemplateName != "ディスカッション掲示板")
                {
                    this.dgViewList.Columns[3].Visible = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies grid edits back into the shared rows, found by this form's FormID plus the row's
        /// FieldID or ViewID. Each table has its own try, so an exception stops that table's loop
        /// but not the other two.
        /// </summary>
        private void saveFieldViewData()
        {
            OSSConvertEntryDataSet.ConvertDocumentFieldListRow fieldRow = null;
            OSSConvertEntryDataSet.ConvertViewListRow viewRow = null;
            int formID = this._rwForm.FormID;
            try
            {
                foreach (DataRow tableRow in this.dtFieldList1.Rows)
                {
                    // FieldID was copied from the settings row in refreshList, so the lookup finds
                    // that row.
                    int fieldID = Convert.ToInt32(tableRow["FieldID"].ToString());
                    try
                    {
                        fieldRow = this._dsConv.ConvertDocumentFieldList.FindByFormIDFieldID(formID, fieldID);
                    }
                    catch (Exception)
                    {
                        fieldRow = null;
                    }
                    if (fieldRow != null)
                    {
                        // For an existing list column only the chosen Notes field is saved.
                        fieldRow.NtsDocField = tableRow["NtsDocField"].ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
            try
            {
                foreach (DataRow tableRow in this.dtFieldList2.Rows)
                {
                    int fieldID = Convert.ToInt32(tableRow["FieldID"].ToString());
                    try
                    {
                        fieldRow = this._dsConv.ConvertDocumentFieldList.FindByFormIDFieldID(formID, fieldID);
                    }
                    catch (Exception)
                    {
                        fieldRow = null;
                    }
                    if (fieldRow != null)
                    {
                        // For a new column the convert flag and the column name typed by the user
                        // are saved.
                        fieldRow.ConvertField = Convert.ToBoolean(tableRow["ConvertField"].ToString());
                        fieldRow.SpsListField = tableRow["SpsListField"].ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
            try
            {
                foreach (DataRow tableRow in this.dtViewList1.Rows)
                {
                    int viewID = Convert.ToInt32(tableRow["ViewID"].ToString());
                    try
                    {
                        viewRow = this._dsConv.ConvertViewList.FindByFormIDViewID(formID, viewID);
                    }
                    catch (Exception)
                    {
                        viewRow = null;
                    }
                    if (viewRow != null)
                    {
                        // ConvertView and ThreadFormat must be "True" or "False" here; other text
                        // throws and ends this loop.
                        viewRow.ConvertView = Convert.ToBoolean(tableRow["ConvertView"].ToString());
                        viewRow.SpsViewName = tableRow["SpsViewName"].ToString();
                        viewRow.ThreadFormat = Convert.ToBoolean(tableRow["ThreadFormat"].ToString());
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds settings rows under _rwForm: existing list columns, two fixed rows for author and
        /// updater, every field of the exported Notes form whose name matches the form's, and,
        /// unless in merge mode, existing list views plus every exported Notes view.
        /// </summary>
        private void createDataSetFieldView(bool FormCreateDataSetFlg, bool ViewCreateDataSetFlg)
        {
            DataSet dataSetFieldAndView = null;
            DataTable listFieldTable = null;
            DataTable listViewTable = null;
            OSSConvertEntryDataSet.ConvertFormListRow rw = null;
            OSSConvertEntryDataSet.ConvertDocumentFieldListRow fieldRow = null;
            OSSConvertEntryDataSet.ConvertViewListRow viewRow = null;
            XmlDocument document;
            XmlNamespaceManager manager;
            string path = "";
            string formFile = "";
            string formDesignType = "";
            string isForm = "";
            string isSubForm = "";
            string formName = "";
            string viewFile = "";
            string viewDesignType = "";
            string isView = "";
            string viewName = "";
            try
            {
                // Merge mode reads the list of the default form row. If there is none, [0] throws
                // and this form's own list is read instead.
                if (this.convSetMargFlg)
                {
                    try
                    {
                        rw = (OSSConvertEntryDataSet.ConvertFormListRow) this._dsConv.ConvertFormList.Select("DefaultForm = true")[0];
                        dataSetFieldAndView = CommonFunctions.GetSpsListFieldAndViewInfo(this._dsConv, rw.FormID);
                    }
                    catch (Exception)
                    {
                        dataSetFieldAndView = CommonFunctions.GetSpsListFieldAndViewInfo(this._dsConv, this._rwForm.FormID);
                    }
                }
                else
                {
                    dataSetFieldAndView = CommonFunctions.GetSpsListFieldAndViewInfo(this._dsConv, this._rwForm.FormID);
                }
            }
            catch (Exception)
            {
                // Without the target list's columns and views no rows are made, so the dialog
                // opens empty and the next opening reads the list again.
                return;
            }
            // Table 0 holds the list's columns and table 1 its views.
            listFieldTable = dataSetFieldAndView.Tables[0];
            listViewTable = dataSetFieldAndView.Tables[1];
            if (FormCreateDataSetFlg)
            {
                try
                {
                    // Each existing column gets a row with an empty Notes field, for the user to
                    // fill through the picker.
                    foreach (DataRow listField in listFieldTable.Rows)
                    {
                        fieldRow = this._dsConv.ConvertDocumentFieldList.NewConvertDocumentFieldListRow();
                        fieldRow.SetParentRow(this._rwForm);
                        fieldRow.ConvertField = true;
                        fieldRow.ListFieldCreate = false;
                        fieldRow.NtsDocField = "";
                        fieldRow.NtsDocFieldType = "";
                        fieldRow.SpsListField = listField["SpsListField"].ToString();
                        fieldRow.SpsListFieldType = listField["SpsListFieldType"].ToString();
                        this._dsConv.ConvertDocumentFieldList.AddConvertDocumentFieldListRow(fieldRow);
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    // These two rows are always added, with fixed names, as new columns that are
                    // checked for conversion.
                    fieldRow = this._dsConv.ConvertDocumentFieldList.NewConvertDocumentFieldListRow();
                    fieldRow.SetParentRow(this._rwForm);
                    fieldRow.ConvertField = true;
                    fieldRow.ListFieldCreate = true;
                    fieldRow.NtsDocField = "作成者名";
                    fieldRow.NtsDocFieldType = "TYPE_COMMONDATA";
                    fieldRow.SpsListField = "Notesの作成者(Author)";
                    fieldRow.SpsListFieldType = "";
                    this._dsConv.ConvertDocumentFieldList.AddConvertDocumentFieldListRow(fieldRow);
                    fieldRow = this._dsConv.ConvertDocumentFieldList.NewConvertDocumentFieldListRow();
                    fieldRow.SetParentRow(this._rwForm);
                    fieldRow.ConvertField = true;
                    fieldRow.ListFieldCreate = true;
                    fieldRow.NtsDocField = "更新者名";
                    fieldRow.NtsDocFieldType = "TYPE_COMMONDATA";
                    fieldRow.SpsListField = "Notesの更新者(UpdateBy)";
                    fieldRow.SpsListFieldType = "";
                    this._dsConv.ConvertDocumentFieldList.AddConvertDocumentFieldListRow(fieldRow);
                }
                catch (Exception)
                {
                }
                try
                {
                    // Every subfolder of Notes/designs/Form under the settings folder may hold an
                    // exported Document.xml. A bad file is skipped by its own try and does not
                    // stop the scan.
                    path = Path.Combine(this._ConvSetForderPath, "Notes", "designs", "Form");
                    if (Directory.Exists(path))
                    {
                        foreach (string formDir in Directory.GetDirectories(path))
                        {
                            formFile = Path.Combine(formDir, "Document.xml");
                            if (File.Exists(formFile))
                            {
                                try
                                {
                                    document = new XmlDocument();
                                    // With no resolver, the load does not fetch external DTDs or
                                    // entities.
                                    document.XmlResolver = null;
                                    document.Load(formFile);
                                    manager = new XmlNamespaceManager(document.NameTable);
                                    // The doc prefix is bound to the namespace used in the
                                    // exported files; without it the XPath queries below would
                                    // match nothing.
                                    manager.AddNamespace("doc", "http://tempuri.org/Document.xsd");
                                    // The root's type attribute must be "Form"; other designs are
                                    // skipped by continue, which moves to the next folder.
                                    formDesignType = document.DocumentElement.Attributes["type"].Value;
                                    if (formDesignType != "Form")
                                    {
                                        continue;
                                    }
                                    // isForm must be exactly "true", while isSubForm is compared
                                    // without case, so subforms are left out.
                                    isForm = document.DocumentElement.SelectSingleNode(@"doc:formInherent/doc:isForm", manager).InnerText;
                                    if (isForm != "true")
                                    {
                                        continue;
                                    }
                                    isSubForm = document.DocumentElement.SelectSingleNode(@"doc:formInherent/doc:isSubForm", manager).InnerText;
                                    if (isSubForm.ToLower() == "true")
                                    {
                                        continue;
                                    }
                                    // Only the first name node counts, and it must equal
                                    // NtsFormName exactly. Every file that matches adds its
                                    // fields, so two exports with the same name both add rows.
                                    formName = document.DocumentElement.SelectNodes(@"doc:designInherent/doc:names/doc:name", manager)[0].InnerText;
                                    if (this._rwForm.NtsFormName != formName)
                                    {
                                        continue;
                                    }
                                    foreach (XmlNode node in document.DocumentElement.SelectNodes(@"doc:formInherent/doc:fields/doc:field", manager))
                                    {
                                        fieldRow = this._dsConv.ConvertDocumentFieldList.NewConvertDocumentFieldListRow();
                                        fieldRow.SetParentRow(this._rwForm);
                                        fieldRow.ConvertField = true;
                                        fieldRow.ListFieldCreate = true;
                                        // A field without a name or type attribute throws, ending
                                        // this file's fields; rows already added from it stay.
                                        fieldRow.NtsDocField = node.Attributes["name"].Value;
                                        fieldRow.NtsDocFieldType = node.Attributes["type"].Value;
                                        fieldRow.SpsListField = node.Attributes["name"].Value;
                                        fieldRow.SpsListFieldType = "";
                                        this._dsConv.ConvertDocumentFieldList.AddConvertDocumentFieldListRow(fieldRow);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // In merge mode views are not built, matching the disabled view controls.
            if (ViewCreateDataSetFlg && !this.convSetMargFlg)
            {
                try
                {
                    // Existing list views start unchecked and are shown in lvViewList, not in the
                    // grid.
                    foreach (DataRow listView in listViewTable.Rows)
                    {
                        viewRow = this._dsConv.ConvertViewList.NewConvertViewListRow();
                        viewRow.SetParentRow(this._rwForm);
                        viewRow.ConvertView = false;
                        viewRow.ListViewCreate = false;
                        viewRow.NtsViewName = "";
                        viewRow.SpsViewName = listView["SpsViewName"].ToString();
                        viewRow.ThreadFormat = false;
                        this._dsConv.ConvertViewList.AddConvertViewListRow(viewRow);
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    // Views are not matched to the form: every exported view with isView "true" is
                    // added to this form, checked, with its Notes name as the SharePoint name.
                    path = Path.Combine(this._ConvSetForderPath, "Notes", "designs", "View");
                    if (Directory.Exists(path))
                    {
                        foreach (string viewDir in Directory.GetDirectories(path))
                        {
                            viewFile = Path.Combine(viewDir, "Document.xml");
                            if (File.Exists(viewFile))
                            {
                                try
                                {
                                    document = new XmlDocument();
                                    document.XmlResolver = null;
                                    document.Load(viewFile);
                                    manager = new XmlNamespaceManager(document.NameTable);
                                    manager.AddNamespace("doc", "http://tempuri.org/Document.xsd");
                                    viewDesignType = document.DocumentElement.Attributes["type"].Value;
                                    if (viewDesignType != "View")
                                    {
                                        continue;
                                    }
                                    isView = document.DocumentElement.SelectSingleNode(@"doc:viewInherent/doc:isView", manager).InnerText;
                                    if (isView != "true")
                                    {
                                        continue;
                                    }
                                    viewName = document.DocumentElement.SelectNodes(@"doc:designInherent/doc:names/doc:name", manager)[0].InnerText;
                                    viewRow = this._dsConv.ConvertViewList.NewConvertViewListRow();
                                    viewRow.SetParentRow(this._rwForm);
                                    viewRow.ConvertView = true;
                                    viewRow.ListViewCreate = true;
                                    viewRow.NtsViewName = viewName;
                                    viewRow.SpsViewName = viewName;
                                    viewRow.ThreadFormat = false;
                                    this._dsConv.ConvertViewList.AddConvertViewListRow(viewRow);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns the number of problems found and shades each bad name cell. It checks for
        /// checked fields or views with an empty SharePoint name, then reserved names through
        /// FieldReservationChecker.
        /// </summary>
        private int errorCheck()
        {
            int errorCount = 0;
            bool isChecked = false;
            string targetName = string.Empty;
            DataTable table = null;
            int index = 0;
            FieldReservationChecker checker = null;
            OSSConvertEntryDataSet.ConvertFormListRow defaultFormRow = null;
            string templateName = string.Empty;
            Color errorColor = Color.PeachPuff;
            try
            {
                // Clears earlier shading so only this run's errors stay shaded.
                foreach (DataGridViewRow gridRow in this.dgFieldList2.Rows)
                {
                    gridRow.Cells["SpsFieldName"].Style.BackColor = Color.White;
                }
                foreach (DataGridViewRow gridRow in this.dgViewList.Rows)
                {
                    gridRow.Cells["SpsViewName"].Style.BackColor = Color.White;
                }
            }
            catch (Exception)
            {
            }
            try
            {
                foreach (DataGridViewRow gridRow in this.dgFieldList2.Rows)
                {
                    // ConvertField must hold "True" or "False"; a null value throws, and the catch
                    // ends this pass with the count so far.
                    isChecked = Convert.ToBoolean(gridRow.Cells["ConvertField"].Value.ToString());
                    targetName = gridRow.Cells["SpsFieldName"].Value.ToString();
                    if (isChecked && (targetName == ""))
                    {
                        // errorCount only decides pass or fail. A field that is both empty and
                        // reserved is counted twice.
                        errorCount++;
                        gridRow.Cells["SpsFieldName"].Style.BackColor = errorColor;
                    }
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // The view grid is checked even in merge mode, where its rows cannot be edited.
                foreach (DataGridViewRow gridRow in this.dgViewList.Rows)
                {
                    isChecked = Convert.ToBoolean(gridRow.Cells["ConvertView"].Value.ToString());
                    targetName = gridRow.Cells["SpsViewName"].Value.ToString();
                    if (isChecked && (targetName == ""))
                    {
                        errorCount++;
                        gridRow.Cells["SpsViewName"].Style.BackColor = errorColor;
                    }
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // Merge mode checks names against the default form's template. If that form is
                // missing, templateName is null and the reserved-name pass falls to the else
                // branch.
                if (this.convSetMargFlg)
                {
                    try
                    {
                        defaultFormRow = (OSSConvertEntryDataSet.ConvertFormListRow) this._dsConv.ConvertFormList.Select("DefaultForm = true")[0];
                        templateName = defaultFormRow.SpsListTemplateType;
                    }
                    catch (Exception)
                    {
                        templateName = null;
                    }
                }
                else
                {
                    templateName = this._rwForm.SpsListTemplateType;
                }
                if ((templateName != null) && (templateName != ""))
                {
                    try
                    {
                        // If the checker cannot be built, table stays null; the loop below then
                        // throws, and the catch skips the reserved-name pass.
                        checker = new FieldReservationChecker(templateName);
                    }
                    catch (Exception)
                    {
                        checker = null;
                    }
                    if (checker != null)
                    {
                        // The rows go in the grid's order, which a click on a column header sorts.
                        table = checker.ExecuteCheck(this.dtFieldList2.DefaultView.ToTable());
                    }
                }
                else
                {
                    // Without a template the raw table is used, whose ErrorResult values
                    // refreshList set to false, so this pass adds no errors.
                    table = this.dtFieldList2;
                }
                index = 0;
                foreach (DataRow resultRow in table.Rows)
                {
                    // Table rows and grid rows are paired by position through index.
                    // ExecuteCheck's result keeps the row count and order of the view that
                    // dgFieldList2 shows, so each result lands on its own row.
                    if (Convert.ToBoolean(resultRow["ErrorResult"].ToString()) && Convert.ToBoolean(this.dgFieldList2.Rows[index].Cells["ConvertField"].Value.ToString()))
                    {
                        errorCount++;
                        this.dgFieldList2.Rows[index].Cells["SpsFieldName"].Style.BackColor = errorColor;
                    }
                    index++;
                }
            }
            catch (Exception)
            {
            }
            // lbOK_LinkClicked treats any value above zero as failure.
            return errorCount;
        }
    }
}
