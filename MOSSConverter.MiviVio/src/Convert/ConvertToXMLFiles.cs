/*
 * Converts one database and its documents into XML files under an output directory. Database.xml
 * is first read and schema-checked to get the server name and database path, then rebuilt from the
 * database's info, ACL and a size and date report. Each design or data document gets its own
 * directory, emptied before use, where Fragment.xml is written, validated against Document.xsd,
 * joined by the saved images and attachments, and finally renamed to Document.xml. The Document
 * table gives each document a stable record keyed by UNID, holding its number and last converted
 * modified time, so unchanged documents are skipped. The Document and user name tables are loaded
 * in Initialize and saved in Cleanup, and DoProcess brackets the base run with a rich-text debug
 * page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using MOSSConverter.MiviVio.Databases;
using MOSSConverter.MiviVio.Documents;
using MOSSConverter.MiviVio.Items;
using MOSSConverter.MiviVio.Files;
using MOSSConverter.ConverterSchemas;
using System.Collections;
using System.Xml.Schema;
using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.CDRecords;
using MOSSConverter.MiviVio.Acl;

namespace MOSSConverter.MiviVio.Convert
{

    #region XMLファイルへの変換クラス
    /// <summary>
    /// 抽出結果をXMLファイルに変換するクラス。
    /// </summary>
    /// <remarks>
    /// 
    ///  このクラスは共通的な変換機能を提供する。
    /// 
    /// </remarks>
    public class ConvertToXMLFiles
        : NotesRecursiver
    {
        // 出力先のディレクトリ。
        protected string sOutputDirectory;

        // Database.xmlそのもの。	
        protected XmlDocument xdDatabase;

        // Database.xml用のXmlNamespaceManager。
        protected XmlNamespaceManager xnmDatabase;

        // Database.xml用のXmlSchema。
        protected XmlSchema xsDatabase;

        // Document.xml用のXmlSchema。
        protected XmlSchema xsDocument;

        // Documentテーブル。
        private DocumentTable dicDocument;

        // データ文書用の番号。
        protected int iDataDocumentNo;

        // ファイル名に利用できない文字。
        private char[] cInvalidFileNameChars;

        // ユーザーネームテーブル。
        private UserNameTable lstUserName;

        // リッチテキスト表示用デバッグヘルパー。
        private StreamWriter writerDebug;

        // リーチテキスト表示用デバック、ディレクトリパス。
        private string sDocumentDirecotryDebug;

        /// <summary>
        /// 初期化されたインスタンスを取得する。
        /// </summary>
        /// <param name="sOutputDirectory">出力先ディレクトリ。</param>
        public ConvertToXMLFiles(string sOutputDirectory)
        {
            // Only the output directory is stored here; the tables, the Database.xml document and
            // the debug writer stay unset until Initialize, OpenDatabaseXml and DebugStart assign
            // them, so the other members rely on those having run first.
            this.sOutputDirectory = sOutputDirectory;
        }

        /// <summary>
        /// 指定XPATHに一致するDatabase.xmlのノード値を取得する。
        /// </summary>
        /// <param name="sXPath">XPATH。</param>
        /// <returns>値。</returns>
        protected virtual string SelectDatabaseNodeText(string sXPath)
        {
            // プレフィックスをdb:に設定する。
            sXPath = "db:" + sXPath.Replace("/", "/db:");

            // ノードを取得する。
            XmlNode xn = xdDatabase.SelectSingleNode(sXPath, xnmDatabase);

            // The path given is bare and gets the db prefix on every step, so
            // "database/serverName" becomes "db:database/db:serverName". The path must exist in
            // Database.xml: when SelectSingleNode finds nothing, xn is null and reading InnerText
            // throws.
            string sText = xn.InnerText;
            return sText;
        }


        /// <summary>
        /// ConvertToXMLFilesを初期化する。
        /// </summary>
        /// <remarks>サーバー名、データベースパス、Documentテーブルを設定する。</remarks>
        protected override void Initialize()
        {
            // データベースXMLを開く。
            OpenDatabaseXml();

            // Server name and database path come from the Database.xml already in the output
            // directory, so that file must exist, and pass Database.xsd, before conversion starts.
            this.sServerName = this.SelectDatabaseNodeText("database/serverName");

            this.sDatabasePath = this.SelectDatabaseNodeText("database/databasePath");

            // Documentを作る。
            dicDocument = new DocumentTable(sOutputDirectory);

            // iDataDocumentNoに続き番号とする。
            iDataDocumentNo = dicDocument.Load() + 1;

            // UserNameを作る。
            lstUserName = new UserNameTable(sOutputDirectory);
            // The user name table is loaded here and saved in Cleanup; between the two,
            // DumpDataDocument passes each converted document's $UpdatedBy values to it. Just
            // before this, iDataDocumentNo is set to one more than the Document table's Load
            // result, so new data documents continue the numbering.
            lstUserName.Load();
        }

        /// <summary>
        /// ConvertToXMLFilesで使用されたリソースを解放する。
        /// </summary>
        /// <remarks>Documentテーブルを保存する。</remarks>
        protected override void Cleanup()
        {
            // UserNameを保存する。
            lstUserName.Save();

            // Documentを保存する。
            dicDocument.Save();
        }

        /// <summary>
        /// Database.xmlデータベースXMLを開く。
        /// </summary>
        /// <remarks>
        /// 
        /// <para>このクラスの初期化時に利用される。</para>
        /// 
        /// </remarks>
        protected virtual void OpenDatabaseXml()
        {
            // This is the same path SaveDatabaseXml writes to, so DumpDatabase replaces the file
            // that was read here.
            string sFileName = Path.Combine(this.sOutputDirectory, "Database.xml");

            // The schema's TargetNamespace is used twice: it is bound to the db prefix below and
            // used for every element made by AppendChildDatabaseNode.
            xsDatabase = ConverterSchemas.XmlAccessor.GetSchemaFromResource("Database.xsd");
            // Database.xmlからXmlDocumentを生成する。
            XmlReaderSettings settings = new XmlReaderSettings();
            // With ValidationType.Schema and no ValidationEventHandler, a Database.xml that does
            // not match Database.xsd makes Load throw an XmlSchemaValidationException, so
            // conversion stops before anything is written.
            settings.Schemas.Add(this.xsDatabase);
            settings.ValidationType = ValidationType.Schema;
            settings.CloseInput = true;
            // CheckCharacters is false here and in every other reader and writer in this class, so
            // characters outside the XML character ranges are not rejected on read or write.
            settings.CheckCharacters = false;

            // The using block disposes the reader, and CloseInput makes that close the underlying
            // file too, so the file is released before SaveDatabaseXml later opens it for writing.
            using (XmlReader xr = XmlReader.Create(sFileName, settings))
            {
                // Database.xmlを開く。
                xdDatabase = new XmlDocument();
                xdDatabase.Load(xr);
            }

            // Database.xml用の名前空間処理を準備する。
            this.xnmDatabase = new XmlNamespaceManager(xdDatabase.NameTable);
            // The prefix name "db" must stay the same as the "db:" string added in
            // SelectDatabaseNodeText, or every lookup there finds nothing.
            this.xnmDatabase.AddNamespace("db", xsDatabase.TargetNamespace);
        }


        /// <summary>
        /// Database.xmlを出力する。
        /// </summary>
        protected virtual void SaveDatabaseXml()
        {
            // Unlike the read in OpenDatabaseXml, this write does no schema validation, so a
            // mismatch with Database.xsd shows up only when the file is next opened.
            string sFileName = Path.Combine(this.sOutputDirectory, "Database.xml");

            // Database.xmlにデータベースXMLのドキュメントを設定する。
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.CloseOutput = true;
            settings.CheckCharacters = false;

            using (XmlWriter xw = XmlWriter.Create(sFileName, settings))
            {
                // The whole in-memory document is written out, including the nodes rebuilt by
                // DumpDatabase after RemoveAll cleared the root's children.
                this.xdDatabase.Save(xw);
            }
        }


        /// <summary>
        /// 指定したデータベースの情報、ACL、レポートをDatabase.xmlに書き出す。
        /// </summary>
        /// <param name="db">データベース。</param>
        protected override void DumpDatabase(Database db)
        {
            // 個々のフォント設定を取得する。
            db.FontMappings = CreateFontMappingsDictionary();

            // 出力用のdocument要素を取得する。
            XmlNode xn = this.xdDatabase.DocumentElement;

            // 出力用のdocument要素のノードの子を削除する。
            xn.RemoveAll();

            // 出力用のdocument要素の子にノードを追加し
            // データベースの情報を設定する。
            this.AppendInfoDatabaseNodes(xn, db);

            // 出力用のdocument要素の子にノードを追加し
            // ACLを設定する。
            this.AppendAclDatabaseNodes(xn, db);

            // 出力用のdocument要素の子にノードを追加し
            // レポートを設定する。
            this.AppendReportDatabaseNodes(xn, db);

            // Database.xmlにデータベースXMLのドキュメントを出力する。
            SaveDatabaseXml();
        }


        /// <summary>
        /// XmlNodeに子ノードをXmlDocumentの名前空間付きで作成して返す。
        /// </summary>
        /// <param name="xn">コンテキストノード。</param>
        /// <param name="xnt">作成するノードの型。</param>
        /// <param name="sName">作成するノードの名前。</param>
        /// <returns>作成されたノード。</returns>
        protected virtual XmlNode AppendChildDatabaseNode(XmlNode xn, XmlNodeType xnt, string sName)
        {
            // The element is created in the Database.xsd target namespace and appended as the last
            // child, so siblings appear in call order. The new node is returned so callers can set
            // InnerText or hang children on it.
            XmlNode xnChild = this.xdDatabase.CreateNode(xnt, sName, this.xsDatabase.TargetNamespace);
            xn.AppendChild(xnChild);
            return xnChild;
        }

        /// <summary>
        /// ノードにデータベースの情報を追加する。
        /// </summary>
        /// <param name="xn">コンテキストノード。</param>
        /// <param name="db">データベース。</param>
        protected virtual void AppendInfoDatabaseNodes(XmlNode xn, Database db)
        {
            // OpenDatabaseXml validates this file against Database.xsd on the next run, so the
            // element names and their order here, title through replicaID, have to stay in step
            // with that schema.
            AppendChildDatabaseNode(xn, XmlNodeType.Element, "title").InnerText = db.Title;
            AppendChildDatabaseNode(xn, XmlNodeType.Element, "categories").InnerText = db.Categories;
            AppendChildDatabaseNode(xn, XmlNodeType.Element, "serverName").InnerText = db.ServerName;
            AppendChildDatabaseNode(xn, XmlNodeType.Element, "databasePath").InnerText = db.DatabasePath;
            AppendChildDatabaseNode(xn, XmlNodeType.Element, "designClass").InnerText = db.DesignClass;
            AppendChildDatabaseNode(xn, XmlNodeType.Element, "templateClass").InnerText = db.TemplateClass;
            // BuildVersion is written with its default ToString, the same text also used for the
            // build version report below.
            AppendChildDatabaseNode(xn, XmlNodeType.Element, "buildVersion").InnerText = db.BuildVersion.ToString();
            AppendChildDatabaseNode(xn, XmlNodeType.Element, "replicaID").InnerText = db.ReplicaID;
        }

        /// <summary>
        /// ノードにACLを追加する。
        /// </summary>
        /// <param name="xn">コンテキストノード。</param>
        /// <param name="db">データベース。</param>
        protected virtual void AppendAclDatabaseNodes(XmlNode xn, Database db)
        {
            // コンテキストノードにACノードリストコンテナノードを作成して追加する。
            XmlNode xnAcList = AppendChildDatabaseNode(xn, XmlNodeType.Element, "acl");

            // ACごとにACノードと子ノード、属性を作成して、
            // AC一覧にACノードと子ノード、属性を追加する。
            foreach (AccessControl ac in db.ACL)
            {
                // AC一覧にACノードを作成して追加する。
                XmlNode xnAc = AppendChildDatabaseNode(xnAcList, XmlNodeType.Element, "ac");

                // ACノードに属性を作成して付け加える。
                XmlAttribute xaName = this.xdDatabase.CreateAttribute("name");
                // CreateAttribute is called without a namespace, so the name attribute is
                // unqualified while its ac element is in the schema namespace.
                xaName.Value = ac.Name;
                xnAc.Attributes.Append(xaName);

                // ACノードに子ノードを作成して追加する。
                AppendChildDatabaseNode(xnAc, XmlNodeType.Element, "level").InnerText = ac.Level.ToString();

                // 属性一覧ノードを作成して、ACノードに追加する。
                XmlNode xnFlags = AppendChildDatabaseNode(xnAc, XmlNodeType.Element, "flags");

                // 属性ごとに属性ノードを作成して、属性ノードを属性一覧ノードに追加する。
                foreach (string sFlag in ac.Flags.ToString().Split(','))
                {
                    // The text form of ac.Flags is split on commas and each piece trimmed. For
                    // example, a text of "A, B" gives two flag elements holding "A" and "B"; a
                    // text with no comma gives a single flag element.
                    AppendChildDatabaseNode(xnFlags, XmlNodeType.Element, "flag").InnerText = sFlag.Trim();
                }

                // アクセス役割名リストを作成して作成して、ACノードに追加する。
                XmlNode xnRoles = AppendChildDatabaseNode(xnAc, XmlNodeType.Element, "roles");

                // 役割ごとに役割ノードを作成して、役割ノードを役割一覧ノードに追加する。
                foreach (string sRole in ac.Roles)
                {
                    // Each role becomes its own role element in the order ac.Roles yields them; an
                    // entry with no roles still gets an empty roles element.
                    AppendChildDatabaseNode(xnRoles, XmlNodeType.Element, "role").InnerText = sRole;
                }
            }
        }

        /// <summary>
        /// ノードにレポートを追加する。
        /// </summary>
        /// <param name="xn">コンテキストノード。</param>
        /// <param name="db">データベース。</param>
        protected virtual void AppendReportDatabaseNodes(XmlNode xn, Database db)
        {
            // コンテキストノードにレポート一覧ノードを追加する。
            XmlNode xnr = this.AppendChildDatabaseNode(xn, XmlNodeType.Element, "reports");

            // 単レポートノードを作成して、一覧に追加する。
            this.AppendReportDatabaseNode(xnr, "現在のサイズ(KB)", db.CurrentSize.ToString());
            // Sizes are written with their default ToString; the report names are fixed Japanese
            // labels, so readers of Database.xml match on these exact strings.
            this.AppendReportDatabaseNode(xnr, "確保済サイズ(KB)", db.AllocatedSize.ToString());
            // The document count is taken from db.Documents at the time DumpDatabase runs.
            this.AppendReportDatabaseNode(xnr, "文書数", db.Documents.Count.ToString());
            // In a .NET custom format string "/" and ":" are culture-dependent separators, so the
            // created and modified dates follow the current culture's date and time separators
            // rather than always producing slashes and colons.
            this.AppendReportDatabaseNode(xnr, "作成日", db.Created.ToString("yyyy/MM/dd HH:mm:ss"));
            this.AppendReportDatabaseNode(xnr, "更新日", db.Modified.ToString("yyyy/MM/dd HH:mm:ss"));
            this.AppendReportDatabaseNode(xnr, "ODSバージョン", db.ODSVersion.ToString());
            this.AppendReportDatabaseNode(xnr, "ビルドバージョン", db.BuildVersion.ToString());
        }

        /// <summary>
        /// ノードにレポートを名前と値で追加する。
        /// </summary>
        /// <param name="xn">コンテキストノード。</param>
        /// <param name="sName">名前。</param>
        /// <param name="sValue">値。</param>
        protected virtual void AppendReportDatabaseNode(XmlNode xn, string sName, string sValue)
        {
            // レポートノードを作成してレポート一覧に追加する。
            XmlNode xnReport = this.AppendChildDatabaseNode(xn, XmlNodeType.Element, "report");

            // 名前属性を作成してレポートに追加する。
            XmlAttribute xaName = xdDatabase.CreateAttribute("name");
            // Report entries are attribute-only: name holds the label and value holds the already
            // formatted text, so report data has no element content.
            xaName.Value = sName;
            xnReport.Attributes.Append(xaName);

            // 表記方法属性を作成してレポートに追加する。
            XmlAttribute xaValue = xdDatabase.CreateAttribute("value");
            xaValue.Value = sValue;
            xnReport.Attributes.Append(xaValue);
        }



        /// <summary>
        /// 指定ディレクトリにFragment.xml用のXmlWriterを作成する。
        /// </summary>
        /// <param name="sDirectory">文書ディレクトリへのパス。</param>
        /// <returns>XmlWriter。</returns>
        protected virtual XmlWriter CreateDocumentXml(string sDirectory)
        {
            // The Document.xsd schema is loaded on the first call and cached. ValidateDocumentXml
            // uses this field, so it can only run after CreateDocumentXml has been called at least
            // once; both dump methods keep that order.
            if (xsDocument == null)
            {
                // Document.xml用のスキーマを取得する。
                this.xsDocument = XmlAccessor.GetSchemaFromResource("Document.xsd");
            }

            // 出力ファイルを作る。
            string sPath = Path.Combine(sDirectory, "Fragment.xml");
            // Output goes to Fragment.xml first. It becomes Document.xml only after validation and
            // file saving succeed, so a Document.xml appears only for a document whose whole
            // conversion finished.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.CloseOutput = true;
            settings.CheckCharacters = false;

            // The caller owns the returned writer and must dispose it before validating; with
            // CloseOutput set, disposing also closes the file so the reader in ValidateDocumentXml
            // can open it.
            XmlWriter xw = XmlWriter.Create(sPath, settings);
            return xw;
        }

        /// <summary>
        /// 作成したFragment.xmlをスキーマで妥当性チェックをする。
        /// </summary>
        /// <param name="sDirectory">ドキュメントディレクトリ。</param>
        protected virtual void ValidateDocumentXml(string sDirectory)
        {
            // XMLファイルの情報を取得する。
            string sFileName = Path.Combine(sDirectory, "Fragment.xml");

            // XMLファイルの妥当性確認を行う環境を準備する。
            XmlReaderSettings settings = new XmlReaderSettings();
            // The schema is the one cached by CreateDocumentXml; if that never ran, xsDocument is
            // still null here.
            settings.Schemas.Add(this.xsDocument);
            settings.ValidationType = ValidationType.Schema;   // 妥当性完全チェック
            settings.CloseInput = true;                         // XML読込み完了時、ストリーム強制切断
            settings.CheckCharacters = false;

            // The loop only reads the file to the end; with no ValidationEventHandler, the first
            // schema error throws, so SaveDocumentFiles and the rename never run for that
            // document.
            using (XmlReader xr = XmlReader.Create(sFileName, settings))
            {
                // XMLファイルを検証する。
                while (xr.Read()) ;
            }
        }

        /// <summary>
        /// Fragment.xmlを最終保存形式の名前に変更する。
        /// </summary>
        /// <param name="sDirectory">ドキュメントディレクトリ。</param>
        protected virtual void RenameDocumentXml(string sDirectory)
        {
            string sOldFileName = Path.Combine(sDirectory, "Fragment.xml");
            string sNewFileName = Path.Combine(sDirectory, "Document.xml");
            // File.Move throws if the target exists, but the document directory was emptied by
            // CleanupDirectory before Fragment.xml was written, so no Document.xml is left there.
            File.Move(sOldFileName, sNewFileName);
        }

        /// <summary>
        /// ドキュメントディレクトリ内にある不要ファイルを削除する。
        /// ドキュメントディレクトリがない場合はドキュメントディレクトリを作成する。
        /// </summary>
        /// <param name="sDirectory">ドキュメントディレクトリ。</param>
        protected virtual void CleanupDirectory(string sDirectory)
        {
            // ドキュメントディレクトリがあるとき。
            if (Directory.Exists(sDirectory))
            {
                // ドキュメントディレクトリの下にあるファイルを削除する。
                foreach (string sFile in Directory.GetFiles(sDirectory))
                {
                    // Only the contents are removed; the directory itself is kept, so the path
                    // stays valid for the writer that follows.
                    File.Delete(sFile);
                }

                // ドキュメントディレクトリの下にあるディレクトリを深さ優先で削除する。
                foreach (string sSubDir in Directory.GetDirectories(sDirectory))
                {
                    // The recursive flag removes each subdirectory with everything in it, such as
                    // the images and attachments folders from an earlier conversion.
                    Directory.Delete(sSubDir, true);
                }
            }
                // ドキュメントディレクトリがないとき。
            else
            {
                // ドキュメントディレクトリを作る。
                Directory.CreateDirectory(sDirectory);
            }
        }

        /// <summary>
        /// 指定した文書のDocumentRecordを返し、ない場合は作って返す。
        /// </summary>
        /// <param name="doc">文書。</param>
        /// <returns>DocumentRecord。</returns>
        protected virtual DocumentRecord GetDocumentRecord(Document doc)
        {
            // Documentテーブル内をUNIDで探す。
            DocumentRecord dr;
            // A record found by UNID is reused, so a document keeps the same number, and therefore
            // the same data directory, across runs.
            if (!dicDocument.TryGetValue(doc.UNID, out dr))
            {
                dr = new DocumentRecord();

                // データ文書の時は番号を割り当てて、加算して取っておく。
                if (doc.Type == DocumentType.Document)
                {
                    // Post-increment hands out the current value and then advances it. For
                    // example, if Load returned 5, the counter starts at 6: the first new data
                    // document gets 6 and the next gets 7. Design documents use DESIGN_DOCUMENT_NO
                    // and take no number.
                    dr.DocumentNo = this.iDataDocumentNo++;
                }
                else
                {
                    dr.DocumentNo = DocumentRecord.DESIGN_DOCUMENT_NO;
                }

                // Documentテーブルに記録する。
                this.dicDocument.Add(doc.UNID, dr);
            }

            // A new record is added to the table before it is returned, so a second call with the
            // same UNID gets the same record.
            return dr;
        }

        /// <summary>
        /// デザイン文書コレクションからデザイン文書をFragment.xmlに書き出す。
        /// </summary>
        /// <param name="docs">デザイン文書コレクション。</param>
        /// <param name="hlp">ヘルパー。</param>
        protected override void DumpDesignDocumentCollection(DocumentCollection docs, LogHelper hlp)
        {
            // The base class's DumpDocumentCollection receives DumpDesignDocument as the
            // per-document callback.
            DumpDocumentCollection(docs, new DumpDocumentDelegate(DumpDesignDocument), hlp);
        }

        /// <summary>
        /// デザイン文書をFragment.xmlに書き出す。
        /// </summary>
        /// <param name="doc">デザイン文書。</param>
        /// <param name="hlp">ヘルパー。</param>
        protected virtual void DumpDesignDocument(Document doc, LogHelper hlp)
        {
            // Documentに登録されているデータ文書のDocumentNoを取得する。登録されていなかったら作る。
            DocumentRecord dr = this.GetDocumentRecord(doc);

            // A document whose recorded modified time is the same or newer is skipped before its
            // directory is touched, so unchanged documents keep their files and change no
            // counters.
            if (dr.Modified >= doc.Modified) return;

            // デザイン文書の種類と名前からディレクトリを作る。
            string sDocumentDirectory = CreateDesignDocumentDirectory(doc);

            // Fragment.xmlのXmlWriterを作る。
            using (XmlWriter xw = CreateDocumentXml(sDocumentDirectory))
            {
                // 文書(doc)の内容を作る。
                AppendDocumentNodes(xw, doc);
            }

            // Fragment.xmlを妥当性チェックする。
            ValidateDocumentXml(sDocumentDirectory);

            // nsfファイルに添付されていたファイル(doc.Files)を出力する。
            SaveDocumentFiles(sDocumentDirectory, doc.Files);

            // Fragment.xmlからDocument.xmlへ移動する。
            RenameDocumentXml(sDocumentDirectory);

            // IsNew on the record decides whether this conversion counts as added or updated in
            // the log helper.
            if (dr.IsNew)
            {
                hlp.Added++;
            }
            else
            {
                hlp.Updated++;
            }

            // The modified time is recorded only after every step above succeeded; if any step
            // throws, the record keeps its earlier time and the document is not treated as
            // converted.
            dr.Modified = doc.Modified;
        }

        /// <summary>
        /// ファイル名に使用できない文字を%xxxxに置換する。
        /// </summary>
        /// <param name="sFileName">ファイル名。</param>
        /// <returns>置換後の文字。</returns>
        private string EscapeInvalidFileNameChars(string sFileName)
        {
            // キャッシュから使えない文字を取り出す。
            if (cInvalidFileNameChars == null)
            {
                // 使えない文字のリストを作る。
                List<char> lstInvalidChar = new List<char>();
                // The invalid file name characters are merged with the invalid path characters,
                // skipping duplicates, and the result is cached in cInvalidFileNameChars so the
                // list is built only once per instance.
                lstInvalidChar.AddRange(Path.GetInvalidFileNameChars());

                foreach (char c in Path.GetInvalidPathChars())
                {
                    // Contains stops the same character from being added twice when it is invalid
                    // in both file names and paths.
                    if (!lstInvalidChar.Contains(c))
                    {
                        lstInvalidChar.Add(c);
                    }
                }

                // エスケープ対象の特殊文字%を追加。
                lstInvalidChar.Add('%');

                // リストをキャッシュに保存する。
                cInvalidFileNameChars = lstInvalidChar.ToArray();
            }

            // 置換後の文字列を保管して返す。
            StringBuilder sb = new StringBuilder();

            // ファイル名に使えない文字を%xxxxで表記する。
            {
                // 検索開始位置。
                int i = 0;

                // 一致箇所のインデックス。
                int j;

                // 置換対象の文字列と置換後の文字列。
                string sValidPart, sEscaped;

                // 置換対象の文字。
                ushort u;

                // 使えない文字が見つかるか最後まで行くまで。
                while ((j = sFileName.IndexOfAny(this.cInvalidFileNameChars, i)) >= 0)
                {
                    // 置換対象文字までを保存して置き換えたい文字列を抜き出して進める。
                    sValidPart = sFileName.Substring(i, j - i);
                    // i jumps to the bad character, the text before it is copied as is, and the
                    // character itself is consumed below with i++.
                    i = j;
                    sb.Append(sValidPart);

                    // 置換対象の文字を%xxxxに置き換える。
                    u = sFileName[i++];
                    // The character's UTF-16 code is written as four uppercase hex digits after a
                    // percent sign, so "a/b" becomes "a%002Fb". Because '%' is itself in the
                    // escape list, a literal percent becomes "%0025", and escaped output cannot be
                    // mistaken for an original percent sign.
                    sEscaped = string.Format("%{0:X4}", u);
                    sb.Append(sEscaped);
                }

                // 置換対象文字があったときは最後の余りを保存して置き換えた文字列を返す。
                if (i > 0)
                {
                    // After at least one escape, i is always above zero, so this branch adds the
                    // tail after the last bad character. When nothing was found, i stays 0 and the
                    // original string, empty or not, is returned unchanged.
                    sb.Append(sFileName.Substring(i));
                    sFileName = sb.ToString();
                }
            }

            return sFileName;
        }

        /// <summary>
        /// デザイン文書の場合は、デザイン文書ディレクトリを作り必要に応じて中身を空にして、
        /// デザイン文書ディレクトリを返す。
        /// </summary>
        /// <param name="doc">デザイン文書。</param>
        /// <returns>デザイン文書ディレクトリ。</returns>
        private string CreateDesignDocumentDirectory(Document doc)
        {
            // Design documents go to designs, then the document type name, then the escaped title;
            // for example, a view titled "A/B" would land in designs/View/A%002FB. Two design
            // documents of the same type and title map to the same directory.
            string sDocumentDirectory = Path.Combine(sOutputDirectory, "designs");
            sDocumentDirectory = Path.Combine(sDocumentDirectory, doc.Type.ToString());

            string sNameAndAlias = doc.Title;
            sNameAndAlias = EscapeInvalidFileNameChars(sNameAndAlias);
            sDocumentDirectory = Path.Combine(sDocumentDirectory, sNameAndAlias);

            // The directory is emptied, or created, before Fragment.xml is written, which also
            // clears old Document.xml files and saved attachments.
            CleanupDirectory(sDocumentDirectory);

            // DebugAppendHtml builds image and attachment paths from this field while items are
            // being written, so it has to be set before AppendDocumentNodes runs for this
            // document.
            this.sDocumentDirecotryDebug = sDocumentDirectory;

            return sDocumentDirectory;
        }


        /// <summary>
        /// デザイン文書のデザイン文書の継承内容をXmlWriterに書き出す。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="doc">デザイン文書。</param>
        protected virtual void AppendDesignInherentDocumentNodes(XmlWriter xw, DesignDocument doc)
        {
            // designInherent is written for every design document type, including forms and views,
            // which add their own section after it.
            xw.WriteStartElement("designInherent");

            // designFlags is written as text; the names list keeps each entry of doc.Names in
            // order.
            xw.WriteElementString("designFlags", doc.DesignFlags);

            xw.WriteStartElement("names");
            foreach (string sName in doc.Names)
            {
                xw.WriteElementString("name", sName);
            }
            xw.WriteEndElement();

            xw.WriteEndElement();
        }

        /// <summary>
        /// フォーム文書の継承内容をXmlWriterに書き出す。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="doc">フォーム文書。</param>
        protected virtual void AppendFormInherentDocumentNodes(XmlWriter xw, FormDocument doc)
        {
            // isForm and isSubForm use WriteValue, so the booleans are written in XML Schema form,
            // as true or false.
            xw.WriteStartElement("formInherent");

            xw.WriteStartElement("isForm");
            xw.WriteValue(doc.IsForm);
            xw.WriteEndElement();

            xw.WriteStartElement("isSubForm");
            xw.WriteValue(doc.IsSubForm);
            xw.WriteEndElement();

            // One fields element holds the form's own fields followed by the fields of each
            // subform, without marking which subform a field came from.
            xw.WriteStartElement("fields");

            // フォーム自体のフィールドを出力する。
            AppendFormFieldsDocumentNodes(xw, doc.Fields);

            // サブフォームのフィールドを出力する。
            foreach (string sSubFormName in doc.SubFormNames)
            {
                // Subform names that FindFormDocument cannot resolve are skipped. Each subform
                // that is found is disposed by the using block once its fields are written.
                FormDocument fmSubForm = doc.Database.FindFormDocument(sSubFormName);
                if (fmSubForm != null)
                {
                    using (fmSubForm)
                    {
                        AppendFormFieldsDocumentNodes(xw, fmSubForm.Fields);
                    }
                }
            }

            xw.WriteEndElement();

            xw.WriteEndElement();
        }

        /// <summary>
        /// フォーム文書のフィールドをXmlWriterに追加する。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="lstCDFields">フォーム文書のフィールド。</param>
        protected virtual void AppendFormFieldsDocumentNodes(XmlWriter xw, IList<CDField> lstCDFields)
        {
            foreach (CDField fd in lstCDFields)
            {
                xw.WriteStartElement("field");

                // XmlWriter accepts attributes only before any element content, so name, type and
                // flags come first, ahead of the description and formula child elements.
                xw.WriteAttributeString("name", fd.Name);
                xw.WriteAttributeString("type", fd.DataType.ToString());
                xw.WriteAttributeString("flags", fd.Flags.ToString());

                xw.WriteElementString("description", fd.Description);

                // The three formula elements are always written, one after another, whatever the
                // field type.
                xw.WriteElementString("defaultValueFormula", fd.DefaultValueFormula);
                xw.WriteElementString("inputTranslationFormula", fd.InputTranslationFormula);
                xw.WriteElementString("inputValidationFormula", fd.InputValidationFormula);

                // A number field gets a number format here, a time field a date format below.
                if (fd.DataType == ItemType.Number)
                {
                    // The number format comes from fd.NumberFormat and the time format from
                    // fd.TimeFormat; a field that is neither Number nor Time gets neither format
                    // element.
                    AppendNumberFormatDocumentNode(xw, fd.NumberFormat);
                }

                if (fd.DataType == ItemType.Time)
                {
                    AppendDateTimeFormatDocumentNode(xw, fd.TimeFormat);
                }

                // キーワードの場合。
                if ((fd.Flags & ItemFieldFlags.Keywords) != 0)
                {
                    // The keyword formula and list are written only when the Keywords flag bit is
                    // set in fd.Flags.
                    xw.WriteElementString("keywordFormula", fd.KeywordFormula);

                    xw.WriteStartElement("keywords");

                    foreach (string sKeyword in fd.Keywords)
                    {
                        // 「｜」の前後に値と表示を分ける。
                        string[] parts = sKeyword.Split('|');
                        // An entry is split at "|". For "Tokyo | 13", the element text is "Tokyo"
                        // and the value attribute is "13". For "Tokyo" alone, both are "Tokyo".
                        // Text after a second "|" is dropped: "a|b|c" gives text "a" and attribute
                        // "b".
                        string sValue = parts[0].Trim();
                        string sText = (parts.Length == 1 ? sValue : parts[1].Trim());

                        xw.WriteStartElement("keyword");
                        // The attribute must be written before WriteValue adds the element
                        // content, because XmlWriter does not allow attributes after content.
                        xw.WriteAttributeString("value", sText);
                        xw.WriteValue(sValue);
                        xw.WriteEndElement();
                    }

                    xw.WriteEndElement();
                }

                xw.WriteEndElement();
            }
        }

        /// <summary>
        /// 日付書式のノードをXmlWriterに書き出す。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="fmt">日付書式。</param>
        private static void AppendDateTimeFormatDocumentNode(XmlWriter xw, TFMT fmt)
        {
            // date, time, zone and structure are written with their default ToString as attributes
            // of an empty dateTimeFormat element.
            xw.WriteStartElement("dateTimeFormat");
            xw.WriteAttributeString("date", fmt.Date.ToString());
            xw.WriteAttributeString("time", fmt.Time.ToString());
            xw.WriteAttributeString("zone", fmt.Zone.ToString());
            xw.WriteAttributeString("structure", fmt.Structure.ToString());
            xw.WriteEndElement();
        }

        /// <summary>
        /// 数値書式をXmlWriterに追加する。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="fmt">数値書式。</param>
        private static void AppendNumberFormatDocumentNode(XmlWriter xw, NFMT fmt)
        {
            // digits, format and attributes are written with their default ToString as attributes
            // of an empty numberFormat element.
            xw.WriteStartElement("numberFormat");
            xw.WriteAttributeString("digits", fmt.Digits.ToString());
            xw.WriteAttributeString("format", fmt.Format.ToString());
            xw.WriteAttributeString("attributes", fmt.Attributes.ToString());
            xw.WriteEndElement();
        }

        /// <summary>
        /// ビュー文書の継承内容をXmlWriterに書き出す。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="doc">ビュー文書。</param>
        protected virtual void AppendViewInherentDocumentNodes(XmlWriter xw, ViewDocument doc)
        {
            xw.WriteStartElement("viewInherent");

            // The three view kind flags are written as XML booleans, each in its own element, in
            // the order isView, isFolder, isCalendar.
            xw.WriteStartElement("isView");
            xw.WriteValue(doc.IsView);
            xw.WriteEndElement();

            xw.WriteStartElement("isFolder");
            xw.WriteValue(doc.IsFolder);
            xw.WriteEndElement();

            xw.WriteStartElement("isCalendar");
            xw.WriteValue(doc.IsCalendar);
            xw.WriteEndElement();

            xw.WriteStartElement("columns");
            // doc.Columns picks the overload of AppendFormFieldsDocumentNodes that takes view
            // columns, which writes column elements rather than field elements.
            AppendFormFieldsDocumentNodes(xw, doc.Columns);
            xw.WriteEndElement();

            xw.WriteEndElement();
        }

        /// <summary>
        /// ビュー文書の列定義をXmlWriterに追加する。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="cols">ビュー文書の列定義。</param>
        protected virtual void AppendFormFieldsDocumentNodes(XmlWriter xw, IList<ViewFormatItemColumn> cols)
        {
            foreach (ViewFormatItemColumn col in cols)
            {
                // column要素を開始し、属性を出力する。
                xw.WriteStartElement("column");
                // A column's name attribute is its item name; its title and formula are written as
                // child elements after the attributes.
                xw.WriteAttributeString("name", col.ItemName);
                xw.WriteAttributeString("type", col.DataType.ToString());
                xw.WriteAttributeString("flags1", col.Flags1.ToString());

                // title要素を出力する。
                xw.WriteElementString("title", col.Title);

                // formula要素を出力する。
                xw.WriteElementString("formula", col.Formula);

                // 数値書式を出力する。
                if (col.DataType == ViewColumnFormatDataType.Number)
                {
                    // Here the format choice uses the column's view data type, Number or DateTime,
                    // rather than the ItemType test used for form fields.
                    AppendNumberFormatDocumentNode(xw, col.NumberFormat);
                }

                // 日付書式を出力する。
                if (col.DataType == ViewColumnFormatDataType.DateTime)
                {
                    AppendDateTimeFormatDocumentNode(xw, col.TimeFormat);
                }

                // sortOrder要素を出力する。
                xw.WriteElementString("sortOrder", col.SortOrder.ToString());

                // isSortCategorize要素を出力する。
                xw.WriteStartElement("isSortCategorize");
                xw.WriteValue(col.IsSortCategorize);
                xw.WriteEndElement();

                // column要素を終了する。
                xw.WriteEndElement();
            }
        }

        /// <summary>
        /// データベースからデータ文書をFragment.xmlに書き出す。
        /// </summary>
        /// <param name="docs">データ文書コレクション。</param>
        /// <param name="hlp">ヘルパー。</param>
        protected override void DumpDataDocumentCollection(DocumentCollection docs, LogHelper hlp)
        {
            // The base class's DumpDocumentCollection receives DumpDataDocument as the
            // per-document callback.
            DumpDocumentCollection(docs, new DumpDocumentDelegate(DumpDataDocument), hlp);
        }

        /// <summary>
        /// データ文書をFragment.xmlに書き出す。
        /// </summary>
        /// <param name="doc">データ文書。</param>
        /// <param name="hlp">ヘルパー。</param>
        protected virtual void DumpDataDocument(Document doc, LogHelper hlp)
        {
            // Documentテーブルに登録されている文書のDocumentNoを取得する。
            DocumentRecord dr = this.GetDocumentRecord(doc);

            // The same skip as for design documents: the directory is reached only when the
            // document is newer than its record.
            if (dr.Modified >= doc.Modified) return;

            // このメソッドだけディレクトリ名は呼出側から指定させず、Documentテーブルの番号から自動取得。
            string sDocumentDirectory = this.CreateDataDocumentDirectory(dr.DocumentNo);

            // Fragment.xmlのXmlWriterを作る。
            using (XmlWriter xw = this.CreateDocumentXml(sDocumentDirectory))
            {
                // 文書(doc)の内容を作る。
                this.AppendDocumentNodes(xw, doc);
            }

            // Fragment.xmlを妥当性チェックする。
            this.ValidateDocumentXml(sDocumentDirectory);

            // nsfファイルに添付されていたファイル(doc.Files)を出力する。
            this.SaveDocumentFiles(sDocumentDirectory, doc.Files);

            // ドキュメントディレクトリへのパスを作り、Document.xmlに移動させる。
            this.RenameDocumentXml(sDocumentDirectory);

            // Added or updated is counted before the user name table is updated and the record's
            // time is set.
            if (dr.IsNew)
            {
                hlp.Added++;
            }
            else
            {
                hlp.Updated++;
            }

            // ユーザーネーム参照用テーブルを更新する。
            Item itemUpdatedBy = doc.GetItem("$UpdatedBy");
            if (itemUpdatedBy != null)
            {
                // Only documents that carry a $UpdatedBy item update the user name table; its
                // Values are cast to IList<string>.
                this.lstUserName.Update((IList<string>)itemUpdatedBy.Values);
            }

            // ドキュメントレコードを更新する。
            dr.Modified = doc.Modified;
        }


        /// <summary>
        /// Documentに登録されているデータ文書のDocumentNoを元に、データ文書ディレクトリを作り
        /// 必要に応じて中身を空にして、データ文書ディレクトリを返す。
        /// </summary>
        /// <param name="iDataDocumentNo">データ文書の通し番号。</param>
        /// <returns>データ文書ディレクトリ。</returns>
        protected virtual string CreateDataDocumentDirectory(int iDataDocumentNo)
        {
            // The number is split into two three-digit levels, so only 0 to 999999 fit; at 1000000
            // the upper level would need four digits, so the method throws instead.
            if (iDataDocumentNo >= 1000000)
            {
                throw new NotSupportedException("100万件を超える文書は取得できません。");
            }

            string sDocumentDirectory = Path.Combine(sOutputDirectory, "documents");
            // The upper level is the number divided by 1000 and the lower level the remainder,
            // each zero-padded to three digits. For example, 12345 gives documents/012/345 and 7
            // gives documents/000/007.
            sDocumentDirectory = Path.Combine(sDocumentDirectory, (iDataDocumentNo / 1000).ToString("d3"));
            sDocumentDirectory = Path.Combine(sDocumentDirectory, (iDataDocumentNo % 1000).ToString("d3"));

            // The data directory is emptied or created before use, in the same way as design
            // directories.
            CleanupDirectory(sDocumentDirectory);

            // The debug helper needs the current document's directory to build image and
            // attachment paths.
            this.sDocumentDirecotryDebug = sDocumentDirectory;

            return sDocumentDirectory;
        }

        /// <summary>
        /// データ文書の継承内容をXmlWriterに書き出す。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="doc">データ文書。</param>
        protected virtual void AppendDataInherentDocumentNodes(XmlWriter xw, DataDocument doc)
        {
            // documentInherent要素ノードをXmlDataにWrite出力する。
            xw.WriteStartElement("documentInherent");

            // form要素ノードをXmlDataにWrite出力する。
            xw.WriteElementString("form", doc.Form);

            // The data document's inherent section holds only the name of its form.
            xw.WriteEndElement();
        }


        /// <summary>
        /// 文書要素の子となる文書の基本情報、ユーザー名一覧、要素一覧と継承内容をFragment.xmlに出力する。
        /// </summary>
        /// <param name="xw">Fragment.xmlのXMLWriter。</param>
        /// <param name="doc">文書。</param>
        private void AppendDocumentNodes(XmlWriter xw, Document doc)
        {
            // document要素を出力する。
            xw.WriteStartElement("document", xsDocument.TargetNamespace);

            // ID属性をXmlDataに出力する。
            xw.WriteAttributeString("id", doc.UNID);

            // refId属性をXmlDataに出力する。
            xw.WriteAttributeString("refId", doc.ParentUNID);

            // type属性をXmlDataに出力する。
            xw.WriteAttributeString("type", doc.Type.ToString());

            // 文書情報ノードを追加する。
            this.AppendInfoDocumentNodes(xw, doc);

            // readerノード一覧を追加する。
            xw.WriteStartElement("readers");
            // Readers and read-writers each get a wrapper element holding one userName element per
            // entry, and the wrapper is written even when the array is empty.
            this.AppendUserNamesDocumentNodes(xw, doc.Readers);
            xw.WriteEndElement();

            // readWriterノード一覧を追加する。
            xw.WriteStartElement("readWriters");
            this.AppendUserNamesDocumentNodes(xw, doc.ReadWriters);
            xw.WriteEndElement();

            // item要素を追加する。
            xw.WriteStartElement("items");
            // Items are written in the order doc.Items yields them; each item type picks its own
            // element name in AppendItemDocumentNodes.
            this.AppendItemsDocumentNodes(xw, doc.Items);
            xw.WriteEndElement();

            // 画像ファイルを出力する。
            xw.WriteStartElement("images");
            // doc.Files is scanned once per category, so each file is listed under images,
            // attachments or objects according to its Category. Objects are listed here, but
            // SaveDocumentFiles writes only images and attachments to disk.
            this.AppendFilesDocumentNodes(xw, doc.Files, FileCategory.Image);
            xw.WriteEndElement();

            // 添付ファイルを出力する。
            xw.WriteStartElement("attachments");
            this.AppendFilesDocumentNodes(xw, doc.Files, FileCategory.Attachment);
            xw.WriteEndElement();

            // オブジェクトファイルを出力する。
            xw.WriteStartElement("objects");
            this.AppendFilesDocumentNodes(xw, doc.Files, FileCategory.Object);
            xw.WriteEndElement();

            // 文書の種類に応じた継承内容を追加する。
            this.AppendInherentDocumentNodes(xw, doc);

            // document要素を終了する。
            xw.WriteEndElement();
        }

        /// <summary>
        /// XmlWriterに文書の基本情報の要素を出力する。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="doc">文書。</param>
        protected virtual void AppendInfoDocumentNodes(XmlWriter xw, Document doc)
        {
            // author要素を出力する。
            xw.WriteElementString("author", doc.Author);

            // created要素を出力する。
            xw.WriteStartElement("created");
            // WriteValue with a DateTime writes it in XML Schema dateTime form, not in the
            // culture-dependent form used for the Database.xml report.
            xw.WriteValue(doc.Created);
            xw.WriteEndElement();

            // updatedBy要素を作る。
            xw.WriteElementString("updatedBy", doc.UpdatedBy);

            // modified要素を出力する。
            xw.WriteStartElement("modified");
            xw.WriteValue(doc.Modified);
            xw.WriteEndElement();

            // isDefault要素を作る。
            xw.WriteStartElement("isDefault");
            // isDefault and isPrivate are written as XML booleans.
            xw.WriteValue(doc.IsDefault);
            xw.WriteEndElement();

            // isPrivate要素を作る。
            xw.WriteStartElement("isPrivate");
            xw.WriteValue(doc.IsPrivate);
            xw.WriteEndElement();
        }

        /// <summary>
        /// ユーザー名一覧ノードを追加する。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="sUserNames">ユーザー名。</param>
        protected virtual void AppendUserNamesDocumentNodes(XmlWriter xw, string[] sUserNames)
        {
            // userName要素をすべて作る。
            foreach (string sUserName in sUserNames)
            {
                // Each user name is written as its own element in array order.
                xw.WriteElementString("userName", sUserName);
            }
        }

        /// <summary>
        /// 指定したカテゴリ内のファイルの情報を出力する。
        /// </summary>
        /// <param name="xw">XML出力用XmlWriter。</param>
        /// <param name="files">保存対象のファイルのコレクション。</param>
        /// <param name="category">カテゴリ。</param>
        protected virtual void AppendFilesDocumentNodes(XmlWriter xw, ICollection<ISavable> files, FileCategory category)
        {
            // 保存対象のファイルの数だけ繰り返す。
            foreach (ISavable file in files)
            {
                // カテゴリが指定したものの場合、情報を出力する。
                if (file.Category == category)
                {
                    // file要素を開始し、属性を出力し、要素を終了する。
                    xw.WriteStartElement("file");
                    // name holds the original file name and ref the unique name used when the file
                    // is saved, so ref matches the file name SaveDocumentFiles writes under images
                    // or attachments.
                    xw.WriteAttributeString("name", file.OriginalFileName);
                    xw.WriteAttributeString("ref", file.UniqueFileName);
                    xw.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// 文書の種類に応じた継承内容をXmlWriterに書き出す。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="doc">文書。</param>
        protected virtual void AppendInherentDocumentNodes(XmlWriter xw, Document doc)
        {
            // The document type picks which inherent sections follow. The default branch casts to
            // DesignDocument, so any type that is not Document, Form or View must be a
            // DesignDocument, or the cast throws an InvalidCastException.
            switch (doc.Type)
            {
                case DocumentType.Document:
                    this.AppendDataInherentDocumentNodes(xw, (DataDocument)doc);
                    break;
                case DocumentType.Form:
                    this.AppendDesignInherentDocumentNodes(xw, (DesignDocument)doc);
                    // Forms and views get the common design section first and then their own
                    // section, both as direct children of document.
                    this.AppendFormInherentDocumentNodes(xw, (FormDocument)doc);
                    break;
                case DocumentType.View:
                    this.AppendDesignInherentDocumentNodes(xw, (DesignDocument)doc);
                    this.AppendViewInherentDocumentNodes(xw, (ViewDocument)doc);
                    break;
                default:
                    this.AppendDesignInherentDocumentNodes(xw, (DesignDocument)doc);
                    break;
            }
        }


        /// <summary>
        /// 文書のアイテムのリストノード(xmlData.xsd)に、アイテムのリスト(Document.Items)を追加する。
        /// </summary>
        /// <param name="xw">出力用XmlWriter。</param>
        /// <param name="items">アイテム。</param>
        protected virtual void AppendItemsDocumentNodes(XmlWriter xw, ICollection<Item> items)
        {
            foreach (Item item in items)
            {
                // Each item is handed on one by one; the dispatch on item type happens in
                // AppendItemDocumentNodes.
                this.AppendItemDocumentNodes(xw, item);
            }
        }

        /// <summary>
        /// アイテムのノードをアイテムの型に応じた処理グループに振り分けて生成する。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="item">アイテム。</param>
        protected virtual void AppendItemDocumentNodes(XmlWriter xw, Item item)
        {
            switch (item.Type)
            {
                case ItemType.Text:
                // Composite items share the text path, so their Value must also cast to string;
                // they also feed the rich-text debug page.
                case ItemType.Composite:
                    this.AppendTextItemDocumentNodes(xw, item);
                    break;

                case ItemType.TextList:
                    this.AppendTextListItemDocumentNodes(xw, item);
                    break;

                case ItemType.Number:
                    this.AppendNumberItemDocumentNodes(xw, item);
                    break;

                case ItemType.NumberRange:
                    this.AppendNumberRangeItemDocumentNodes(xw, item);
                    break;

                case ItemType.Time:
                    this.AppendTimeItemDocumentNodes(xw, item);
                    break;

                case ItemType.TimeRange:
                    this.AppendTimeRangeItemDocumentNodes(xw, item);
                    break;

                case ItemType.InvalidOrUnknown:
                    // InvalidOrUnknown items get an element with attributes only; any type not
                    // listed falls through to the unexpected-item path, which writes every value.
                    this.AppendNoValueItemDocumentNodes(xw, item);
                    break;

                default:
                    this.AppendUnexpectedItemDocumentNodes(xw, item);
                    break;
            }

        }

        /// <summary>
        /// 文書の文字列要素を出力する。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="item">文字列アイテム。</param>
        protected virtual void AppendTextItemDocumentNodes(XmlWriter xw, Item item)
        {
            xw.WriteStartElement("textItem");
            xw.WriteAttributeString("name", item.Name);
            xw.WriteAttributeString("type", item.Type.ToString());
            xw.WriteAttributeString("flags", item.Flags.ToString());
            // item.Value is cast to string, so a text item whose value is not a string makes the
            // cast throw.
            xw.WriteElementString("value", (string)item.Value);
            xw.WriteEndElement();

            // リッチテキスト表示用デバックヘルパーへ出力する。
            if (item is CompositeItem)
            {
                // Writing to writerDebug requires DebugStart to have opened it, which only
                // DoProcess does, so Composite items reached by another route would find
                // writerDebug unset.
                this.DebugAppendHtml((CompositeItem)item);
            }
        }

        /// <summary>
        /// 文書のテキストリスト要素を出力する。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="item">文字列アイテム。</param>
        protected virtual void AppendTextListItemDocumentNodes(XmlWriter xw, Item item)
        {
            xw.WriteStartElement("textListItem");
            xw.WriteAttributeString("name", item.Name);
            xw.WriteAttributeString("type", item.Type.ToString());
            xw.WriteAttributeString("flags", item.Flags.ToString());

            // Each list entry is written as its own value element in the order item.Values yields
            // them.
            foreach (string s in item.Values)
            {
                xw.WriteElementString("value", s);
            }
            xw.WriteEndElement();
        }

        /// <summary>
        /// 文書の数値要素を出力する。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="item">数値アイテム。</param>
        protected virtual void AppendNumberItemDocumentNodes(XmlWriter xw, Item item)
        {
            xw.WriteStartElement("numberItem");
            xw.WriteAttributeString("name", item.Name);
            xw.WriteAttributeString("type", item.Type.ToString());
            xw.WriteAttributeString("flags", item.Flags.ToString());

            // A null number writes a numberItem with no value child; otherwise WriteValue writes
            // the double in invariant XML form.
            Nullable<double> dbl = (Nullable<double>)item.Value;
            if (dbl != null)
            {
                xw.WriteStartElement("value");
                xw.WriteValue((double)dbl);
                xw.WriteEndElement();
            }
            xw.WriteEndElement();
        }

        /// <summary>
        /// 文書の数値リスト要素を出力する。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="item">数値リストアイテム。</param>
        protected virtual void AppendNumberRangeItemDocumentNodes(XmlWriter xw, Item item)
        {
            xw.WriteStartElement("numberRangeItem");
            xw.WriteAttributeString("name", item.Name);
            xw.WriteAttributeString("type", item.Type.ToString());
            xw.WriteAttributeString("flags", item.Flags.ToString());

            foreach (Nullable<double> dbl in item.Values)
            {
                // Null entries in the list are dropped, so the count of value elements can be
                // lower than the count of item.Values.
                if (dbl != null)
                {
                    xw.WriteStartElement("value");
                    xw.WriteValue((double)dbl);
                    xw.WriteEndElement();
                }
            }
            xw.WriteEndElement();
        }

        /// <summary>
        /// 文書の日付要素を出力する。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="item">日付アイテム。</param>
        protected virtual void AppendTimeItemDocumentNodes(XmlWriter xw, Item item)
        {
            xw.WriteStartElement("timeItem");
            xw.WriteAttributeString("name", item.Name);
            xw.WriteAttributeString("type", item.Type.ToString());
            xw.WriteAttributeString("flags", item.Flags.ToString());
            // Unlike numberItem, timeItem always contains a value element; it is left empty when
            // the time is null.
            xw.WriteStartElement("value");

            Nullable<DateTime> dt = (Nullable<DateTime>)item.Value;
            if (dt != null)
            {
                xw.WriteValue((DateTime)dt);
            }

            xw.WriteEndElement();
            xw.WriteEndElement();
        }

        /// <summary>
        /// 文書の日付リスト要素を出力する。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="item">日付リストアイテム。</param>
        protected virtual void AppendTimeRangeItemDocumentNodes(XmlWriter xw, Item item)
        {
            xw.WriteStartElement("timeRangeItem");
            xw.WriteAttributeString("name", item.Name);
            xw.WriteAttributeString("type", item.Type.ToString());
            xw.WriteAttributeString("flags", item.Flags.ToString());

            // Null entries are skipped as in the number list, and each remaining time is written
            // in XML Schema dateTime form.
            foreach (Nullable<DateTime> dt in item.Values)
            {
                if (dt != null)
                {
                    xw.WriteStartElement("value");
                    xw.WriteValue((DateTime)dt);
                    xw.WriteEndElement();
                }
            }
            xw.WriteEndElement();
        }

        /// <summary>
        /// 値を取得できなかったアイテムの要素を出力する。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="item">値を取得できなかったアイテム。</param>
        protected virtual void AppendNoValueItemDocumentNodes(XmlWriter xw, Item item)
        {
            // Only the name, type and flags attributes are written; no value is attempted for an
            // item whose value could not be read.
            xw.WriteStartElement("noValueItem");
            xw.WriteAttributeString("name", item.Name);
            xw.WriteAttributeString("type", item.Type.ToString());
            xw.WriteAttributeString("flags", item.Flags.ToString());
            xw.WriteEndElement();
        }

        /// <summary>
        /// 予期しない型のアイテムの要素を出力する。
        /// </summary>
        /// <param name="xw">XmlWriter。</param>
        /// <param name="item">予期しない型のアイテム。</param>
        protected virtual void AppendUnexpectedItemDocumentNodes(XmlWriter xw, Item item)
        {
            xw.WriteStartElement("unexpectedItem");
            xw.WriteAttributeString("name", item.Name);
            xw.WriteAttributeString("type", item.Type.ToString());
            xw.WriteAttributeString("flags", item.Flags.ToString());

            // Each raw value is passed to WriteValue as an object, so the writer's own type
            // conversion decides its text.
            foreach (object o in item.Values)
            {
                xw.WriteStartElement("value");
                xw.WriteValue(o);
                xw.WriteEndElement();
            }

            xw.WriteEndElement();
        }

        /// <summary>
        /// 指定したコレクション内の画像ファイルと添付ファイルを、
        /// カテゴリごとのディレクトリに分けて保存する。
        /// </summary>
        /// <param name="sDirectory">文書ディレクトリへのパス。</param>
        /// <param name="files">保存対象のファイルのコレクション。</param>
        protected virtual void SaveDocumentFiles(string sDirectory, ICollection<ISavable> files)
        {
            // 保存対象のファイルの数だけ繰り返す。
            foreach (ISavable file in files)
            {
                // カテゴリがImageかAttachmentでない場合、次の項目に行く。
                string topDir;

                // Images go to images and attachments to attachments under the document directory;
                // every other category is skipped with continue.
                switch (file.Category)
                {
                    case FileCategory.Image:
                        topDir = "images";
                        break;
                    case FileCategory.Attachment:
                        topDir = "attachments";
                        break;
                    default:
                        continue;
                }

                // ファイルを出力するディレクトリなければ作る。
                string sFileNameDirectory = Path.Combine(sDirectory, topDir);
                // The category directory is created only when a file of that category exists, so
                // documents without images or attachments get no empty folders.
                if (!Directory.Exists(sFileNameDirectory))
                {
                    Directory.CreateDirectory(sFileNameDirectory);
                }

                // ファイルをディレクトリの下に保存する。
                string path = Path.Combine(sFileNameDirectory, file.UniqueFileName);
                // The file is saved under its unique name, the same name written to the ref
                // attribute in Fragment.xml.
                file.SaveTo(path);
            }
        }
        #endregion
		
			
        /// <summary>
        /// フォント置換指定を取得または設定する。
        /// </summary>
        public string FontMappings
        {
            get
            {
                return this.sFontMappings;
            }
            set
            {
                // The setting is stored as raw text and parsed only when DumpDatabase calls
                // CreateFontMappingsDictionary.
                this.sFontMappings = value;
            }
        }
        // フォント置換。
        private string sFontMappings = "";

        /// <summary>
        /// フォント置換テーブルを取得する。
        /// 
        /// <para>設定値のフォーマットは次のとおり。</para>
        /// <para>各エントリの前後の空白は無視される。</para>
        /// <para>エントリの値は、カンマで区切って２つのトークンから構成される</para>
        /// <para>第１トークンは変換元のフォント　名をといい、長さゼロではならない。</para>
        /// <para>第２トークンは変換先のフォント名といい、長さゼロではならない。</para>
        /// 
        /// <para>エントリの例</para>
        /// <para>ＭＳ Ｐゴシック, MS PGothic</para>
        /// <para>ＭＳ　Ｐゴシック, MS PGothic</para>
        /// 
        /// <para>変換元フォント名はユニークでならない。変換先フォント名がユニークであることは問わない。</para>
        /// 
        /// <para>複数のエントリは、複数行で構成される。</para>
        /// <para>各エントリは改行で区切られる。</para>
        /// </summary>
        /// <returns>フォント置換テーブル。</returns>
        private IDictionary<string, string> CreateFontMappingsDictionary()
        {
            // An empty or blank setting, including the default "", gives an empty dictionary.
            IDictionary<string, string> dic = new Dictionary<string, string>();

            // Splitting on both CR and LF leaves an empty string between each CR and LF pair;
            // those blank pieces are skipped by the length check below.
            foreach (string sLine in this.sFontMappings.Split('\r', '\n'))
            {
                string s = sLine.Trim();
                if (s.Length == 0) continue;

                string[] parts = s.Split(',');

                // Exactly one comma is required: "a, b" gives the pair a to b, while "a" or "a, b,
                // c" throws.
                if (parts.Length != 2)
                {
                    throw new ApplicationException("フォント変換の設定でエラーです。各エントリは１つのカンマで区切ります。");
                }

                parts[0] = parts[0].Trim();
                parts[1] = parts[1].Trim();

                // After trimming, both names must be non-empty, so " , b" throws.
                if (parts[0].Length == 0 || parts[1].Length == 0)
                {
                    throw new ApplicationException("フォント変換の設定でエラーです。フォント名が指定されていません。");
                }

                // The source name is the key and must be unique under the dictionary's default
                // case-sensitive comparison; repeated target names are allowed.
                if (dic.Keys.Contains(parts[0]))
                {
                    throw new ApplicationException("フォント変換の設定でエラーです。変換元フォント名がユニークではありません。");
                }

                dic.Add(parts[0], parts[1]);
            }

            return dic;
        }
		
        /// <summary>
        /// 文書の一覧取得と変換処理を行う。
        /// </summary>
        /// <param name="logger">ログ出力ヘルパー。</param>
        public override void DoProcess(LogWriter logger)
        { 
            // リッチテキスト表示用のデバック機能。
            DebugStart();

            // 変換処理で例外が発生した場合もデバッグ出力を終了して保存する。
            try
            {
                // The finally block closes the debug page even when the base run throws, so the
                // writer opened by DebugStart is always closed.
                base.DoProcess(logger);
            }
            finally
            {
                DebugEnd();
            }
        }

        /// <summary>
        /// リッチテキストのデバッグ出力を開始する。
        /// </summary>
        private void DebugStart()
        {
            string sPath = Path.Combine(this.sOutputDirectory, "RichText.htm");
            // RichText.htm in the output directory is overwritten each run and written with code
            // page 932.
            this.writerDebug = new StreamWriter(sPath, false, Encoding.GetEncoding(932));

            // The opening tags here and the closing tags in DebugEnd frame every block that
            // DebugAppendHtml writes in between.
            this.writerDebug.WriteLine("<html><body>");
        }

        /// <summary>
        /// リッチテキストのデバック出力を終了して保存する。
        /// </summary>
        private void DebugEnd()
        {
            this.writerDebug.WriteLine("</body></html>");
            // Close flushes the buffered HTML and releases the file.
            this.writerDebug.Close();
        }

        /// <summary>
        /// リッチテキストのアイテムのテキストをデバッグ出力する。
        /// </summary>
        /// <param name="item">アイテム。</param>
        private void DebugAppendHtml(CompositeItem item)
        {
            // Each composite item gets an outer block, a header with the document UNID and item
            // name, and a blue-bordered block with the item's text.
            this.writerDebug.WriteLine("<div>");

            // 文書ID、アイテム名。
            this.writerDebug.Write("<div style='margin-top:20px;'>");
            this.writerDebug.Write(item.Document.UNID);
            this.writerDebug.Write(" - ");
            this.writerDebug.Write(item.Name);
            this.writerDebug.WriteLine("</div>");


            // アイテム本文。
            this.writerDebug.WriteLine("<div style='border:solid 1px blue;'>");
            DocumentPlaceHolder place = new DocumentPlaceHolder();
            // Attachment and image formats point into the current document's directory via
            // sDocumentDirecotryDebug, and each format holds a {0} slot; the resource format is
            // relative instead.
            place.AttachmentUrlFormat = Path.Combine(this.sDocumentDirecotryDebug, @"attachments\{0}");
            place.ImageUrlFormat = Path.Combine(this.sDocumentDirecotryDebug, @"images\{0}");
            place.ResorceUrlFormat = @"..\images\{0}";
            // Links are set to Disabled for this debug page.
            place.LinkSetting = LinkSettingType.Disabled;

            string sText = (string)item.Value;
            // The item text, cast to string, is passed to DocumentPlaceHolder.Replace with the
            // formats set above, and the result is written into the page as is.
            sText = place.Replace(sText);

            this.writerDebug.WriteLine(sText);
            this.writerDebug.WriteLine("</div>");

            this.writerDebug.WriteLine("</div>");
        }

        /// <summary>
        /// リッチテキストのHTMLをテキストに変換する。
        /// </summary>
        /// <param name="sHtml">HTML。</param>
        /// <returns>テキスト。</returns>
        private string DebugHtmlToText(string sHtml)
        {
            sHtml = sHtml.Replace(@"<br>", "\r\n");
            sHtml = sHtml.Replace(@"<p ", "\r\n<p ");

            StringBuilder sb = new StringBuilder();
            bool isInTag = false;
            bool isInQuote = false;
            bool isEscape = false;
            char cQuote = '"';

            foreach (char c in sHtml.ToCharArray())
            {
                if (isInTag)
                {
                    if (isInQuote)
                    {
                        if (isEscape)
                        {
                            isEscape = false;
                        }
                        else if (c == '\\')
                        {
                            isEscape = true;
                        }
                        else if (c == cQuote)
                        {
                            isInQuote = false;
                        }
                    }
                    else if (c == '"' || c == '\'')
                    {
                        isInQuote = true;
                        cQuote = c;
                    }
                    else if (c == '>')
                    {
                        isInTag = false;
                    }
                }
                else if (c == '<')
                {
                    isInTag = true;
                }
                else
                {
                    sb.Append(c);
                }
            }

            string sRet = sb.ToString();
            // Leading line breaks, added for a <p at the start, are removed. Entities are decoded
            // only after the tags are gone, so a decoded &lt; can never be taken for the start of
            // a tag.
            sRet = sRet.TrimStart('\r', '\n');
            sRet = System.Web.HttpUtility.HtmlDecode(sRet);

            return sRet;
        }
    }
}
