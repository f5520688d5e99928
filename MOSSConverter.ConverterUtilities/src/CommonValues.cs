/*
 * Collects the constants, enums, lookup tables and shared static lists used across the converter,
 * plus one exception type. Several members work as parallel tables: an enum value cast to int
 * indexes a string array of display text, and the jagged ListTemplate arrays share one position
 * per list kind (0 Announcements, 1 DiscussionBoard, 2 GenericList, 3 DocumentLibrary, 4
 * PictureLibrary), with ListTemplateFieldName[i][j] paired with ListTemplateFieldType[i][j].
 * Option keys come from three enums whose values reuse OptionSettingName, and OptionSetting holds
 * one OptionElement per key in that numeric order. Static fields initialise in textual order, so
 * ThreadViewListTemplateType and defaultListTemplete can read ListTemplateType and
 * SelectListTemplateName only because those arrays are declared earlier; moving either pair above
 * the arrays would throw a NullReferenceException during type initialisation. The four ArrayList
 * fields start null, and nothing in this class fills them.
 */
using System;
using Microsoft.SharePoint;
using System.Collections;

namespace MOSSConverter.ConverterUtilities
{
    #region convert exception class

    /// <summary>
    /// Adds no members of its own; the three constructors only forward to Exception, so catching
    /// Exception also catches this type.
    /// </summary>
    public class ConvertOverflowException : Exception
    {
        // 標準のコンストラクタ
        public ConvertOverflowException() { }

        // メッセージを指定してインスタンスを生成するコンストラクタ
        public ConvertOverflowException(string strMsg) : base(strMsg) { }

        // メッセージとInnerExceptionを指定してインスタンスを生成するコンストラクタ
        public ConvertOverflowException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
    }
    
    #endregion

    /// <summary>
    /// 各種定数群クラス
    /// </summary>
    public class CommonValues
    {
        // 変換ステータスを示す定数
        public const int CONVERT_SUCCESS = 1;   // 変換成功
        /// <summary>
        /// Failure is negative and skip is zero, so a caller can sort results by sign: below zero
        /// failed, zero skipped, above zero succeeded.
        /// </summary>
        public const int CONVERT_FAILED = -1;   // 変換失敗
        public const int CONVERT_SKIPPED = 0;   // 変換スキップ

        /// <summary>
        /// These are Windows code page numbers that can be passed to Encoding.GetEncoding, 932 for
        /// Shift-JIS and 65001 for UTF-8.
        /// </summary>
        public const int ENCODE_SJIS = 932;
        public const int ENCODE_UTF8 = 65001;

        // デザイン用
        public static string[] permitSitesType = new string[] { "STS" };
        /// <summary>
        /// Holds site template names, as permitSitesType does; the arrays are public and not
        /// readonly, so any code can replace their contents at run time.
        /// </summary>
        public static string[] unPermitSitesType = new string[] { "SPSBWEB" };

        /// <summary>
        /// 変換対象ごとの変換ステータスの定義
        /// </summary>
        public enum ConvertStatusEnum
        {
            /// <summary>
            /// Values run 1 to 6 and then jump to 10, so code that casts from int should not assume
            /// the members are contiguous.
            /// </summary>
            CONVERT_SUCCESS_DESIGN = 1,
            CONVERT_SUCCESS_DOCUMENT = 2,
            CONVERT_FAILED_DESIGN = 3,
            CONVERT_FAILED_DOCUMENT = 4,
            CONVERT_SKIPPED_DESIGN = 5,
            CONVERT_SKIPPED_DOCUMENT = 6,

            // スレッド形式からフラット形式にするため、変換後のアイテム数が変換前より増えることがある
            CONVERT_DISCUSSION_DOCUMENT = 10,
        }

        /// <summary>
        /// ログレベル（今ログ出力している文字列が何か）の定義
        /// </summary>
        public enum LogMessageType
        {
            /// <summary>
            /// Members count up from 0 with no gaps, and each value indexes LogMessageTypeAsString;
            /// for example (int)Attachment is 8, which selects "添付ファイル". The enum and the array
            /// both have 17 entries, so adding a member here needs a matching string at the same
            /// position.
            /// </summary>
            Preparation = 0,
            Design,
            Document,
            List,
            Field,
            View,
            Site,
            User,
            Attachment,
            Image,
            DocField,
            DocLib,
            PicLib,
            DocID,
            FileID,
            Default,
            Others
        }

        /// <summary>
        /// ログ出力メッセージの文字列定義
        /// </summary>
        public static string[] LogMessageTypeAsString = new string[] {   
            "変換準備",
            "デザイン",
            "ドキュメント",
            "リスト",
            "フィールド",
            "ビュー",
            "サイト",
            "ユーザ",
            "添付ファイル",
            "イメージ",
            "文書(フィールド)",
            "ドキュメントライブラリ",
            "画像ライブラリ",
            "文書(ID)",
            "文書(ファイル)",
            "デフォルト",
            "その他"
        };

        /// <summary>
        /// ログレベルの定義
        /// </summary>
        public enum LogLevel
        {
            /// <summary>
            /// Values 0 to 3 index LogLevelAsString in order, so (int)LogLevel.Normal, which is 2,
            /// gives "標準".
            /// </summary>
            None = 0,
            Simple,
            Normal,
            Detail
        }

        /// <summary>
        /// ログレベルの文字列定義
        /// </summary>
        public static string[] LogLevelAsString = new string[] {
            "なし",
            "シンプル",
            "標準",
            "詳細"
        };

        /// <summary>
        /// ステータスバーにメッセージを表示するレベルの定義
        /// </summary>
        public enum MessageLevel
        {
            /// <summary>
            /// Values 0 to 4 index the one-letter codes in MessageLevelAsString; Special is 4 and
            /// maps to "S".
            /// </summary>
            None = 0,
            Information,    // 情報表示
            Warning,        // 警告
            Error,          // エラー
            Special         // メッセージ出力なし
        }

        /// <summary>
        /// ステータスバーにメッセージ表示するレベルの文字列定義
        /// </summary>
        public static string[] MessageLevelAsString = new string[] {   
            "N",
            "I",
            "W",
            "E",
            "S"
        };

        /// <summary>
        /// 処理進捗用のメッセージ定義
        /// </summary>
        public enum MessageStatusEnum
        {
            /// <summary>
            /// Numbering starts at 1, so default(MessageStatusEnum), which is 0, matches none of
            /// the named members.
            /// </summary>
            START_MESSAGE = 1,
            END_MESSAGE,
            ABORT_MESSAGE
        }

        /// <summary>
        /// 各種定数定義
        /// </summary>
        public const string DEFAULT_KEYWORD_STRING = "(選択肢なし:SharePointConverter)";
        /// <summary>
        /// Column names for values taken from Notes documents; any code that looks these columns up
        /// must use these exact strings, brackets included.
        /// </summary>
        public const string FIELD_NOTESUNID = "Notesの文書ID(UNID)";
        public const string FIELD_NOTESCREATER = "Notesの作成者名(Author)";
        public const string FIELD_NOTESMODIFIER = "Notesの更新者名(UpdateBy)";
        public const string FIELD_ORGFILE = "Notesのオリジナルファイル名(OrgFileName)";
        public const string FIELD_NOTESCREATEDATE = "Notesの作成日(Created)";
        public const string FIELD_NOTESMODIFIEDDATE = "Notesの更新日(Modified)";
        /// <summary>
        /// The value ends in " = ", so whatever follows it is joined straight onto that text.
        /// </summary>
        public const string NOTES_REPLICAID = "NotesレプリカID = ";
        /// <summary>
        /// These URL fragments hold no host or site part; each is meant to be joined with other
        /// text, with its leading slash included.
        /// </summary>
        public const string LOG_LINK_STRING = "/DispForm.aspx?ID=";
        public const string LOG_LINK_LISTS = "/Lists/";
        public const string LOG_LINK_FORMS = "/Forms";
        public const string FIELDTYPE_COMMON = "TYPE_COMMONDATA";
        public const string NOTES_CREATER = "作成者名";
        public const string NOTES_UPDATER = "更新者名";

        /// <summary>
        /// The maximum length of an attachment file name, counted in characters.
        /// </summary>
        public const int ATTACH_FILENAME_MAX_LENGTH = 128;  // 添付可能ファイル名最大文字数
        /// <summary>
        /// The type is long, so an int count of megabytes multiplied by it becomes a long product;
        /// 4096 MB gives 4294967296 bytes, which would overflow an int.
        /// </summary>
        public const long MB_TO_BYTE = 1024 * 1024;  // [MB] / [byte]

        /// <summary>
        /// A key name, not a size; the size value is looked up under this name.
        /// </summary>
        public const string MAX_FILE_POST_SIZE = "max-file-post-size";

        // ベースライン2.2から
        public const string LOG_FILE_NAME = "SPSConverter";
        /// <summary>
        /// File names only, with no folder part; the tab-separated INVALID_CHECK_SEPARATOR applies
        /// to the lines of the invalid-character file.
        /// </summary>
        public const string INVALID_CHECK_FILE_NAME = "InvalidCheck.txt"; // 不正文字置換リストファイル名
        public const string DOCLIBFILEEXT_CHECK_FILE_NAME = "DocLibFileExtCheck.txt";  // ドキュメントライブラリ拡張子チェック用
        public const string PICLIBFILEEXT_CHECK_FILE_NAME = "PicLibFileExtCheck.txt";  // 画像ライブラリ拡張子チェック用

        // サイト一覧が記述されているXMLファイル名
        public const string SITE_LIST_XML_FILENAME = "siteList.xml";

        // ベースライン3から
        public const string USERNAME_CONVERT_FILENAME = "UserNameConvert.xml";

        // ベースライン8(2004/12/28)追加
        public const string LINE_SKIP_STRING = "="; // この文字で始まっている行を読み飛ばす
        /// <summary>
        /// Uses the full-width question mark, not the ASCII "?", so only the full-width character
        /// acts as the separator.
        /// </summary>
        public const string DEFAULT_SEPARATE_STRING = "？";   // 選択肢の区切り文字(ベースラインで修正2005/02/28)


        /// <summary>
        /// ユーザ変換のオプションダイアログのエントリ状態
        /// </summary>
        public enum ACLEntryEnum
        {
            /// <summary>
            /// Only ACL_DEF is 0, so a field of this type that was never set reads as ACL_DEF.
            /// </summary>
            ACL_DEF = 0, //  初期値
            ACL_ADD = 1, // （デフォルトのユーザについて）未定義なら追加、定義済み（複数回動作）なら上書き
            ACL_UPD = 2, // （デフォルトのユーザについて）定義済み（複数回動作）なら上書き
            ACL_ERR = 3  // 異常な場合（本来は発生しない）
        }


        // フィールドの作成時に値をセットするなどの場合のデフォルトリストの最低限必須なフィールド名
        public static readonly string[][] ListTemplateFieldName = new string[][] {	
													new string[]{"タイトル", "本文", "有効期限"},	//Annoucement
                                                            new string[]{"件名", "本文"},			//discussion
                                                            new string[]{"タイトル"},				//GenericList
                                                            new string[]{"タイトル"},				//Document
                                                            new string[]{"タイトル","画像の作成日","説明","キーワード"}}; // Picture
            

        // フィールドの作成時のデフォルトリストの必須フィールドタイプ
        // フィールドタイプ定義:参照：(SPFieldType)(2)テキスト(1行), (3)テキスト(複数行), (4)日時
        public static SPFieldType[][] ListTemplateFieldType = new SPFieldType[][] {
																		new SPFieldType[]{SPFieldType.Text, SPFieldType.Note, SPFieldType.DateTime},	//Announcement
																		new SPFieldType[]{SPFieldType.Text, SPFieldType.Note},			//Discussion
																		new SPFieldType[]{SPFieldType.Text},							//GenericList
																		new SPFieldType[]{SPFieldType.Text},							//DocumentLibrary
																		new SPFieldType[]{SPFieldType.Text,SPFieldType.DateTime,SPFieldType.Text,SPFieldType.Text}}; // PictureLibrary
		
		
        // リストタイプ作成時の初期ビュー名称
		public static string[][] ListTemplateViewName = new string[][] {
																		new string[]{"すべてのアイテム"},								//Announcement
																		new string[]{"スレッド形式", "フラット形式"},					//Discussion
																		new string[]{"すべてのアイテム"},								//GenericList
																		new string[]{"すべてのドキュメント"},							//DocumentLibrary
																		new string[]{"すべての画像", "選択した画像"}}; 					// PictureLibrary
		
		// リストタイプ作成時の選択肢
		public static string[] SelectListTemplateName = new string[]{ 	"お知らせ",							//Announcement
																		"ディスカッション掲示板",			//Discussion
																		"カスタム リスト",					//GenericList
																		"ドキュメントライブラリ",			//DocumentLibrary
																		"画像ライブラリ" }; 					// PictureLibrary
		
		// リストタイプの定義
		public static string[] ListTemplateType = new string[]{ 	"Announcements",		//Announcement
																	"DiscussionBoard",		//Discussion
																	"GenericList",			//GenericList
																	"DocumentLibrary",		//DocumentLibrary
																	"PictureLibrary" }; 	// PictureLibrary

        /// <summary>
        /// オプション情報のキー文字列を指定するenumタイプ。オプション情報のキーは、-のみで構成されること。
        /// </summary>
        public enum OptionSettingName
        {
            /// <summary>
            /// Values 0 to 17 match the positions in OptionSetting, so
            /// OptionSetting[(int)OptionSettingName.LogLevel], index 4, gives the LogLevel element.
            /// </summary>
            LogFilePath = 0,
            LogFileBackup,
            LogFileTypeXML,
            LogFileMaxSize,
            LogLevel,
            VirtualServerUrl,
            ConvertNameOption,
            ConvertNameErrorContinue,
            ConvertNameParentSites,
            ConvertNameACL,
            ConvertNameACLDefault,
            ConvertNameFilePath,
            ConvertElementToText,
            FileNameConvert,
            ImageFileCheck,
            TableToHTMLFile,
            IsDocMaxCountSetting,
            ConvertDocumentMaxCount
        }
        /// <summary>
        /// Each member takes its value from OptionSettingName, so casting between the enums keeps
        /// the number. ToString yields this enum's own spelling, for example "VirtualServerURL"
        /// rather than "VirtualServerUrl", and OptionElement stores that spelling.
        /// </summary>
        public enum OptionSettingNameStrings
        {
            LogFilePath = OptionSettingName.LogFilePath,
            VirtualServerURL = OptionSettingName.VirtualServerUrl,
            ConvertNameFilePath = OptionSettingName.ConvertNameFilePath
        }
        /// <summary>
        /// The twelve flag keys; together with the three string keys and the three number keys,
        /// every OptionSettingName value appears in exactly one of the three enums.
        /// </summary>
        public enum OptionSettingNameFlags
        {
            LogFileBackup = OptionSettingName.LogFileBackup,
            LogFileTypeXML = OptionSettingName.LogFileTypeXML,
            ConvertNameOption = OptionSettingName.ConvertNameOption,
            ConvertNameErrorContinue = OptionSettingName.ConvertNameErrorContinue,
            ConvertNameParentSites = OptionSettingName.ConvertNameParentSites,
            ConvertNameACL = OptionSettingName.ConvertNameACL,
            ConvertNameACLDefault = OptionSettingName.ConvertNameACLDefault,
            ConvertElementToText = OptionSettingName.ConvertElementToText,
            FileNameConvert = OptionSettingName.FileNameConvert,
            ImageFileCheck = OptionSettingName.ImageFileCheck,
            TableToHTMLFile = OptionSettingName.TableToHTMLFile,
            IsDocMaxCountSetting = OptionSettingName.IsDocMaxCountSetting
        }
        /// <summary>
        /// LogFileMaxSize, LogLevel and ConvertDocumentMaxCount are the only keys typed as numbers.
        /// </summary>
        public enum OptionSettingNameNumbers
        {
            LogFileMaxSize = OptionSettingName.LogFileMaxSize,
            LogLevel = OptionSettingName.LogLevel,
            ConvertDocumentMaxCount = OptionSettingName.ConvertDocumentMaxCount
        }

        /// <summary>
        /// OptionSettingNameを使用するために定義した構造体
        /// </summary>
        public struct OptionElement
        {
            /// <summary>
            /// Holds the enum member name from ToString, which becomes the key text; a
            /// default-constructed struct leaves it null.
            /// </summary>
            public string _Name;
            public OptionElementType _Type;

            /// <summary>
            /// The overload chosen by the argument's enum type sets _Type, so which enum a key
            /// belongs to decides whether it is read as a flag, a number or a string.
            /// </summary>
            public OptionElement(OptionSettingNameFlags name)
            {
                _Name = name.ToString();
                _Type = OptionElementType.Flags;
            }
            public OptionElement(OptionSettingNameNumbers name)
            {
                _Name = name.ToString();
                _Type = OptionElementType.Numbers;
            }
            public OptionElement(OptionSettingNameStrings name)
            {
                _Name = name.ToString();
                _Type = OptionElementType.Strings;
            }
        }

        /// <summary>
        /// SPSConverter.xmlに保存されているオプション情報を換算用リスト・XML関数に渡すための構造体　の型
        /// </summary>
        public enum OptionElementType
        {
            /// <summary>
            /// Strings is 0, so a default OptionElement reports Strings even though no constructor
            /// set it.
            /// </summary>
            Strings = 0,
            Flags,
            Numbers
        }

        /// <summary>
        /// SPSConverter.xmlで定義されているオプション情報のリスト
        /// </summary>
        public static OptionElement[] OptionSetting = new OptionElement[] { 
            new OptionElement(OptionSettingNameStrings.LogFilePath), 
            new OptionElement(OptionSettingNameFlags.LogFileBackup),
            new OptionElement(OptionSettingNameFlags.LogFileTypeXML),
            new OptionElement(OptionSettingNameNumbers.LogFileMaxSize),
            new OptionElement(OptionSettingNameNumbers.LogLevel),
            new OptionElement(OptionSettingNameStrings.VirtualServerURL),
            new OptionElement(OptionSettingNameFlags.ConvertNameOption),
            new OptionElement(OptionSettingNameFlags.ConvertNameErrorContinue),
            new OptionElement(OptionSettingNameFlags.ConvertNameParentSites),
            new OptionElement(OptionSettingNameFlags.ConvertNameACL),
            new OptionElement(OptionSettingNameFlags.ConvertNameACLDefault),
            new OptionElement(OptionSettingNameStrings.ConvertNameFilePath),
            new OptionElement(OptionSettingNameFlags.ConvertElementToText),
            new OptionElement(OptionSettingNameFlags.FileNameConvert),
            new OptionElement(OptionSettingNameFlags.ImageFileCheck),
            new OptionElement(OptionSettingNameFlags.TableToHTMLFile),
            new OptionElement(OptionSettingNameFlags.IsDocMaxCountSetting),
            new OptionElement(OptionSettingNameNumbers.ConvertDocumentMaxCount)
        };

        // リスト作成時のスレッド対象リストリスト
        public static string[] ThreadViewListTemplateType = new string[]{ 	ListTemplateType[1] }; 				//[0]:DiscussionBoard

        /// <summary>
        /// 別名変換のmarkword
        /// </summary>
        public static char ALIASCONVERTMARK_CHAR = '|';

        /// <summary>
        /// 別名変換のmarkword(string型)
        /// </summary>
        public const string ALIASCONVERTMARK = "|";

        /// <summary>
        /// デフォルトフォームを表す文字
        /// </summary>
        public const string MARKDEFAULTFORM = "DefaultForm";

        /// <summary>
        /// リスト登録するときにデフォルトの値とするリスト名(ほぼ非活性状態なので、ダイアログ上では見えません)
        /// </summary>
        public static string defaultListTemplete = SelectListTemplateName[0];

        /// <summary>
        /// 不正文字置換箇所と理由を記述するチェック用ファイルのデリミタ
        /// </summary>
        public static char[] INVALID_CHECK_SEPARATOR = new char[] { '\t' };

        /// <summary>
        /// 不正文字置換リストファイルから読み込んだデータを保存するリスト(置換対象)
        /// </summary>
        public static ArrayList ChrInvalidCheckFrom;

        /// <summary>
        /// 不正文字置換リストファイルから読み込んだデータを保存するリスト(置換後文字列)
        /// </summary>
        public static ArrayList ChrInvalidCheckTo;

        /// <summary>
        /// ドキュメントライブラリファイル拡張子チェック用リスト
        /// </summary>
        public static ArrayList LstDocLibFileExtCheck;

        /// <summary>
        /// 画像ライブラリファイル拡張子チェック用リスト
        /// </summary>
        public static ArrayList LstPicLibFileExtCheck;
    }
}
