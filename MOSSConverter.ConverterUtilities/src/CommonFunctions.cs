/*
 * Static helpers for a converter that moves Notes data into SharePoint. Template names, fields and
 * views are looked up by a shared index across parallel arrays in CommonValues. Option text files
 * beside the assembly are loaded into CommonValues lists, so each Make…Array method must run
 * before its Check… counterpart. Option rows are found or created on first request. A static
 * Notes-to-Windows name table is built lazily from an XML file; it must exist before
 * ConvertNotesNameToWindows or the user lookups, which find or add SharePoint users. The web
 * application and site tree is written to XML, and list fields and views are returned as
 * DataTables.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Collections;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Resources;

using System.Windows.Forms;
using System.Xml.Schema;

using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Administration;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

using MOSSConverter.ConverterSchemas;

namespace MOSSConverter.ConverterUtilities
{
	/// <summary>
	/// 共通クラス(Common)
	/// </summary>
	public class CommonFunctions
	{
		//Notes文字列
		private static string NOTES_CN = "CN=";
		/// <summary>
		/// With NOTES_CN, this marks the server part of a Notes full name in GetNotesServerName.
		/// The next field is returned when that part comes out empty.
		/// </summary>
		private static string NOTES_SLASH = "/";
		private static string NOTES_DEFAULT_SERVERNAME = "ローカル";
		////XML Node
		private static string USER_NODE_DIR = "/OutputData/UserInfo/User";
		/// <summary>
		/// XPaths from the document root to the user and group entries of the dictionary file read
		/// by MakeNotesToWindowsNameDictionary.
		/// </summary>
		private static string GROUP_NODE_DIR = "/OutputData/GroupInfo/Group";
		//XML 取得情報名称
		private static string WIN_ADPATH = "ADPath";
		/// <summary>
		/// Child node names read relative to each User or Group node. The ADPath and Path values
		/// are comma-separated key=value strings that GetAttributeValue picks apart.
		/// </summary>
		private static string WIN_PATH = "Path";
		private static string WIN_ADLOGON_ACCOUNT = "ADLogonAccount";
		/// <summary>
		/// Relative XPath that can match several nodes under one user, so one Windows account can
		/// be reached from several Notes full names.
		/// </summary>
		private static string NOTES_FULLNAME = "NotesFullName/FullName";
		//XML 属性
		private static string ATTR_GROUPNAME = "GroupName";
		//テンプレート名変換方向
		public enum TemplateNameConvertOptEnum : int
		{
			/// <summary>
			/// JtoE maps a display name in SelectListTemplateName to the entry at the same index in
			/// ListTemplateType. EtoJ maps the other way.
			/// </summary>
			JtoE,
			EtoJ
		}

		//テンプレートフィールド要素
		public struct TemplateFieldInfo
		{
			/// <summary>
			/// One standard field of a list template. ConvertTemplateElement builds it from the
			/// parallel name and type arrays, and GetSpsListFieldAndViewInfo reads it back.
			/// </summary>
			public string Name;
			public SPFieldType Type;
		}

		//ユーザー名変換辞書(Notes名，Windows名)
		private static Hashtable _NotesToWindowsNameDictionary = null;

		//テンプレート名の変換(日本語と英語)
		public static string ConvertTemplateName(string strTemplateName, TemplateNameConvertOptEnum enConvertOpt)
		{
			// Stays empty if no case matches. An unknown name makes Array.IndexOf return -1;
			// indexing with -1 throws, which is shown as a warning, and the empty string is
			// returned.
			string strConvertedName = "";

			try
			{

				//オペレーションによって処理方法を変える
				switch (enConvertOpt)
				{
					//英語→日本語
					case TemplateNameConvertOptEnum.EtoJ:
						// ListTemplateType and SelectListTemplateName are read as parallel arrays:
						// the index found in one selects the entry in the other. For example, a
						// type at index 2 of ListTemplateType returns SelectListTemplateName[2].
						strConvertedName = CommonValues.SelectListTemplateName[Array.IndexOf(CommonValues.ListTemplateType, strTemplateName)];
						break;
					//日本語→英語
					case TemplateNameConvertOptEnum.JtoE:
						strConvertedName = CommonValues.ListTemplateType[Array.IndexOf(CommonValues.SelectListTemplateName, strTemplateName)];
						break;
				}

			}
			catch (Exception ex)
			{
				//ExceptionMessage
				ExceptionControl.UIException(ExceptionControl.ExceptionLevelEnum.LevelWarning, ex);
			}

			return strConvertedName;
		}


		//テンプレート名からテンプレートフィールドを取得し，コレクションで返す
		public static Collection ConvertTemplateElement(string strTemplateName)
		{
			Collection TemplateElement = null;

			int nPos = 0;
			string[] ListTemplateElement = null;
			SPFieldType[] ListTemplateElementType = null;

			TemplateElement = new Collection();

			//テンプレート名が渡されていない チェックを終える
			if ((strTemplateName == "") | (strTemplateName == null))
			{
				// An empty or null name gives an empty collection, not null, so callers can
				// iterate the result without a check. The | operator evaluates both comparisons,
				// which is harmless here.
				return TemplateElement;
			}

			// The lookup uses the display names, not the template types. A name that is not found
			// gives -1, and the empty collection is returned.
			nPos = Array.IndexOf(CommonValues.SelectListTemplateName, strTemplateName);

			if (nPos >= 0)
			{
				//テンプレートごとの要素配列を取得
				ListTemplateElement = CommonValues.ListTemplateFieldName[nPos];
				// A template's name array and type array are read at the same index and walked
				// with one counter, so both must have the same length.
				ListTemplateElementType = CommonValues.ListTemplateFieldType[nPos];
				for (nPos = 0; nPos < ListTemplateElement.Length; nPos++)
				{
					// The Visual Basic Collection is keyed by field name. A template that lists
					// the same name twice makes Add throw, and nothing in this method catches it.
					TemplateFieldInfo oElement = new TemplateFieldInfo();
					oElement.Name = ListTemplateElement[nPos];
					oElement.Type = ListTemplateElementType[nPos];


					//コレクションに追加
					TemplateElement.Add(oElement, oElement.Name, null, null);
				}
			}

			return TemplateElement;

		}


		//テンプレート名からテンプレートビューを取得し，コレクションで返す
		public static Collection ConvertTemplateElementView(string strTemplateName)
		{
			Collection TemplateElement = null;

			int nPos = 0;
			string[] ListTemplateElement = null;

			TemplateElement = new Collection();

			//テンプレート名が渡されていない チェックを終える
			if ((strTemplateName == "") | (strTemplateName == null))
			{
				return TemplateElement;
			}

			// Same display-name lookup as ConvertTemplateElement, but it reads the template's view
			// names.
			nPos = Array.IndexOf(CommonValues.SelectListTemplateName, strTemplateName);

			if (nPos >= 0)
			{
				//テンプレートごとの要素配列を取得
				ListTemplateElement = CommonValues.ListTemplateViewName[nPos];
				// Each view name is both the value and the key, so view names must be unique
				// within a template.
				for (nPos = 0; nPos < ListTemplateElement.Length; nPos++)
				{
					//コレクションに追加
					TemplateElement.Add(ListTemplateElement[nPos], ListTemplateElement[nPos], null, null);
				}
			}

			return TemplateElement;

		}

		//ServerName取得処理
		public static string GetNotesServerName(string strFullName)
		{
			string strName = "";

			// A null input throws on IndexOf. The catch shows a warning, and the empty string is
			// returned, because the default name is only applied inside the try.
			try
			{
				//ServerName取り出し処理
				if (strFullName.IndexOf(NOTES_CN) >= 0)
				{
					// Takes everything after the first "CN=", then cuts at the first slash. For
					// example, "CN=Srv01/O=Org" gives "Srv01", and "CN=Srv01" gives "Srv01".
					strName = strFullName.Substring(strFullName.IndexOf(NOTES_CN) + NOTES_CN.Length);
					if (strName.IndexOf(NOTES_SLASH) >= 0)
					{
						strName = strName.Substring(0, strName.IndexOf(NOTES_SLASH));
					}
				}
				else
				{
					// A name without "CN=" is returned unchanged, so "Srv01" stays "Srv01".
					strName = strFullName;
				}
				// An empty result, from "" or from "CN=/O=Org", becomes the default server name.
				if (strName == "")
				{
					strName = NOTES_DEFAULT_SERVERNAME;
				}
			}
			catch (Exception ex)
			{
				//ExceptionMessage
				ExceptionControl.UIException(ExceptionControl.ExceptionLevelEnum.LevelWarning, ex);
			}

			return strName;
		}

		//Alias文字列作成処理
		public static string ConvertAliasToString(string[] strAliases)
		{
			//Alias要素をすべてつなげ、結果を返す。
			string strAliasString = "";
			// bFirst keeps the separator off the front. {"a","b","c"} gives "a", mark, "b", mark,
			// "c", and an empty array gives "".
			bool bFirst = true;

			try
			{
				// A null array throws when enumerated. The warning is shown, and the empty string
				// is returned.
				foreach (string alias in strAliases)
				{
					//最初の１つを除く
					if (!bFirst)
					{
						strAliasString = strAliasString + CommonValues.ALIASCONVERTMARK;
					}
					bFirst = false;
					strAliasString = strAliasString + alias;
				}
			}
			catch (Exception ex)
			{
				//ExceptionMessage
				ExceptionControl.UIException(ExceptionControl.ExceptionLevelEnum.LevelWarning, ex);
			}

			return strAliasString;

		}

		//Alias文字列判定処理
		public static bool IsAliasString(string[] strAliases, string strAlias)
		{
			bool bFound = false;

			try
			{
				// Each alias is compared ordinally and case-sensitively, and the loop stops at the
				// first match. A null array is shown as a warning and gives false.
				foreach (string alias in strAliases)
				{
					//渡された文字列が一致
					if (alias == strAlias)
					{
						bFound = true;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				//ExceptionMessage
				ExceptionControl.UIException(ExceptionControl.ExceptionLevelEnum.LevelWarning, ex);
			}

			return bFound;
		}

		//Alias文字列→Alias配列取得処理
		public static string[] ConvertStringToAlias(string strAlias)
		{
			string[] strAliases = null;

			try
			{
				// Splits on ALIASCONVERTMARK_CHAR. An empty string gives a one-element array
				// holding "", and a null input yields null after the warning.
				strAliases = strAlias.Split(CommonValues.ALIASCONVERTMARK_CHAR);
			}
			catch (Exception ex)
			{
				//ExceptionMessage
				ExceptionControl.UIException(ExceptionControl.ExceptionLevelEnum.LevelWarning, ex);
			}

			return strAliases;

		}

		/// <summary>
		/// 変換フォーム情報から変換フォームリストを作成して返す
		/// </summary>
		/// <param name="formListTable">ConvertFormListのテーブル</param>
		/// <returns>変換フォームリスト配列</returns>
		public static string[] ConvertStringToAlias(OSSConvertEntryDataSet.ConvertFormListDataTable formListTable)
		{
			System.Text.StringBuilder sbFormList = null;
			// The default result is a one-element array holding "". It is returned when no row is
			// checked or on error, so callers never get null.
			string[] allFormList = { "" };
			bool isFirst = true;
			try
			{

				// Only rows with ConvertForm set contribute. Their aliases are joined with
				// ALIASCONVERTMARK and then split again on ALIASCONVERTMARK_CHAR.
				sbFormList = new System.Text.StringBuilder();
				//formListTableのすべてをチェック
				foreach (OSSConvertEntryDataSet.ConvertFormListRow row in formListTable)
				{
					//変換するにチェックがついていたら
					if (row.ConvertForm)
					{
						//2番目以降はセパレータを付加
						if (!isFirst)
						{
							sbFormList.Append(CommonValues.ALIASCONVERTMARK);
						}
						else
						{
							isFirst = false;
						}
						//変換フォーム名を追加
						sbFormList.Append(row.NtsFormAlias);
					}
				}
				//もし変換フォームリストに何かが追加されていたら、変換フォーム名の配列を取得
				if (sbFormList.Length > 0)
				{
					// The Length test keeps the default when nothing was appended, which includes
					// a single checked row whose alias is empty.
					allFormList = sbFormList.ToString().Split(CommonValues.ALIASCONVERTMARK_CHAR);
				}
			}
			catch (Exception ex)
			{
				//ExceptionMessage
				ExceptionControl.UIException(ExceptionControl.ExceptionLevelEnum.LevelWarning, ex);
			}

			return allFormList;
		}

		/// <summary>
		/// ファイルの拡張子が[ブロックされるファイルの種類]に登録されていないかどうかを判定します。
		/// </summary>
		/// <param name="strAppName">対象となるWebアプリケーション名。</param>
		/// <param name="strFileName">判定対象のファイル名。</param>
		/// <returns>ブロックされるファイルの種類に登録されていなければTrue。</returns>
		public static bool IsNoBlockedFile(string strAppName, string strFileName)
		{
			//対象となるWebアプリケーションのアプリケーション定義
			SPWebApplicationCollection opWebAppCols = null;
			//対象となるWebアプリケーション
			SPWebApplication opWebApp = null;
			//[ブロックされるファイルの種類]に登録されていたらFalse
			bool bNoBlockedFileType = true;
			//拡張子識別位置
			int nExtPos = 0;
			//拡張子
			string strExtension = "";

			// A null or empty file name counts as blocked.
			if (strFileName == null || strFileName.Length == 0)
			{
				return false;
			}

			// Every exception raised below, such as the farm or application being unreachable,
			// makes the method return false, so an error reads as "blocked".
			try
			{
				//拡張子を取り出す
				nExtPos = strFileName.LastIndexOf(".");
				// A name whose last dot is its first or last character is refused; a name with no dot
				// (LastIndexOf returns -1) is compared as a whole.
				if (nExtPos == 0 || nExtPos == strFileName.Length - 1)
				{
					return false;
				}
				// Everything after the last dot is upper-cased for comparison, so "report.Doc"
				// gives "DOC".
				strExtension = strFileName.Substring(nExtPos + 1);
				strExtension = strExtension.ToUpper();
				//Webアプリケーション定義を取得
				opWebAppCols = SPWebService.ContentService.WebApplications;
				//指定しているWebアプリケーションを取得
				opWebApp = opWebAppCols[strAppName];
				if (opWebApp != null)
				{
					//ブロックされるファイルの拡張子を１つずつチェック
					foreach (string strBlockedFileType in opWebApp.BlockedFileExtensions)
					{
						//ファイル拡張子に一致していた場合
						if (strBlockedFileType.ToUpper() == strExtension)
						{
							bNoBlockedFileType = false;
							break;
						}
					}
				}

				return bNoBlockedFileType;
			}
			catch
			{
				//エラーが発生した場合
				return false;
			}
		}

		/// <summary>
		/// 禁則文字を行うための定義ファイルを作成し、禁則文字データにセットします。
		/// </summary>
		/// <param name="logger">ログ出力のLogWriterオブジェクト。</param>
		/// <returns>正常に禁則文字ファイルの作成が行われたかどうか。</returns>
		public static bool MakeInvalidCheckArray(LogWriter logger)
		{
			Assembly oAssembly = null; // このプログラムの.NETアセンブリの情報
			System.Text.StringBuilder sbAssemblyPath = null; // assemblyパス格納用変数
			StreamReader oSR = null;
			string strAssemblyDirName = "";
			string strLine = "";
			string[] strFields = null;
			char[] chrInvalidFileNameChars = null;
			try
			{
				// The option file is looked up in an OptionSetting folder beside the running
				// assembly, not in the working directory.
				oAssembly = System.Reflection.Assembly.GetExecutingAssembly();

				//ファイル名に使えない文字を取得
				chrInvalidFileNameChars = Path.GetInvalidFileNameChars();

				//アセンブリのパスディレクトリ名を取得
				strAssemblyDirName = Path.GetDirectoryName(oAssembly.Location);

				//アセンブリパスを取得
				sbAssemblyPath = new System.Text.StringBuilder();

				//アセンブリのパスを格納
				sbAssemblyPath.Append(Path.Combine(strAssemblyDirName, "OptionSetting")).Append(Path.DirectorySeparatorChar);
				sbAssemblyPath.Append(CommonValues.INVALID_CHECK_FILE_NAME);

				//指定されたファイルが存在するかをチェック
				if (!File.Exists(sbAssemblyPath.ToString()))
				{
					// A missing file only logs a warning and returns false. The replacement lists
					// are not rebuilt, so CheckInvalidCharacter uses whatever CommonValues already
					// held.
					logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Preparation, "InvalidCheck.txt", "InvalidCheck.txt",
						LogWriter.MessageLevel.Warning, "MakeInvalidCheckArray()", "禁則チェック用のファイルが存在しません。添付ファイルに禁則文字が使用されている場合、ファイルはエラーとなり添付されません。");
					return false;
				}

				// The From and To lists are parallel. Entry i of From is replaced by entry i of To
				// in CheckInvalidCharacter, so every Add here is paired.
				CommonValues.ChrInvalidCheckFrom = new ArrayList();
				CommonValues.ChrInvalidCheckTo = new ArrayList();

				//ファイル名に使えない文字を設定
				foreach (char chr in chrInvalidFileNameChars)
				{
					// The platform's invalid file name characters go in first, each mapped to a
					// full-width question mark. They are therefore replaced before any pair read
					// from the file.
					CommonValues.ChrInvalidCheckFrom.Add(chr.ToString());
					CommonValues.ChrInvalidCheckTo.Add("？");
				}

				//禁則チェック文字ファイルを開く
				oSR = new StreamReader(sbAssemblyPath.ToString(), System.Text.Encoding.GetEncoding(CommonValues.ENCODE_SJIS));

				//EOFになるまで
				while (oSR.Peek() >= 0)
				{
					strLine = oSR.ReadLine();

					//禁則文字として登録するデータのみ取得する
					if (strLine != null && strLine.Length > 0 && strLine.Substring(0, 1) != CommonValues.LINE_SKIP_STRING)
					{

						// Empty lines and lines starting with LINE_SKIP_STRING are skipped above.
						// One field means replace it with the full-width question mark, and two
						// fields give an explicit replacement. Lines with three or more fields add
						// nothing.
						strFields = strLine.Split(CommonValues.INVALID_CHECK_SEPARATOR);

						if (strFields != null)
						{
							switch (strFields.Length)
							{
								//置き換え文字の指定がある場合
								case 2:

									CommonValues.ChrInvalidCheckFrom.Add(strFields[0]);
									CommonValues.ChrInvalidCheckTo.Add(strFields[1]);

									break;
								case 1:

									CommonValues.ChrInvalidCheckFrom.Add(strFields[0]);
									CommonValues.ChrInvalidCheckTo.Add("？");
									break;
							}
						}
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				// A read error is logged as an error, with its exception, and false is returned.
				// Any pairs added before the failure stay in the lists.
				logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Preparation, "", "",
					LogWriter.MessageLevel.Error, "MakeInvalidCheckArray()", "禁則文字の取得でエラーが発生しました。");
				logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Preparation, "", "",
					LogWriter.MessageLevel.Error, "MakeInvalidCheckArray()", ex);
				return false;

			}
			finally
			{

				// The reader is closed on every path that opened it, including the error path.
				if (oSR != null)
				{
					oSR.Close();
				}

			}
		}

		/// <summary>
		/// ドキュメントライブラリに取り込むファイルの拡張子チェックを行うための定義ファイルを作成し、ファイル拡張子データにセットします。
		/// </summary>
		/// <param name="logger">ログ出力のLogWriterオブジェクト。</param>
		/// <returns>正常に拡張子チェックファイルの作成が行われたかどうか。</returns>
		public static bool MakeDocLibFileExtensionCheckArray(LogWriter logger)
		{
			Assembly oAssembly = null; // このプログラムの.NETアセンブリの情報
			StreamReader oSR = null;
			string strAssemblyPath = "";
			string strAssemblyDirName = "";
			string strLine = "";
			try
			{
				// Same layout as MakeInvalidCheckArray: a file in OptionSetting beside the
				// assembly, read through the ENCODE_SJIS encoding, with LINE_SKIP_STRING lines
				// ignored.
				oAssembly = System.Reflection.Assembly.GetExecutingAssembly();

				//アセンブリのパスディレクトリ名を取得
				strAssemblyDirName = Path.GetDirectoryName(oAssembly.Location);

				//アセンブリパスを取得
				strAssemblyPath = Path.Combine(strAssemblyDirName, "OptionSetting");
				strAssemblyPath = Path.Combine(strAssemblyPath, CommonValues.DOCLIBFILEEXT_CHECK_FILE_NAME);

				//指定されたファイルが存在するかをチェック
				if (!File.Exists(strAssemblyPath))
				{
					// Without the file, LstDocLibFileExtCheck is left unchanged and false is
					// returned. The caller decides whether to go on.
					logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Preparation, "DocLibFileExtCheck.txt", "DocLibFileExtCheck.txt",
						LogWriter.MessageLevel.Warning, "MakeDocLibFileExtensionCheckArray()", "拡張子チェック用のファイルが存在しません。ドキュメントライブラリにすべてのファイルが登録される可能性があります。");
					return false;
				}

				// The list is replaced only once the file is known to exist. Each kept line is
				// stored as it is, without trimming or stripping a dot, and
				// CheckDocLibFileExtension compares it case-insensitively.
				CommonValues.LstDocLibFileExtCheck = new ArrayList();

				//拡張子チェックファイルを開く
				oSR = new StreamReader(strAssemblyPath, System.Text.Encoding.GetEncoding(CommonValues.ENCODE_SJIS));

				//EOFになるまで
				while (oSR.Peek() >= 0)
				{
					strLine = oSR.ReadLine();

					//ファイル拡張子として登録するデータのみ取得する
					if (strLine != null && strLine.Length > 0 && strLine.Substring(0, 1) != CommonValues.LINE_SKIP_STRING)
					{
						CommonValues.LstDocLibFileExtCheck.Add(strLine);
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				// Errors are logged twice, once as a message and once with the exception.
				// Extensions read before the failure remain in the list.
				logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Preparation, "DocLibFileExtCheck.txt", "DocLibFileExtCheck.txt",
					LogWriter.MessageLevel.Error, "MakeDocLibFileExtensionCheckArray()", "ファイル拡張子の取得でエラーが発生しました。");
				logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Preparation, "DocLibFileExtCheck.txt", "DocLibFileExtCheck.txt",
					LogWriter.MessageLevel.Error, "MakeDocLibFileExtensionCheckArray()", ex);
				return false;
			}
			finally
			{

				if (oSR != null)
				{
					oSR.Close();
				}

			}
		}

		/// <summary>
		/// 画像ライブラリに取り込むファイルの拡張子チェックを行うための定義ファイルを作成し、ファイル拡張子データにセットします。
		/// </summary>
		/// <param name="logger">ログ出力のLogWriterオブジェクト。</param>
		/// <returns>正常に拡張子チェックファイルの作成が行われたかどうか。</returns>
		public static bool MakePicLibFileExtensionCheckArray(LogWriter logger)
		{
			Assembly oAssembly = null; // このプログラムの.NETアセンブリの情報
			StreamReader oSR = null;
			string strAssemblyPath = "";
			string strAssemblyDirName = "";
			string strLine = "";
			try
			{
				// Same loading steps as MakeDocLibFileExtensionCheckArray, but into
				// LstPicLibFileExtCheck, which CheckPicLibFileExtension reads as an allow list.
				oAssembly = System.Reflection.Assembly.GetExecutingAssembly();

				//アセンブリのパスディレクトリ名を取得
				strAssemblyDirName = Path.GetDirectoryName(oAssembly.Location);

				//アセンブリパスを取得
				strAssemblyPath = Path.Combine(strAssemblyDirName, "OptionSetting");
				strAssemblyPath = Path.Combine(strAssemblyPath, CommonValues.PICLIBFILEEXT_CHECK_FILE_NAME);

				//指定されたファイルが存在するかをチェック
				if (!File.Exists(strAssemblyPath))
				{
					logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Preparation, "PicLibFileExtCheck.txt", "PicLibFileExtCheck.txt",
						LogWriter.MessageLevel.Warning, "MakePicLibFileExtensionCheckArray()", "拡張子チェック用のファイルが存在しません。画像ライブラリに画像以外のファイルも登録される可能性があります。");
					return false;
				}

				// Replaced only after the file is found. Each non-skipped line becomes one
				// extension string.
				CommonValues.LstPicLibFileExtCheck = new ArrayList();

				//拡張子チェックファイルを開く
				oSR = new StreamReader(strAssemblyPath, System.Text.Encoding.GetEncoding(CommonValues.ENCODE_SJIS));

				//EOFになるまで
				while (oSR.Peek() >= 0)
				{
					strLine = oSR.ReadLine();

					//ファイル拡張子として登録するデータのみ取得する
					if (strLine != null && strLine.Length > 0 && strLine.Substring(0, 1) != CommonValues.LINE_SKIP_STRING)
					{
						CommonValues.LstPicLibFileExtCheck.Add(strLine);
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Preparation, "PicLibFileExtCheck.txt", "PicLibFileExtCheck.txt",
					LogWriter.MessageLevel.Error, "MakePicLibFileExtensionCheckArray()", "ファイル拡張子の取得でエラーが発生しました。");
				logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Preparation, "PicLibFileExtCheck.txt", "PicLibFileExtCheck.txt",
					LogWriter.MessageLevel.Error, "MakePicLibFileExtensionCheckArray()", ex);
				return false;
			}
			finally
			{

				if (oSR != null)
				{
					oSR.Close();
				}

			}
		}

		/// <summary>
		/// 記録する前に禁則文字が存在するかどうかをチェックし、存在していた場合は置き換え文字に変換して変換後のファイルを返します。
		/// </summary>
		/// <param name="strFileName">変換前のファイル名。拡張子情報などの付加情報は持たないでください。</param>
		/// <returns>禁則文字が置き換えられたファイル名。</returns>
		public static string CheckInvalidCharacter(string strFileName)
		{
			// Replacements run in list order, each on the result of the one before. A replacement
			// text that contains a later From entry is therefore replaced again.
			string strConvertedFileName = "";
			//ファイル名をコピー
			strConvertedFileName = strFileName;

			//禁則文字が含まれている場合は置き換える
			if (CommonValues.ChrInvalidCheckFrom != null && CommonValues.ChrInvalidCheckFrom.Count > 0)
			{
				// Skipped when the lists were never loaded. The tab replacement after this block
				// runs either way, so "a\tb" always becomes "a？b".
				for (int i = 0; i <= CommonValues.ChrInvalidCheckFrom.Count - 1; i++)
				{
					//変換を行う
					strConvertedFileName = strConvertedFileName.Replace((string) (CommonValues.ChrInvalidCheckFrom[i]), (string) (CommonValues.ChrInvalidCheckTo[i]));
				}
			}

			//タブ文字を「？」に置き換える
			strConvertedFileName = strConvertedFileName.Replace("\t", "？");

			return strConvertedFileName;

		}

		/// <summary>
		/// ドキュメントライブラリへのファイル登録時に除外する拡張子でないかどうかをチェックします。
		/// </summary>
		/// <param name="bCheck">拡張子のチェックを行うかどうか。</param>
		/// <param name="strFileName">判定対象のファイル名。</param>
		/// <returns>登録できる拡張子かどうか。</returns>
		public static bool CheckDocLibFileExtension(bool bCheck, string strFileName)
		{
			// Starts true because the list is a deny list: an extension not in
			// LstDocLibFileExtCheck is allowed, and a null list allows every file that has a dot.
			bool bResult = true;
			int nExtPos = 0;
			string strFileExt = "";
			string strExt = "";

			// When checking is off, true is returned without looking at the name, even for null.
			if (bCheck == false)
			{
				//拡張子のチェックを行わない場合
				return true;
			}

			try
			{
				//拡張子を取り出す
				nExtPos = strFileName.LastIndexOf(".");
				// A name with no dot is refused outright, unlike in IsNoBlockedFile.
				if (!(nExtPos >= 0))
				{
					return false;
				}
				// Everything after the last dot: "a.tar.GZ" gives "GZ", which matches a "gz"
				// entry. A trailing dot gives an empty extension.
				strFileExt = strFileName.Substring(nExtPos + 1);

				if (CommonValues.LstDocLibFileExtCheck != null)
				{
					for (int i = 0; i <= CommonValues.LstDocLibFileExtCheck.Count - 1; i++)
					{
						strExt = (string) (CommonValues.LstDocLibFileExtCheck[i]);

						//拡張子の大文字、小文字は区別しない
						if (strFileExt.Equals(strExt, System.StringComparison.OrdinalIgnoreCase))
						{
							bResult = false;
							break;
						}
					}
				}

				//登録できる拡張子ならTrueを返す
				return bResult;

			}
			catch (Exception ex)
			{
				// A null name throws on LastIndexOf. It comes out as an ApplicationException that
				// carries only the message.
				throw new ApplicationException(ex.Message);
			}
		}

		/// <summary>
		/// 画像ライブラリへのファイル登録時に登録できる拡張子かどうかをチェックします。
		/// </summary>
		/// <param name="bCheck">拡張子のチェックを行うかどうか。</param>
		/// <param name="strFileName">判定対象のファイル名。</param>
		/// <returns>登録できる拡張子かどうか。</returns>
		public static bool CheckPicLibFileExtension(bool bCheck, string strFileName)
		{
			// Starts false because the list is an allow list: only listed extensions pass, and a
			// null list refuses every file while checking is on.
			bool bResult = false;
			int nExtPos = 0;
			string strFileExt = "";
			string strExt = "";

			if (bCheck == false)
			{
				//拡張子のチェックを行わない場合
				return true;
			}

			try
			{
				//拡張子を取り出す
				nExtPos = strFileName.LastIndexOf(".");
				// A name with no dot is refused. Otherwise the text after the last dot is compared
				// case-insensitively with each entry.
				if (!(nExtPos >= 0))
				{
					return false;
				}
				strFileExt = strFileName.Substring(nExtPos + 1);

				if (CommonValues.LstPicLibFileExtCheck != null)
				{
					for (int i = 0; i <= CommonValues.LstPicLibFileExtCheck.Count - 1; i++)
					{
						strExt = (string)CommonValues.LstPicLibFileExtCheck[i];

						//拡張子の大文字、小文字は区別しない
						if (strFileExt.Equals(strExt, System.StringComparison.OrdinalIgnoreCase))
						{
							bResult = true;
							break;
						}
					}
				}
				//一致しない場合はfalseを返す
				return bResult;

			}
			catch (Exception ex)
			{
				// As in CheckDocLibFileExtension, an error comes back as an ApplicationException
				// with the message only.
				throw new ApplicationException(ex.Message);
			}
		}

		/// <summary>
		/// 同名ファイルがないかチェックし、存在していた場合は他ファイルと名前が重ならないように置き換えます。
		/// </summary>
		/// <param name="spAttachCols">ファイルの一覧。</param>
		/// <param name="strFileName">変換対象のファイル名。</param>
		/// <param name="strExtension">ファイルの拡張子。</param>
		/// <returns>同名ファイルチェック後のファイル名。</returns>
		/// <remarks>ファイル一覧にディレクトリは含まれません。</remarks>
		public static string CheckSameNameFile(SPAttachmentCollection spAttachCols, string strFileName, string strExtension)
		{
			// Strips the extension, then loops. Each pass scans every attachment name; on a
			// case-sensitive hit it tries base + "_" + j + extension with the next j and starts
			// the scan over, until a full pass finds no match.
			string strChkFileName = "";
			int i = 0;
			int j = 0;
			bool bLoop = false;

			//ファイル名をコピー
			strChkFileName = strFileName;

			//拡張子なしのファイル名作成
			if (strExtension == null)
			{
				strExtension = "";
			}
			if (strExtension != "")
			{
				// Only the length of strExtension is used, so it must be the tail of strFileName,
				// dot included. "memo.txt" with ".txt" gives the base "memo". An extension longer
				// than the name throws.
				strChkFileName = strChkFileName.Substring(0, strChkFileName.Length - strExtension.Length);
			}

			//j は連番
			j = 1;

			//添付ファイル数を数える
			i = spAttachCols.Count;

			// Example: with "memo.txt" and "memo_1.txt" present, pass one yields "memo_1.txt",
			// pass two finds that and yields "memo_2.txt", and pass three finds nothing, so
			// "memo_2.txt" is returned.
			do
			{
				//Loop判定用
				bLoop = true;
				for (int k = 0; k <= i - 1; k++)
				{
					//重複チェック 大文字と小文字を区別する
					if (spAttachCols[k] == strFileName)
					{
						strFileName = strChkFileName + "_" + j.ToString() + strExtension;
						bLoop = false;
						j += 1;
						break;
					}
				}
			} while (!bLoop);

			return strFileName;
		}

		/// <summary>
		/// 同名ファイルがないかチェックし、存在していた場合は他ファイルと名前が重ならないように置き換えます。
		/// </summary>
		/// <param name="spFileCols">ファイルの一覧。</param>
		/// <param name="strFileName">変換対象のファイル名。</param>
		/// <param name="strExtension">ファイルの拡張子。</param>
		/// <returns>同名ファイルチェック後のファイル名。</returns>
		/// <remarks>ファイル一覧にディレクトリは含まれません。</remarks>
		public static string CheckSameNameFile(SPFileCollection spFileCols, string strFileName, string strExtension)
		{
			// Same renaming loop as the attachment overload, compared against each SPFile's Name.
			string strChkFileName = "";
			int i = 0;
			int j = 0;
			bool bLoop = false;

			//ファイル名をコピー
			strChkFileName = strFileName;

			//拡張子なしのファイル名作成
			if (strExtension == null)
			{
				strExtension = "";
			}
			if (strExtension != "")
			{
				strChkFileName = strChkFileName.Substring(0, strChkFileName.Length - strExtension.Length);
			}

			//j は連番
			j = 1;

			//ファイル数を数える
			i = spFileCols.Count;

			do
			{
				//Loop判定用
				bLoop = true;
				// Numbering always restarts from the stripped base, so the numbered names read
				// "memo_1.txt", then "memo_2.txt", and so on.
				for (int k = 0; k <= i - 1; k++)
				{
					//重複チェック ドキュメントライブラリは大文字と小文字を区別する
					if (spFileCols[k].Name == strFileName)
					{
						strFileName = strChkFileName + "_" + j.ToString() + strExtension;
						bLoop = false;
						j += 1;
						break;
					}
				}
			} while (!bLoop);

			return strFileName;
		}

		#region オプション取得

		/// <summary>
		/// 設定したオプション情報のStrings情報を取得します。
		/// </summary>
		/// <param name="optNameStrings">Stringsのオプション名称</param>
		public static ConvertOptionDataSet.StringsRow GetOptionSetting(CommonValues.OptionSettingNameStrings optNameStrings)
		{
			// The enum member's name is the row key, and its numeric value indexes
			// CommonValues.OptionSetting, whose _Type chooses the table. The cast throws if that
			// type is not Strings; a null result casts to null.
			return (ConvertOptionDataSet.StringsRow)GetOptionSetting(Convert.ToString(optNameStrings), (int)optNameStrings);
		}

		/// <summary>
		/// 設定したオプション情報のNumbers情報を取得します。
		/// </summary>
		/// <param name="optNameNumbers">Numbersのオプション名称</param>
		public static ConvertOptionDataSet.NumbersRow GetOptionSetting(CommonValues.OptionSettingNameNumbers optNameNumbers)
		{
			// Same lookup, cast to a Numbers row. The option's _Type in OptionSetting must be
			// Numbers.
			return (ConvertOptionDataSet.NumbersRow)GetOptionSetting(Convert.ToString(optNameNumbers), (int)optNameNumbers);
		}

		/// <summary>
		/// 設定したオプション情報のFlags情報を取得します。
		/// </summary>
		/// <param name="optNameFlags">Flagsのオプション名称</param>
		public static ConvertOptionDataSet.FlagsRow GetOptionSetting(CommonValues.OptionSettingNameFlags optNameFlags)
		{
			// Same lookup, cast to a Flags row. The option's _Type in OptionSetting must be Flags.
			return (ConvertOptionDataSet.FlagsRow)GetOptionSetting(Convert.ToString(optNameFlags), (int)optNameFlags);
		}

		/// <summary>
		/// 設定したオプション情報を取得します。
		/// </summary>
		/// <param name="optName">オプション名称</param>
		public static object GetOptionSetting(CommonValues.OptionSettingName optName)
		{
			// Returns the row as object. Its runtime type depends on the option's _Type.
			return GetOptionSetting(Convert.ToString(optName), (int)optName);
		}


		/// <summary>
		/// 設定したオプション情報を取得します。
		/// </summary>
		/// <param name="optName">オプション名称</param>
		/// <param name="optDataSet">オプション情報</param>
		public static object GetOptionSetting(CommonValues.OptionSettingName optName, ConvertOptionDataSet optDataSet)
		{
			// Same lookup as the overload above, but against a dataset the caller supplies rather
			// than the shared ConvertOptionDataStore one.
			return GetOptionSetting(Convert.ToString(optName), (int)optName, optDataSet);
		}


		/// <summary>
		/// 設定したオプション情報を取得します。
		/// </summary>
		/// <param name="strOptionName">オプション名称</param>
		/// <param name="nOptionNameIndex">オプション名称のインデックス</param>
		private static object GetOptionSetting(string strOptionName, int nOptionNameIndex)
		{
			// Finds the row by name in the shared dataset's table for the option's type. When the
			// row is absent, one is added with only Name set, so repeated calls return the same
			// row. A _Type outside the three cases, or an error shown through UIException, gives
			// null.
			object optionRow = null;

			// 内部で使用される一時変数
			ConvertOptionDataSet.StringsRow strValue = null;
			ConvertOptionDataSet.NumbersRow numValue = null;
			ConvertOptionDataSet.FlagsRow flgValue = null;

			//タイプの値で分岐
			switch (CommonValues.OptionSetting[nOptionNameIndex]._Type)
			{
				//Flagの場合
				case CommonValues.OptionElementType.Flags:
					//情報を取得 存在しない場合は追加します
					try
					{
						flgValue = MOSSConverter.ConverterSchemas.ConvertOptionDataStore.ConvertOptionDataSet.Flags.FindByName(strOptionName);
						//オプションが見つからなかった場合
						if (flgValue == null)
						{
							// The new row is added to the table at once, so later lookups find it
							// and the caller's writes go into that row.
							flgValue = MOSSConverter.ConverterSchemas.ConvertOptionDataStore.ConvertOptionDataSet.Flags.NewFlagsRow();
							flgValue.Name = strOptionName;
							MOSSConverter.ConverterSchemas.ConvertOptionDataStore.ConvertOptionDataSet.Flags.AddFlagsRow(flgValue);
						}
						optionRow = flgValue;
					}
					catch (Exception ex)
					{
						ExceptionControl.UIException(ExceptionControl.ExceptionLevelEnum.LevelError, ex);
					}
					break;

				//Numberの場合
				case CommonValues.OptionElementType.Numbers:
					try
					{
						//情報を取得 存在しない場合は追加します
						numValue = MOSSConverter.ConverterSchemas.ConvertOptionDataStore.ConvertOptionDataSet.Numbers.FindByName(strOptionName);
						//オプションが見つからなかった場合
						if (numValue == null)
						{
							numValue = MOSSConverter.ConverterSchemas.ConvertOptionDataStore.ConvertOptionDataSet.Numbers.NewNumbersRow();
							numValue.Name = strOptionName;
							MOSSConverter.ConverterSchemas.ConvertOptionDataStore.ConvertOptionDataSet.Numbers.AddNumbersRow(numValue);
						}

						optionRow = numValue;
					}
					catch (Exception ex)
					{
						ExceptionControl.UIException(ExceptionControl.ExceptionLevelEnum.LevelError, ex);
					}
					break;

				//Stringの場合
				case CommonValues.OptionElementType.Strings:
					try
					{
						//情報を取得 存在しない場合は追加します
						strValue = MOSSConverter.ConverterSchemas.ConvertOptionDataStore.ConvertOptionDataSet.Strings.FindByName(strOptionName);
						//オプションが見つからなかった場合
						if (strValue == null)
						{
							strValue = MOSSConverter.ConverterSchemas.ConvertOptionDataStore.ConvertOptionDataSet.Strings.NewStringsRow();
							strValue.Name = strOptionName;
							MOSSConverter.ConverterSchemas.ConvertOptionDataStore.ConvertOptionDataSet.Strings.AddStringsRow(strValue);
						}

						optionRow = strValue;
					}
					catch (Exception ex)
					{
						ExceptionControl.UIException(ExceptionControl.ExceptionLevelEnum.LevelError, ex);
					}
					break;
			}

			return optionRow;
		}


		/// <summary>
		/// 設定したオプション情報を取得します。
		/// </summary>
		/// <param name="strOptionName">オプション名称</param>
		/// <param name="nOptionNameIndex">オプション名称のインデックス</param>
		/// <param name="optDataSet">オプション情報</param>
		private static object GetOptionSetting(string strOptionName, int nOptionNameIndex, ConvertOptionDataSet optDataSet)
		{
			// Same find-or-add logic, but the rows are read from and added to optDataSet. A null
			// optDataSet throws inside a case's try, and null is returned after the error message.
			object optionRow = null;

			// 内部で使用される一時変数
			ConvertOptionDataSet.StringsRow strValue = null;
			ConvertOptionDataSet.NumbersRow numValue = null;
			ConvertOptionDataSet.FlagsRow flgValue = null;

			//タイプの値で分岐
			switch (CommonValues.OptionSetting[nOptionNameIndex]._Type)
			{
				//Flagの場合
				case CommonValues.OptionElementType.Flags:
					//情報を取得 存在しない場合は追加します
					try
					{
						flgValue = optDataSet.Flags.FindByName(strOptionName);
						//オプションが見つからなかった場合
						if (flgValue == null)
						{
							flgValue = optDataSet.Flags.NewFlagsRow();
							flgValue.Name = strOptionName;
							optDataSet.Flags.AddFlagsRow(flgValue);
						}
						optionRow = flgValue;
					}
					catch (Exception ex)
					{
						ExceptionControl.UIException(ExceptionControl.ExceptionLevelEnum.LevelError, ex);
					}
					break;

				//Numberの場合
				case CommonValues.OptionElementType.Numbers:
					try
					{
						//情報を取得 存在しない場合は追加します
						numValue = optDataSet.Numbers.FindByName(strOptionName);
						//オプションが見つからなかった場合
						if (numValue == null)
						{
							numValue = optDataSet.Numbers.NewNumbersRow();
							numValue.Name = strOptionName;
							optDataSet.Numbers.AddNumbersRow(numValue);
						}

						optionRow = numValue;
					}
					catch (Exception ex)
					{
						ExceptionControl.UIException(ExceptionControl.ExceptionLevelEnum.LevelError, ex);
					}
					break;

				//Stringの場合
				case CommonValues.OptionElementType.Strings:
					try
					{
						//情報を取得 存在しない場合は追加します
						strValue = optDataSet.Strings.FindByName(strOptionName);
						//オプションが見つからなかった場合
						if (strValue == null)
						{
							strValue = optDataSet.Strings.NewStringsRow();
							strValue.Name = strOptionName;
							optDataSet.Strings.AddStringsRow(strValue);
						}

						optionRow = strValue;
					}
					catch (Exception ex)
					{
						ExceptionControl.UIException(ExceptionControl.ExceptionLevelEnum.LevelError, ex);
					}
					break;
			}

			return optionRow;
		}

		/// <summary>
		/// 指定した文字列中の特定キー以下の値を取得します。
		/// </summary>
		/// <param name="strAttr">検索対象の文字列</param>
		/// <param name="strKey">キー</param>
		/// <remarks> =で区切りキーと値を判別する</remarks>
		private static string GetAttributeValue(string strAttr, string strKey)
		{
			// Returns the text after the first "key=", up to the next comma or the end.
			// ("CN=Taro,DC=corp,DC=local", "DC") gives "corp". A missing key gives null.
			int nPos = 0;
			string strKEYValue = "";
			string strRest = "";

			strKEYValue = strKey + "=";
			// The search is a plain substring search, so the first occurrence wins, and a key name
			// that is the end of a longer key also matches.
			nPos = strAttr.IndexOf(strKEYValue);
			if (nPos < 0)
			{
				return null;
			}
			strRest = strAttr.Substring(nPos + strKEYValue.Length);
			nPos = strRest.IndexOf(",");
			if (nPos < 0)
			{
				return strRest;
			}
			return strRest.Substring(0, nPos);

		}
		#endregion

		#region IDを名称にして取得する処理


		/// <summary>
		/// Notes ユーザIDを Windows ユーザ名に変換するDictionaryを作成する
		/// </summary>
		/// <param name="strDicFolder">ユーザー辞書ファイルのあるフォルダ</param>
		private static void MakeNotesToWindowsNameDictionary(string strDicFolder)
		{
			// Builds the shared table from USERNAME_CONVERT_FILENAME in strDicFolder. Users map
			// each Notes full name to "domain\account", and groups map their GroupName attribute
			// to "domain\name" taken from Path. On failure the table is reset to null and an
			// ApplicationException is thrown.
			System.Xml.XmlDocument xmldoc = null;
			System.Xml.XmlNodeList userNodeList = null;
			System.Xml.XmlNodeList fullNameNodeList = null;
			System.Xml.XmlNodeList groupNodeList = null;

			//ちょっと怠惰だけど。
			bool bErrorFlag = false;
			string strWinName = "";
			string strGroup = "";
			string strFullDicPathName = "";

			// The field is assigned before loading, so each failure path below sets it back to
			// null. Otherwise GetNotesToWindowsNameDictionary would hand out a half-built table.
			_NotesToWindowsNameDictionary = new Hashtable();

			//XML読込
			//Load XML
			xmldoc = new System.Xml.XmlDocument();
			// With no resolver set, external resources referenced by the file, such as a DTD, are
			// not fetched while it loads.
			xmldoc.XmlResolver = null;
			try
			{
				strFullDicPathName = Path.Combine(strDicFolder, CommonValues.USERNAME_CONVERT_FILENAME);
				xmldoc.Load(strFullDicPathName);
			}
			catch (Exception ex)
			{
				ApplicationException newApEx = new ApplicationException("ユーザー辞書の作成時にエラーが発生しました。（設定XMLファイルの取得に失敗しました。）");
				newApEx.Source = "MakeNotesToWindowsNameDictionary";
				_NotesToWindowsNameDictionary = null;
				throw newApEx;
			}

			//UserとGroupそれぞれについて登録を行う
			//ユーザの登録
			userNodeList = xmldoc.SelectNodes(USER_NODE_DIR);
			try
			{
				foreach (System.Xml.XmlNode user in userNodeList)
				{
					//Windowsアカウント名
					strWinName = user.SelectSingleNode(WIN_ADPATH).InnerText;
					// The domain is the first DC value in ADPath.
					// "CN=Taro,OU=Sales,DC=corp,DC=local" with account "taro" gives "corp\taro".
					// With no DC, the null concatenates as empty, giving "\taro".
					strWinName = GetAttributeValue(strWinName, "DC") + "\\" + user.SelectSingleNode(WIN_ADLOGON_ACCOUNT).InnerText;
					fullNameNodeList = user.SelectNodes(NOTES_FULLNAME);
					//登録
					foreach (System.Xml.XmlNode username in fullNameNodeList)
					{
						// Indexer assignment, not Add, so a Notes name listed twice keeps the
						// account seen last. A missing ADPath or ADLogonAccount node throws and
						// ends the user pass.
						_NotesToWindowsNameDictionary[username.InnerText] = strWinName;
					}
				}
			}
			catch (Exception e)
			{
				// User errors are only flagged, so the group pass still runs. A single exception
				// is raised after both passes.
				bErrorFlag = true;
			}
			//グループの登録
			groupNodeList = xmldoc.SelectNodes(GROUP_NODE_DIR);
			try
			{
				foreach (System.Xml.XmlNode group in groupNodeList)
				{
					strWinName = group.SelectSingleNode(WIN_PATH).InnerText;
					// Uses the first DC and the first CN of Path, so "CN=Sales,OU=G,DC=corp" gives
					// "corp\Sales". Groups are added second, so a group name equal to a Notes user
					// name replaces that user's entry.
					strWinName = GetAttributeValue(strWinName, "DC") + "\\" + GetAttributeValue(strWinName, "CN");
					strGroup = group.Attributes[ATTR_GROUPNAME].InnerText;
					//登録
					_NotesToWindowsNameDictionary[strGroup] = strWinName;
				}
			}
			catch (Exception e)
			{
				bErrorFlag = true;
			}
			if (bErrorFlag)
			{
				ApplicationException newApEx = new ApplicationException("ユーザー辞書の作成時にエラーが発生しました。（設定XMLファイルの解析に失敗しました。）");
				newApEx.Source = "MakeNotesToWindowsNameDictionary";
				_NotesToWindowsNameDictionary = null;
				throw newApEx;
			}
		}
		//ユーザ名を変換する

		private static object ConvertUserNameSub(object objValue)
		{
			//objValueに対応するMap
			string strResult = "";
			//結果を取得
			strResult = (string)_NotesToWindowsNameDictionary[objValue];

			// A key with no entry throws ApplicationException. The table must have been built
			// through GetNotesToWindowsNameDictionary first; a null table throws
			// NullReferenceException at the lookup above.
			if (strResult == null)
			{
				strResult = (string) objValue;
				ApplicationException newApEx = new ApplicationException("ユーザー名変換にて、ユーザー辞書に指定のユーザーが見つかりません。");
				newApEx.Source = "ConvertUserNameSub";
				throw newApEx;
			}

			return strResult;

		}

		/// <summary>
		/// Single names passed as string or object use this overload; only a value typed as Array
		/// reaches the other one.
		/// </summary>
		private static object ConvertUserName(object objValue)
		{
			return ConvertUserNameSub(objValue);
		}

		/// <summary>
		/// Replaces each element in place with its mapped name, then joins them with tabs. The
		/// array must be a string[] for the final cast, and the caller's array is changed.
		/// </summary>
		private static object ConvertUserName(Array objValue)
		{
			for (int i = 0; i < objValue.Length; i++)
			{
				objValue.SetValue(ConvertUserNameSub(objValue.GetValue(i)), i);
			}
			return string.Join("\t", (string[])(objValue));
		}
		/// <summary>
		/// Notes ユーザIDを Windows ユーザ名に変換するDictionaryを取得する。
		/// 必要があればここで作成処理を呼ぶ。
		/// </summary>
		/// <param name="strDicFolder">ユーザー辞書ファイルのあるフォルダ</param>
		/// <returns>ユーザー名変換辞書</returns>
		public static System.Collections.IDictionary GetNotesToWindowsNameDictionary(string strDicFolder)
		{
			// Built once and then reused. strDicFolder is only read on the first call, or after
			// NotesToWindowsNameDictionaryClear, so passing a different folder later has no effect
			// until the table is cleared.
			if (_NotesToWindowsNameDictionary == null)
			{
				MakeNotesToWindowsNameDictionary(strDicFolder);
			}
			return _NotesToWindowsNameDictionary;

		}

		/// <summary>
		/// Notes ユーザIDを Windows ユーザ名の辞書をクリアする。
		/// </summary>
		public static void NotesToWindowsNameDictionaryClear()
		{
			// Clearing sets the field to null, so the next GetNotesToWindowsNameDictionary call
			// reloads the file.
			if (_NotesToWindowsNameDictionary != null)
			{
				_NotesToWindowsNameDictionary.Clear();
				_NotesToWindowsNameDictionary = null;
			}
		}

		/// <summary>
		///  Notes ユーザIDを Windows ユーザ名に変換する
		/// </summary>
		/// <param name="objValue">変換対象のユーザ名</param>
		/// <returns>変換後の Windows ユーザ名</returns>
		public static string ConvertNotesNameToWindows(object objValue)
		{

			// Throws ApplicationException when the name has no entry, and NullReferenceException
			// when the table was never built.
			return (string)ConvertUserName(objValue);
		}

		/// <summary>
		/// サイトユーザを作成します。
		/// 正常に作成した場合はTrueを返します。
		/// </summary>
		/// <param name="myWeb">サイト情報。</param>
		/// <param name="strUserName">ユーザー名。</param>
		/// <param name="logger">ログ出力のLogWriterオブジェクト。</param>
		/// <returns>ユーザー作成に成功したらTrue。</returns>
		private static bool CreateSPSUser(SPWeb myWeb, string strUserName, LogWriter logger)
		{
			//ユーザー格納用オブジェクト
			SPUserCollection spUsersCols = null;
			//fullname取得バッファ
			string strFullName = null;
			//ユーザー名が有効かどうか
			bool bIsUserNameValid;

			// The SiteUsers indexer throws SPException for an unknown login. That case adds the
			// user with the display name from GetFullNameFromLoginEx and empty email and notes.
			// Other lookup errors are logged and give false. An exception from the add itself
			// passes to the caller.
			spUsersCols = myWeb.SiteUsers;
			try
			{
				SPUser spUser = spUsersCols[strUserName];
				return true;
			}
			catch (SPException ex)
			{
				//ユーザが存在しない場合は追加処理を行う
				strFullName = SPUtility.GetFullNameFromLoginEx(strUserName, out bIsUserNameValid);
				spUsersCols.Add(strUserName, "", strFullName, "");
				return true;
			}
			catch (Exception ex)
			{
				logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, strUserName, strUserName,
					LogWriter.MessageLevel.Error, "CreateSPSUser()", ex);
				return false;
			}

		}

		/// <summary>
		/// サイトグループにサイトユーザを作成し、ユーザー情報を登録します。
		/// 登録に成功した場合はTrueを返します。
		/// </summary>
		/// <param name="myWeb">処理を行うサイト情報。</param>
		/// <param name="strUserName">ユーザー名。</param>
		/// <param name="strSiteGroupName">サイトグループ名。</param>
		/// <param name="logger">ログ出力のLogWriterオブジェクト。</param>
		/// <returns>処理が正常に終了したかどうか。</returns>
		private static bool CreateSPSUser(SPWeb myWeb, string strUserName, string strSiteGroupName, LogWriter logger)
		{
			//ユーザー格納用オブジェクト
			SPGroup spGroup = null;

			try
			{
				// The group must already exist. A missing group or a failed AddUser is logged
				// under the group name, and false is returned.
				spGroup = myWeb.SiteGroups[strSiteGroupName];
				spGroup.AddUser(strUserName, "", "", "");
				return true;
			}
			catch (Exception ex)
			{
				logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, strUserName, strSiteGroupName,
					LogWriter.MessageLevel.Error, "CreateSPSUser()", ex);
				return false;
			}

		}

		/// <summary>
		/// リストにユーザーを登録します。
		/// 登録に成功した場合はTrueを返します。
		/// </summary>
		/// <param name="myList">リスト情報。</param>
		/// <param name="strUserName">ユーザー名。</param>
		/// <param name="logger">ログ出力のLogWriterオブジェクト。</param>
		/// <returns>ユーザー作成に成功したらTrue。</returns>
		private static bool CreateSPSUser(SPList myList, string strUserName, LogWriter logger)
		{
			//ユーザー格納用オブジェクト
			SPRoleAssignmentCollection spUsers = null;
			//ロール割り当て
			SPRoleAssignment spRoleAssignment = null;

			try
			{
				// Builds a role assignment from the login alone and adds it to the list's
				// assignments. Any failure is logged, and false is returned.
				spUsers = myList.RoleAssignments;
				spRoleAssignment = new SPRoleAssignment(strUserName, "", "", "");
				spUsers.Add(spRoleAssignment);
				return true;
			}
			catch (Exception ex)
			{
				logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, strUserName, strUserName,
					LogWriter.MessageLevel.Error, "CreateSPSUser()", ex);
				return false;
			}

		}

		/// <summary>
		/// サイトグループを作成します。
		/// </summary>
		/// <param name="myWeb">処理を行うサイト情報。</param>
		/// <param name="strSiteGroupName">サイトグループ名。</param>
		/// <remarks>サイトグループが存在していた場合は処理を行いません。</remarks>
		private static void CreateSPSSiteGroup(SPWeb myWeb, string strSiteGroupName)
		{
			SPGroupCollection spGroupCols = null;

			try
			{
				spGroupCols = myWeb.Groups;
			}
			catch
			{
				//見つからない場合
			}
		}

		/// <summary>
		/// 上位のWebを検索し、ユーザー情報を追加登録することの出来るWebサイトを探します。
		/// </summary>
		/// <param name="myWeb">検索を開始するWebサイト情報。</param>
		/// <returns>ユーザー情報を登録できるWebサイト。なかった場合はNothingが返ります。</returns>
		public static SPWeb SearchAdditionalUserWeb(SPWeb myWeb)
		{
			// Climbs from myWeb through ParentWeb until a web with its own role assignments is
			// found, and returns null when it runs past the top without one. Example: sub
			// (inherits) → parent (inherits) → root (unique) returns root.
			SPWeb nextSPWeb = null;

			try
			{
				//業務要件 3にて、アクセス権限を変更しているサイトを探します。
				if (myWeb.HasUniqueRoleAssignments == true)
				{
					//見つかった場合
					nextSPWeb = myWeb;
				}
				else
				{
					// The recursion ends when a web has no parent. UnauthorizedAccessException
					// also moves the search up a level, and a null parent at that point ends in
					// the general catch with null.
					if ((myWeb.ParentWeb != null))
					{
						//親のWEBを検索するように探す。もし見つかればそれが返ってくる
						nextSPWeb = SearchAdditionalUserWeb(myWeb.ParentWeb);
					}
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				//権限がない場合は、さらに親のWebを検索します。
				nextSPWeb = SearchAdditionalUserWeb(myWeb.ParentWeb);
			}
			catch (Exception ex)
			{
				//Webの取得ができなかった場合はNothingで返す
				nextSPWeb = null;
			}

			return nextSPWeb;
		}

		/// <summary>
		/// メールユーザのSharePointIDを取得して返す 上位のWEBからユーザー情報を追加登録することを考慮した取得。
		/// </summary>
		/// <param name="myWeb">ユーザーを検索するWEB</param>
		/// <param name="strUserName">ユーザー名</param>
		/// <param name="strSiteGroupName">利用するサイトグループ名（カンマ区切り）</param>
		/// <param name="bSearchEnableWeb">上位のWEBを検索するかどうか。</param>
		/// <param name="logger">ログ出力のLogWriterオブジェクト。</param>
		/// <returns>ユーザーID</returns>
		/// <remarks>strUserNameをキーにしてSharePointユーザーテーブルからIDを求める。</remarks>
		public static string GetSPSUser(SPWeb myWeb, string strUserName, string strSiteGroupName, bool bSearchEnableWeb, LogWriter logger)
		{
			//サイトユーザー
			SPUser spUser = null;
			//参照先Web
			SPWeb spWeb = null;
			//現在チェックしているグループ
			SPGroup spGroup = null;
			//ユーザーのID
			string strResult = "";
			//ユーザーのフルネーム
			string strFullName = "";
			//変換後のユーザー名
			string strTmpUser = "";
			//グループ名
			string[] aryGroup = null;

			//グループを配列に展開する
			aryGroup = strSiteGroupName.Split(',');

			// Picks the web to work in: with bSearchEnableWeb, the nearest ancestor with unique
			// permissions; otherwise myWeb itself.
			try
			{
				//上位のユーザー情報を参照するように設定されていたら
				if (bSearchEnableWeb)
				{
					spWeb = SearchAdditionalUserWeb(myWeb);
				}
				else
				{
					spWeb = myWeb;
				}
			}
			catch (Exception er)
			{
				logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, strUserName, strSiteGroupName,
					LogWriter.MessageLevel.Error, "GetSPSUser()", er);
				return "";
			}

			//取得先のWEBが存在しなかったら空白で返す
			if (spWeb == null)
			{
				return "";
			}

			//指定された文字列を１つずつチェック
			foreach (string strAppGroup in aryGroup)
			{
				//グループの存在を確認する
				try
				{
					// Each comma-separated name is used as given, without trimming, so "A, B"
					// looks up " B". A failed lookup retries once after CreateSPSSiteGroup, and an
					// exception from that retry leaves the method.
					spGroup = spWeb.Groups[strAppGroup];
				}
				catch
				{
					//グループがない場合は作ります
					CreateSPSSiteGroup(spWeb, strAppGroup);
					//再チェック
					spGroup = spWeb.Groups[strAppGroup];
				}

				//グループが存在することが確認できたら
				if (spGroup != null)
				{
					try
					{
						// ConvertUserName throws when the name is not in the dictionary. That
						// lands in the catch below with strTmpUser still empty, so no user is
						// added and an empty ID is returned.
						strTmpUser = (string)ConvertUserName(strUserName);
						// A mapped name equal to the input is treated as a failed dictionary
						// lookup and logged, and the result for this group is empty.
						if (strTmpUser != "" && strTmpUser != strUserName)
						{
							//ユーザーIDを取得
							spUser = spGroup.Users[strTmpUser];
							// Indexing the group's Users throws when the login is not a member,
							// which sends control to the catch that adds it.
							strResult = Convert.ToString(spUser.ID);
						}
						else
						{
							logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, strUserName, strTmpUser,
								LogWriter.MessageLevel.Error, "GetSPSUser()", "ユーザ辞書ファイルからのユーザ情報の取得に失敗しました。");
							strResult = "";
						}
					}
					catch (Exception er)
					{
						//ユーザーの追加に失敗した場合
						if (strTmpUser == "" || (CreateSPSUser(myWeb, strTmpUser, strAppGroup, logger) == false))
						{
							logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, strUserName, strSiteGroupName,
								LogWriter.MessageLevel.Error, "GetSPSUser()", er);
							strResult = "";
							break;
						}
						//もう一度ユーザを取り出す
						spUser = spGroup.Users[strTmpUser];
						//フルネームを取得し設定する
						strFullName = SPUtility.GetFullNameFromLogin(spWeb.Site, strTmpUser);
						//フルネームが見つからなかったらそのまま登録
						if (strFullName == "")
						{
							if (strUserName.IndexOf("\\") < 0)
							{
								strFullName = strUserName;
							}
							else
							{
								strFullName = strUserName.Substring(strUserName.IndexOf("\\") + 1);
							}
						}
						spUser.Name = strFullName;
						spUser.Update();
						// Each pass overwrites strResult, so the last group processed decides the
						// ID that is returned.
						strResult = Convert.ToString(spUser.ID);
					}
				}
			}

			//取得したWebオブジェクトを解放する
			// When bSearchEnableWeb is false, or myWeb has its own role assignments, spWeb is the
			// caller's myWeb, which stays open for the caller.
			if (spWeb != null && spWeb != myWeb)
			{
				spWeb.Dispose();
				spWeb = null;
			}

			return strResult;
		}

		/// <summary>
		/// メールユーザのSharePointIDを取得して返す
		/// </summary>
		/// <param name="myWeb">SiteのObject</param>
		/// <param name="strUserName">メールユーザ</param>
		/// <param name="logger">ログ出力のLogWriterオブジェクト。</param>
		/// <returns>ユーザーID</returns>
		/// <remarks>strUserNameをキーにしてSharePointユーザーテーブルからIDを求める。</remarks>
		public static string GetSPSUser(SPWeb myWeb, string strUserName, LogWriter logger)
		//SPUserをシークしてなかった場合は新規にユーザーを追加する
		{
			//サイトユーザー
			SPUser spUser = null;
			//ユーザーのID
			string strRes = "";

			try
			{
				// An unknown login throws SPException. CreateSPSUser then adds it and the lookup
				// repeats. Other errors are logged and give an empty ID.
				spUser = myWeb.SiteUsers[strUserName];
				strRes = Convert.ToString(spUser.ID);
			}
			//ユーザーが存在しない場合
			catch (SPException se)
			{
				if ((CreateSPSUser(myWeb, strUserName, logger) == false))
				{
					logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, strUserName, strUserName,
						LogWriter.MessageLevel.Error, "GetSPSUser()", se);
					strRes = "";
				}
				else
				{
					//もう一度ユーザを取り出す
					spUser = myWeb.SiteUsers[strUserName];
					strRes = Convert.ToString(spUser.ID);
				}

			}
			catch (Exception ex)
			{
				//その他のエラー
				logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, strUserName, strUserName,
					LogWriter.MessageLevel.Error, "GetSPSUser()", ex);
				strRes = "";
			}

			return strRes;
		}

		/// <summary>
		/// Notesのユーザー名を拡張辞書や設定変換から探し出し、対応するSPUserオブジェクトを返す
		/// </summary>
		/// <param name="myWeb">ユーザーを探すWeb</param>
		/// <param name="strUserName">Notesユーザー名</param>
		/// <param name="bSearchEnableWeb">ユーザーが見つからなかった場合に、親Webサイトを探すかどうか。</param>
		/// <param name="logger">ログ出力のLogWriterオブジェクト。</param>
		/// <returns>変換後のSPUserオブジェクト。見つからなかった場合はnothingが返ります。</returns>
		public static SPUser GetSPSUserObject(SPWeb myWeb, string strUserName, bool bSearchEnableWeb, LogWriter logger)
		{
			//ユーザーオブジェクト
			SPUser spUser = null;
			//WEBオブジェクト
			SPWeb spWeb = null;
			//変換後のユーザー名
			string strTmpUser = "";

			try
			{
				//業務要件 1 変換後のユーザー名を取得
				strTmpUser = (string)ConvertUserName(strUserName);
				if (strTmpUser != "" && strTmpUser != strUserName)
				{
					//ユーザーオブジェクトを取得
					spUser = myWeb.SiteUsers[strTmpUser];
				}
				else
				{
					logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, strUserName, strTmpUser,
						LogWriter.MessageLevel.Error, "GetSPSUser()", "ユーザ辞書ファイルからのユーザ情報の取得に失敗しました。");
					spUser = null;
				}
			}
			//ユーザーが存在しない場合
			catch (SPException ex)
			{
				//Webオブジェクトを取得
				try
				{
					//上位のWEBを検索するかどうか
					if (bSearchEnableWeb)
					{
						// The chosen web is used both to add the user and for the second lookup,
						// so the user is added where permissions are unique when climbing is on.
						spWeb = SearchAdditionalUserWeb(myWeb);
					}
					else
					{
						spWeb = myWeb;
					}
				}
				catch (SPException exx)
				{
					logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, strUserName, strUserName,
						LogWriter.MessageLevel.Error, "GetSPSUser()", exx);
					return null;
				}

				if (spWeb == null)
				{
					return null;
				}

				//メールユーザーを追加する
				if ((CreateSPSUser(spWeb, strTmpUser, logger) == true))
				{
					//もう一度ユーザを取り出す
					spUser = spWeb.SiteUsers[strTmpUser];
				}
				else
				{
					logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, strUserName, strUserName,
						LogWriter.MessageLevel.Error, "GetSPSUser()", ex);
					spUser = null;
				}
				//WEBオブジェクトを解放
				if (spWeb != myWeb)
				{
					spWeb.Dispose();
				}
				spWeb = null;

			}
			catch (Exception ex)
			{
				//その他のエラー
				logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, strUserName, strUserName,
					LogWriter.MessageLevel.Error, "GetSPSUser()", ex);
				spUser = null;
			}

			return spUser;
		}

		/// <summary>
		/// 実行しているWindowsユーザーから対応するSPUserオブジェクトを返す
		/// </summary>
		/// <param name="myWeb">ユーザーを探すWeb</param>
		/// <param name="bSearchEnableWeb">ユーザーが見つからなかった場合に、親Webサイトを探すかどうか。</param>
		/// <param name="logger">ログ出力のLogWriterオブジェクト。</param>
		/// <returns>変換後のSPUserオブジェクト。見つからなかった場合はnothingが返ります。</returns>
		public static SPUser GetDefaultUserObject(SPWeb myWeb, bool bSearchEnableWeb, LogWriter logger)
		{
			//ユーザーオブジェクト
			SPUser spUser = null;
			//WEBオブジェクト
			SPWeb spWeb = null;
			//ユーザー名
			string strTmpUser = "";
			string strTmpDomain = "";
			string strTmpSamUser = "";

			try
			{
				//実行しているユーザー名を取得
				strTmpDomain = System.Environment.GetEnvironmentVariable("USERDOMAIN");
				strTmpSamUser = System.Environment.GetEnvironmentVariable("USERNAME");
				strTmpUser = strTmpDomain + "\\" + strTmpSamUser;
				spUser = myWeb.SiteUsers[strTmpUser];
			}
			//ユーザーが存在しない場合
			catch (SPException ex)
			{
				//Webオブジェクトを取得
				try
				{
					//上位のWEBを検索するかどうか
					if (bSearchEnableWeb)
					{
						spWeb = SearchAdditionalUserWeb(myWeb);
					}
					else
					{
						spWeb = myWeb;
					}
				}
				catch (Exception exx)
				{
					logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, strTmpUser, strTmpUser,
						LogWriter.MessageLevel.Error, "GetDefaultUserObject()", exx);
					return null;
				}

				if (spWeb == null)
				{
					return null;
				}

				//デフォルトユーザを追加する
				if ((CreateSPSUser(spWeb, strTmpUser, logger) == true))
				{
					//もう一度ユーザを取り出す
					spUser = spWeb.SiteUsers[strTmpUser];
				}
				else
				{
					logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, strTmpUser, strTmpUser,
						LogWriter.MessageLevel.Error, "GetDefaultUserObject()", ex);
					spUser = null;
				}
				//WEBオブジェクトを解放
				if (spWeb != myWeb)
				{
					spWeb.Dispose();
				}
				spWeb = null;

			}
			catch (Exception ex)
			{
				//その他のエラー
				logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, strTmpUser, strTmpUser,
					LogWriter.MessageLevel.Error, "GetDefaultUserObject()", ex);
				spUser = null;
			}

			return spUser;
		}

		/// <summary>
		/// ユーザーが設定したフィールド名から、SharePointで作成した内部名を取得する
		/// </summary>
		/// <param name="myList">内部名を取得するリスト。</param>
		/// <param name="strDisplayName">リスト上で設定したフィールド名</param>
		/// <returns>変換後の内部名。見つからなかった場合は空白が返ります。</returns>
		public static string GetInternalName(SPList myList, string strDisplayName)
		{
			//フィールド
			SPField spField = null;
			//内部名バッファ
			string strInternalName = "";

			// The Fields indexer matches by display name. Any exception, including an unknown
			// name, gives an empty string rather than an error.
			try
			{
				//フィールド名を直接取得
				spField = myList.Fields[strDisplayName];
				//内部名を取り出す
				strInternalName = spField.InternalName;

			}
			catch (System.ArgumentException agex)
			{
				strInternalName = "";
			}
			catch (Exception ex)
			{
				//エラーが発生しました
				strInternalName = "";
			}
			return strInternalName;

		}

		/// <summary>
		/// パラメータで取得したURL下位のWebサイト情報を返す
		/// </summary>
		/// <param name="myWeb">パラメータとして利用するWebサイト。</param>
		/// <param name="strUrl">取得するWeb情報が持つURL情報。</param>
		/// <param name="getSPSite">URL情報に一致したWebのSPSite。</param>
		/// <param name="getSPWeb">URL情報に一致したWeb情報。</param>
		/// <returns>URL情報に一致したWebサイト情報のあるなし</returns>
		public bool GetSPSChildSite(SPWeb myWeb, string strUrl, ref SPSite getSPSite, ref SPWeb getSPWeb)
		{
			//とれたかどうか
			bool bRes = false;

			// Depth-first search below myWeb for a web whose Url exactly equals strUrl. On a hit,
			// a new SPSite is opened for that URL and the matching SPWeb is returned undisposed;
			// the caller owns both. This is an instance method, so it needs a CommonFunctions
			// object.
			try
			{
				//下位のサイトを取得する
				if (myWeb.Webs.Count > 0)
				{
					foreach (SPWeb chlidWeb in myWeb.Webs)
					{
						//下位のWEBのURLとMIGRATIONで正しく変換したURLが一致するか
						if (chlidWeb.Url == strUrl)
						{
							try
							{
								//SPSiteを取得する
								getSPSite = new SPSite(chlidWeb.Url);
								// The loop breaks right after the hit, so the found web is never
								// disposed here.
								getSPWeb = chlidWeb; //見つかったので返す
								bRes = true;
								break;
							}
							catch
							{
								// If opening the site fails, this web is disposed and the search
								// moves to the next sibling without looking below it.
								chlidWeb.Dispose();
								continue; //見つからなかった場合は次へ
							}
						}
						//下位の含めて処理をする
						if (GetSPSChildSite(chlidWeb, strUrl, ref getSPSite, ref getSPWeb))
						{
							// After a match deeper down, this intermediate web is disposed; the
							// found web is a different object and stays open.
							chlidWeb.Dispose();
							bRes = true; //見つかった場合は返す
							break;
						}
						chlidWeb.Dispose();
					}
				}
			}
			catch (Exception er)
			{
				// Any error clears both outputs and returns false, even if they were partly set.
				getSPSite = null;
				getSPWeb = null;
			}

			return bRes;

		}
		#endregion

		#region SPS情報を取得して、xmlファイルに吐き出す
		/// <summary>
		/// SPSのWeb Applications情報を取得してXmlファイルに保存する
		/// </summary>
		/// <param name="strAppXmlName">作成するファイル名</param>
		public static void GetSPSWebApplications(string strAppXmlName)
		{
			//Web Applicationsのコレクション
			SPWebApplicationCollection opWebAppCols = null;
			//ファイル出力用
			XmlDataWriter fileWrite = null;

			//nに登録する文字
			string strAppName = string.Empty;
			//NOTES/SPSの変換メモ
			string strMemo = string.Empty;
			//予備
			string strOption1 = string.Empty;

			try
			{
				// Opens the output file and writes the root element, then one child per
				// non-administration web application, holding its display name and two empty
				// strings.
				fileWrite = new XmlDataWriter();
				fileWrite.OpenXmlFile(strAppXmlName, false);
				fileWrite.WriteALRootElementStart();

				//Webアプリケーションのコレクションを取得
				opWebAppCols = SPWebService.ContentService.WebApplications;

				//Webアプリケーションを取得する
				foreach (SPWebApplication opWebApp in opWebAppCols)
				{
					//管理サイト以外を選ぶ
					if (opWebApp.IsAdministrationWebApplication == false)
					{
						//Nに登録する文字はWeb Applicationの表示名
						strAppName = opWebApp.DisplayName;
						strMemo = "";
						strOption1 = "";

						//E_Applicationファイルを出力
						fileWrite.WriteALChildElement(strAppName, strMemo, strOption1);
					}
				}

				fileWrite.WriteALRootElementEnd();
			}
			catch (Exception ex)
			{
				// Errors are rethrown as ApplicationException with only the message. finally still
				// closes the file, keeping whatever was already written.
				throw new ApplicationException(ex.Message);
			}
			finally
			{
				//ファイル出力を終了
				if (fileWrite != null)
				{
					fileWrite.CloseXmlFile();
				}
			}
		}

		/// <summary>
		/// SPSのサイト情報を取得してXmlファイルに保存する
		/// </summary>
		/// <param name="strAppXmlName">作成するファイル名</param>
		/// <param name="strAppName">Webアプリケーション名</param>
		/// <param name="bGetPersonalSite">個人用サイトを取得するかどうか</param>
		public static void GetSPSSiteLists(string strAppXmlName, string strAppName, bool bGetPersonalSite)
		{
			//Webアプリケーションのオブジェクト
			SPWebApplication opWebApp = null;
			//SPサイトのオブジェクト
			SPSiteCollection opSiteCols = null;
			//SPサイトのオブジェクト
			SPWeb opWeb = null;
			//ファイル出力用
			XmlDataWriter fileWrite = null;

			//Nodeとして設定する値
			int nNodeIndex = 0;
			//子ノードを出力せずに戻った際に終了タグをつけない処理
			bool bChildWrite = false;

			//Web Applicationsの取得
			try
			{
				//Webアプリケーションのコレクションを取得
				opWebApp = SPWebService.ContentService.WebApplications[strAppName];

				//指定しているものが見つからなかったら
				if (opWebApp == null)
				{
					// An unknown name gives null from the indexer. Both that and any lookup error
					// surface as the same ApplicationException, thrown before the output file is
					// opened.
					throw new ApplicationException("指定された名前(" + strAppName + ")のWebアプリケーションの取得に失敗しました。");
				}
			}
			catch (Exception ex)
			{
				throw new ApplicationException("指定された名前(" + strAppName + ")のWebアプリケーションの取得に失敗しました。");
			}


			try
			{
				fileWrite = new XmlDataWriter();
				fileWrite.OpenXmlFile(strAppXmlName, false);

				fileWrite.WriteSLRootElementStart(strAppName);

				//コレクションを取得する
				opSiteCols = opWebApp.Sites;

				//サイト名を取得しSPSファイルに出力する
				//Site単位の処理
				foreach (SPSite opSite in opSiteCols)
				{
					try
					{
						//最上位のWEBオブジェクトを取得する
						opWeb = opSite.RootWeb;
						// bChildWrite records whether an element was opened for this root web, so
						// its end tag is written only then. Templates "SPSPERS" and "SPSMSITE" are
						// skipped unless bGetPersonalSite. Webs in unPermitSitesType get no
						// element, but their children are still walked.
						bChildWrite = false;

						//個人用のWebサイトを取得しないにもかかわらずWebサイトがPSがMSITEだった場合は取得しない
						if ((bGetPersonalSite) || (!bGetPersonalSite & (opWeb.WebTemplate != "SPSPERS") & (opWeb.WebTemplate != "SPSMSITE")))
						{
							//どうやっても権限設定とは違ってきてしまうので、WEBの種類で判断する
							//チェックリストにあるもののみ取得する
							if ((Array.IndexOf(CommonValues.unPermitSitesType, opWeb.WebTemplate) < 0))
							{
								//サイト情報を出力する
								fileWrite.WriteSLChildElementStart(opWeb.Title, opWeb.WebTemplate, opWeb.Url, opWeb.Description, opWeb.Name, nNodeIndex);
								//子サイト出力ありに設定
								bChildWrite = true;
							}
							//子サイト出力処理
							CheckChildSite(opWeb, fileWrite, nNodeIndex, bGetPersonalSite);
							//子ノードの取得処理を行ったあとで、タグを終了させる。
							if (bChildWrite)
							{
								fileWrite.WriteSLChildElementEnd();
							}
						}

					}
					catch (Exception ex)
					{
						if (!(opSite == null))
						{
							opSite.Dispose();
						}
						throw new ApplicationException(ex.Message);
					}
					finally
					{
						// The site and its root web are disposed at the end of each iteration, so
						// no site from the enumeration is held across iterations.
						if (!(opWeb == null))
						{
							opWeb.Dispose();
						}
						if (!(opSite == null))
						{
							opSite.Dispose();
						}
					}
				}

				fileWrite.WriteSLRootElementEnd();

			}
			catch (Exception ex)
			{
				throw new ApplicationException(ex.Message);
			}
			finally
			{
				//ファイル出力を終了
				if (fileWrite != null)
				{
					fileWrite.CloseXmlFile();
				}
			}
		}

		/// <summary>
		/// SPSListまたはそのアイテムを削除する
		/// </summary>
		/// <param name="strEntryPath">設定ファイルのあるフォルダ</param>
		/// <param name="bDeleteList">リストごと削除するかどうか</param>
		public static void DeleteListOrItem(string strEntryPath, bool bDeleteList)
		{
			//ルートエントリ情報
			OSSConvertEntryDataSet.ConvertEntryListRow rootEntry = null;
			//変換フォーム情報
			OSSConvertEntryDataSet.ConvertFormListDataTable formListTable = null;

			SPSite opSPSSite = null;

			SPWeb opSPSWeb = null;

			SPList opSPSList = null;

			//削除するアイテムID格納用
			System.Collections.ArrayList arrItemID = null;

			//設定ファイルパス
			string strXmlFilePath = string.Empty;

			try
			{
				//Xmlファイルのフルパス取得
				strXmlFilePath = Path.Combine(strEntryPath, "convertSetting.xml");

				//設定ファイルを読み込む
				MOSSConverter.ConverterSchemas.OSSConvertEntryDataStore.Load(strXmlFilePath);

				//エントリーテーブルからルート情報を取り出す
				rootEntry = MOSSConverter.ConverterSchemas.OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertEntryList[0];
				formListTable = MOSSConverter.ConverterSchemas.OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertFormList;

				//SharePointサイトのWEBを取得する
				opSPSSite = new SPSite(rootEntry.SpsSiteURL);
				opSPSWeb = opSPSSite.OpenWeb();

				//移行フォームのリストを1つずつ取得して削除
				foreach (OSSConvertEntryDataSet.ConvertFormListRow form in formListTable)
				{
					try
					{
						//SPSのリストを取得
						opSPSList = opSPSWeb.Lists[form.SpsListName];

						//リストを削除する設定の場合
						if (bDeleteList)
						{
							opSPSList.Delete();
							opSPSList = null;
						}
						else
						{
							//ディスカッション掲示板の場合
							if (opSPSList.BaseTemplate == SPListTemplateType.DiscussionBoard)
							{
								//リストのアイテムを削除する
								arrItemID = new System.Collections.ArrayList();
								// IDs are collected first and deleted afterwards, because deleting
								// while enumerating Items would change the collection being
								// walked.
								foreach (SPListItem item in opSPSList.Items)
								{
									arrItemID.Add(item.ID);
								}

								foreach (int listId in arrItemID)
								{
									opSPSList.Items.DeleteItemById(listId);
								}

								//フォルダのアイテムを削除する
								arrItemID = new System.Collections.ArrayList();
								// Discussion boards also hold items under Folders, so these are
								// removed by ID in a second pass after the ordinary items.
								foreach (SPListItem item in opSPSList.Folders)
								{
									arrItemID.Add(item.ID);
								}
								foreach (int listId in arrItemID)
								{
									opSPSList.Folders.DeleteItemById(listId);
								}
							}
							else
							{
								//ディスカッション掲示板以外の場合
								//リストのアイテムを削除する
								arrItemID = new System.Collections.ArrayList();
								foreach (SPListItem item in opSPSList.Items)
								{
									arrItemID.Add(item.ID);
								}

								foreach (int listId in arrItemID)
								{
									opSPSList.Items.DeleteItemById(listId);
								}

							}
						}
					}
					catch (ArgumentException ex)
					{
						//特に処理をしないで続けるように
					}
					catch (Exception ex)
					{
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				// Errors, such as a missing entry row or an unreachable site, surface as
				// ApplicationException with the message only. The web and site are disposed in
				// finally.
				throw new ApplicationException(ex.Message);
			}
			finally
			{
				//最後にWEBオブジェクトを解放する
				if (opSPSWeb != null)
				{
					opSPSWeb.Dispose();
				}
				if (opSPSSite != null)
				{
					opSPSSite.Dispose();
				}
			}
		}
		/// <summary>
		/// 移行先にあるSharePointリスト情報をまとめたデータテーブルを返します。
		/// </summary>
		/// <param name="rootEntry">移行先リストを取得するための情報をもったconverEntryダウンロード情報。</param>
		/// <returns>移行先にある移行ターゲットリスト情報。</returns>
		public static DataTable GetSpsListTable(OSSConvertEntryDataSet.ConvertEntryListRow rootEntry)
		{
			//ユーザーに見せる要約情報。
			DataTable spsListTable = null;
			//要約情報データテーブルにデータをセットする情報。
			DataRow viewRow = null;
			//SPSサイト情報。
			SPSite opSPSSite = null;
			SPWeb opSPSWeb = null;

			try
			{
				//各ビュー用のデータテーブルを作成し､フィールドを作成します。
				spsListTable = new DataTable();

				//リストのタイトルを作成。
				spsListTable.Columns.Add("ListTitle", Type.GetType("System.String"));


				//リストの種類を作成。
				spsListTable.Columns.Add("ListTemplateName", Type.GetType("System.String"));
				//リストの種類を作成。
				spsListTable.Columns.Add("ListTemplateType", Type.GetType("System.String"));

				//リストの説明を作成。
				spsListTable.Columns.Add("ListDes", Type.GetType("System.String"));
				//クイック起動
				spsListTable.Columns.Add("ListQuick", Type.GetType("System.String"));

				//指定先のURLから対象のWEBオブジェクトを取得する
				opSPSSite = new SPSite(rootEntry.SpsSiteURL);
				opSPSWeb = opSPSSite.OpenWeb();
				//情報を取得し表に出力する
				foreach (SPList opList in opSPSWeb.Lists)
				{

					switch (opList.BaseTemplate)
					{
						case SPListTemplateType.GenericList:
						case SPListTemplateType.DocumentLibrary:
						case SPListTemplateType.Announcements:
						case SPListTemplateType.DiscussionBoard:
						case SPListTemplateType.PictureLibrary:

							viewRow = spsListTable.NewRow();

							//コレクション情報の表示と項目の持つ属性情報の登録を行う
							viewRow["ListTitle"] = opList.Title;

							// The enum name goes through ConvertTemplateName's EtoJ lookup, so a
							// type missing from ListTemplateType gives an empty display name and a
							// warning.
							viewRow["ListTemplateName"] = ConvertTemplateName((opList.BaseTemplate).ToString(), CommonFunctions.TemplateNameConvertOptEnum.EtoJ);
							viewRow["ListTemplateType"] = (opList.BaseTemplate).ToString();

							viewRow["ListDes"] = opList.Description;

							// Lists shown on Quick Launch are marked with a circle, and the rest
							// with an empty string.
							viewRow["ListQuick"] = (opList.OnQuickLaunch) ? "○" : "";

							spsListTable.Rows.Add(viewRow);
							break;
					}

				}
				return spsListTable;
			}
			catch (Exception ex)
			{
				throw new ApplicationException(ex.Message);
			}
			finally
			{
				//最後にWEBオブジェクトを解放する
				if (opSPSWeb != null)
				{
					opSPSWeb.Dispose();
				}
				if (opSPSSite != null)
				{
					opSPSSite.Dispose();
				}
			}
		}

		/// <summary>
		/// SPSListのField情報とビュー情報を取得します。
		/// </summary>
		/// <param name="dsRoot">Convert情報を持っているエントリー情報。</param>
		/// <param name="nFormID">取得するフォーム情報のID。</param>
		public static DataSet GetSpsListFieldAndViewInfo(OSSConvertEntryDataSet dsRoot, int nFormID)
		{
			//Entryの根本となるデータ
			OSSConvertEntryDataSet.ConvertEntryListRow rootEntry = null;
			OSSConvertEntryDataSet.ConvertFormListRow formEntry = null;

			//新設設定時のフィールド等、設定すべき情報
			DataSet dsResult = null;
			DataTable fieldInfoTable = null;
			DataTable viewInfoTable = null;
			DataRow infoRow = null;

			//Notesで設定されていた設定ビュー情報
			string strOldView = "";

			//Webオブジェクト
			SPSite opSPSSite = null;
			SPWeb opSite = null;
			//Listオブジェクト
			SPList opList = null;
			//Collection
			Collection tmpCollection = null;
			CommonFunctions.TemplateFieldInfo fieldInfo = default(CommonFunctions.TemplateFieldInfo);
			string tmpViewStr = null;

			try
			{
				//エントリー情報取得
				rootEntry = dsRoot.ConvertEntryList[0];
				if (rootEntry == null)
				{
					//ConvertEntry情報が取得できなかった
					throw new NullReferenceException("プロファイルエントリの取得に失敗しました。");
				}
				// FindByFormID returns null for an unknown ID, which is raised as an error and
				// rethrown as ApplicationException.
				formEntry = dsRoot.ConvertFormList.FindByFormID(nFormID);
				if (formEntry == null)
				{
					throw new NullReferenceException("プロファイルフォーム情報の取得に失敗しました。");
				}
				// The site and web are opened even when a new list is planned and only the
				// template arrays are read.
				opSPSSite = new SPSite(rootEntry.SpsSiteURL);
				opSite = opSPSSite.OpenWeb();

				//各ビュー用のデータテーブルを作成し､フィールドを作成します。
				fieldInfoTable = new DataTable("FieldInfoTable");
				//フィールド名称を作成。
				fieldInfoTable.Columns.Add("SpsListField", Type.GetType("System.String"));
				//Spsフィールドの項目タイプを設定する（内部的に使われるもの）
				fieldInfoTable.Columns.Add("SpsListFieldType", Type.GetType("System.String"));

				//ビュー名称を作成。
				viewInfoTable = new DataTable("ViewInfoTable");
				viewInfoTable.Columns.Add("SpsViewName", Type.GetType("System.String"));



				//リストを新規作成する場合
				if (formEntry.SpsListCreate)
				{
					//選択されているリストの標準フィールドを識別
					tmpCollection = ConvertTemplateElement(formEntry.SpsListTemplateName);

					//情報を取得し表に出力する
					foreach (object tmpObj in tmpCollection)
					{
						// New-list case: rows come from the template's fixed name and type arrays,
						// with the SPFieldType enum name as the type string. An unknown template
						// name yields no rows.
						fieldInfo = (CommonFunctions.TemplateFieldInfo)tmpObj;

						infoRow = fieldInfoTable.NewRow();
						//フィールドを取得し表に出力
						infoRow["SpsListField"] = fieldInfo.Name;
						//フィールドの種類を表示（内部的に使われるもの）
						infoRow["SpsListFieldType"] = fieldInfo.Type.ToString();
						fieldInfoTable.Rows.Add(infoRow);

					}

					//選択されているリストの標準ビューを識別
					tmpCollection = ConvertTemplateElementView(formEntry.SpsListTemplateName);

					//ビューフィールド情報を書記
					foreach (object tmpObj in tmpCollection)
					{
						//表示用文字列
						tmpViewStr = (string)tmpObj;

						//情報を取得し表に出力する
						infoRow = viewInfoTable.NewRow();
						infoRow["SpsViewName"] = (tmpViewStr);
						viewInfoTable.Rows.Add(infoRow);

					}
				}
				else
				{
					//選択されているリストの情報を識別
					opList = opSite.Lists[formEntry.SpsListName];

					//ビューフィールド情報を書記
					foreach (SPField field in opList.Fields)
					{

						//リストで「隠しフィールド」に指定されているものは取得しない
						//移行されないフィールド情報は取得しない
						if (!field.Hidden && !field.ReadOnlyField)
						{

							//情報を取得し表に出力する
							switch (field.Type)
							{
								// Besides hidden and read-only fields, computed, file, attachment
								// and user fields are left out; continue moves to the next field.
								case SPFieldType.Computed:
								case SPFieldType.File:
								case SPFieldType.Attachments:
								case SPFieldType.User:
									continue;
							}

							infoRow = fieldInfoTable.NewRow();
							//フィールドを取得し表に出力
							infoRow["SpsListField"] = field.Title;
							//フィールドの種類を表示（内部的に使われるもの）
							infoRow["SpsListFieldType"] = field.TypeAsString;
							// Existing-list case: the type column holds TypeAsString, which can
							// differ from the enum names used in the new-list case.
							fieldInfoTable.Rows.Add(infoRow);

						}

					}
					//情報を取得し表に出力する
					foreach (SPView view in opList.Views)
					{
						//リストで「隠しビュー」に指定されているものは取得しない
						if (!view.Hidden)
						{

							// Only non-hidden views are listed, by title.
							infoRow = viewInfoTable.NewRow();
							//ビューを取得し表に出力
							infoRow["SpsViewName"] = view.Title;
							viewInfoTable.Rows.Add(infoRow);
						}

					}

				}

				// The tables are named FieldInfoTable and ViewInfoTable and are added in that
				// order.
				dsResult = new DataSet();
				dsResult.Tables.Add(fieldInfoTable);
				dsResult.Tables.Add(viewInfoTable);

				return dsResult;
			}
			catch (Exception ex)
			{
				throw new ApplicationException(ex.Message);
			}
			finally
			{
				if (opSite != null)
				{
					opSite.Dispose();
				}
				if (opSPSSite != null)
				{
					opSPSSite.Dispose();
				}
			}
		}

		/// <summary>
		/// Recursive walk below childWeb that writes nested elements. nNodeIndex is the depth
		/// passed to WriteSLChildElementStart and goes up by one on entry. Each child web is
		/// disposed in finally. Any error becomes an ApplicationException that ends the whole
		/// export.
		/// </summary>
		private static void CheckChildSite(SPWeb childWeb, XmlDataWriter xmlWriter, int nNodeIndex, bool bGetPersonalSite)
		{
			bool bResult = false;

			// Example: the root web is written at 0 and its children at 1, and their children at
			// 2. Children of an "SPSBWEB" web at depth 1 are also written at 1.
			nNodeIndex += 1;
			try
			{
				if (childWeb.Webs.Count > 0)
				{
					foreach (SPWeb opChildWeb in childWeb.Webs)
					{
						try
						{
							bResult = false;
							//個人用のWebサイトを取得しないにもかかわらずWebサイトがPSがMSITEだった場合は取得しない
							if ((bGetPersonalSite) || (!bGetPersonalSite & (opChildWeb.WebTemplate != "SPSPERS") & (opChildWeb.WebTemplate != "SPSMSITE")))
							{
								//どうやっても権限設定とは違ってきてしまうので、WEBの種類で判断する
								//チェックリストにあるもののみ取得する
								if ((Array.IndexOf(CommonValues.unPermitSitesType, opChildWeb.WebTemplate) < 0))
								{
									//サイト情報を出力する
									xmlWriter.WriteSLChildElementStart(opChildWeb.Title, opChildWeb.WebTemplate, opChildWeb.Url, opChildWeb.Description, opChildWeb.Name, nNodeIndex);
									// Set only when a start tag was written, with the same
									// template filters as GetSPSSiteLists.
									bResult = true;
								}

								//自身がPortalの場合は、自身のインデックスを戻す
								if ((opChildWeb.WebTemplate == "SPSBWEB"))
								{
									//子サイト出力処理
									CheckChildSite(opChildWeb, xmlWriter, nNodeIndex - 1, bGetPersonalSite);
								}
								else
								{
									//子サイト出力処理
									CheckChildSite(opChildWeb, xmlWriter, nNodeIndex, bGetPersonalSite);
								} //子ノードの取得処理を行ったあとで、タグを終了させる
								// The end tag follows only a written start tag, so the tags stay
								// paired. Children of an excluded web appear nested under the
								// nearest written ancestor.
								if (bResult)
								{
									xmlWriter.WriteSLChildElementEnd();
								}
							}


						}
						catch (Exception ex)
						{
							throw new ApplicationException(ex.Message);
						}
						finally
						{
							if (!(opChildWeb == null))
							{
								opChildWeb.Dispose();
							}
						}
					}
				}

			}
			catch (Exception ex)
			{
				throw new ApplicationException(ex.Message);
			}
		}
		#endregion
	}
}
