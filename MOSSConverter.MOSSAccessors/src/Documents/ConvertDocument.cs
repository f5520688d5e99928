/*
 * Converts Notes documents into SharePoint list items through subclasses that implement
 * AddDocument; NewInstance picks the subclass from the list template type. A caller configures an
 * instance through write-only properties (form row, DocumentReader, site, logger, flags) and reads
 * the result counters through get-only properties. GetLibCommonInfo reads the creator, modifier,
 * dates and title of the current document into protected fields. AddUNID and AddOrgFileName write
 * values into fixed columns. AddListItemACL grants item permissions using roles from GetOssRole.
 * HtmlToText and GetKeywordValue transform field values. Helpers report -1 for success and -2 for
 * error as int.
 */
#region Using

using System;
using System.Web;
using System.Xml;
using System.Text;
using System.Collections;
using SPO = Microsoft.SharePoint;
using Utilities = Microsoft.SharePoint.Utilities;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.ConverterUtilities;
using MOSSConverter.MOSSAccessors.Beans;
using MOSSConverter.MOSSAccessors.Designs;

#endregion

namespace MOSSConverter.MOSSAccessors.Documents {
	/// <summary>
	/// ドキュメント変換用の抽象クラス
	/// </summary>
	public abstract class ConvertDocument {
		#region define

    /// <summary>
    /// 変換ステータスの定義
    /// </summary>
    public enum DocumentConvertStatus {

      /// <summary>
      /// 変換正常終了
      /// </summary>
      CONVERT_SUCCESS = -1,

      /// <summary>
      /// 変換エラー
      /// </summary>
      CONVERT_ERROR = -2,

      /// <summary>
      /// 変換警告
      /// </summary>
      CONVERT_WARNING = -3,

      /// <summary>
      /// 変換何もせず
      /// </summary>
      CONVERT_NOP = -4,
    }

    #endregion define

    #region Define Const Field

    /// <summary>添付ファイル用保存フォルダ名</summary>
    protected const string ATTCHMENT_FOLDER_NAME = "attachments";

    /// <summary>画像ファイル用保存フォルダ名</summary>
    protected const string IMAGE_FOLDER_NAME     = "images";

    /// <summary>作成者</summary>
    protected const string ITEM_CREATER          = "作成者";

    /// <summary>作成者</summary>
    protected const string ITEM_CONTRIBUTER      = "作成者";

    /// <summary>更新者</summary>
    protected const string ITEM_UPDATER          = "更新者";

    /// <summary>作成日時</summary>
    protected const string ITEM_CREATED          = "作成日時";

    /// <summary>作成日時</summary>
    protected const string ITEM_CONTRIBUTED      = "作成日時";

    /// <summary>更新日時</summary>
    protected const string ITEM_UPDATED          = "更新日時";

    /// <summary>最終更新日時</summary>
    protected const string ITEM_LASTUPDATED      = "最終更新日時";

    /// <summary>ユーザロール名</summary>
    protected const string USER_ROLES            = "閲覧者";

    /// <summary>デフォルトユーザID</summary>
    protected const string DEFAULT_USER_ID       = "1";

    /// <summary>文字列の区切り文字（半角カンマ）</summary>
    protected const string SPLIT_STRING          = ",";

    /// <summary>文字列の結合用</summary>
    protected const string CONBINE_STRING        = ";#";

    /// <summary>Query문 전반부 시작 문자열</summary>
    protected const string QUERY_BEGIN_START     = "<Where><Eq><FieldRef Name='";

    /// <summary>Query문 전반부 종료 문자열</summary>
    protected const string QUERY_BEGIN_END       = "'/><Value Type='Text'>";

    /// <summary>Query문 후반부 문자열</summary>
    protected const string QUERY_END             = "</Value></Eq></Where>";

		#endregion Define Const Field

		#region Define Field

    /// <summary>対象リスト行</summary>
    protected ConverterSchemas.OSSConvertEntryDataSet.ConvertEntryListRow _EntryListRow;

    /// <summary>対象フォーム行</summary>
    protected ConverterSchemas.OSSConvertEntryDataSet.ConvertFormListRow _EntryFormListRow;

    /// <summary>ドキュメントリーダー</summary>
    protected DocumentReader _DocReader;

    /// <summary>対象リスト</summary>
    protected SPO.SPList _MyList;

    /// <summary>対象サイト</summary>
    protected SPO.SPWeb _MyWebSite;

    /// <summary>ログライター</summary>
    protected LogWriter _Logger;

    /// <summary>バージョン管理有無</summary>
    protected bool _IsEnableVersioning;

    /// <summary>ユーザ変換有無</summary>
    protected bool _IsConvertUser;

    /// <summary>アクセス権設定有無</summary>
    protected bool _IsEveryItemAccessConvert;

    /// <summary>アクセス権に付与する役割：ユニークロール有無</summary>
    protected bool _IsCreateUniqueRole;

    /// <summary>ユーザ変換失敗時の代行作成者ユーザの設定有無</summary>
    protected bool _IsConvertDefaultUser;

    /// <summary>子サイトの検索有無</summary>
    protected bool _IsSearchEnableWeb;

    /// <summary>リストアイテム更新有無</summary>
    protected bool _IsUpdateListItem;

    /// <summary>ファイルチェック有無</summary>
    protected bool _IsInvalidCheck;

    /// <summary>ドキュメントライブラリ形式の拡張子チェック有無</summary>
    protected bool _IsDocLibExtCheck;

    /// <summary>イメージライブラリ形式の拡張子チェック有無</summary>
    protected bool _IsPicLibExtCheck;

    /// <summary>総文書数</summary>
    protected int _DocumentConvertTotalCount;

    /// <summary>追加文書数</summary>
    protected int _DocumentConvertAddCount;

    /// <summary>更新文書数</summary>
    protected int _DocumentConvertUpdateCount;

    /// <summary>警告文書数</summary>
    protected int _DocumentConvertWarningCount;

    /// <summary>エラー文書数</summary>
    protected int _DocumentConvertErrorCount;

    /// <summary>添付可能な最大ファイルサイズ</summary>
    protected long _AttachFileSize;

    /// <summary>添付ファイル変換の合計サイズ</summary>
    protected long _AttachFileTotalSize;

    /// <summary>作成者</summary>
    protected SPO.SPUser _UserDocCreatedBy;

    /// <summary>更新者</summary>
    protected SPO.SPUser _UserDocModifiedBy;

    /// <summary>作成日</summary>
    protected DateTime _DtDocCreated;

    /// <summary>更新日</summary>
    protected DateTime _DtDocModified;

    /// <summary>ドキュメントのタイトル</summary>
    protected string _DocTitle;

    /// <summary>一時保存ディレクトリのファイルパス</summary>
    protected string _TargetDir;

    /// <summary>リンク変換先</summary>
    protected LinkSettingType _LinkSetting;

    /// <summary>ドキュメントリンク用の検索URL</summary>
    protected string _DocLinkSearchURL;

    /// <summary>サーバURL</summary>
    protected string _ServerURL;

    /// <summary>分析情報</summary>
    protected Hashtable _DesignIndex;

    /// <summary>ワイルドカードとスプリットの文字</summary>
    protected char[] SPLIT_CHAR = new Char[] { ',' };

    #endregion Define Field

		#region Define Property

    /// <summary>
    /// ExcelファイルのリストRowをセットする
    /// </summary>
    public virtual ConverterSchemas.OSSConvertEntryDataSet.ConvertEntryListRow EntryList {
      // Write-only, as are the other setters: there is no getter, so a subclass reads the stored
      // value through the protected underscore field.
      set { _EntryListRow = value; }
    }

    /// <summary>
    /// ExcelファイルのフォームRowをセットする
    /// </summary>
    public virtual ConverterSchemas.OSSConvertEntryDataSet.ConvertFormListRow EntryFormList {
      // GetDocumentTitle walks this row's field rows and GetKeywordValue reads its FormID. If it
      // is null, GetDocumentTitle logs and returns an empty title, and GetKeywordValue returns an
      // empty string unless _DesignIndex is also null.
      set { _EntryFormListRow = value; }
    }

    /// <summary>
    /// ドキュメントリーダーをセットする
    /// </summary>
    public virtual DocumentReader DocReader {
      // Every per-document helper here reads through this reader: the ID, author, updater, dates
      // and items. It must point at the current document before GetLibCommonInfo, AddUNID or
      // GetDocumentTitle runs, or they read another document's data.
      set { _DocReader = value; }
    }

    /// <summary>
    /// 対象リストをセットする
    /// </summary>
    public virtual SPO.SPList List {
      set { _MyList = value; }
    }

    /// <summary>
    /// 対象サイトをセットする
    /// </summary>
    public virtual SPO.SPWeb WebSite {
      // GetLibCommonInfo uses this site for user lookups and GetOssRole uses it for
      // role-definition lookups by name. The role names from DesignUtilities must therefore exist
      // on this site.
      set { _MyWebSite = value; }
    }

    /// <summary>
    /// ログライターをセットする
    /// </summary>
    public virtual LogWriter Logger {
      // Every catch block in this class calls the logger without a null check, so it must be set
      // before any helper runs.
      set { _Logger = value; }
    }

    /// <summary>
    /// バージョン管理有無をセットする
    /// </summary>
    public virtual bool IsEnableVersioning {
      set { _IsEnableVersioning = value; }
    }

    /// <summary>
    /// ユーザー変換有無をセットする
    /// </summary>
    public virtual bool IsConvertUser {
      // When false, GetLibCommonInfo skips Notes name conversion entirely and assigns the default
      // user as both creator and modifier.
      set { _IsConvertUser = value; }
    }

    /// <summary>
    /// 全てのアイテムにアクセス権付与有無をセットする
    /// </summary>
    public virtual bool IsEveryItemAccessConvert {
      // When true, AddListItemACL breaks inheritance on an item that still inherits and has at
      // least one reader or writer entry. When false, an inheriting item is left as it is, and
      // users not found in its assignments are skipped unless the name lookup throws an
      // SPException, which still leads to an add.
      set { _IsEveryItemAccessConvert = value; }
    }

    /// <summary>
    /// アクセス権に付与する役割：ユニークロール有無をセットする
    /// </summary>
    public bool IsCreateUniqueRole {
      // GetOssRole uses this to choose between the unique role names from
      // DesignUtilities.UniqueRoleStrings and the default names from
      // DesignUtilities.DefaultRoleStrings.
      set { _IsCreateUniqueRole = value; }
    }

    /// <summary>
    /// ユーザ変換の代行ユーザ作成の有無をセットする
    /// </summary>
    public virtual bool IsConvertDefaultUser {
      // In GetLibCommonInfo this decides what happens when the creator or modifier lookup fails:
      // fall back to the default user and add one warning, or turn the return code into -2.
      set { _IsConvertDefaultUser = value; }
    }

    /// <summary>
    /// 子サイトの検索有無をセットする
    /// </summary>
    public virtual bool IsSearchEnableWeb {
      // Passed through unchanged to the CommonFunctions user lookups and default-user lookups in
      // GetLibCommonInfo.
      set { _IsSearchEnableWeb = value; }
    }

    /// <summary>
    /// リストアイテム更新の有無をセットする
    /// </summary>
    public virtual bool IsUpdateDocument {
      // The property name and its field differ: IsUpdateDocument writes _IsUpdateListItem.
      set { _IsUpdateListItem = value; }
    }

    /// <summary>
    /// NotesのドキュメントのFileName変換中の、不正文字のチェック有無をセットする
    /// </summary>
    public virtual bool IsInvalidFileNameCheck {
      set { _IsInvalidCheck = value; }
    }

    /// <summary>
    /// ドキュメントライブラリ形式の拡張子チェック有無をセットする
    /// </summary>
    public virtual bool IsDocLibExtCheck {
      set { _IsDocLibExtCheck = value; }
    }

    /// <summary>
    /// イメージライブラリ形式の拡張子チェック有無をセットする
    /// </summary>
    public virtual bool IsPicLibExtCheck {
      set { _IsPicLibExtCheck = value; }
    }

    /// <summary>
    /// 添付可能な最大ファイルサイズをセットする
    /// </summary>
    public virtual long AttachFileMaxSize {
      // Holds only the per-file limit; the running sum is kept separately in _AttachFileTotalSize,
      // which InitializeCounter resets.
      set { _AttachFileSize = value; }
    }

    /// <summary>
    /// 一時保存ディレクトリのファイルパスをセットする
    /// </summary>
    public virtual string TargetDir {
      set { _TargetDir = value; }
    }

    /// <summary>
    /// ドキュメントリンク用の検索URLをセットする
    /// </summary>
    public virtual string DocumentSearchUrl {
      set { _DocLinkSearchURL = value; }
    }

    /// <summary>
    /// サーバURLをセットする
    /// </summary>
    public virtual string ServerURL {
      set { _ServerURL = value; }
    }

    /// <summary>
    /// リンク変換先の対象情報をセットする
    /// </summary>
    public virtual LinkSettingType LinkSetting {
      set { _LinkSetting = value; }
    }

    /// <summary>
    /// 分析情報をセットする
    /// </summary>
    public virtual Hashtable DesignIndex {
      // Maps a form ID to a NotesFormBean. GetKeywordValue returns an empty string straight away
      // when this is null.
      set { _DesignIndex = value; }
    }

    /// <summary>
    /// 総文書数の情報を取得する
    /// </summary>
    public int ConvertDocumentTotal {
      // The counters are read-only to callers. InitializeCounter sets them to zero, and
      // GetLibCommonInfo adds to the warning count each time a user falls back to the default.
      get {return _DocumentConvertTotalCount;}
    }

    /// <summary>
    /// 追加文書数の情報を取得する
    /// </summary>
    public int ConvertDocumentAdd {
      get {return _DocumentConvertAddCount;}
    }

    /// <summary>
    /// 更新文書数の情報を取得する
    /// </summary>
    public int ConvertDocumentUpdate {
      get {return _DocumentConvertUpdateCount;}
    }

    /// <summary>
    /// 警告文書数の情報を取得する
    /// </summary>
    public int ConvertDocumentWarning {
      get {return _DocumentConvertWarningCount;}
    }

    /// <summary>
    /// エラー文書数の情報を取得する
    /// </summary>
    public int ConvertDocumentError {
      get {return _DocumentConvertErrorCount;}
    }

    #endregion Define Property

    #region Define Public Method

    /// <summary>
    /// ドキュメントを変換して追加する
    /// </summary>
    public abstract void AddDocument();

    /// <summary>
    /// 変換クラスのインスタンスの生成する
    /// </summary>
    /// <param name="lstTemplateType">リストの型</param>
    /// <returns>ドキュメント変換用のクラスのインスタンス</returns>
    public static ConvertDocument NewInstance(SPO.SPListTemplateType lstTemplateType) {

      // Starts from null, but every switch branch assigns an instance, including the default
      // branch, so the method never returns null.
      ConvertDocument convertDoc = null;

      // Any template other than the three named ones, including custom list types, gets the
      // generic converter.
      switch(lstTemplateType) {

        // ディスカッションボード
        case SPO.SPListTemplateType.DiscussionBoard:
          convertDoc = new ConvertDocumentToDiscussion();
          break;

        // ドキュメントライブラリ
        case SPO.SPListTemplateType.DocumentLibrary:
          convertDoc = new ConvertDocumentToDocLib();
          break;

        // 画像ライブラリ
        case SPO.SPListTemplateType.PictureLibrary:
          convertDoc = new ConvertDocumentToPicLib();
          break;

        // それ以外
        default:
          convertDoc = new ConvertDocumentToGeneric();
          break;
      }

      return convertDoc;
    }

    /// <summary>
    /// UNIDを新規列にセットする
    /// </summary>
    /// <param name="myListItem">リストアイテム</param>
    /// <returns>on success -1; on failure -2</returns>
    protected int AddUNID(SPO.SPListItem myListItem) {

      // Only the item's in-memory value is set. Nothing in this method calls Update on the item,
      // so the value is stored only if the caller saves the item afterwards.
      SPO.SPField fieldID      = null;
      bool        isFieldRo    = false; //現在読み取り専用だったかどうかを記録するフラグ
      int         iReturnValue = (int)DocumentConvertStatus.CONVERT_SUCCESS;

      try {
        // The field is looked up by its display name. If the list has no such column the lookup
        // throws, the catch logs it and the method returns -2, so the column must exist before
        // documents are converted.
        fieldID   = myListItem.Fields["Notesの文書ID(UNID)"]; // UNIDの書き込み先フィールド
        isFieldRo = fieldID.ReadOnlyField;                                   // 現在、読み取り専用フィールドかどうかを記録しておく
        fieldID.ReadOnlyField = false;                                       // 読み取り専用でないものとして書き込みオブジェクトにセットする
        myListItem["Notesの文書ID(UNID)"] = _DocReader.GetID();  // ドキュメントを取得して、ID(UNID)をセットする 
        fieldID.ReadOnlyField = isFieldRo;                                   // もとが読み取り専用なら、再び戻しておく
      }
      catch(Exception ex) {

        // UNIDのセットに失敗
        _Logger.WriteException(
          LogWriter.LogLevel.Simple,
          LogWriter.LogMessageType.Document,
          "Notesの文書ID(UNID)",
          "Notesの文書ID(UNID)",
          LogWriter.MessageLevel.Error,
          "AddUNID()",
          ex);
        // The exception is logged and swallowed; the caller learns of the failure only from the -2
        // return value.
        iReturnValue = (int)DocumentConvertStatus.CONVERT_ERROR;
      }

      return iReturnValue;
    }

    /// <summary>
    /// オリジナルファイル名を新規列にセットする
    /// </summary>
    /// <param name="myListItem">リストアイテム</param>
    /// <param name="strFileName">ファイル名</param>
    /// <returns>on success -1; on failure -2</returns>
    protected int AddOrgFileName(SPO.SPListItem myListItem, string strFileName) {

      // Follows the same pattern as AddUNID, but writes a value supplied by the caller into the
      // original-file-name column, and returns -1 or -2 in the same way.
      SPO.SPField fieldID      = null;
      bool        isFieldRo    = false; //現在読み取り専用だったかどうかを記録するフラグ
      int         iReturnValue = (int)DocumentConvertStatus.CONVERT_SUCCESS;

      try {
        fieldID   = myListItem.Fields["Notesのオリジナルファイル名(OrgFileName)"]; // ファイル名の書き込み先フィールド
        isFieldRo = fieldID.ReadOnlyField;                                                        // 現在、読み取り専用フィールドかどうかを記録しておく
        fieldID.ReadOnlyField = false;                                                            // 読み取り専用でないものとして書き込みオブジェクトにセットする
        myListItem["Notesのオリジナルファイル名(OrgFileName)"] = strFileName;          // オリジナルファイル名をセットする 
        fieldID.ReadOnlyField = isFieldRo;                                                        // もとが読み取り専用なら、再び戻しておく
      }
      catch(Exception exc) {

        // オリジナルファイル名のセットに失敗
        _Logger.WriteException(
          LogWriter.LogLevel.Simple,
          LogWriter.LogMessageType.Document,
          "Notesのオリジナルファイル名(OrgFileName)",
          "Notesのオリジナルファイル名(OrgFileName)",
          LogWriter.MessageLevel.Error,
          "AddOrgFileName()",
          exc);
        iReturnValue = (int)DocumentConvertStatus.CONVERT_ERROR;
      }

      return iReturnValue;
    }

    /// <summary>
    /// ドキュメントのタイトルを返す
    /// </summary>
    /// <param name="itemsNode">ドキュメントのノード</param>
    /// <returns>ドキュメントのタイトル</returns>
    protected string GetDocumentTitle(XmlNode itemsNode) {

      // The title comes from the Notes field mapped to a SharePoint title column. It is fetched
      // through _DocReader.GetItem, cut to 50 characters, and then stripped of CR and LF
      // characters.
      XmlNode nodeTitle      = null;
      string  strTitle       = null;
      string  strNtsField    = string.Empty;
      string  strField       = string.Empty;
      string  returnWord     = string.Empty;
      // isExists becomes true only when a converted mapping row targets タイトル, Title or 件名. While
      // it stays false, strTitle stays null.
      bool    isExists       = false;
      
      //初期化
      int     iCheck = 0;

      try {

        // ドキュメント定義のフォームに対応する、ドキュメント用フィールドの定義
        foreach(ConverterSchemas.OSSConvertEntryDataSet.ConvertDocumentFieldListRow row in _EntryFormListRow.GetConvertDocumentFieldListRows()) {

          // Rows whose ConvertField is false are skipped even when they target a title column. The
          // loop breaks on the first match, so a later title mapping is never used.
          if(row.ConvertField) {
            strNtsField = row.NtsDocField;
            strField    = row.SpsListField;

            if(strField == "タイトル" || strField == "Title" || strField == "件名") {
              isExists = true;
              break;
            }
          }
        }

        // フィールドに「件名」と入っていれば
        if(isExists && strNtsField != "") {

          // No matching row, or a matching row with an empty Notes field name, leaves strTitle
          // null. The method then returns null, because the clean-up at the end only runs on a
          // non-empty string.
          try {
            // The element name and the condition constant from DocumentReader are joined into one
            // selector string, and the Notes field name is passed separately as its value.
            nodeTitle = _DocReader.GetItem(
              DocumentReader.ELEMENT_TEXTITEM + DocumentReader.WHERE_CONDITION,
              strNtsField);

            if(nodeTitle != null) {
              strTitle = nodeTitle.InnerText;
            }

            if(strTitle != null) {
              // Truncation to 50 characters happens before line breaks are removed, so the result
              // can be shorter than 50. For example, 50 characters that contain one CRLF pair come
              // back as 48.
              if(strTitle.Length > 50) {
                strTitle = strTitle.Substring(0, 50);
              }
            }
            else {
              // A matching field that has no node gives an empty string here, not null.
              strTitle = "";
            }
          }
          catch(Exception ex) {

            // タイトルの取得に失敗
            _Logger.WriteException(
              LogWriter.LogLevel.Simple,
              LogWriter.LogMessageType.DocField,
              strNtsField,
              strField,
              LogWriter.MessageLevel.Error,
              "GetDocumentTitle()",
              ex);
            // A failed item read is logged against both the Notes field and the list field, and
            // the title becomes empty rather than null.
            strTitle = "";
          }
        }
      }
      catch(Exception exc) {

        // タイトルの取得に失敗
        _Logger.WriteException(
          LogWriter.LogLevel.Simple,
          LogWriter.LogMessageType.DocField,
          strNtsField,
          strField,
          LogWriter.MessageLevel.Error,
          "GetDocumentTitle()",
          exc);
        strTitle = "";
      }

      // Null and empty titles skip both loops and are returned as they are: null stays null and
      // empty stays empty.
      if(strTitle != null && strTitle != "") {

        // 検索キーワードに改行が含まれるとサーチエラー8000040Eが発生するため、取り除く
        // CR換算
        iCheck = strTitle.IndexOf("\r");
        // Each pass removes the first CR by joining the text before and after it, then searches
        // again. For example, 'A\rB\rC' becomes 'AB\rC' and then 'ABC'.
        while(iCheck >= 0) {
          returnWord = strTitle.Substring(0, iCheck);
          returnWord += strTitle.Substring(iCheck + 1);
          strTitle = returnWord;
          iCheck = strTitle.IndexOf("\r");
        }
        // LF換算
        iCheck = strTitle.IndexOf("\n");
        // The LF pass runs after the CR pass, so a CRLF pair is removed in two steps: 'A\r\nB'
        // becomes 'A\nB' and then 'AB'.
        while(iCheck >= 0) {
          returnWord = strTitle.Substring(0, iCheck);
          returnWord += strTitle.Substring(iCheck + 1);
          strTitle = returnWord;
          iCheck = strTitle.IndexOf("\n");
        }
      }

      // 改行を削除したタイトルを返す
      return strTitle;
    }

    /// <summary>
    /// 変換件数表示用のカウンタを初期化する
    /// </summary>
    protected void InitializeCounter() {

      // Call this before a run starts. The count properties report whatever has built up since the
      // last call, and the attachment size total is cleared along with them.
      _DocumentConvertTotalCount  = 0;
      _DocumentConvertAddCount    = 0;
      _DocumentConvertUpdateCount = 0;
      _DocumentConvertWarningCount = 0;
      _DocumentConvertErrorCount  = 0;
      _AttachFileTotalSize        = 0;
    }

    /// <summary>
    /// 作成日時、更新日時、作成者、更新者等の基本情報を取得する
    /// </summary>
    /// <returns>on success -1; on failure -2</returns>
    protected int GetLibCommonInfo() {

      // Returns -1 or -2 as an int. A default-user fallback does not change this value; it raises
      // _DocumentConvertWarningCount instead.
      int    returnCode      = (int)DocumentConvertStatus.CONVERT_SUCCESS;
      string notesAuthor     = string.Empty;
      string authorString    = string.Empty;
      string notesLastUpdate = string.Empty;

      // The creator block and the updater block run one after the other and write the same
      // returnCode. A creator failure is therefore not undone by a successful updater lookup, and
      // both blocks finish before the early return below.
      if(_IsConvertUser) {

        // ドキュメントの作成者をユーザオブジェクトで取得する
        // 文書の作成者のユーザの情報を取得
        try {

          // ドキュメントの作成者のドメインユーザを取得
          try {
            // GetAuthor and ConvertNotesNameToWindows share one try block. An exception from
            // either is logged and sets authorString to null, which sends control to the
            // default-user branch below.
            notesAuthor = _DocReader.GetAuthor();
            authorString = CommonFunctions.ConvertNotesNameToWindows(notesAuthor);
          }
          catch(Exception ex) {

            // 作成者のドメインユーザ名が取得できなかったら
            _Logger.WriteEntry(
              LogWriter.LogLevel.Simple,
              LogWriter.LogMessageType.User,
              notesAuthor,
              "",
              LogWriter.MessageLevel.Error,
              "GetLibCommonInfo()",
              "Notesの作成者からドメインユーザ名を取得できませんでした。");

            _Logger.WriteException(
              LogWriter.LogLevel.Detail,
              LogWriter.LogMessageType.User,
              notesAuthor,
              "",
              LogWriter.MessageLevel.Error,
              "GetLibCommonInfo()",
              ex);
            authorString = null;
          }

          // ドメインユーザの取得ができていたら
          if(authorString != null) {

            // 書き込み先リストに対応するユーザが存在するか、チェックを開始
            _Logger.WriteEntry(
              LogWriter.LogLevel.Detail,
              LogWriter.LogMessageType.User,
              notesAuthor,
              authorString,
              LogWriter.MessageLevel.Information,
              "GetLibCommonInfo()",
              "文書作成者を変換します。");

            // (1) 作成者オブジェクト取得
            // Windowsに対して取得したNotesユーザに対応するSPユーザを取得する
            _UserDocCreatedBy = CommonFunctions.GetSPSUserObject(
              _MyWebSite,
              notesAuthor,
              _IsSearchEnableWeb,
              _Logger);


            // The SharePoint lookup receives the Notes name, not authorString. authorString only
            // decides whether the lookup is attempted and appears in the log. A null result means
            // no matching user was found.
            if(_UserDocCreatedBy == null) {

              // With fallback on, the document goes ahead with the default user and one warning.
              // The creator and the modifier can each add one, so a document whose two users both
              // fall back adds 2 to the warning count.
              if(_IsConvertDefaultUser) {
                _UserDocCreatedBy = CommonFunctions.GetDefaultUserObject(_MyWebSite, _IsSearchEnableWeb, _Logger);

                _Logger.WriteEntry(
                  LogWriter.LogLevel.Simple,
                  LogWriter.LogMessageType.User,
                  notesAuthor,
                  notesAuthor,
                  LogWriter.MessageLevel.Warning,
                  "GetLibCommonInfo()",
                  "文書作成者を取得できなかったため、リストのデフォルトユーザーで登録します。");

                _DocumentConvertWarningCount++;
              }
              else {
                // Without fallback, a null lookup marks the result as -2. The modifier is still
                // resolved before the early return that follows both blocks.
                returnCode = (int)DocumentConvertStatus.CONVERT_ERROR;
              }
            }
          }
          else {

            if(_IsConvertDefaultUser) {
              _UserDocCreatedBy = CommonFunctions.GetDefaultUserObject(_MyWebSite, _IsSearchEnableWeb, _Logger);

              _Logger.WriteEntry(
                LogWriter.LogLevel.Simple,
                LogWriter.LogMessageType.User,
                notesAuthor,
                notesAuthor,
                LogWriter.MessageLevel.Warning,
                "GetLibCommonInfo()",
                "文書作成者のWindowsユーザ名を取得できなかったため、リストのデフォルトユーザーで登録します。");

              _DocumentConvertWarningCount++;
            }
            else {

              _Logger.WriteEntry(
                LogWriter.LogLevel.Simple,
                LogWriter.LogMessageType.User,
                notesAuthor,
                notesAuthor,
                LogWriter.MessageLevel.Error,
                "GetLibCommonInfo()",
                "文書作成者の取得に失敗しました。");

              returnCode = (int)DocumentConvertStatus.CONVERT_ERROR;
            }
          }
        }
        catch(Exception exc) {

          // 文書作成者の変換でエラー
          _Logger.WriteException(
            LogWriter.LogLevel.Simple,
            LogWriter.LogMessageType.User,
            notesAuthor,
            notesAuthor,
            LogWriter.MessageLevel.Error,
            "GetLibCommonInfo()",
            exc);

          // An exception anywhere in the creator block, for example from GetSPSUserObject, ends up
          // here and follows the same fallback-or-error rule as a null lookup.
          if(_IsConvertDefaultUser) {
            _UserDocCreatedBy = CommonFunctions.GetDefaultUserObject(_MyWebSite, _IsSearchEnableWeb, _Logger);

            _Logger.WriteEntry(
              LogWriter.LogLevel.Simple,
              LogWriter.LogMessageType.User,
              notesAuthor,
              notesAuthor,
              LogWriter.MessageLevel.Warning,
              "GetLibCommonInfo()",
              "文書作成者の変換でエラーが発生したため、リストのデフォルトユーザーで登録します。");

            _DocumentConvertWarningCount++;
          }
          else {

            _Logger.WriteEntry(
              LogWriter.LogLevel.Simple,
              LogWriter.LogMessageType.User,
              notesAuthor,
              notesAuthor,
              LogWriter.MessageLevel.Warning,
              "GetLibCommonInfo()",
              "文書作成者の変換でエラーが発生しました。ユーザの登録に失敗しました。");

            returnCode = (int)DocumentConvertStatus.CONVERT_ERROR;
          }
        }

        // ドキュメントの最終更新者をユーザオブジェクトで取得する
        // 更新者オブジェクト取得
        try {

          // ドキュメントの最終更新者のドメインユーザを取得
          try {
            // authorString is reused for the modifier. It is either reassigned here or set to null
            // in the catch, so the creator's value cannot carry over into this check.
            notesLastUpdate = _DocReader.GetUpdatedBy();
            authorString = CommonFunctions.ConvertNotesNameToWindows(notesLastUpdate);
          }
          catch(Exception ex) {

            // 更新者のドメインユーザ名が取得できなかったら
            _Logger.WriteEntry(
              LogWriter.LogLevel.Simple,
              LogWriter.LogMessageType.User,
              notesLastUpdate,
              "",
              LogWriter.MessageLevel.Error,
              "GetLibCommonInfo()",
              "Notesの最終更新者からドメインユーザ名を取得できませんでした。");

            _Logger.WriteException(
              LogWriter.LogLevel.Detail,
              LogWriter.LogMessageType.User,
              notesLastUpdate,
              "",
              LogWriter.MessageLevel.Error,
              "GetLibCommonInfo()",
              ex);

            authorString = null;
          }

          // ドメインユーザの取得ができていたら
          if(authorString != null) {

            // 書き込み先リストに対応するユーザが存在するか、チェックを開始
            _Logger.WriteEntry(
              LogWriter.LogLevel.Detail,
              LogWriter.LogMessageType.User,
              notesLastUpdate,
              authorString,
              LogWriter.MessageLevel.Information,
              "GetLibCommonInfo()",
              "文書更新者を変換します。");

            // (2) 更新者オブジェクト取得
            // Windowsに対して取得したNotesユーザに対応するSPユーザを取得する
            _UserDocModifiedBy = CommonFunctions.GetSPSUserObject(
              _MyWebSite,
              notesLastUpdate,
              _IsSearchEnableWeb,
              _Logger);

            // Follows the same rules as the creator: a null lookup either falls back with a
            // warning or marks -2, and the result is kept in _UserDocModifiedBy.
            if(_UserDocModifiedBy == null) {

              if(_IsConvertDefaultUser) {
                _UserDocModifiedBy = CommonFunctions.GetDefaultUserObject(_MyWebSite, _IsSearchEnableWeb, _Logger);

                _Logger.WriteEntry(
                  LogWriter.LogLevel.Simple,
                  LogWriter.LogMessageType.User,
                  notesLastUpdate,
                  notesLastUpdate,
                  LogWriter.MessageLevel.Warning,
                  "GetLibCommonInfo()",
                  "文書更新者を取得できなかったため、リストのデフォルトユーザーで登録します。");

                _DocumentConvertWarningCount++;
              }
              else {
                returnCode = (int)DocumentConvertStatus.CONVERT_ERROR;
              }
            }
          }
          else {

            if(_IsConvertDefaultUser) {
              _UserDocModifiedBy = CommonFunctions.GetDefaultUserObject(_MyWebSite, _IsSearchEnableWeb, _Logger);

              _Logger.WriteEntry(
                LogWriter.LogLevel.Simple,
                LogWriter.LogMessageType.User,
                notesLastUpdate,
                notesLastUpdate,
                LogWriter.MessageLevel.Warning,
                "GetLibCommonInfo()",
                "文書更新者のWindowsユーザ名を取得できなかったため、リストのデフォルトユーザーで登録します。");

              _DocumentConvertWarningCount++;
            }
            else {

              _Logger.WriteEntry(
                LogWriter.LogLevel.Simple,
                LogWriter.LogMessageType.User,
                notesLastUpdate,
                notesLastUpdate,
                LogWriter.MessageLevel.Error,
                "GetLibCommonInfo()",
                "文書更新者の取得に失敗しました。");

              returnCode = (int)DocumentConvertStatus.CONVERT_ERROR;
            }
          }
        }
        catch(Exception exc) {

          // 文書更新者の変換でエラー
          _Logger.WriteException(
            LogWriter.LogLevel.Simple,
            LogWriter.LogMessageType.User,
            notesLastUpdate,
            notesLastUpdate,
            LogWriter.MessageLevel.Error,
            "GetLibCommonInfo()",
            exc);

          if(_IsConvertDefaultUser) {
            _UserDocModifiedBy = CommonFunctions.GetDefaultUserObject(_MyWebSite, _IsSearchEnableWeb, _Logger);

            _Logger.WriteEntry(
              LogWriter.LogLevel.Simple,
              LogWriter.LogMessageType.User,
              notesLastUpdate,
              notesLastUpdate,
              LogWriter.MessageLevel.Warning,
              "GetLibCommonInfo()",
              "文書更新者の変換でエラーが発生したため、リストのデフォルトユーザーで登録します。");

            _DocumentConvertWarningCount++;
          }
          else {

            _Logger.WriteEntry(
              LogWriter.LogLevel.Simple,
              LogWriter.LogMessageType.User,
              notesLastUpdate,
              notesLastUpdate,
              LogWriter.MessageLevel.Warning,
              "GetLibCommonInfo()",
              "文書更新者の変換でエラーが発生しました。ユーザの登録に失敗しました。");

            returnCode = (int)DocumentConvertStatus.CONVERT_ERROR;
          }
        }

        // 作成者・更新者の取得に失敗したときは、変換を中断する。
        if(returnCode == (int)DocumentConvertStatus.CONVERT_ERROR) {
          // Returns before the dates and title are read, so _DtDocCreated, _DtDocModified and
          // _DocTitle keep the previous document's values.
          return returnCode;
        }
      }
      else {

        // 作成者・更新者ともにデフォルトユーザーをセットする
        try {
          // With user conversion off, one default-user lookup serves both roles, so the creator
          // and the modifier are the same object. A failure is only logged: returnCode stays -1
          // and both user fields keep the values they held before this call.
          _UserDocCreatedBy  = CommonFunctions.GetDefaultUserObject(_MyWebSite, _IsSearchEnableWeb, _Logger);
          _UserDocModifiedBy = _UserDocCreatedBy;
        }
        catch(Exception ex) {

          // デフォルトユーザの取得に失敗
          _Logger.WriteException(
            LogWriter.LogLevel.Simple,
            LogWriter.LogMessageType.User,
            "デフォルトユーザ",
            "デフォルトユーザ",
            LogWriter.MessageLevel.Error,
            "GetLibCommonInfo()",
            ex);
        }
      }

      // 文書の作成日、更新日の情報を取得する
      // 作成日の取得
      try {
        // DateTime.Parse uses the current culture, so the reader's date strings must be in a
        // format that culture accepts. If the created date fails to parse, the modified date is
        // not read and keeps its earlier value.
        _DtDocCreated = System.DateTime.Parse(_DocReader.GetCreatedDate());

        // 更新日の取得
        _DtDocModified = System.DateTime.Parse(_DocReader.GetModifiedDate());
      }
      catch(Exception exc) {

        // 作成日・更新日の取得に失敗
        _Logger.WriteException(
          LogWriter.LogLevel.Simple,
          LogWriter.LogMessageType.DocField,
          "作成日・更新日",
          "作成日・更新日",
          LogWriter.MessageLevel.Error,
          "GetLibCommonInfo()",
          exc);
        // A date failure does not return early. The title is still read below, and -2 is returned
        // together with it.
        returnCode = (int)DocumentConvertStatus.CONVERT_ERROR;
      }

      // _DocTitle is refreshed on every call that gets this far, including calls where the dates
      // failed.
      _DocTitle = GetDocumentTitle(_DocReader.GetItems());
      return returnCode;
    }

    /// <summary>
    /// ドキュメントにACLの設定を行う
    /// </summary>
    /// <remarks>
    /// Readerはドキュメントライブラリ、ディスカッションボードの場合は閲覧者、汎用ライブラリの場合は寄稿者（編集者）
    /// </remarks>
    /// <param name="myListItem">リストアイテム</param>
    /// <param name="nodeReaders">Notes文書の閲覧者のノード</param>
    /// <param name="nodeReadWriters">Notes文書の書き込み者（寄稿者・編集者）のノード</param>
    protected void AddListItemACL(SPO.SPListItem myListItem, XmlNode nodeReaders, XmlNode nodeReadWriters) {

      // The readers are processed first, using GetOssRole(true), and the writers second, using
      // GetOssRole(false). For each Notes name the code finds the Windows login, resolves its
      // display name, and searches the item's role assignments for a member with that name. It
      // then adds an assignment, replaces an existing one, or skips the name.
      SPO.SPRoleAssignmentCollection spRoleAssColl    = null;
      SPO.SPRoleAssignment           spRoleAssignment = null;
      SPO.SPRoleDefinition           spRoleDefinition = null;
      SPO.SPPrincipal                principalUser;
      // Reset to ACL_DEF for each name. ACL_DEF and ACL_ERR do nothing in the switch, ACL_ADD
      // creates a new assignment, and any other value takes the default branch, which replaces the
      // bindings.
      CommonValues.ACLEntryEnum      aclEntryResult   = CommonValues.ACLEntryEnum.ACL_DEF;

      bool    isFullName = false;
      bool    isHasUniqueRole;
      string  notesName;
      string  windowsName;
      string  authUserName  = "";

      // An exception that is not handled per name, for example from BreakRoleInheritance or from
      // reading RoleAssignments, abandons all remaining names and is logged once at the end.
      try {

        // アクセス権に付与する役割を決定
        isHasUniqueRole = myListItem.HasUniqueRoleAssignments;

        // EveryItemAccessConvertがfalseの場合に文書のACLを行う場合、
        // SPOリストが上位からの権限を継承していたら、権限は付与できないよう調整。
        if(!isHasUniqueRole && _IsEveryItemAccessConvert) {

          // 閲覧者で入力があるか、書き込み者で入力があったら
          if((nodeReaders != null && nodeReaders.ChildNodes.Count != 0) ||
             (nodeReadWriters != null && nodeReadWriters.ChildNodes.Count != 0)) {

            // 変更を継承しない
            myListItem.BreakRoleInheritance(false);
          }
        }

        // Read after the possible inheritance break, so the collection reflects the item's
        // permissions after that step.
        spRoleAssColl = myListItem.RoleAssignments;

        /*----------------------------------------
         * リストの閲覧者権限のノード
         *--------------------------------------*/
        if(nodeReaders != null && nodeReaders.ChildNodes.Count > 0) {

          // The inner text of each child node is taken as one Notes name and handled on its own; a
          // failure for one name does not stop the loop.
          foreach(XmlNode curNode in nodeReaders.ChildNodes) {

            notesName    = curNode.InnerText;
            aclEntryResult = CommonValues.ACLEntryEnum.ACL_DEF;

            // 指定されたNotesユーザ名に対応するWindowsユーザ名を取得する
            try {
              windowsName = CommonFunctions.ConvertNotesNameToWindows(notesName);
            }
            catch(Exception ex) {

              // Windowsのユーザ名が取得できなかったら
              _Logger.WriteEntry(
                LogWriter.LogLevel.Simple,
                LogWriter.LogMessageType.User,
                notesName,
                "",
                LogWriter.MessageLevel.Error,
                "AddListACL()",
                "Windowsドメインユーザ名を取得できませんでした。");

              _Logger.WriteException(
                LogWriter.LogLevel.Detail,
                LogWriter.LogMessageType.User,
                notesName,
                "",
                LogWriter.MessageLevel.Error,
                "AddListACL()",
                ex);
              windowsName = null;
              aclEntryResult = CommonValues.ACLEntryEnum.ACL_ERR;
            }

            // A conversion that returns an empty string, or the Notes name unchanged, counts as
            // having no Windows account. It is logged, the result stays ACL_DEF, and no assignment
            // is made.
            if(windowsName != null) {

              // 取得したWindowsユーザ名FullName表記がnull "" でなく、NotesFullName と比較し同一でなければ
              if(windowsName != "" && windowsName != notesName) {

                // 書き込み先リストに対応するユーザが存在するか、チェックを開始
                _Logger.WriteEntry(
                  LogWriter.LogLevel.Detail,
                  LogWriter.LogMessageType.User,
                  notesName,
                  windowsName,
                  LogWriter.MessageLevel.Information,
                  "AddListACL()",
                  "ユーザがリストに登録済みかチェックします。");

                // The display name from this lookup, not the login, is compared with each
                // assignment member's Name. The search stops at the first member that matches.
                try {

                  // ドメインユーザの存在チェック（表示名を取得）
                  // このメソッド実行によってSPUtilityExceptionが発生し、ドメインユーザの存否が確認される
                  authUserName = Utilities.SPUtility.GetFullNameFromLoginEx(windowsName, out isFullName);

                  // Webに登録済みかどうかを調べる
                  spRoleAssignment = null;

                  foreach(SPO.SPRoleAssignment curRoleAssignment in spRoleAssColl) {
                    principalUser = curRoleAssignment.Member;

                    if(principalUser.Name == authUserName) {
                      spRoleAssignment = curRoleAssignment;
                      break;
                    }
                  }

                  // Webにユーザが存在する場合
                  if(spRoleAssignment != null) {

                    _Logger.WriteEntry(
                      LogWriter.LogLevel.Detail,
                      LogWriter.LogMessageType.User,
                      notesName,
                      windowsName,
                      LogWriter.MessageLevel.Information,
                      "AddListACL()",
                      "ユーザは既にサイトに登録されています。");

                    // ACL_UPD leaves spRoleAssignment pointing at the matched assignment, and the
                    // default branch of the switch edits that object.
                    aclEntryResult = CommonValues.ACLEntryEnum.ACL_UPD;
                  }
                  // Webにユーザが存在しなくて辞書オンリーの場合
                  else if(!isHasUniqueRole && (!_IsEveryItemAccessConvert)) {

                    _Logger.WriteEntry(
                      LogWriter.LogLevel.Detail,
                      LogWriter.LogMessageType.User,
                      notesName,
                      windowsName,
                      LogWriter.MessageLevel.Information,
                      "AddListACL()",
                      "ユーザがリストに存在しません。リストは親サイトから権限を継承しているため、ユーザを登録できません。");

                    // The item still inherits and breaking was not requested, so an unknown user
                    // is skipped instead of being added to inherited permissions.
                    aclEntryResult = CommonValues.ACLEntryEnum.ACL_ERR;
                  }
                  // ユーザーが存在しなくて辞書と文書も回す場合
                  else {
                    // 新規登録
                    aclEntryResult = CommonValues.ACLEntryEnum.ACL_ADD;
                  }
                }
                // SharePointユーザに存在しない場合
                catch(SPO.SPException) {

                  // 新規登録
                  aclEntryResult = CommonValues.ACLEntryEnum.ACL_ADD;
                }
                // SharePointユーザの取得でエラー
                catch(Exception exc) {

                  _Logger.WriteEntry(
                    LogWriter.LogLevel.Simple,
                    LogWriter.LogMessageType.User,
                    notesName,
                    windowsName,
                    LogWriter.MessageLevel.Error,
                    "AddListACL()",
                    "ユーザ情報の取得でエラーが発生しました。");
                  _Logger.WriteException(
                    LogWriter.LogLevel.Simple,
                    LogWriter.LogMessageType.User,
                    notesName,
                    windowsName,
                    LogWriter.MessageLevel.Error,
                    "AddListACL()",
                    exc);

                  // ワーニング
                  aclEntryResult = CommonValues.ACLEntryEnum.ACL_ERR;
                }
              }
              // 取得したお自分ユーザ名FulLName表記がnull "" で
              // NotesFullName と同一であれば
              else {

                _Logger.WriteEntry(
                  LogWriter.LogLevel.Simple,
                  LogWriter.LogMessageType.User,
                  notesName,
                  windowsName,
                  LogWriter.MessageLevel.Error,
                  "AddListACL()",
                  "Windowsユーザ名を取得できませんでした。");
              }
            }

            // ACL_ERR and ACL_DEF share one empty case, so a failed or unresolved name leaves the
            // item's permissions unchanged.
            switch(aclEntryResult) {

              // ワーニング
              case CommonValues.ACLEntryEnum.ACL_ERR:
              // 未設定
              case CommonValues.ACLEntryEnum.ACL_DEF:
                break;

              // 新規
              case CommonValues.ACLEntryEnum.ACL_ADD:

                _Logger.WriteEntry(
                  LogWriter.LogLevel.Detail,
                  LogWriter.LogMessageType.User,
                  notesName,
                  windowsName,
                  LogWriter.MessageLevel.Error,
                  "AddListACL()",
                  "ユーザを新規登録します。");

                try {
                  // GetOssRole throws ApplicationException when the role cannot be read. That
                  // aborts only this name, because the catch below logs the error and the loop
                  // continues.
                  spRoleDefinition = GetOssRole(true);
                  // The assignment is built from the Windows login, with an empty email and empty
                  // notes, and with the resolved display name as its name.
                  spRoleAssignment = new SPO.SPRoleAssignment(
                    windowsName,
                    "",
                    authUserName,
                    "");
                  spRoleAssignment.RoleDefinitionBindings.Add(spRoleDefinition);
                  spRoleAssColl.Add(spRoleAssignment);
                }
                catch(Exception exc) {

                  _Logger.WriteEntry(
                    LogWriter.LogLevel.Simple,
                    LogWriter.LogMessageType.User,
                    notesName,
                    windowsName,
                    LogWriter.MessageLevel.Error,
                    "AddListACL()",
                    "ユーザの登録でエラーが発生しました。");
                  _Logger.WriteException(
                    LogWriter.LogLevel.Simple,
                    LogWriter.LogMessageType.User,
                    notesName,
                    windowsName,
                    LogWriter.MessageLevel.Error,
                    "AddListACL()",
                    exc);
                }
                break;

              // 既存（更新）
              default:
                // Update path: the bindings are cleared and set to the single chosen role, then
                // the member's old assignment is removed by ID and the edited one is added back.
                // The member ends up with exactly this one role.
                try {
                  spRoleDefinition = GetOssRole(true);
                  spRoleAssignment.RoleDefinitionBindings.RemoveAll();
                  spRoleAssignment.RoleDefinitionBindings.Add(spRoleDefinition);
                  spRoleAssColl.RemoveById(spRoleAssignment.Member.ID);
                  spRoleAssColl.Add(spRoleAssignment);
                }
                catch(Exception exc) {

                  _Logger.WriteEntry(
                    LogWriter.LogLevel.Simple,
                    LogWriter.LogMessageType.User,
                    notesName,
                    windowsName,
                    LogWriter.MessageLevel.Error,
                    "AddListACL()",
                    "ユーザのアクセス権更新でエラーが発生しました。");
                  _Logger.WriteException(
                    LogWriter.LogLevel.Simple,
                    LogWriter.LogMessageType.User,
                    notesName,
                    windowsName,
                    LogWriter.MessageLevel.Error,
                    "AddListACL()",
                    exc);
                }
                break;
            }
          }
        }

        /*----------------------------------------
         * リストの寄稿者（編集者）権限のノード
         *--------------------------------------*/
        {
          // The writer pass mirrors the reader pass but uses GetOssRole(false). Because it runs
          // second, a user matched in the collection here has its bindings replaced by the writer
          // role, even if the reader pass had set the reader role.
          if(nodeReadWriters != null && nodeReadWriters.ChildNodes.Count > 0) {

            foreach(XmlNode curNode in nodeReadWriters.ChildNodes) {

              notesName    = curNode.InnerText;
              aclEntryResult = CommonValues.ACLEntryEnum.ACL_DEF;

              // 指定されたNotesユーザ名に対応するWindowsユーザ名を取得する
              try {
                windowsName = CommonFunctions.ConvertNotesNameToWindows(notesName);
              }
              catch(Exception ex) {

                // Windowsのユーザ名が取得できなかったら
                _Logger.WriteEntry(
                  LogWriter.LogLevel.Simple,
                  LogWriter.LogMessageType.User,
                  notesName,
                  "",
                  LogWriter.MessageLevel.Error,
                  "AddListACL()",
                  "Windowsドメインユーザ名を取得できませんでした。");

                _Logger.WriteException(
                  LogWriter.LogLevel.Detail,
                  LogWriter.LogMessageType.User,
                  notesName,
                  "",
                  LogWriter.MessageLevel.Error,
                  "AddListACL()",
                  ex);
                windowsName = null;
                aclEntryResult = CommonValues.ACLEntryEnum.ACL_ERR;
              }

              if(windowsName != null) {

                // 取得したWindowsユーザ名FullName表記がnull "" でなく、NotesFullName と比較し同一でなければ
                if(windowsName != "" && windowsName != notesName) {

                  // 書き込み先リストに対応するユーザが存在するか、チェックを開始
                  _Logger.WriteEntry(
                    LogWriter.LogLevel.Detail,
                    LogWriter.LogMessageType.User,
                    notesName,
                    windowsName,
                    LogWriter.MessageLevel.Information,
                    "AddListACL()",
                    "ユーザがリストに登録済みかチェックします。");

                  try {

                    // ドメインユーザの存在チェック（表示名を取得）
                    // このメソッド実行によってSPUtilityExceptionが発生し、ドメインユーザの存否が確認される
                    authUserName = Utilities.SPUtility.GetFullNameFromLoginEx(windowsName, out isFullName);

                    // Webに登録済みかどうかを調べる
                    spRoleAssignment = null;

                    foreach(SPO.SPRoleAssignment curRoleAssignment in spRoleAssColl) {
                      principalUser = curRoleAssignment.Member;

                      if(principalUser.Name == authUserName) {
                        spRoleAssignment = curRoleAssignment;
                        break;
                      }
                    }

                    // Webにユーザが存在する場合
                    if(spRoleAssignment != null) {

                      _Logger.WriteEntry(
                        LogWriter.LogLevel.Detail,
                        LogWriter.LogMessageType.User,
                        notesName,
                        windowsName,
                        LogWriter.MessageLevel.Information,
                        "AddListACL()",
                        "ユーザは既にサイトに登録されています。");

                      aclEntryResult = CommonValues.ACLEntryEnum.ACL_UPD;
                    }
                    // Webにユーザが存在しなくて辞書オンリーの場合
                    else if(!isHasUniqueRole && (!_IsEveryItemAccessConvert)) {

                      _Logger.WriteEntry(
                        LogWriter.LogLevel.Detail,
                        LogWriter.LogMessageType.User,
                        notesName,
                        windowsName,
                        LogWriter.MessageLevel.Information,
                        "AddListACL()",
                        "ユーザがリストに存在しません。リストは親サイトから権限を継承しているため、ユーザを登録できません。");

                      aclEntryResult = CommonValues.ACLEntryEnum.ACL_ERR;
                    }
                    // ユーザーが存在しなくて辞書と文書も回す場合
                    else {
                      // 新規登録
                      aclEntryResult = CommonValues.ACLEntryEnum.ACL_ADD;
                    }
                  }
                  // SharePointユーザに存在しない場合
                  catch(SPO.SPException) {

                    // 新規登録
                    aclEntryResult = CommonValues.ACLEntryEnum.ACL_ADD;
                  }
                  // SharePointユーザの取得でエラー
                  catch(Exception exc) {

                    _Logger.WriteEntry(
                      LogWriter.LogLevel.Simple,
                      LogWriter.LogMessageType.User,
                      notesName,
                      windowsName,
                      LogWriter.MessageLevel.Error,
                      "AddListACL()",
                      "ユーザ情報の取得でエラーが発生しました。");
                    _Logger.WriteException(
                      LogWriter.LogLevel.Simple,
                      LogWriter.LogMessageType.User,
                      notesName,
                      windowsName,
                      LogWriter.MessageLevel.Error,
                      "AddListACL()",
                      exc);

                    // ワーニング
                    aclEntryResult = CommonValues.ACLEntryEnum.ACL_ERR;
                  }
                }
                // 取得したお自分ユーザ名FulLName表記がnull "" で
                // NotesFullName と同一であれば
                else {
                  _Logger.WriteEntry(
                    LogWriter.LogLevel.Simple,
                    LogWriter.LogMessageType.User,
                    notesName,
                    windowsName,
                    LogWriter.MessageLevel.Error,
                    "AddListACL()",
                    "Windowsユーザ名を取得できませんでした。");
                }
              }

              switch(aclEntryResult) {

                // ワーニング
                case CommonValues.ACLEntryEnum.ACL_ERR:
                // 未設定
                case CommonValues.ACLEntryEnum.ACL_DEF:
                  break;

                // 新規
                case CommonValues.ACLEntryEnum.ACL_ADD:

                  _Logger.WriteEntry(
                    LogWriter.LogLevel.Detail,
                    LogWriter.LogMessageType.User,
                    notesName,
                    windowsName,
                    LogWriter.MessageLevel.Error,
                    "AddListACL()",
                    "ユーザを新規登録します。");

                  try {
                    // Writers get the role chosen by GetOssRole(false): Author among the default
                    // roles, or the UNIQUE_ROLE_CREATER entry among the unique roles.
                    spRoleDefinition = GetOssRole(false);
                    spRoleAssignment = new SPO.SPRoleAssignment(
                      windowsName,
                      "",
                      authUserName,
                      "");
                    spRoleAssignment.RoleDefinitionBindings.Add(spRoleDefinition);
                    spRoleAssColl.Add(spRoleAssignment);
                  }
                  catch(Exception exc) {

                    _Logger.WriteEntry(
                      LogWriter.LogLevel.Simple,
                      LogWriter.LogMessageType.User,
                      notesName,
                      windowsName,
                      LogWriter.MessageLevel.Error,
                      "AddListACL()",
                      "ユーザの登録でエラーが発生しました。");
                    _Logger.WriteException(
                      LogWriter.LogLevel.Simple,
                      LogWriter.LogMessageType.User,
                      notesName,
                      windowsName,
                      LogWriter.MessageLevel.Error,
                      "AddListACL()",
                      exc);
                  }
                  break;

                // 既存（更新）
                default:
                  try {
                    spRoleDefinition = GetOssRole(false);
                    spRoleAssignment.RoleDefinitionBindings.RemoveAll();
                    spRoleAssignment.RoleDefinitionBindings.Add(spRoleDefinition);
                    spRoleAssColl.RemoveById(spRoleAssignment.Member.ID);
                    spRoleAssColl.Add(spRoleAssignment);
                  }
                  catch(Exception exc) {

                    _Logger.WriteEntry(
                      LogWriter.LogLevel.Simple,
                      LogWriter.LogMessageType.User,
                      notesName,
                      windowsName,
                      LogWriter.MessageLevel.Error,
                      "AddListACL()",
                      "ユーザのアクセス権更新でエラーが発生しました。");
                    _Logger.WriteException(
                      LogWriter.LogLevel.Simple,
                      LogWriter.LogMessageType.User,
                      notesName,
                      windowsName,
                      LogWriter.MessageLevel.Error,
                      "AddListACL()",
                      exc);
                  }
                  break;
              }
            }
          }
        }
      }
      catch(Exception exc) {

        // アイテム毎のアクセス権
        _Logger.WriteEntry(
          LogWriter.LogLevel.Simple,
          LogWriter.LogMessageType.List,
          "アイテム毎のアクセス権",
          "アイテム毎のアクセス権",
          LogWriter.MessageLevel.Error,
          "AddListACL()",
          "セキュリティの付与でエラーが発生しました。");
        _Logger.WriteException(
          LogWriter.LogLevel.Simple,
          LogWriter.LogMessageType.List,
          "アイテム毎のアクセス権",
          "アイテム毎のアクセス権",
          LogWriter.MessageLevel.Error,
          "AddListACL()",
          exc);
      }
    }

    /// <summary>
    /// HTMLから文字列を抜き出す
    /// </summary>
    /// <param name="strHtml">HTMLが含まれている文字列</param>
    /// <returns>HTMLが含まれない文字列</returns>
    protected string HtmlToText(string strHtml) {

      // Removes tags using three flags. inside is set by '<' and cleared by '>'. attFound marks a
      // quoted attribute value, in which '>' does not end the tag. escape skips the character that
      // follows a backslash inside that value. For example, 'a<b t="1>2">c<br>d' gives 'ac', then
      // CR LF, then 'd'.
      StringBuilder sb  = null;
      String text;
      
      bool inside       = false;
      bool attFound     = false;
      bool escape       = false;

      // 属性値を囲む引用符
      char attChar      = '"';

      // htmlには<br>や<p>が含まれるが、改行コードとして認識されないため、
      // 文字列を取り出す前に事前に改行コードに置換しておく。
      strHtml = strHtml.Replace("<br>", "\r\n");
      // Both replacements are exact and case-sensitive. '<BR>', '<br/>' and '<P ' are not turned
      // into breaks, and a '<p>' with no attributes gets none. A null input throws from Replace
      // before anything else runs.
      strHtml = strHtml.Replace("<p ", "\r\n<p ");

      // 変数初期化
      sb = new StringBuilder();

      // Text outside tags is copied one character at a time, so entities pass through unchanged
      // until the decode at the end.
      foreach (char tmpChar in strHtml.ToCharArray()) {

        // タグの内側
        if (inside) {

          // attFoundがtrue
          if (attFound) {

            // escapeがtrue
            if(escape) {
              // The character right after a backslash is consumed without closing the value, even
              // when it is the matching quote.
              escape = false;
            }

            // char return, escapeする。
            else if(tmpChar == '\\') {
              escape = true;
            }

            // attChar and not escaped
            else if(tmpChar == attChar) {
              // Only the same quote that opened the value can close it, so a single quote inside
              // double quotes is ignored.
              attFound = false;
            }
          }

          // quotes leading up to attribute value
          else if(tmpChar == '"' || tmpChar == '\'') {
            // A quote anywhere inside a tag starts a value, not only a quote that follows '='.
            attFound = true;
            attChar = tmpChar;
          }

          // end tag found
          else if(tmpChar == '>') {
            inside = false;
          }
        }
        else {

          // '<'か、挿入確認
          // <を非挿入とすることで、<>タグを文字列に含めない。
          if(tmpChar == '<') {
            // '<' always opens a tag, so text such as 'a < b' keeps only 'a ' and drops everything
            // up to the next '>'.
            inside = true;
          }
          else {

            // stringbuilderに追加
            sb.Append(tmpChar);
          }
        }
      }

      // htmlタグを除いた文字列を返す
      text = sb.ToString();
      // TrimStart strips only leading CR and LF, so the line breaks inserted before a leading "<p
      // " tag do not open the text; inner and trailing breaks stay. HtmlDecode runs after tag
      // removal, so an encoded "&lt;" in the body becomes "<" in the result and is never taken as
      // a tag.
      return HttpUtility.HtmlDecode(text.TrimStart(System.Convert.ToChar("\r"), System.Convert.ToChar("\n")));
    }

    #endregion Define Public Method

    #region Define Private Method

    /// <summary>
    /// ドキュメントの項目に付与する権限を返す
    /// </summary>
    /// <param name="bReaders">閲覧者、または書き込み者の権限</param>
    /// <returns>データロール用の権限</returns>
    private SPO.SPRoleDefinition GetOssRole(bool bReaders) {

      // Returns the role definition on _MyWebSite that is named for readers or for writers. In the
      // unique-role branch an ArgumentException is rethrown unchanged. Any other failure comes out
      // as an ApplicationException that carries the original message but not the original stack.
      SPO.SPRoleDefinition spRoleDefinition   = null;
      UniqueRoleEnum       enumRole           = UniqueRoleEnum.UNIQUE_ROLE_READER;
      AccessControlLevel   enumAccessRole     = ConverterSchemas.AccessControlLevel.Reader;

      string[]             arrayUniqueRoles   = null;
      string               strRole            = string.Empty;

      // ユニークロールを使うかどうか
      if(_IsCreateUniqueRole) {

        try {

          // 引数により、書き込むユニークロールを決定し、ユニークロール名の配列を決定する
          if(bReaders) {
            enumRole = UniqueRoleEnum.UNIQUE_ROLE_READER;
          }
          else {
            enumRole = UniqueRoleEnum.UNIQUE_ROLE_CREATER;
          }
          // UniqueRoleStrings is indexed by the integer value of the enum, and the first entry of
          // the chosen array is the role name that is looked up.
          arrayUniqueRoles = DesignUtilities.UniqueRoleStrings[(int)enumRole];

          // ユニークロールの権限定義一覧に、同名のロール定義があるかどうか
          strRole = arrayUniqueRoles[0];
          spRoleDefinition = _MyWebSite.RoleDefinitions[strRole];

          return spRoleDefinition;
        }
        catch(ArgumentException) {

          // そのまま再スローする
          throw;
        }
        catch(Exception ex) {

          // 権限定義の取得に失敗
          throw new ApplicationException(ex.Message);
        }
      }
      else {

        try {

          // 引数により、書き込むDefaultロールを決定し、ユニークロール名を決定する
          if(bReaders) {
            enumAccessRole = AccessControlLevel.Reader;
          }
          else {
            enumAccessRole = AccessControlLevel.Author;
          }

          // DefaultRoleStrings is indexed by the integer value of AccessControlLevel, so the order
          // of that enum must match the order of the array.
          strRole = DesignUtilities.DefaultRoleStrings[(int)enumAccessRole];
          spRoleDefinition = _MyWebSite.RoleDefinitions[strRole];

          return spRoleDefinition;
        }
        catch(Exception ex) {

          // 権限定義の取得に失敗
          throw new ApplicationException(ex.Message);
        }
      }
    }

    /// <summary>
    /// キーワードに対応する表示文字列を取得する
    /// </summary>
    /// <param name="strKey">キーワードの文字列</param>
    /// <param name="strFieldName">対象フィールド名</param>
    /// <returns>表示文字列</returns>
    protected virtual string GetKeywordValue(string strKey, string strFieldName) {

      // Finds the form bean in _DesignIndex by _EntryFormListRow.FormID, then the first field with
      // an equal name, then that field's KeywordValues entry for strKey. For example, if
      // KeywordValues maps 'A' to 'Approved', key 'A' gives 'Approved' and key 'B' gives 'B'.
      NotesFormBean      fb         = null;
      string             strRet     = "";

      // 分析情報チェック
      if(_DesignIndex == null) {
        // A missing design index, a form that is not found, or a field that is not found all give
        // an empty string, not the key.
        return "";
      }

      try {

        // 対象フォームを取得する
        fb = (NotesFormBean)_DesignIndex[_EntryFormListRow.FormID];
        if(fb != null) {

          foreach(NotesFieldBean fieldBean in fb.FieldList) {

            if(fieldBean.FieldName == strFieldName) {
              try {
                // The Hashtable indexer returns null for a missing key, and the code then falls
                // back to the key. A value that is not a string fails the cast, and the catch
                // below also falls back to the key.
                strRet = (string)fieldBean.KeywordValues[strKey];

                if(strRet == null) {
                  strRet = strKey;
                }

                break;
              }
              catch {
                strRet = strKey;
                break;
              }
            }
          }
        }
      }
      catch {
        // Errors outside the per-field lookup, such as a value in the index that is not a
        // NotesFormBean or a null form row, give an empty string.
        strRet = "";
      }

      return strRet;
    }

    #endregion Define Private Method
  }
}
