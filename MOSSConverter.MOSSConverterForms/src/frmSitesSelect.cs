/*
 * Presents a modal dialog for choosing a web application and one of its sites. The sites come from
 * cached XML files under OptionSetting/cache. The constructor fills the combo from wepApp.xml and
 * loads the first application's sites. RefreshSitesList streams the site file into dtSiteList
 * through AddDataRowFromXml, then CreatTreeView and CreatChildNode turn the flat rows into a tree,
 * using SiteNodeIndex as depth and the shared TreeViewDTIndex as a row cursor. OK copies the
 * selected node's DataRow into the read-only properties before closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Xml;

namespace MOSSConverter.MOSSConverterForms
{
    public class frmSitesSelect : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds the components created with a container, such as iconSites, so that Dispose
        /// releases them along with the form.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Windows フォーム デザイナで生成されたコード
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
        //メモ : 以下のプロシージャは Windows フォーム デザイナで必要です。
        //　　　 Windows フォーム デザイナを使用して変更できます。  
        //           コード エディタを使った変更はしないでください。
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel lbCancel;
        private System.Windows.Forms.LinkLabel lbOK;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbWebAppName;
        private System.Windows.Forms.TreeView tvSitesList;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.ImageList iconSites;
        /// <summary>
        /// Replaced on every successful refresh; each tree node's Tag points at one of its rows,
        /// which is how lbOK_LinkClicked reads the selection.
        /// </summary>
        private System.Data.DataTable dtSiteList;
        /// <summary>
        /// Opened per refresh, consumed by the recursive AddDataRowFromXml and closed in
        /// RefreshSitesList's finally block.
        /// </summary>
        private System.Xml.XmlTextReader xmlReader;
        /// <summary>
        /// Row cursor shared by CreatTreeView and the recursive CreatChildNode; each call advances
        /// it past the rows it turns into nodes.
        /// </summary>
        private int TreeViewDTIndex;



        /// <summary>
        /// The tree starts with one placeholder node that has no Tag, and the combo's designer
        /// entry is cleared by initWebAppList as soon as the constructor runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSitesSelect));
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Webサイトを選択して一覧の更新を実行してください。");
            this.panel1 = new System.Windows.Forms.Panel();
            this.lbCancel = new System.Windows.Forms.LinkLabel();
            this.lbOK = new System.Windows.Forms.LinkLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbWebAppName = new System.Windows.Forms.ComboBox();
            this.tvSitesList = new System.Windows.Forms.TreeView();
            this.iconSites = new System.Windows.Forms.ImageList(this.components);
            this.btnRefresh = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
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
            this.panel1.TabIndex = 11;
            // 
            // lbCancel
            // 
            this.lbCancel.ActiveLinkColor = System.Drawing.Color.DarkOrange;
            this.lbCancel.Image = ((System.Drawing.Image)(resources.GetObject("lbCancel.Image")));
            this.lbCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbCancel.Location = new System.Drawing.Point(415, 9);
            this.lbCancel.Name = "lbCancel";
            this.lbCancel.Size = new System.Drawing.Size(100, 23);
            this.lbCancel.TabIndex = 5;
            this.lbCancel.TabStop = true;
            this.lbCancel.Text = "キャンセル";
            this.lbCancel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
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
            this.lbOK.TabIndex = 4;
            this.lbOK.TabStop = true;
            this.lbOK.Text = "決定";
            this.lbOK.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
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
            this.label1.ForeColor = System.Drawing.Color.Navy;
            this.label1.Location = new System.Drawing.Point(48, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(272, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "Webアプリを選択して対象となるサイトを指定してください。";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.label2.Location = new System.Drawing.Point(10, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 12);
            this.label2.TabIndex = 12;
            this.label2.Text = "Webアプリ：";
            // 
            // cbWebAppName
            // 
            this.cbWebAppName.FormattingEnabled = true;
            this.cbWebAppName.Items.AddRange(new object[] {
            "既定の Web サイト"});
            this.cbWebAppName.Location = new System.Drawing.Point(75, 53);
            this.cbWebAppName.Name = "cbWebAppName";
            this.cbWebAppName.Size = new System.Drawing.Size(306, 20);
            this.cbWebAppName.TabIndex = 1;
            // 
            // tvSitesList
            // 
            this.tvSitesList.BackColor = System.Drawing.Color.White;
            this.tvSitesList.ForeColor = System.Drawing.Color.Black;
            this.tvSitesList.ImageIndex = 0;
            this.tvSitesList.ImageList = this.iconSites;
            this.tvSitesList.Location = new System.Drawing.Point(12, 80);
            this.tvSitesList.Name = "tvSitesList";
            treeNode1.Name = "ノード0";
            treeNode1.Text = "Webサイトを選択して一覧の更新を実行してください。";
            this.tvSitesList.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
            this.tvSitesList.SelectedImageIndex = 0;
            this.tvSitesList.Size = new System.Drawing.Size(479, 314);
            this.tvSitesList.TabIndex = 3;
            // 
            // iconSites
            // 
            this.iconSites.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("iconSites.ImageStream")));
            this.iconSites.TransparentColor = System.Drawing.Color.Transparent;
            this.iconSites.Images.SetKeyName(0, "CNSAPP16.GIF");
            this.iconSites.Images.SetKeyName(1, "LOGO16.GIF");
            this.iconSites.Images.SetKeyName(2, "MTGHOME16.GIF");
            this.iconSites.Images.SetKeyName(3, "SPSNEWS16.GIF");
            this.iconSites.Images.SetKeyName(4, "SPSSITES16.GIF");
            this.iconSites.Images.SetKeyName(5, "SPSMYSH16.GIF");
            this.iconSites.Images.SetKeyName(6, "SPSTOPIC16.GIF");
            this.iconSites.Images.SetKeyName(7, "MEETHOME16.GIF");
            // 
            // btnRefresh
            // 
            this.btnRefresh.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.btnRefresh.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRefresh.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(66)))), ((int)(((byte)(139)))));
            this.btnRefresh.Location = new System.Drawing.Point(403, 51);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(87, 23);
            this.btnRefresh.TabIndex = 2;
            this.btnRefresh.Text = "一覧の更新";
            this.btnRefresh.UseVisualStyleBackColor = false;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // frmSitesSelect
            // 
            this.AcceptButton = this.lbOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(252)))));
            this.CancelButton = this.lbCancel;
            this.ClientSize = new System.Drawing.Size(502, 406);
            this.ControlBox = false;
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.tvSitesList);
            this.Controls.Add(this.cbWebAppName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel1);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(66)))), ((int)(((byte)(139)))));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSitesSelect";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "サイトの選択";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #region プロパティ変数
        /// <summary>
        /// All four stay empty until OK is clicked while a node backed by a DataRow is selected.
        /// </summary>
        private string _selectSiteTitle = "";
        private string _selectSiteUrl = "";
        private string _selectSiteDes = "";
        private string _selectSiteWebName = "";
        #endregion

        #region コンストラクタ
        public frmSitesSelect()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            // Stays disabled until CreatTreeView has built a list with at least one row and
            // selected its first node.
            lbOK.Enabled = false;
            initWebAppList();
            // No application has a site cache file, so the caller gets Cancel. Closing here, before
            // the handle exists, would dispose the form, so it closes once it is loaded.
            if (this.cbWebAppName.Items.Count == 0)
            {
                //初期webAppファイルがないので強制的に終了
                this.Load += delegate
                {
                    DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    Close();
                };
            }

        }
        #endregion

        #region プロパティ宣言
        /// <summary>
        /// 選択サイト名取得ープロパティ
        /// </summary>
        public string SelectSiteTitle
        {
            get
            {
                return _selectSiteTitle;
            }
        }
        /// <summary>
        /// 選択サイトURL取得ープロパティ
        /// </summary>
        public string SelectSiteURL
        {
            get
            {
                return _selectSiteUrl;
            }
        }
        /// <summary>
        /// 選択サイト説明取得ープロパティ
        /// </summary>
        public string SelectSiteDes
        {
            get
            {
                return _selectSiteDes;
            }
        }
        /// <summary>
        /// 選択サイトのWebApp取得ープロパティ
        /// </summary>
        public string SelectSiteWebName
        {
            get
            {
                return _selectSiteWebName;
            }
        }
        /// <summary>
        /// Read live from the combo, so it can name a different application than the one whose
        /// sites are shown if the selection changed without a refresh.
        /// </summary>
        public string WebApplicationName
        {
            get
            {
                return this.cbWebAppName.Text;
            }
        }
        #endregion

        #region イベント処理
        private void lbCancel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();

        }

        /// <summary>
        /// If no node is selected or its Tag is not a DataRow, such as the placeholder node, the
        /// exception is swallowed and the fields keep their earlier values, yet the dialog still
        /// returns OK.
        /// </summary>
        private void lbOK_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                _selectSiteTitle = ((DataRow)tvSitesList.SelectedNode.Tag)["SiteTitle"].ToString();
                _selectSiteUrl = ((DataRow)tvSitesList.SelectedNode.Tag)["SiteURL"].ToString();
                _selectSiteWebName = ((DataRow)tvSitesList.SelectedNode.Tag)["SiteWebName"].ToString();
                _selectSiteDes = ((DataRow)tvSitesList.SelectedNode.Tag)["SiteDes"].ToString();
            }
            catch (System.Exception)
            {
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Rebuilds the tree for whatever text the combo currently shows, selected or typed.
        /// </summary>
        private void btnRefresh_Click(object sender, System.EventArgs e)
        {
            string targetWebApp = "";
            targetWebApp = this.cbWebAppName.Text;
            RefreshSitesList(targetWebApp);
        }
        #endregion

        #region メソッド
        /// <summary>
        /// WebAppの初期化
        /// </summary>
        private void initWebAppList()
        {
            // A relative path, so it is resolved against the process's current working directory.
            string webAppCacheDir = Path.Combine("OptionSetting", "cache");
            string wepAppFile = "";
            string siteCacheFile = "";
            XmlDocument webApp = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            webApp.XmlResolver = null;

            this.cbWebAppName.Items.Clear();
            this.btnRefresh.Enabled = true;

            wepAppFile = Path.Combine(webAppCacheDir, "wepApp.xml");
            try
            {
                // Returning here leaves the combo empty, which makes the constructor cancel the
                // dialog once it loads.
                if (File.Exists(wepAppFile) == false)
                {
                    //webappファイルが無効
                    MessageBox.Show("キャッシュファイルが生成されていません。\nオプション設定よりキャッシュファイルを生成してください。", "キャッシュファイル", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                webApp.Load(wepAppFile);
            }
            catch (System.Exception)
            {
                MessageBox.Show("キャッシュファイルの取得に失敗しました。\nオプション設定よりキャッシュファイルを再生成してください。", "キャッシュファイル", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Any child without an appName attribute, including comment nodes, throws inside the
            // try and is skipped.
            foreach (XmlNode chindNode in webApp.DocumentElement.ChildNodes)
            {
                //webアプリケーションのキャッシュファイルの有無を確認する
                try
                {
                    // The site file name is the application name's code page 932 bytes in Base64;
                    // for example, "AB" gives bytes 0x41 0x42, then "QUI=", then "QUI=.xml".
                    siteCacheFile = Convert.ToBase64String(Encoding.GetEncoding(932).GetBytes(chindNode.Attributes["appName"].InnerText)) + ".xml";
                    siteCacheFile = Path.Combine(webAppCacheDir, siteCacheFile);
                    // Only applications whose site cache exists are offered, so every combo entry
                    // can be loaded.
                    if (File.Exists(siteCacheFile) == true)
                    {
                        this.cbWebAppName.Items.Add(chindNode.Attributes["appName"].InnerText);
                    }
                }
                catch (System.Exception)
                {
                }
            }
            //webappファイルが無効
            if (this.cbWebAppName.Items.Count == 0)
            {
                
                MessageBox.Show("キャッシュファイルが生成されていません。\nオプション設定よりキャッシュファイルを生成してください。", "キャッシュファイル", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            //サイトリストの更新
            this.cbWebAppName.SelectedIndex = 0;
            // Fills the tree for the first application during construction.
            RefreshSitesList(this.cbWebAppName.Text);
        }

        private void RefreshSitesList(string WebAppName)
        {
            string webAppCacheDir = Path.Combine("OptionSetting", "cache");
            string siteCacheFile = "";
            XmlDocument siteList = new XmlDocument();


            // Uses the same naming rule as initWebAppList, so the name must match the combo text
            // exactly.
            siteCacheFile = Convert.ToBase64String(Encoding.GetEncoding(932).GetBytes(WebAppName))+".xml";
            siteCacheFile = Path.Combine(webAppCacheDir, siteCacheFile);
            try
            {
                // A missing file returns without touching the tree, so the previous list stays on
                // screen.
                if (File.Exists(siteCacheFile) == true)
                {
                    //サイトリストを取得した場合
                    xmlReader = new XmlTextReader(siteCacheFile);
                    // Keeps the reader from resolving external resources while it parses.
                    xmlReader.XmlResolver = null;

                }
                else
                {
                    return;
                }

                //サイトデータテーブルを初期化
                dtSiteList = new DataTable();
                //サイトデータテーブル用のCOLUMNSを生成
                dtSiteList.Columns.Add("SiteTitle", System.Type.GetType("System.String"));
                dtSiteList.Columns.Add("SiteTemplate", System.Type.GetType("System.String"));
                dtSiteList.Columns.Add("SiteURL", System.Type.GetType("System.String"));
                dtSiteList.Columns.Add("SiteDes", System.Type.GetType("System.String"));
                dtSiteList.Columns.Add("SiteWebName", System.Type.GetType("System.String"));
                // Depth of the site in the tree, with 0 for top level; CreatTreeView and
                // CreatChildNode cast it to int.
                dtSiteList.Columns.Add("SiteNodeIndex", System.Type.GetType("System.Int32"));
                AddDataRowFromXml();

            }
            catch (System.Exception)
            {
                // Any read or parse failure skips CreatTreeView, so the old tree remains even
                // though dtSiteList may already be a new, partial table.
                return;
            }
            finally
            {
                // Also runs on the early return above, and then closes the reader left over from
                // an earlier refresh.
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }
            }
            //XMLデータをTreeViewへ移す
            CreatTreeView();
        }

        /// <summary>
        /// XmlReader->DataTableへ入れる
        /// </summary>
        private void AddDataRowFromXml()
        {
            DataRow siteRow = null;


            // Walks the document depth-first, adding one row per siteData element in document
            // order whatever its nesting. Hierarchy comes only from the SiteNodeIndex attribute,
            // not from the XML nesting.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    if (xmlReader.Name == "siteData")
                    {
                        siteRow = dtSiteList.NewRow();
                        siteRow["SiteTitle"] = xmlReader["SiteTitle"];
                        siteRow["SiteWebName"] = xmlReader["SiteWebName"];
                        siteRow["SiteTemplate"] = xmlReader["SiteTemplate"];
                        siteRow["SiteURL"] = xmlReader["SiteURL"];
                        siteRow["SiteDes"] = xmlReader["SiteDes"];
                        siteRow["SiteNodeIndex"] = xmlReader["SiteNodeIndex"];
                        dtSiteList.Rows.Add(siteRow);
                    }
                    // Recurses into every non-empty element; that call returns at the element's
                    // matching end tag, and this loop then goes on with the next sibling.
                    if (xmlReader.IsEmptyElement == false)
                    {
                        AddDataRowFromXml();
                    }
                }
                else if (xmlReader.NodeType == XmlNodeType.EndElement)
                {
                    //終了エレメント
                    return;
                }
            }
        }

        /// <summary>
        /// DTデータをTreeViewへ移す
        /// </summary>
        private void CreatTreeView()
        {
            TreeNode treeNode = null;
            string viewTitle = string.Empty;
            bool adminFlg = false;
            //サイトテーブルを初期化
            this.tvSitesList.Nodes.Clear();
            // OK is enabled again below only if the new list has a row to select.
            lbOK.Enabled = false;

            //DataTableのインデックスを初期化　
            TreeViewDTIndex = 0;
            //解析をShiftとCtrlが同時に入っていた場合
            adminFlg = (Control.ModifierKeys == (Keys.Control | Keys.Shift));

            try
            {
                // Every row reached here becomes a root. Example with depths [0,1,2,1,0] for rows
                // A to E: A is a root, CreatChildNode level 1 takes B, recursion at level 2 takes
                // C, then D returns to level 1, and E becomes a second root, giving A{B{C},D} and
                // E.
                while (dtSiteList.Rows.Count > TreeViewDTIndex)
                {
                    viewTitle = dtSiteList.Rows[TreeViewDTIndex]["SiteTitle"].ToString();
                    if (adminFlg)
                    {
                        viewTitle = viewTitle + "    (" + dtSiteList.Rows[TreeViewDTIndex]["SiteURL"].ToString() + ":" + dtSiteList.Rows[TreeViewDTIndex]["SiteTemplate"].ToString() + ")";
                    }

                    treeNode = new TreeNode();
                    treeNode.Text = viewTitle;
                    treeNode.ImageIndex = 1;
                    treeNode.Tag = dtSiteList.Rows[TreeViewDTIndex];
                    TreeViewDTIndex++;
                    // Child building starts only when the next row is deeper than top level.
                    if (dtSiteList.Rows.Count > TreeViewDTIndex && ((int)dtSiteList.Rows[TreeViewDTIndex]["SiteNodeIndex"] > 0))
                    {
                        //子階層のサイトがあった場合に子NODEを生成する
                        CreatChildNode(treeNode, 1, adminFlg);
                    }
                    this.tvSitesList.Nodes.Add(treeNode);
                }
            }
            catch (System.Exception)
            {
            }

            //最初のデータを有効化
            if (dtSiteList.Rows.Count > 0)
            {
                this.tvSitesList.SelectedNode = this.tvSitesList.Nodes[0];
                lbOK.Enabled = true;
            }
        }

        private void CreatChildNode(TreeNode parentNode, int NodeIndex, bool adminFlg)
        {
            TreeNode treeNode = null;
            string viewTitle = string.Empty;

            try
            {
                while (dtSiteList.Rows.Count > TreeViewDTIndex)
                {
                    // A shallower row belongs to an ancestor, so this level ends and leaves the
                    // cursor on that row.
                    if (NodeIndex > (int)dtSiteList.Rows[TreeViewDTIndex]["SiteNodeIndex"])
                    {
                        return;
                    }
                    viewTitle = dtSiteList.Rows[TreeViewDTIndex]["SiteTitle"].ToString();
                    if (adminFlg)
                    {
                        viewTitle = viewTitle + "    (" + dtSiteList.Rows[TreeViewDTIndex]["SiteURL"].ToString() + ":" + dtSiteList.Rows[TreeViewDTIndex]["SiteTemplate"].ToString() + ")";
                    }

                    treeNode = new TreeNode();
                    treeNode.Text = viewTitle;
                    treeNode.ImageIndex = 1;
                    treeNode.Tag = dtSiteList.Rows[TreeViewDTIndex];
                    TreeViewDTIndex++;
                    if (dtSiteList.Rows.Count > TreeViewDTIndex)
                    {
                        // A deeper next row is this node's first child; the recursion builds the
                        // whole subtree before the node is attached, and the cursor then points
                        // past that subtree.
                        if ((int)dtSiteList.Rows[TreeViewDTIndex]["SiteNodeIndex"] > NodeIndex)
                        {
                            CreatChildNode(treeNode, NodeIndex + 1, adminFlg);
                            parentNode.Nodes.Add(treeNode);
                        }
                        else
                        {
                            parentNode.Nodes.Add(treeNode);
                            // An equal depth means a sibling, so the loop goes on; a shallower
                            // depth returns control to the caller's level.
                            if ((int)dtSiteList.Rows[TreeViewDTIndex]["SiteNodeIndex"] >= NodeIndex)
                            {
                                //同階層ならループを継続
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        // The last row has no following row to compare, so it is attached and the
                        // loop ends.
                        parentNode.Nodes.Add(treeNode);
                    }

                }
            }
            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// Webサイトテンプレート名を画像のインデックス値に変換する
        /// </summary>
        /// <param name="SiteTemplateName">サイトテンプレートオブジェクト</param>
        /// <returns>画像リストのインデックス値</returns>
        private int ConvertSitesTemplateToIconIndex(string SiteTemplateName)
        {
            // Indexes into iconSites; every branch below overwrites this value, and templates not
            // listed get 4, the same as SPSSITES and STS.
            int ImageIndex = 1;
            switch (SiteTemplateName)
            {
                case "SPS":             //SPSポータルトップ
                    ImageIndex = 2;
                    break;

                case "SPSNEWS":         //SPSHOME
                case "SPSNHOME":        //SPSHOME
                    ImageIndex = 3;
                    break;

                case "SPSSITES":        //SPS部署
                case "STS":
                    ImageIndex = 4;
                    break;

                case "SPSPERS":         //SPS個人用
                case "SPSMSITE":        //SPS個人用
                    ImageIndex = 5;
                    break;

                case "SPSTOPIC":        //SPSコミュニティトップ
                case "SPSTOC":
                    ImageIndex = 6;
                    break;

                case "MPS":             //会議室
                    ImageIndex = 7;
                    break;

                default:
                    ImageIndex = 4;
                    break;
            }
            return ImageIndex;
        }


        #endregion

    }
}
