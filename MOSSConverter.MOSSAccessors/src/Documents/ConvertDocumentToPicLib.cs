/*
 * Moves one Notes document into a SharePoint picture library by uploading each file from the
 * document's attachment folder and image folder on disk as its own library item. Each uploaded
 * item is then given the Notes author and editor, the created and modified dates, the mapped form
 * fields, the AddUNID and AddOrgFileName values and, when enabled, the item access lists.
 * AddDocument is the entry point; in update mode it first finds items with the same Notes ID and
 * deletes those older than the Notes document. AddDocumentSub runs GetLibCommonInfo,
 * AddDocLibFiles and AddPicLibImages, whose file counts or negative status codes AddDocument turns
 * into the add, update and error counters. All steps share inherited state: _DocReader, _MyList,
 * _MyWebSite, the option flags, the running _AttachFileTotalSize and the warning and total
 * counters.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Xml;
using System.Security;
using System.Collections.Specialized;
using MOSSConverter.MOSSAccessors;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.ConverterUtilities;
using static MOSSConverter.ConverterSchemas.LogWriter;
using Microsoft.SharePoint;

namespace MOSSConverter.MOSSAccessors.Documents
{
    /// <summary>
    /// Only uploads are done here; reading the Notes export and the shared settings come from the
    /// ConvertDocument base. The private result codes are negative (-1 normal, -2 error, -4 no
    /// file), so the upload methods can return a positive count of uploaded files through the same
    /// int without clashing with a status.
    /// </summary>
    public class ConvertDocumentToPicLib : ConvertDocument
    {
        // 処理結果：正常
        private const int RESULT_NORMAL = -1;
        // 処理結果：エラー
        private const int RESULT_ERROR = -2;
        // 処理結果：登録ファイルなし
        private const int RESULT_NOFILE = -4;

        /// <summary>
        /// Sets nothing itself; every field the methods below use is inherited, so the base object
        /// must be configured before AddDocument is called.
        /// </summary>
        public ConvertDocumentToPicLib()
		{
		}

        /// <summary>
        /// 登録するファイルの拡張子をチェックする（画像ライブラリ用の拡張子）
        /// </summary>
        protected virtual bool CheckFileExtension(string strFileName)
        {
            // Declared virtual so a subclass can change which extensions count as uploadable; both
            // upload loops call it on the title-prefixed name, and a false result skips the file
            // with a warning rather than an error. Whether the check is applied at all is passed
            // through as _IsPicLibExtCheck.
            return CommonFunctions.CheckPicLibFileExtension(_IsPicLibExtCheck, strFileName);
        }

        #region ファイルの変換処理

        /// <summary>
        /// 共通データを登録する
        /// </summary>
        /// <param name="myListItem">サイトに登録したSPListItem</param>
        /// <returns></returns>
        private int AddCommon(SPListItem myListItem)
        {
            // AddCommon copies the author, editor and both dates onto an already uploaded item. It
            // returns RESULT_NORMAL or RESULT_ERROR and never throws, because every failure is
            // caught and logged. The caller still has to call Update on the item, since nothing
            // here saves it.
            SPField myField = null;	 // フィールド
            int intResult = RESULT_NORMAL;  // 結果
            Boolean blnReadOnly = false; // 書き込み可能状態であるか
            string strCreateBy = string.Empty;
            string strCreateInfo = string.Empty;
            string strCreateSpsUser = string.Empty;

            try
            {
                // With user conversion off, both user blocks are skipped and only the created and
                // modified dates are written.
                if (_IsConvertUser)
                {
                    // The author is a system field that is normally read-only, so its flag is
                    // saved, cleared for the write and restored after the try blocks below. The
                    // same save, clear and restore pattern is used for every system field in this
                    // file.
                    myField = myListItem.Fields["作成者"];
                    blnReadOnly = myField.ReadOnlyField;
                    myField.ReadOnlyField = false;
                    try
                    {
                        //Noteのユーザ名をドメインユーザ名に変更
                        try
                        {
                            // The Notes author name goes through ConvertNotesNameToWindows to get
                            // a Windows account name. If either call throws, the name is reset to
                            // empty, so the failure ends up in the same "no Windows name" branch
                            // further down instead of aborting the item.
                            strCreateBy = _DocReader.GetAuthor();
                            strCreateInfo = CommonFunctions.ConvertNotesNameToWindows(strCreateBy);
                        }
                        catch (Exception err)
                        {
                            //作成者がNotes名からSPS名に変換できなかった場合
                            this._Logger.WriteEntry(LogLevel.Simple, LogMessageType.User, strCreateBy, "",
                                MessageLevel.Error, "AddCommon()", "Notesの作成者からドメインユーザ名を取得できませんでした。");
                            this._Logger.WriteException(LogLevel.Simple, LogMessageType.User, strCreateBy, "",
                                MessageLevel.Error, "AddCommon()", err);
                            // An empty name here means the next if takes its else branch, which
                            // either keeps the upload's own author (with _IsConvertDefaultUser) or
                            // marks the result as an error.
                            strCreateInfo = string.Empty;
                        }

                        //作成者のユーザ情報を求める
                        if (strCreateInfo != string.Empty)
                        {
                            _Logger.WriteEntry(LogLevel.Detail, LogMessageType.User, strCreateBy, strCreateInfo,
                                MessageLevel.Information, "AddCommon()", "文書作成者を変換します。");
                            // GetSPSUser looks the Windows account up in the target web. An empty
                            // string means no user was found; any other string is written straight
                            // into the author field.
                            strCreateSpsUser = CommonFunctions.GetSPSUser(_MyWebSite, strCreateInfo, _Logger);
                            //文書作成者の名前＝NotesのaccountNameでUserIDを取得する
                            if (strCreateSpsUser != "")
                            {
                                myListItem["作成者"] = strCreateSpsUser;
                            }
                            else
                            {
                                //文書作成者を取得できなかった場合
                                //リストのデフォルトユーザで登録
                                if (_IsConvertDefaultUser)
                                {
                                    // When no user is found and the default-user option is on, the
                                    // field is left as the upload set it, and only a warning is
                                    // logged and counted, so the item can still be saved.
                                    _Logger.WriteEntry(LogLevel.Simple, LogMessageType.User, strCreateBy, strCreateBy,
                                        MessageLevel.Warning, "AddCommon()", "文書作成者を取得できなかったため、リストのデフォルトユーザーで登録します。");
                                    _DocumentConvertWarningCount++;
                                }
                                else
                                {
                                    // Without the default-user option, a missing user turns the
                                    // whole method into an error. The return just after the editor
                                    // block then stops the dates from being written.
                                    intResult = RESULT_ERROR;
                                }
                            }
                        }
                        else
                        {
                            //文書作成者のWindowsユーザ名を取得できなかった場合
                            //リストのデフォルトユーザで登録
                            if (_IsConvertDefaultUser)
                            {
                                _Logger.WriteEntry(LogLevel.Simple, LogMessageType.User, strCreateBy, strCreateBy,
                                    MessageLevel.Warning, "AddCommon()", "文書作成者のWindowsユーザ名を取得できなかったため、リストのデフォルトユーザーで登録します。");
                                _DocumentConvertWarningCount++;
                            }
                            else
                            {
                                _Logger.WriteEntry(LogLevel.Simple, LogMessageType.User, strCreateBy, strCreateBy,
                                    MessageLevel.Error, "AddCommon()", "文書作成者の登録に失敗しました。");
                                intResult = RESULT_ERROR;
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        _Logger.WriteException(LogLevel.Simple, LogMessageType.User, strCreateBy, strCreateBy,
                            MessageLevel.Error, "AddCommon()", err);
                        // Any unexpected exception during the author lookup falls into the same
                        // two outcomes as a missing user: a counted warning when default users are
                        // allowed, otherwise an error.
                        if (_IsConvertDefaultUser)
                        {
                            _Logger.WriteEntry(LogLevel.Simple, LogMessageType.User, strCreateBy, strCreateBy,
                                MessageLevel.Warning, "AddCommon()", "文書作成者の変換でエラーが発生したため、リストのデフォルトユーザーで登録します。");
                            _DocumentConvertWarningCount++;
                        }
                        else
                        {
                            _Logger.WriteEntry(LogLevel.Simple, LogMessageType.User, strCreateBy, strCreateBy,
                                MessageLevel.Error, "AddCommon()", "文書作成者の変換でエラーが発生しました。ユーザの登録に失敗しました。");
                            intResult = RESULT_ERROR;
                        }
                    }
                    // The flag is restored even when the lookup failed, since every failure above
                    // is caught inside and control always reaches this line.
                    myField.ReadOnlyField = blnReadOnly;

                    string strUpdateBy = string.Empty;
                    string strUpdateInfo = string.Empty;
                    string strUpdateSpsUser = string.Empty;

                    // The editor block repeats the author logic step by step, using GetUpdatedBy
                    // and the ITEM_UPDATER field. Its error sets the same shared intResult, so a
                    // failure in either user block fails the method.
                    myField = myListItem.Fields[ITEM_UPDATER];
                    blnReadOnly = myField.ReadOnlyField;
                    myField.ReadOnlyField = false;
                    try
                    {
                        //Noteのユーザ名をドメインユーザ名に変更
                        try
                        {
                            // GetUpdatedBy supplies the Notes editor name; conversion failures
                            // again leave strUpdateInfo empty rather than throwing.
                            strUpdateBy = _DocReader.GetUpdatedBy();
                            strUpdateInfo = CommonFunctions.ConvertNotesNameToWindows(strUpdateBy);
                        }
                        catch (Exception err)
                        {
                            //更新者がNotes名からSPS名に変換できなかった場合
                            this._Logger.WriteEntry(LogLevel.Simple, LogMessageType.User, strUpdateBy, "",
                                MessageLevel.Error, "AddCommon()", "Notesの更新者からドメインユーザ名を取得できませんでした。");
                            this._Logger.WriteException(LogLevel.Simple, LogMessageType.User, strUpdateBy, "",
                                MessageLevel.Error, "AddCommon()", err);
                            strUpdateInfo = string.Empty;
                        }

                        //更新者のユーザ情報を求める
                        if (strUpdateInfo != string.Empty)
                        {
                            _Logger.WriteEntry(LogLevel.Detail, LogMessageType.User, strUpdateBy, strUpdateInfo,
                                MessageLevel.Information, "AddCommon()", "文書更新者を変換します。");
                            // An empty strUpdateSpsUser means the Windows editor account was not
                            // found in the web.
                            strUpdateSpsUser = CommonFunctions.GetSPSUser(_MyWebSite, strUpdateInfo, _Logger);
                            //更新者の名前＝NotesのaccountNameでUserIDを取得する
                            if (strUpdateSpsUser != "")
                            {
                                // On success the resolved user string replaces the editor value
                                // the upload gave the item.
                                myListItem[ITEM_UPDATER] = strUpdateSpsUser;
                            }
                            else
                            {
                                //更新者を取得できなかった場合
                                //リストのデフォルトユーザで登録
                                if (_IsConvertDefaultUser)
                                {
                                    _Logger.WriteEntry(LogLevel.Simple, LogMessageType.User, strUpdateBy, strUpdateBy,
                                        MessageLevel.Warning, "AddCommon()", "文書更新者を取得できなかったため、リストのデフォルトユーザーで登録します。");
                                    _DocumentConvertWarningCount++;
                                }
                                else
                                {
                                    // As with the author, only the default-user option avoids an
                                    // error when the editor can't be resolved.
                                    intResult = RESULT_ERROR;
                                }
                            }
                        }
                        else
                        {
                            //更新者のWindowsユーザ名を取得できなかった場合
                            //リストのデフォルトユーザで登録
                            if (_IsConvertDefaultUser)
                            {
                                _Logger.WriteEntry(LogLevel.Simple, LogMessageType.User, strUpdateBy, strUpdateBy,
                                    MessageLevel.Warning, "AddCommon()", "文書更新者のWindowsユーザ名を取得できなかったため、リストのデフォルトユーザーで登録します。");
                                _DocumentConvertWarningCount++;
                            }
                            else
                            {
                                _Logger.WriteEntry(LogLevel.Simple, LogMessageType.User, strUpdateBy, strUpdateBy,
                                    MessageLevel.Error, "AddCommon()", "文書更新者の登録に失敗しました。");
                                intResult = RESULT_ERROR;
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        _Logger.WriteException(LogLevel.Simple, LogMessageType.User, strUpdateBy, strUpdateBy,
                            MessageLevel.Error, "AddCommon()", err);
                        if (_IsConvertDefaultUser)
                        {
                            _Logger.WriteEntry(LogLevel.Simple, LogMessageType.User, strUpdateBy, strUpdateBy,
                                MessageLevel.Warning, "AddCommon()", "文書更新者の変換でエラーが発生したため、リストのデフォルトユーザーで登録します。");
                            _DocumentConvertWarningCount++;
                        }
                        else
                        {
                            _Logger.WriteEntry(LogLevel.Simple, LogMessageType.User, strUpdateBy, strUpdateBy,
                                MessageLevel.Error, "AddCommon()", "文書更新者の変換でエラーが発生しました。ユーザの登録に失敗しました。");
                            intResult = RESULT_ERROR;
                        }
                    }
                    // The editor field's original read-only state is put back before the dates are
                    // written.
                    myField.ReadOnlyField = blnReadOnly;
                }

                // ユーザの登録に失敗した場合は終了
                if (intResult == RESULT_ERROR)
                {
                    // The method returns early after a user failure, so the item keeps the
                    // upload's own dates. Only calls with no user error go on to the date fields.
                    return intResult;
                }

                // 共通フィールドを登録
                myField = myListItem.Fields["作成日時"];
                // The dates come from the reader as strings and are parsed with DateTime.Parse
                // using the current culture. A string that can't be parsed throws into the outer
                // catch, which returns RESULT_ERROR.
                blnReadOnly = myField.ReadOnlyField;
                myField.ReadOnlyField = false;
                myListItem["作成日時"] = DateTime.Parse(_DocReader.GetCreatedDate());
                myField.ReadOnlyField = blnReadOnly;
                myField = myListItem.Fields[ITEM_UPDATED];
                blnReadOnly = myField.ReadOnlyField;
                myField.ReadOnlyField = false;
                // ITEM_UPDATED gets the Notes modified date, the same field that AddDocument and
                // CheckAndAddFiles later read back to compare versions.
                myListItem[ITEM_UPDATED] = DateTime.Parse(_DocReader.GetModifiedDate());
                myField.ReadOnlyField = blnReadOnly;
            }
            catch (Exception err)
            {
                // Reaching this catch means a field lookup or a date parse failed. Any read-only
                // flag that was cleared at that moment is not restored here.
                this._Logger.WriteException(LogLevel.Simple, LogMessageType.Document, "", "",
                    MessageLevel.Error, "AddCommon()", err);
                intResult = RESULT_ERROR;
            }
            // Returns RESULT_NORMAL or RESULT_ERROR; warnings only raise
            // _DocumentConvertWarningCount.
            return intResult;
        }

        /// <summary>
        /// 文書のフォーム項目データを登録する
        /// </summary>
        /// <param name="myListItem">サイトに登録したSPListItem</param>
        /// <returns></returns>
        private int AddForm(SPListItem myListItem)
        {
            // AddForm copies the Notes form fields onto the item using the field mapping rows in
            // _EntryFormListRow. One failing field is logged and makes the result RESULT_ERROR,
            // but the loop goes on with the next row. Choice and multi-choice fields may be
            // changed at list level as a side effect.
            XmlNode xmlItems = null;	// データ
            XmlNode xmlItem = null;
            SPField myField = null;	 // フィールド
            SPFieldChoice myFieldChoice = null;
            SPFieldMultiChoice myFieldMultiChoice = null;
            SPFieldMultiLineText myFieldMultiLineText = null;
            StringCollection choiceCollec = null;
            DocumentPlaceHolder myDocPlaceHolder = null;
            int intResult = RESULT_NORMAL;  // 結果
            Boolean blnNonExist = false;
            Boolean blnCommon = false;  // 共通データかどうか
            Boolean blnReadOnly = false; // 書き込み可能状態であるか
            Boolean blnFindChoice = false;
            Boolean blnMakeBlankChoice = false;
            Boolean blnUpdateChoice = false;
            string strFormItemName = string.Empty;
            string strSPSlistName = string.Empty;
            string strSPSinterName = string.Empty;
            string strSetItem = string.Empty; // 項目データ
            string strSetKeyword = string.Empty;
            try
            {
                // The item XML is read once and reused for every mapping row.
                xmlItems = _DocReader.GetItems();
                //１．定義ファイルに従ってデータをセット
                foreach (OSSConvertEntryDataSet.ConvertDocumentFieldListRow myItemRow
                    in _EntryFormListRow.GetConvertDocumentFieldListRows())
                {
                    // 変換対象項目のみ処理
                    if (myItemRow.ConvertField)
                    {
                        // These flags and xmlItem are reset for every row, so no value carries
                        // over from the previous field.
                        blnNonExist = false;
                        blnCommon = false;
                        xmlItem = null;
                        strFormItemName = myItemRow.NtsDocField;
                        strSPSlistName = myItemRow.SpsListField;
                        // Values are written through the field's internal name, while
                        // myListItem.Fields is looked up by the display name in strSPSlistName.
                        strSPSinterName = CommonFunctions.GetInternalName(_MyList, strSPSlistName);
                        _Logger.WriteEntry(LogLevel.Detail, LogMessageType.DocField, strFormItemName, strSPSlistName,
                            MessageLevel.Information, "AddForm()", "フィールドにデータをセットします。");
                        try
                        {
                            try
                            {
                                // NotesデータからSPS登録用データを取得
                                if (myItemRow.NtsDocFieldType == "TYPE_COMMONDATA")
                                {
                                    // Rows typed TYPE_COMMONDATA take no value from the form XML;
                                    // only the Text case below uses them, to write the author or
                                    // editor name.
                                    blnCommon = true;
                                }
                                else
                                {
                                    // A Notes field that the document doesn't contain is skipped
                                    // by the continue below without a log entry or a warning. Only
                                    // an exception during the lookup counts as a warning.
                                    xmlItem = _DocReader.GetItem(xmlItems, strFormItemName);
                                    if (xmlItem == null)
                                    {
                                        // This continue leaves the row before any read-only flag
                                        // is changed, so nothing needs restoring.
                                        continue;
                                    }
                                }
                            }
                            catch
                            {
                                _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocField, strFormItemName, strSPSlistName,
                                    MessageLevel.Error, "AddForm()", "Notesフォームからデータを取得できませんでした。該当するフィールドが存在しない可能性があります。スキップします。");
                                // A failed lookup is logged and counted as a warning in the else
                                // branch further down, and the field is left untouched.
                                blnNonExist = true;
                            }
                            // xml -> splistitem（SPS登録用データ）
                            myField = null;
                            // Every case below reads xmlItem. For common-data rows it is null, and
                            // only the Text case tests blnCommon before using it.
                            if (!blnNonExist)
                            {
                                // フィールドを取得する
                                myField = myListItem.Fields[strSPSlistName];
                                // The read-only state is saved so it can be restored after the
                                // switch or in the catch, whichever path is taken.
                                blnReadOnly = myField.ReadOnlyField;
                                myField.ReadOnlyField = false;
                                // アイテムにSPSフィールドを登録
                                // SPSのフィールドタイプで登録
                                switch (myField.Type)
                                {
                                    // Text fields take one of three sources: the Notes author or
                                    // editor name for common rows, rich text turned into plain
                                    // text, or the raw inner text. The last two are cut to the
                                    // field's MaxLength.
                                    case SPFieldType.Text:	// テキスト
                                        // Common rows write only when the Notes field name is
                                        // exactly the author or editor label. Any other common row
                                        // on a Text field writes nothing.
                                        if (blnCommon)
                                        {
                                            // 共通フィールドのみ処理
                                            // 作成者名
                                            if (strFormItemName == "作成者名")
                                            {
                                                try
                                                {
                                                    // A failure reading the author is logged and the
                                                    // field is left empty; it does not set the method's
                                                    // error result.
                                                    myListItem[strSPSinterName] = _DocReader.GetAuthor();
                                                }
                                                catch (Exception err)
                                                {
                                                    this._Logger.WriteException(LogLevel.Simple, LogMessageType.DocField,
                                                        strFormItemName, strSPSlistName, MessageLevel.Error, "AddForm()", err);
                                                }
                                            }
                                            // 更新者名
                                            else if (strFormItemName == "更新者名")
                                            {
                                                try
                                                {
                                                    myListItem[strSPSinterName] = _DocReader.GetUpdatedBy();
                                                }
                                                catch (Exception err)
                                                {
                                                    this._Logger.WriteException(LogLevel.Simple, LogMessageType.DocField,
                                                        strFormItemName, strSPSlistName, MessageLevel.Error, "AddForm()", err);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // xml属性：リッチテキストであるか
                                            if (xmlItem.Attributes[DocumentReader.ATTR_TYPE].Value == DocumentReader.TYPE_RICHTEXT)
                                            {
                                                // Rich text first has its placeholders replaced by
                                                // DocumentPlaceHolder and is then converted from
                                                // HTML to text. The MaxLength check is applied to
                                                // the result, not to the raw XML.
                                                string strWork = xmlItem.InnerText;
                                                // A new DocumentPlaceHolder is built for each field.
                                                // Attachment and image URL formats are set to empty,
                                                // the resource URL is prefixed with _ServerURL, and
                                                // document links point to _DocLinkSearchURL with a k
                                                // query filled from the format arguments.
                                                myDocPlaceHolder = new DocumentPlaceHolder();
                                                myDocPlaceHolder.EscapeAttachmentName = new DocumentPlaceHolder.EscapeAttachmentNameDelegate(
                                                    CommonFunctions.CheckInvalidCharacter);
                                                myDocPlaceHolder.AttachmentUrlFormat = "";
                                                myDocPlaceHolder.ImageUrlFormat = "";
                                                myDocPlaceHolder.ResorceUrlFormat = _ServerURL + myDocPlaceHolder.ResorceUrlFormat;
                                                myDocPlaceHolder.SearchItemUrlFormat = _DocLinkSearchURL + "?k={5}";
                                                myDocPlaceHolder.SearchListUrlFormat = _DocLinkSearchURL + "?k={3}";
                                                myDocPlaceHolder.LinkSetting = _LinkSetting;
                                                // The placeholder replacement must run before
                                                // HtmlToText, because it works on the markup that
                                                // HtmlToText removes.
                                                strWork = myDocPlaceHolder.Replace(strWork);
                                                strWork = HtmlToText(strWork);
                                                SPFieldText myFieldText = (SPFieldText)myField;
                                                // Example: with MaxLength 255 and 300 characters of
                                                // text, a warning is logged and only characters 0 to
                                                // 254 are stored. Text of 255 characters or fewer is
                                                // stored whole.
                                                if (myFieldText.MaxLength < strWork.Length)
                                                {
                                                    _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocField, strFormItemName,
                                                        strSPSlistName, MessageLevel.Warning, "AddForm()",
                                                        string.Format("文字列の長さが{0}文字を超えているため、{1}文字以降の文字はカットして登録します。", myFieldText.MaxLength, myFieldText.MaxLength));
                                                    myListItem[strSPSinterName] = strWork.Substring(0, myFieldText.MaxLength);
                                                }
                                                else
                                                {
                                                    myListItem[strSPSinterName] = strWork;
                                                }
                                            }
                                            else
                                            {
                                                // Non-rich items use the XML inner text as it is,
                                                // with the same MaxLength cut.
                                                string strWork = xmlItem.InnerText;
                                                SPFieldText myFieldText = (SPFieldText)myField;
                                                if (myFieldText.MaxLength < strWork.Length)
                                                {
                                                    _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocField, strFormItemName,
                                                        strSPSlistName, MessageLevel.Warning, "AddForm()",
                                                        string.Format("文字列の長さが{0}文字を超えているため、{1}文字以降の文字はカットして登録します。", myFieldText.MaxLength, myFieldText.MaxLength));
                                                    myListItem[strSPSinterName] = strWork.Substring(0, myFieldText.MaxLength);
                                                }
                                                else
                                                {
                                                    myListItem[strSPSinterName] = strWork;
                                                }
                                            }
                                        }
                                        break;
                                    // Number and currency share one path: the inner text is parsed
                                    // as a double. Non-numeric text throws into the per-field
                                    // catch and marks the result as an error.
                                    case SPFieldType.Number:	// 数値
                                    case SPFieldType.Currency:	// 通貨
                                        if (xmlItem != null)
                                        {
                                            // xml属性：テキストであるか
                                            if (xmlItem.Attributes[DocumentReader.ATTR_TYPE].Value == DocumentReader.TYPE_TEXT)
                                            {
                                                // A text-typed value that is blank after trimming is
                                                // logged as a type error and left unset. This does
                                                // not count as a warning or an error.
                                                if (xmlItem.InnerText.Trim() != "")
                                                {
                                                    // double.Parse uses the current culture, so
                                                    // separators must match the server's culture.
                                                    // Example: "1234.5" stores 1234.5.
                                                    myListItem[strSPSinterName] =
                                                        double.Parse(xmlItem.InnerText);
                                                }
                                                else
                                                {
                                                    if (myField.Type == SPFieldType.Number)
                                                    {
                                                        _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocField, strFormItemName,
                                                            strSPSlistName, MessageLevel.Error, "AddForm()", "(数値フィールド)型が正しくありません。データのセットをスキップします。");
                                                    }
                                                    else if (myField.Type == SPFieldType.Currency)
                                                    {
                                                        _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocField, strFormItemName,
                                                            strSPSlistName, MessageLevel.Error, "AddForm()", "(通貨フィールド)型が正しくありません。データのセットをスキップします。");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Items that aren't typed as text are parsed
                                                // directly. An empty value throws here and is
                                                // treated as a field error.
                                                myListItem[strSPSinterName] = double.Parse(xmlItem.InnerText);
                                            }
                                        }
                                        break;
                                    // Multi-line fields get the same placeholder and HTML-to-text
                                    // steps as rich text. The length limit then depends on the
                                    // field's unlimited-length setting rather than MaxLength.
                                    case SPFieldType.Note:	// 複数行テキスト
                                        if (xmlItem != null)
                                        {
                                            string strWork = xmlItem.InnerText;
                                            myDocPlaceHolder = new DocumentPlaceHolder();
                                            myDocPlaceHolder.EscapeAttachmentName = new DocumentPlaceHolder.EscapeAttachmentNameDelegate(
                                                CommonFunctions.CheckInvalidCharacter);
                                            myDocPlaceHolder.AttachmentUrlFormat = "";
                                            myDocPlaceHolder.ImageUrlFormat = "";
                                            myDocPlaceHolder.ResorceUrlFormat = _ServerURL + myDocPlaceHolder.ResorceUrlFormat;
                                            myDocPlaceHolder.SearchItemUrlFormat = _DocLinkSearchURL + "?k={5}";
                                            myDocPlaceHolder.SearchListUrlFormat = _DocLinkSearchURL + "?k={3}";
                                            myDocPlaceHolder.LinkSetting = _LinkSetting;
                                            strWork = myDocPlaceHolder.Replace(strWork);
                                            strWork = HtmlToText(strWork);
                                            myFieldMultiLineText = (SPFieldMultiLineText)myField;
                                            // With UnlimitedLengthInDocumentLibrary set, the whole
                                            // converted text is stored.
                                            if (myFieldMultiLineText.UnlimitedLengthInDocumentLibrary)
                                            {
                                                myListItem[strSPSinterName] = strWork;
                                            }
                                            else
                                            {
                                                // Otherwise the text is cut at 255 characters.
                                                // Example: 400 characters are stored as the first
                                                // 255, with one warning.
                                                if (strWork.Length > 255)
                                                {
                                                    strWork = strWork.Substring(0, 255);
                                                    _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocField, strFormItemName,
                                                        strSPSlistName, MessageLevel.Warning, "AddForm()", "文字列の長さが255文字を超えているため、255文字以降の文字はカットして登録します。");
                                                }
                                                myListItem[strSPSinterName] = strWork;
                                            }
                                        }
                                        break;
                                    // Dates typed as text are passed to the field as a string and
                                    // converted by the item. Other types are parsed here with
                                    // DateTime.Parse.
                                    case SPFieldType.DateTime:	// 日付
                                        if (xmlItem != null)
                                        {
                                            if (xmlItem.Attributes[DocumentReader.ATTR_TYPE].Value == DocumentReader.TYPE_TEXT)
                                            {
                                                if (xmlItem.InnerText.Trim() != "")
                                                {
                                                    // The raw string is assigned unparsed, so its format
                                                    // must be one the list item accepts.
                                                    myListItem[strSPSinterName] = xmlItem.InnerText;
                                                }
                                                else
                                                {
                                                    _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocField,
                                                        strFormItemName, strSPSlistName, MessageLevel.Error,
                                                        "AddForm()", "(日付フィールド)型が正しくありません。データのセットをスキップします。");
                                                }
                                            }
                                            else
                                            {
                                                // A value that won't parse throws into the per-field
                                                // catch.
                                                myListItem[strSPSinterName] = DateTime.Parse(xmlItem.InnerText);
                                            }
                                        }
                                        break;
                                    // bool.Parse accepts only "True" or "False", ignoring case and
                                    // surrounding white space; any other text, such as "1" or
                                    // "Yes", throws and marks the field as failed.
                                    case SPFieldType.Boolean:	// YesNo
                                        if (xmlItem != null)
                                        {
                                            myListItem[strSPSinterName] = bool.Parse(xmlItem.InnerText);
                                        }
                                        break;
                                    // A single choice is built by joining the keyword value of
                                    // every child node. If the joined string is not yet a choice
                                    // of the field, it is added to the field definition before the
                                    // item is set.
                                    case SPFieldType.Choice:	//	単数選択項目からの変換
                                        if (xmlItem != null)
                                        {
                                            // ";" is written before each child except the first.
                                            // Empty keyword values add nothing after it: children
                                            // "A", "", "B" give "A;;B", while a leading empty
                                            // child gives just "B".
                                            StringBuilder sbText = new StringBuilder();
                                            foreach (XmlNode node in xmlItem.ChildNodes)
                                            {
                                                if (sbText.Length != 0)
                                                {
                                                    sbText.Append(";");
                                                }
                                                try
                                                {
                                                    // キーワードの場合は、キーワードの定義値を返す。
                                                    strSetKeyword = GetKeywordValue(node.InnerText, strFormItemName);
                                                }
                                                catch
                                                {
                                                    // A keyword lookup that throws is treated as an
                                                    // empty value, so that child adds nothing beyond its
                                                    // separator.
                                                    strSetKeyword = "";
                                                }
                                                if (strSetKeyword != "")
                                                {
                                                    sbText.Append(strSetKeyword);
                                                }
                                            }
                                            // strSetItem is the full joined string, and it is
                                            // compared to the existing choices as a whole.
                                            strSetItem = sbText.ToString();
                                            // 選択肢に存在しない値は選択肢に追加する
                                            myFieldChoice = (SPFieldChoice)myField;
                                            // Choices is changed in place; the change reaches the
                                            // list only through myField.Update below.
                                            choiceCollec = myFieldChoice.Choices;
                                            blnFindChoice = false;
                                            blnMakeBlankChoice = false;
                                            // The scan stops at the first exact match. When there
                                            // is no match it runs to the end, so the placeholder
                                            // choice is always found whenever removing it matters.
                                            foreach (string strItems in choiceCollec)
                                            {
                                                if (strItems == "(選択肢なし:SharePointConverter)")
                                                {
                                                    blnMakeBlankChoice = true;
                                                }
                                                if (strItems == strSetItem)
                                                {
                                                    blnFindChoice = true;
                                                    break;
                                                }
                                            }
                                            // 選択肢なしの項目があり、値が選択肢に無い場合は選択肢なしの項目を削除
                                            if (blnMakeBlankChoice && !blnFindChoice)
                                            {
                                                // The placeholder choice is removed the first time a
                                                // real value has to be added, so the field's choice
                                                // list ends up holding only converted values.
                                                choiceCollec.Remove("(選択肢なし:SharePointConverter)");
                                            }
                                            // 選択肢に含まれていない場合は追加
                                            if (!blnFindChoice)
                                            {
                                                // The new choice is saved on the list field with
                                                // Update before the item gets the value, so the
                                                // value is a valid choice by the time the item is
                                                // updated.
                                                choiceCollec.Add(strSetItem);
                                                myField.Update();
                                                myField = myFieldChoice;
                                            }
                                            // The item is set even when strSetItem is empty, which
                                            // happens when every child keyword was empty.
                                            myListItem[strSPSinterName] = strSetItem;
                                        }
                                        break;
                                    // Multi-choice makes two passes over the child nodes. The
                                    // first builds the stored value, and the second adds every
                                    // keyword that is missing from the field's choices.
                                    case SPFieldType.MultiChoice:  //	複数選択項目からの変換
                                        if (xmlItem != null)
                                        {
                                            StringBuilder sbMultiChoice = new StringBuilder();
                                            // The value starts with CONBINE_STRING and each
                                            // non-empty keyword is followed by it, so keywords k1
                                            // and k2 give CONBINE_STRING k1 CONBINE_STRING k2
                                            // CONBINE_STRING.
                                            sbMultiChoice.Append(CONBINE_STRING);
                                            foreach (XmlNode node in xmlItem.ChildNodes)
                                            {
                                                try
                                                {
                                                    // キーワードの場合は、キーワードの定義値を返す。
                                                    strSetKeyword = GetKeywordValue(node.InnerText, strFormItemName);
                                                }
                                                catch
                                                {
                                                    strSetKeyword = "";
                                                }
                                                if (strSetKeyword != "")
                                                {
                                                    // Keywords that failed or came back empty are left
                                                    // out of the stored value.
                                                    sbMultiChoice.Append(strSetKeyword).Append(CONBINE_STRING);
                                                }
                                            }
                                            myFieldMultiChoice = (SPFieldMultiChoice)myField;
                                            choiceCollec = myFieldMultiChoice.Choices;
                                            blnFindChoice = false;
                                            blnUpdateChoice = false;
                                            // This second pass calls GetKeywordValue again without
                                            // the try used in the first pass, so a failing lookup
                                            // here raises the per-field catch.
                                            foreach (XmlNode node in xmlItem.ChildNodes)
                                            {
                                                // キーワードの場合は、キーワードの定義値を返す。
                                                strSetKeyword = GetKeywordValue(node.InnerText, strFormItemName);
                                                // Each keyword is searched separately. The
                                                // placeholder choice is removed the first time any
                                                // keyword is missing.
                                                blnFindChoice = false;
                                                blnMakeBlankChoice = false;
                                                foreach (string strItems in choiceCollec)
                                                {
                                                    if (strItems == "(選択肢なし:SharePointConverter)")
                                                    {
                                                        blnMakeBlankChoice = true;
                                                    }
                                                    if (strSetKeyword == strItems)
                                                    {
                                                        blnFindChoice = true;
                                                        break;
                                                    }
                                                }
                                                // 選択肢なしの項目があり、値が選択肢に無い場合は選択肢なしの項目を削除
                                                if (blnMakeBlankChoice && !blnFindChoice)
                                                {
                                                    choiceCollec.Remove("(選択肢なし:SharePointConverter)");
                                                }
                                                if (!blnFindChoice)
                                                {
                                                    // Missing keywords are only collected in Choices
                                                    // here; a single Update after the loop saves them
                                                    // all.
                                                    choiceCollec.Add(strSetKeyword);
                                                    blnUpdateChoice = true;
                                                }
                                            }
                                            // The field definition is updated only when at least
                                            // one choice was added, so a document whose keywords
                                            // all exist doesn't change the list field.
                                            if (blnUpdateChoice)
                                            {
                                                myField.Update();
                                                myField = myFieldMultiChoice;
                                            }
                                            // The item receives the string built in the first
                                            // pass, even when it holds nothing between the leading
                                            // separator and the end.
                                            myListItem[strSPSinterName] = sbMultiChoice.ToString();
                                        }
                                        break;
                                }
                                // 入力不可を戻す
                                myField.ReadOnlyField = blnReadOnly;
                            }
                            else
                            {
                                // This branch is reached only when reading the Notes item threw;
                                // the skipped field counts as a document warning.
                                _DocumentConvertWarningCount++;
                            }
                        }
                        catch (Exception err)
                        {
                            // Any exception while setting a field lands here, from a parse, a cast
                            // or a field definition update. The field is logged and the loop goes
                            // on with the next row.
                            _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocField, strFormItemName, strSPSlistName,
                                MessageLevel.Error, "AddForm()", "フィールドの変換に失敗しました。");
                            _Logger.WriteException(LogLevel.Simple, LogMessageType.DocField, strFormItemName, strSPSlistName,
                                MessageLevel.Error, "AddForm()", err);
                            if (myField != null)
                            {
                                // myField is null when the failure came before the field was
                                // looked up, so the flag is restored only if it was actually
                                // cleared.
                                myField.ReadOnlyField = blnReadOnly;
                            }
                            // One failing field makes AddForm return RESULT_ERROR. Fields that
                            // were already set stay on the item.
                            intResult = RESULT_ERROR;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Only failures outside the per-field try reach this catch, such as GetItems or
                // reading the mapping rows. No more fields are processed after it.
                this._Logger.WriteException(LogLevel.Simple, LogMessageType.DocField, strFormItemName, strSPSlistName,
                    MessageLevel.Error, "AddForm()", err);
                intResult = RESULT_ERROR;
            }
            // Returns RESULT_NORMAL unless at least one field failed.
            return intResult;
        }
        #endregion

        #region 文書ライブラリに添付ファイルを登録する処理
        /// <summary>
        /// 添付ファイルフォルダの添付ファイルをライブラリに登録する
        /// </summary>
        /// <returns></returns>
        private int AddDocLibFiles()
        {
            // 登録先のファイルコレクション
            SPFileCollection myFileCols = null;
            SPFile uploadFile = null;
            SPListItem uploadListItem = null;

            FileStream fsFileStream = null;
            byte[] aBinary;
            int intResult = RESULT_NORMAL;
            int intRet = 0;
            int iAttachCount = 0;
            bool blnAdd = false;
            string strFilePath = string.Empty;
            string strFileName = string.Empty;
            string strOrgname = string.Empty;
            string strRetName = string.Empty;
            string strConvertUrl = string.Empty;
            string strDspFormUrl = string.Empty;

            // AddDocLibFiles uploads every file listed under the document's attachments from the
            // attachment folder below _TargetDir into the library root folder. It returns the
            // number of files uploaded, RESULT_NOFILE when none was, or RESULT_ERROR. Skipped
            // files only raise the warning count.
            myFileCols = _MyList.RootFolder.Files;

            // 添付ファイルが存在しない場合は終了する。
            if (!_DocReader.GetAttachments().HasChildNodes)
            {
                _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocID, _DocReader.GetID(), "",
                    MessageLevel.Information, "AddDocLibFiles()", "この文書には添付ファイルがありません。");
                // Nothing is counted in _DocumentConvertTotalCount when the document has no
                // attachments.
                intResult = RESULT_NOFILE;
                return intResult;
            }
            foreach (XmlNode node in _DocReader.GetAttachments().ChildNodes)
            {
                // The ref attribute holds the file name on disk. The name attribute is used only
                // when ref is missing.
                strOrgname = node.Attributes[DocumentReader.ATTR_REF]?.Value; //　（添付ファイルの）添付元ファイル名
                // Without the ref attribute, the name attribute gives the file name.
                if (strOrgname == null) strOrgname = node.Attributes[DocumentReader.ATTR_NAME].Value;
                // The path on disk uses the original name. Example: name "a.jpg" reads _TargetDir,
                // then ATTCHMENT_FOLDER_NAME, then "a.jpg".
                strFilePath = Path.Combine(_TargetDir, ATTCHMENT_FOLDER_NAME);
                strFilePath = Path.Combine(strFilePath, strOrgname);
                try
                {
                    try
                    {
                        // The whole file is read into memory in one Read call, and the stream
                        // stays open until the finally block so its Length can be used for the
                        // size check.
                        fsFileStream = new FileStream(strFilePath, FileMode.Open, FileAccess.Read);
                        aBinary = new byte[fsFileStream.Length];								// ファイル格納用変数
                        fsFileStream.Read(aBinary, 0, aBinary.Length);	// ファイルをストリームに流し込む
                        // strRetName keeps the bare file name for AddOrgFileName, before the title
                        // prefix is added.
                        strRetName = strOrgname;
                        //文書タイトルがあればファイル名とくっつける
                        if (_DocTitle != "")
                        {
                            // Example: title "Report" and file "a.jpg" give the library name
                            // "Report-a.jpg". The blocked-type, extension and same-name checks all
                            // use this prefixed name.
                            strOrgname = _DocTitle + "-" + strOrgname;
                        }
                        try
                        {
                            // SPSでブロックされているファイル拡張子でない場合、ファイルを登録する。
                            if (CommonFunctions.IsNoBlockedFile(_EntryListRow.SpsWebApplicationName, strOrgname))
                            {
                                // A log group is opened for each attachment and closed on every
                                // path out of this branch, including the error catches.
                                _Logger.WriteMossDocumentGroupEntryStartMessage(LogLevel.Simple,
                                    LogMessageType.Document, strOrgname, "",
                                    MessageLevel.None, "AddDocLibFiles()");

                                // SPSの文書ライブラリに登録されている同名ファイルを検索する
                                // 同名が在った時には変換するファイル名を変更。
                                strFileName = CommonFunctions.CheckSameNameFile(myFileCols, strOrgname, Path.GetExtension(strFilePath));
                                // CheckSameNameFile returns a different name when the name is
                                // already taken in the root folder. Equal names are only logged at
                                // detail level.
                                if (strFileName == strOrgname)
                                {
                                    _Logger.WriteEntry(LogLevel.Detail, LogMessageType.FileID, strOrgname, strFileName,
                                        MessageLevel.Information, "AddDocLibFiles()", "ファイルを登録します。");
                                }
                                else
                                {
                                    _Logger.WriteEntry(LogLevel.Simple, LogMessageType.FileID, strOrgname, strFileName,
                                        MessageLevel.Warning, "AddDocLibFiles()", "同名のファイルが既に登録済みのため、ファイル名を変換して添付します。");
                                }
                                // 名前が長いファイルはSPSに登録出来ない。
                                if (strFileName.Length > 128)
                                {
                                    // Names longer than 128 characters are not uploaded. The check
                                    // runs on the name after the same-name step, which may have
                                    // made it longer.
                                    _Logger.WriteEntry(LogLevel.Simple, LogMessageType.FileID, strFileName, strFileName,
                                        MessageLevel.Error, "AddDocLibFiles()", "ファイル名がSPSの許容範囲(128文字)を超えています。添付できません。");
                                    _DocumentConvertWarningCount++;
                                }
                                // 添付する拡張子が画像向けならば、ファイルを登録する。
                                else
                                {
                                    // The extension check runs on the prefixed original name, not
                                    // on the renamed one.
                                    if (CheckFileExtension(strOrgname))
                                    {
                                        // 添付ファイル総計を超えていないこと
                                        if ((_AttachFileTotalSize + fsFileStream.Length) > _AttachFileSize)
                                        {
                                            // _AttachFileTotalSize is a running total across files
                                            // and is not reset here. Example: a total of 9 MB, a
                                            // limit of 10 MB and a 2 MB file means the file is
                                            // rejected and the total stays at 9 MB.
                                            this._Logger.WriteEntry(LogLevel.Simple, LogMessageType.FileID, strFileName, strFileName,
                                                MessageLevel.Error, "AddDocLibFiles()", "SPSに添付可能な最大サイズを超えました。このファイルは添付できません。");
                                            _DocumentConvertWarningCount++;
                                        }
                                        else
                                        {
                                            // The size is added before the upload is attempted, so
                                            // it still counts when CheckAndAddFiles returns null.
                                            _AttachFileTotalSize = _AttachFileTotalSize + fsFileStream.Length;
                                            // 禁則文字の場合は登録しない設定であるか
                                            if (_IsInvalidCheck)
                                            {
                                                // SPSの禁則文字を＿（アンダーバー）に置き換える
                                                string strReplaceName = CommonFunctions.CheckInvalidCharacter(strFileName);
                                                // With _IsInvalidCheck set, characters not allowed
                                                // in names are replaced with "_". The renamed form
                                                // is not checked again for a clash or for the
                                                // 128-character limit.
                                                if (strFileName != strReplaceName)
                                                {
                                                    _Logger.WriteEntry(LogLevel.Simple, LogMessageType.FileID, strFileName, strReplaceName,
                                                        MessageLevel.Warning, "AddDocLibFiles()", "ファイル名に禁則文字が使用されているため、ファイル名を変換して登録します。");
                                                }

                                                // ファイルの登録
                                                uploadFile = CheckAndAddFiles(strReplaceName, myFileCols, aBinary, Path.GetExtension(strFilePath));
                                            }
                                            else
                                            {
                                                // ファイルの登録
                                                uploadFile = CheckAndAddFiles(strFileName, myFileCols, aBinary, Path.GetExtension(strFilePath));
                                            }

                                            // ファイルが存在する場合
                                            if (uploadFile != null)
                                            {
                                                // uploadFile is null whenever CheckAndAddFiles
                                                // skipped or failed the upload; such a file is
                                                // neither counted nor given metadata.
                                                uploadListItem = uploadFile.Item;
                                                // The four metadata steps always run in this order
                                                // on the same item. Each error only changes
                                                // intResult, so the later steps still run and the
                                                // file stays uploaded even when the method ends up
                                                // returning RESULT_ERROR.
                                                intRet = AddCommon(uploadListItem);
                                                if (intRet == RESULT_ERROR)
                                                {
                                                    intResult = intRet;
                                                }
                                                intRet = AddForm(uploadListItem);
                                                if (intRet == RESULT_ERROR)
                                                {
                                                    intResult = intRet;
                                                }
                                                intRet = AddUNID(uploadListItem);
                                                if (intRet == RESULT_ERROR)
                                                {
                                                    intResult = intRet;
                                                }
                                                intRet = AddOrgFileName(uploadListItem, strRetName);
                                                if (intRet == RESULT_ERROR)
                                                {
                                                    intResult = intRet;
                                                }
                                                // Access lists are copied only when user conversion
                                                // and per-item access conversion are both on.
                                                // AddListItemACL's result is not checked.
                                                if (_IsConvertUser && _IsEveryItemAccessConvert)
                                                {
                                                    AddListItemACL(uploadListItem, this._DocReader.GetReaders(), this._DocReader.GetReadWriters());
                                                }
                                                // This one Update saves every value set by the steps
                                                // above; none of them save the item on their own.
                                                uploadListItem.Update();
                                                // blnAdd and iAttachCount count only files that
                                                // reached this point, which decides whether the
                                                // method returns a count or RESULT_NOFILE.
                                                blnAdd = true;
                                                iAttachCount++;

                                                // サーバ名＋サイトへのＵＲＬを作成
                                                strConvertUrl = _MyWebSite.Url;
                                                // 登録したアイテムの表示フォームのＵＲＬを作成
                                                strDspFormUrl = strConvertUrl + "/" + uploadFile.Url.Substring(0, uploadFile.Url.LastIndexOf("/"))
                                                    + "/Forms/DispForm.aspx?ID=" + uploadFile.Item.ID.ToString();

                                                // The logged link is the web URL, "/", the folder
                                                // part of the file URL, then
                                                // "/Forms/DispForm.aspx?ID=" and the item ID.
                                                // Example: a file URL "Pics/a.jpg" with ID 5 gives
                                                // the web URL followed by
                                                // "/Pics/Forms/DispForm.aspx?ID=5".
                                                _Logger.WriteMossDocumentInformation
                                                    (LogLevel.Simple, strDspFormUrl, strOrgname, this._DocumentConvertWarningCount);

                                            }
                                        }
                                    }
                                    else
                                    {
                                        // An extension outside the picture-library set is a
                                        // warning, not an error, and processing goes on with the
                                        // next attachment.
                                        this._Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocID, strOrgname, strOrgname,
                                            MessageLevel.Information, "AddDocLibFiles()", "ファイルは、登録対象外の拡張子を持っているため、登録しません。");

                                        _DocumentConvertWarningCount++;
                                    }
                                }
                                _Logger.WriteMossDocumentGroupEntryEndMessage(LogLevel.Simple,
                                    LogMessageType.Document);
                            }
                            else
                            {
                                // A blocked file type gets its own log group, is counted as a
                                // warning, and is not uploaded.
                                _Logger.WriteMossDocumentGroupEntryStartMessage(LogLevel.Simple,
                                    LogMessageType.Document, strOrgname, "",
                                    MessageLevel.None, "AddDocLibFiles()");
                                _Logger.WriteEntry(LogLevel.Simple, LogMessageType.FileID, strOrgname,
                                    "", MessageLevel.Error, "AddDocLibFiles()", "このファイルはSharePointによりブロックされているタイプのファイルのため、添付できません。");
                                _Logger.WriteMossDocumentGroupEntryEndMessage(LogLevel.Simple,
                                    LogMessageType.Document);
                                _DocumentConvertWarningCount++;
                            }
                        }
                        catch (Exception err)
                        {
                            // An exception during upload or metadata stops the whole loop with
                            // break, so later attachments are not uploaded. The finally below
                            // still closes the stream.
                            _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocID, strOrgname, "",
                                MessageLevel.Error, "AddDocLibFiles()", "添付ファイルの登録でエラーが発生しました。");
                            _Logger.WriteException(LogLevel.Simple, LogMessageType.DocID, strOrgname, "",
                                MessageLevel.Error, "AddDocLibFiles()", err);
                            _Logger.WriteMossDocumentGroupEntryEndMessage(LogLevel.Simple,
                                LogMessageType.Document);
                            intResult = RESULT_ERROR;
                            break;
                        }
                        // 処理件数をカウント
                        _DocumentConvertTotalCount++;
                    }
                    catch (Exception err)
                    {
                        // This outer catch covers opening and reading the file, for example when
                        // it's missing from the attachment folder. It also ends the loop.
                        _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocID, strOrgname, "",
                            MessageLevel.Error, "AddDocLibFiles()", "添付ファイルの登録でエラーが発生しました。");
                        _Logger.WriteException(LogLevel.Simple, LogMessageType.DocID, strOrgname, "",
                            MessageLevel.Error, "AddDocLibFiles()", err);
                        _Logger.WriteMossDocumentGroupEntryEndMessage(LogLevel.Simple,
                            LogMessageType.Document);
                        intResult = RESULT_ERROR;
                        break;
                    }
                }
                finally
                {
                    // The stream of the current file is closed on every path, including the break,
                    // because finally runs before control leaves the loop body.
                    if (fsFileStream != null)
                    {
                        fsFileStream.Close();
                    }
                }
            }

            // An error always wins. Otherwise the result is RESULT_NOFILE when no upload
            // succeeded, or the upload count. Example: 3 attachments, 1 of them blocked, returns
            // 2.
            if (intResult != RESULT_ERROR)
            {
                // 登録したファイルが無い場合
                if (!blnAdd){
                    intResult = RESULT_NOFILE;
                }
                else{
                    intResult = iAttachCount;
                }
            }
            return intResult;
        }

        /// <summary>
        /// 画像フォルダの画像ファイルをライブラリに登録する
        /// </summary>
        /// <returns></returns>
        private int AddPicLibImages()
        {
            // 登録先のファイルコレクション
            SPFileCollection myFileCols = null;
            SPFile uploadFile = null;
            SPListItem uploadListItem = null;

            FileStream fsFileStream = null;
            byte[] aBinary;
            int intResult = RESULT_NORMAL;
            int intRet = 0;
            int iAttachCount = 0;   // 件数の取得 
            bool blnAdd = false;
            string strFilePath = string.Empty;
            string strFileName = string.Empty;
            string strOrgname = string.Empty;
            string strRetName = string.Empty;
            string strConvertUrl = string.Empty;
            string strDspFormUrl = string.Empty;

            // AddPicLibImages uploads the files listed under the document's images from
            // IMAGE_FOLDER_NAME below _TargetDir. It differs from AddDocLibFiles in three ways: it
            // calls myFileCols.Add directly instead of CheckAndAddFiles, so it does no date
            // comparison; it checks the size before the extension; and it reads only the ref
            // attribute. The return values mean the same.
            myFileCols = _MyList.RootFolder.Files;

            // 画像ファイルが存在しない場合は終了する。
            if (!_DocReader.GetImages().HasChildNodes)
            {
                // With no images, RESULT_NOFILE is returned at once, which AddDocument treats as
                // nothing to count.
                _Logger.WriteEntry(LogLevel.Simple, LogMessageType.FileID, _DocReader.GetID(), "",
                    MessageLevel.Information,"AddPicLibImages()", "この文書には画像ファイルがありません。");
                intResult = RESULT_NOFILE;
                return intResult;
            }
            foreach (XmlNode node in _DocReader.GetImages().ChildNodes)
            {

                // Only the ref attribute is read here; a node without it throws a
                // NullReferenceException outside the try, which leaves this method.
                strOrgname = node.Attributes[DocumentReader.ATTR_REF].Value; //　（画像ファイルの）元ファイル名
                // strRetName keeps the name without the title prefix for AddOrgFileName.
                strRetName = strOrgname;
                strFilePath = Path.Combine(_TargetDir, IMAGE_FOLDER_NAME);
                strFilePath = Path.Combine(strFilePath, strOrgname);
                //文書タイトルがあればファイル名とくっつける
                if (_DocTitle != "")
                {
                    // The prefix is added after strFilePath is built, so the file is still read
                    // under its original name.
                    strOrgname = _DocTitle + "-" + strOrgname;
                }
                try
                {
                    try
                    {
                        // As in AddDocLibFiles, the whole image is read into memory and the stream
                        // stays open for the size check and the finally block.
                        fsFileStream = new FileStream(strFilePath, FileMode.Open, FileAccess.Read);
                        aBinary = new byte[fsFileStream.Length];								// ファイル格納用変数
                        fsFileStream.Read(aBinary, 0, aBinary.Length);	// ファイルをストリームに流し込む
                        try
                        {
                            // SPSでブロックされているファイル拡張子でない場合、ファイルを登録する。
                            if (CommonFunctions.IsNoBlockedFile(_EntryListRow.SpsWebApplicationName, strOrgname))
                            {
                                // The same-name check here only decides the name; there is no date
                                // comparison and no check-out test as in CheckAndAddFiles.
                                _Logger.WriteMossDocumentGroupEntryStartMessage(LogLevel.Simple,
                                    LogMessageType.Document, strOrgname, "",
                                    MessageLevel.None, "AddPicLibImages()");
                                // SPSの文書ライブラリに登録されている同名ファイルを検索する
                                // 同名が在った時には変換するファイル名を変更。
                                strFileName = CommonFunctions.CheckSameNameFile(myFileCols, strOrgname, Path.GetExtension(strFilePath));
                                // A changed name is logged as a warning. Unchanged names are not
                                // logged at detail level, unlike the attachment loop.
                                if (strFileName != strOrgname)
                                {
                                    _Logger.WriteEntry(LogLevel.Simple, LogMessageType.FileID, strOrgname, strFileName,
                                        MessageLevel.Warning, "AddPicLibImages()", "同名のファイルが既に登録済みのため、ファイル名を変換して添付します。");
                                }
                                // 名前が長いファイルはSPSに登録出来ない。
                                if (strFileName.Length > 128)
                                {
                                    // The 128-character limit comes first, then the size limit,
                                    // then the extension. An oversized file with a wrong extension
                                    // is therefore reported as too large.
                                    _Logger.WriteEntry(LogLevel.Simple, LogMessageType.FileID, strFileName, strFileName,
                                        MessageLevel.Error, "AddPicLibImages()", "ファイル名がSPSの許容範囲(128文字)を超えています。添付できません。");
                                    _DocumentConvertWarningCount++;
                                }
                                else if ((_AttachFileTotalSize + fsFileStream.Length) > _AttachFileSize)
                                {
                                    // The running total is shared with AddDocLibFiles, which runs
                                    // first, so attachments already uploaded use up space that
                                    // images can then no longer take.
                                    _Logger.WriteEntry(LogLevel.Simple, LogMessageType.FileID, strFileName, strFileName,
                                        MessageLevel.Error, "AddPicLibImages()", "SPSに添付可能な最大サイズを超えました。このファイルは添付できません。");
                                    _DocumentConvertWarningCount++;
                                }
                                // 添付する拡張子が画像向けならば、ファイルを登録する。
                                else if (CheckFileExtension(strOrgname))
                                { 
                                    // 添付ファイル計算用
                                    _AttachFileTotalSize = _AttachFileTotalSize + fsFileStream.Length;
                                    // 禁則文字の場合は登録しない設定であるか
                                    if (_IsInvalidCheck)
                                    {
                                        // SPSの禁則文字を＿（アンダーバー）に置き換える
                                        string strReplaceName = CommonFunctions.CheckInvalidCharacter(strFileName);
                                        // The character-replaced name is logged when it differs,
                                        // and the upload below uses it.
                                        if (strFileName != strReplaceName)
                                        {
                                            _Logger.WriteEntry(LogLevel.Simple, LogMessageType.FileID, strFileName, strReplaceName,
                                                MessageLevel.Warning, "AddPicLibImages()", "ファイル名に禁則文字が使用されているため、ファイル名を変換して登録します。");
                                        }
                                        // 作成者・更新者が取得できている場合は、作成者・更新者・日時を指定して登録する
                                        if (this._UserDocCreatedBy == null || this._UserDocModifiedBy == null)
                                        {
                                            // The plain Add is used when either user is missing.
                                            // The library then fills in author, editor and dates
                                            // itself, and AddCommon may overwrite them afterwards.
                                            uploadFile = myFileCols.Add(strReplaceName, aBinary);
                                        }
                                        else
                                        {
                                            try
                                            {
                                                // When both users are known, they are passed with
                                                // _DtDocCreated and _DtDocModified so the file is
                                                // created with the Notes values.
                                                uploadFile =
                                                    myFileCols.Add(
                                                        strReplaceName,
                                                        aBinary,
                                                        this._UserDocCreatedBy,
                                                        this._UserDocModifiedBy,
                                                        this._DtDocCreated,
                                                        this._DtDocModified);
                                            }
                                            catch (UnauthorizedAccessException)
                                            {
                                                //管理者のみ更新作成日を変更できるので登録できないとき
                                                uploadFile = myFileCols.Add(strReplaceName, aBinary);
                                                // An UnauthorizedAccessException from the full Add
                                                // leads to a second, plain Add under the same name,
                                                // and a warning is logged that default users and the
                                                // run date were used.
                                                _Logger.WriteEntry(LogLevel.Simple, LogMessageType.FileID, strReplaceName, "",
                                                    MessageLevel.Warning, "AddPicLibImages()", "作成者、更新者、作成日、更新日を登録することができませんでした。作成者、更新者はデフォルトのユーザ、作成日、更新日は当ツールの実行日で登録しました。");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // 作成者・更新者が取得できている場合は、作成者・更新者・日時を指定して登録する
                                        if (this._UserDocCreatedBy == null || this._UserDocModifiedBy == null)
                                        {
                                            // Without invalid-character checking, the name from
                                            // the same-name step is used unchanged.
                                            uploadFile = myFileCols.Add(strFileName, aBinary);
                                        }
                                        else
                                        {
                                            try
                                            {
                                                uploadFile =
                                                    myFileCols.Add(
                                                        strFileName,
                                                        aBinary,
                                                        this._UserDocCreatedBy,
                                                        this._UserDocModifiedBy,
                                                        this._DtDocCreated,
                                                        this._DtDocModified);
                                            }
                                            catch (UnauthorizedAccessException)
                                            {
                                                //管理者のみ更新作成日を変更できるので登録できないとき
                                                uploadFile = myFileCols.Add(strFileName, aBinary);
                                                _Logger.WriteEntry(LogLevel.Simple, LogMessageType.FileID, strFileName, "",
                                                    MessageLevel.Warning, "AddPicLibImages()", "作成者、更新者、作成日、更新日を登録することができませんでした。作成者、更新者はデフォルトのユーザ、作成日、更新日は当ツールの実行日で登録しました。");
                                            }
                                        }
                                    }
                                    // Add returns the new file or throws, so this test passes
                                    // whenever control gets here; a failing Add goes to the catch
                                    // below.
                                    if (uploadFile != null)
                                    {
                                        // The metadata sequence and its error handling match
                                        // AddDocLibFiles: all four steps run, any error marks the
                                        // result, and a single Update saves everything.
                                        uploadListItem = uploadFile.Item;
                                        intRet = AddCommon(uploadListItem);
                                        if (intRet == RESULT_ERROR)
                                        {
                                            intResult = intRet;
                                        }
                                        intRet = AddForm(uploadListItem);
                                        if (intRet == RESULT_ERROR)
                                        {
                                            intResult = intRet;
                                        }
                                        intRet = AddUNID(uploadListItem);
                                        if (intRet == RESULT_ERROR)
                                        {
                                            intResult = intRet;
                                        }
                                        intRet = AddOrgFileName(uploadListItem, strRetName);
                                        if (intRet == RESULT_ERROR)
                                        {
                                            intResult = intRet;
                                        }
                                        if (_IsConvertUser && _IsEveryItemAccessConvert)
                                        {
                                            AddListItemACL(uploadListItem, this._DocReader.GetReaders(), this._DocReader.GetReadWriters());
                                        }
                                        // The list item is saved once after all the values and the
                                        // optional access lists have been set.
                                        uploadListItem.Update();

                                        blnAdd = true;
                                        iAttachCount++;

                                        // サーバ名＋サイトへのＵＲＬを作成
                                        strConvertUrl = _MyWebSite.Url;
                                        // 登録したアイテムの表示フォームのＵＲＬを作成
                                        strDspFormUrl = strConvertUrl + "/" + uploadFile.Url.Substring(0, uploadFile.Url.LastIndexOf("/"))
                                            + "/Forms/DispForm.aspx?ID=" + uploadFile.Item.ID.ToString();
                                        // Logs the display-form link for the image, built the same
                                        // way as for attachments.
                                        _Logger.WriteMossDocumentInformation
                                            (LogLevel.Simple, strDspFormUrl, strOrgname, this._DocumentConvertWarningCount);

                                    }
                                }
                                else
                                {
                                    // A non-picture extension is logged at information level and
                                    // counted as a warning.
                                    _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocID, strOrgname, strOrgname,
                                        MessageLevel.Information, "AddPicLibImages()", "このファイルは拡張子が登録対象外のため、登録しません。");

                                    _DocumentConvertWarningCount++;
                                }
                                _Logger.WriteMossDocumentGroupEntryEndMessage(LogLevel.Simple,
                                    LogMessageType.Document);
                            }
                            else
                            {
                                // Blocked types are reported inside their own log group and are
                                // not uploaded.
                                _Logger.WriteMossDocumentGroupEntryStartMessage(LogLevel.Simple,
                                    LogMessageType.Document, strOrgname, "",
                                    MessageLevel.None, "AddPicLibImages()");
                                _Logger.WriteEntry(LogLevel.Simple, LogMessageType.FileID, strOrgname,
                                    "", MessageLevel.Error, "AddPicLibImages()", "このファイルはSharePointによりブロックされているタイプのファイルのため、添付できません。");
                                _Logger.WriteMossDocumentGroupEntryEndMessage(LogLevel.Simple,
                                    LogMessageType.Document);
                                _DocumentConvertWarningCount++;
                            }
                        }
                        catch (Exception err)
                        {
                            // A failure during upload or metadata ends the image loop; images
                            // already uploaded stay in the library.
                            _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocID, strOrgname, "",
                                MessageLevel.Error, "AddPicLibImages()", "イメージファイルの登録でエラーが発生しました。");
                            _Logger.WriteException(LogLevel.Simple, LogMessageType.DocID, strOrgname, "",
                                MessageLevel.Error, "AddPicLibImages()", err);
                            _Logger.WriteMossDocumentGroupEntryEndMessage(LogLevel.Simple,
                                LogMessageType.Document);
                            intResult = RESULT_ERROR;
                            break;
                        }
                        // 処理件数をカウント
                        _DocumentConvertTotalCount++;
                    }
                    catch (Exception err)
                    {
                        // A failure to open or read the image file also ends the loop with
                        // RESULT_ERROR.
                        _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocID, strOrgname, "",
                            MessageLevel.Error, "AddPicLibImages()", "イメージファイルの登録でエラーが発生しました。");
                        _Logger.WriteException(LogLevel.Simple, LogMessageType.DocID, strOrgname, "",
                            MessageLevel.Error, "AddPicLibImages()", err);
                        _Logger.WriteMossDocumentGroupEntryEndMessage(LogLevel.Simple,
                            LogMessageType.Document);
                        intResult = RESULT_ERROR;
                        break;
                    }
                }
                finally
                {
                    // Closes the current image's stream before the next file or after a break.
                    if (fsFileStream != null)
                    {
                        fsFileStream.Close();
                    }
                }
            }

            // Same outcome as for attachments: error, RESULT_NOFILE, or the number of images
            // uploaded.
            if (intResult != RESULT_ERROR)
            {
                // 登録したファイルが無い場合
                if(!blnAdd){
                    intResult = RESULT_NOFILE;
                } 
                else{
                    intResult = iAttachCount;
                }
            }
            return intResult;
        }		
        
        /// <summary>
        /// 同名ファイルの有無を確認してライブラリにファイルを登録する
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="myFileCols"></param>
        /// <param name="byteData"></param>
        /// <param name="strExtension"></param>
        /// <returns></returns>
        private SPFile CheckAndAddFiles(
            string strFileName,
            SPFileCollection myFileCols,
            byte[] byteData,
            string strExtension)
        {
            // CheckAndAddFiles uploads one attachment and returns the new SPFile, or null when it
            // skipped or failed. Callers rely on null meaning "nothing uploaded", because all
            // exceptions are caught and logged here.
            SPFile uploadFile = null;
            SPListItem myListItem = null;
            DateTime dtSpsList;
            bool blnChangingName = false;

            string strNonCollidingName = string.Empty;

            try
            {
                // SPSの文書ライブラリに登録されている同名ファイルを検索する
                // 同名が在った時には変換するファイル名を変更する
                strNonCollidingName = CommonFunctions.CheckSameNameFile(myFileCols, strFileName, strExtension);
                // A name that differs from the input means a file with the input name already
                // exists in the root folder.
                if (strNonCollidingName != strFileName)
                {
                    blnChangingName = true;
                }

                // When there is a clash, the existing file decides what happens: it is compared
                // with the Notes modified date, and the bytes are uploaded under the non-colliding
                // name only when the existing file is older.
                if (blnChangingName)
                {

                    // Names are compared exactly. If no file matches exactly, the loop finds
                    // nothing and the method returns null without uploading.
                    foreach (SPFile sameNameFile in myFileCols)
                    {
                        //同名のファイルを見つける
                        if (sameNameFile.Name == strFileName)
                        {
                            //アイテムの更新日時を取得できない場合はファイルの更新日時を使用する
                            try
                            {
                                // The library's modified field on the list item is preferred. If
                                // it is missing or can't be cast, the file's own TimeLastModified
                                // is used instead.
                                myListItem = sameNameFile.Item;
                                dtSpsList = (DateTime)myListItem[ITEM_UPDATED];
                            }
                            catch
                            {
                                // The file's TimeLastModified is the fallback value when the list
                                // item field can't be read.
                                dtSpsList = sameNameFile.TimeLastModified;
                            }
                            // チェックアウトされていないか
                            if (sameNameFile.CheckOutStatus == SPFile.SPCheckOutStatus.None)
                            {
                                // SPS側の更新日がNotesの更新日以降であれば登録しない。
                                if (dtSpsList >= _DtDocModified)
                                {
                                    // Equal dates also skip the upload. Example: if the library
                                    // copy was modified at the same moment as the Notes document
                                    // or later, the method returns null and nothing is added.
                                    _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocID, strFileName, strFileName,
                                        MessageLevel.Warning, "CheckAndAddFiles()", "該当ファイルはNotesのファイルと同じか、または新しいため、登録しません。");
                                    uploadFile = null;
                                    break;
                                }
                                else
                                {
                                    // The newer Notes file is added under the non-colliding name
                                    // with overwrite set, and the existing file stays in the
                                    // library under its own name.
                                    uploadFile = myFileCols.Add(strNonCollidingName, byteData, true);
                                }
                            }
                            else
                            {
                                // A checked-out file blocks the upload and is logged as an error.
                                // The caller still only sees null and doesn't count an error.
                                this._Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocID, strFileName, strFileName,
                                    MessageLevel.Error, "CheckAndAddFiles()", "該当ファイルはチェックアウト中のため、登録できません。");
                                uploadFile = null;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // 作成者・更新者が取得できている場合は、作成者・更新者・日時を指定して登録する
                    if (this._UserDocCreatedBy == null || this._UserDocModifiedBy == null)
                    {
                        // Without a clash, the file is added under the given name; author, editor
                        // and dates are passed only when both users are known.
                        uploadFile = myFileCols.Add(strFileName, byteData);
                    }
                    else
                    {
                        try
                        {
                            // The full Add sets the Notes users and dates at creation. AddCommon
                            // later writes the values it resolves over these.
                            uploadFile =
                                myFileCols.Add(
                                    strFileName,
                                    byteData,
                                    this._UserDocCreatedBy,
                                    this._UserDocModifiedBy,
                                    this._DtDocCreated,
                                    this._DtDocModified);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            //管理者のみ更新作成日を変更できるので登録できないとき
                            uploadFile = myFileCols.Add(strFileName, byteData);
                            // When the full Add is refused with UnauthorizedAccessException, the
                            // file is added plainly and a warning is logged; the caller can't tell
                            // this case apart from a normal upload.
                            _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocID, strFileName, "",
                                MessageLevel.Warning, "CheckAndAddFiles()", "作成者、更新者、作成日、更新日を登録することができませんでした。作成者、更新者はデフォルトのユーザ、作成日、更新日は当ツールの実行日で登録しました。");
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Any other exception is logged and uploadFile stays null, so the caller skips
                // metadata for this file without setting an error.
                this._Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocID, strFileName, strFileName,
                    MessageLevel.Error, "CheckAndAddFiles()", "ドキュメントライブラリへの登録でエラーが発生しました。");
                this._Logger.WriteException(LogLevel.Simple, LogMessageType.DocID, strFileName, strFileName,
                    MessageLevel.Error, "CheckAndAddFiles()", err);
            }
            // Returns the uploaded file or null.
            return uploadFile;
        }

        
        #endregion

        /// <summary>
        /// 共通のファイル登録処理
        /// </summary>
        private Int32[] AddDocumentSub()
        {
            // Index 0 holds the GetLibCommonInfo result, index 1 the attachment result and index 2
            // the image result. All three start as RESULT_NORMAL, which is what the two upload
            // slots keep when the first step fails.
            int[] intResult = new int[3];
            intResult[0] = RESULT_NORMAL;
            intResult[1] = RESULT_NORMAL;
            intResult[2] = RESULT_NORMAL;
            try
            {
                // The uploads run only when GetLibCommonInfo didn't return RESULT_ERROR, since
                // they use the values that step prepares, such as _DocTitle and the users and
                // dates for the file Add calls.
                intResult[0] = GetLibCommonInfo();
                if (intResult[0] != RESULT_ERROR)
                {
                    // Attachments go first, so their sizes are already in _AttachFileTotalSize
                    // when the images are checked against the limit.
                    intResult[1] = AddDocLibFiles();
                    // Images are uploaded even when the attachment step returned RESULT_ERROR.
                    intResult[2] = AddPicLibImages();
                }

            }
            catch (Exception err)
            {
                // An exception escaping the steps sets all three slots to RESULT_ERROR, and
                // AddDocument then counts a single error.
                _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocField, _DocReader.GetID(), "",
                    MessageLevel.Error, "AddDocumentSub()", "文書のコンバートでエラーが発生しました。");
                _Logger.WriteException(LogLevel.Simple, LogMessageType.DocField, _DocReader.GetID(), "",
                    MessageLevel.Error, "AddDocumentSub()", err);
                intResult[0] = RESULT_ERROR;
                intResult[1] = RESULT_ERROR;
                intResult[2] = RESULT_ERROR;
            }
            // The caller reads slot 0 first, then slot 1, then slot 2, and counts at most one
            // error per document.
            return intResult;
        }

        /// <summary>
        /// 文書ライブラリへ登録処理
        /// この関数を実行するばあいには、事前に_DocReaderに情報をセットしていないとうまく変換できない
        /// </summary>
        public override void AddDocument()
        {
            // AddDocument converts the document loaded into _DocReader and updates the counters
            // reset by InitializeCounter. It never throws; an unexpected failure is logged and
            // counted as one document error.
            SPListItemCollection myListItemCols = null;
            SPListItem myListItem = null;
            SPQuery myQuery = null;
            StringBuilder sbQuery = null;
            DateTime dtWrite;
            DateTime dtSpsWrite;
            ArrayList alListItem = null;
            Int32[] intResult = null;
            Boolean blnRecord = false;
            Boolean blnDelete = false;
            string strInternalName = string.Empty;
            try
            {
                // The counters are reset at the start, so they describe only this document when
                // the caller reads them afterwards.
                InitializeCounter();    // 個数カウント初期化
                _Logger.WriteMossDocumentGroupEntryStartMessage(
                    LogLevel.Simple,
                    LogMessageType.Document,
                    _DocReader.GetID(),
                    "",
                    MessageLevel.None, "AddDocument()");
                //更新モードである場合
                if (_IsUpdateListItem)
                {
                    // クエリを作成してセット
                    sbQuery = new StringBuilder();
                    // The CAML query is QUERY_BEGIN_START, then the internal name of the Notes
                    // document ID field, then QUERY_BEGIN_END, then the escaped ID, then
                    // QUERY_END, so it selects the items already converted from this document.
                    sbQuery.Append(QUERY_BEGIN_START);
                    strInternalName = CommonFunctions.GetInternalName(_MyList, "Notesの文書ID(UNID)");
                    sbQuery.Append(strInternalName);
                    sbQuery.Append(QUERY_BEGIN_END);
                    // SecurityElement.Escape replaces XML special characters such as < and &, so
                    // the ID can't break the query markup.
                    sbQuery.Append(SecurityElement.Escape(this._DocReader.GetID()));
                    sbQuery.Append(QUERY_END);
                    myQuery = new SPQuery();
                    myQuery.Query = sbQuery.ToString();
                    // Every matching item is returned, since the query does not limit the number
                    // of rows.
                    myListItemCols = _MyList.GetItems(myQuery);
                    alListItem = new ArrayList();
                    // IDを一時arrayに入れる
                    foreach (SPListItem myGetItem in myListItemCols)
                    {
                        // The IDs are copied into a separate list before any deletion, because
                        // DeleteItemById changes the collection being enumerated.
                        alListItem.Add(myGetItem.ID);
                    }
                    blnDelete = false;
                    // Items are handled one by one. Some can be kept while others are deleted,
                    // depending on each item's own modified date.
                    foreach (int intGetID in alListItem)
                    {
                        myListItem = myListItemCols.GetItemById(intGetID);
                        // The Notes modified date is parsed again for every item with
                        // DateTime.Parse, so an unparsable date throws into the outer catch.
                        dtWrite = DateTime.Parse(_DocReader.GetModifiedDate());
                        dtSpsWrite = (DateTime)myListItem[ITEM_UPDATED];
                        // blnRecord is set for every match, even one that is kept. This stops the
                        // plain-add branch below from also running for a document that already
                        // exists in the list.
                        blnRecord = true;
                        // A library item newer than the Notes document is kept, and a warning with
                        // both dates is logged.
                        if (dtSpsWrite > dtWrite)
                        {
                            
                            string strAddValue =
                                "Notesの文書の最終更新日(" + dtWrite.ToLongDateString() + " " + dtWrite.ToLongTimeString() + ")" +
                                " SPSの文書の最終更新日(" + dtSpsWrite.ToLongDateString() + " " + dtSpsWrite.ToLongTimeString() + ")";
                            _Logger.WriteEntry(
                                LogLevel.Simple,
                                LogMessageType.DocField,
                                _DocReader.GetID(),
                                "",
                                MessageLevel.Warning,
                                "AddDocument()",
                                strAddValue + " 文書は、SharePoint上のものが最新のため、更新の必要はありません。スキップします。");
                        }
                        else if (dtSpsWrite == dtWrite)
                        {
                            // Equal dates mean the document hasn't changed, so the item is kept
                            // and nothing is uploaded for it.
                            _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocField, _DocReader.GetID(), "",
                                MessageLevel.Warning, "AddDocument()", "該当する文書は変更されていないため、更新は行いません。");
                        }
                        else
                        {
                            // Only items older than the Notes document are deleted. A single
                            // re-upload then replaces all of them.
                            _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocField, _DocReader.GetID(), "",
                                MessageLevel.Information, "AddDocument()", "文書を更新モードで変換します。");
                            //削除する
                            myListItemCols.DeleteItemById(intGetID);
                            blnDelete = true;
                        }
                        // GC.Collect forces a full garbage collection after every matching item.
                        GC.Collect();
                    }
                    // The re-upload happens only if at least one item was deleted. If every match
                    // was kept, this call uploads nothing at all.
                    if (blnDelete)
                    {
                        // ファイル登録処理を動作させる
                        intResult = AddDocumentSub();
                        // The slots are checked in order and the first RESULT_ERROR adds one
                        // error. Example: slot 1 as error and slot 2 as 3 still give one error and
                        // no update count.
                        if (intResult[0] == RESULT_ERROR)
                        {
                            _DocumentConvertErrorCount++;
                        }
                        else
                        {
                            if (intResult[1] == RESULT_ERROR)
                            {
                                _DocumentConvertErrorCount++;
                            }
                            else
                            {
                                if (intResult[2] == RESULT_ERROR)
                                {
                                    _DocumentConvertErrorCount++;
                                }
                                else
                                {
                                    // Without errors, only counts are added and RESULT_NOFILE
                                    // slots are skipped. Example: slot 1 = RESULT_NOFILE and slot
                                    // 2 = 3 add 3 to _DocumentConvertUpdateCount.
                                    if (intResult[1] != RESULT_NOFILE)
                                    {
                                        _DocumentConvertUpdateCount = _DocumentConvertUpdateCount + intResult[1];
                                        if (intResult[2] != RESULT_NOFILE)
                                        {
                                            _DocumentConvertUpdateCount = _DocumentConvertUpdateCount + intResult[2];
                                        }
                                    }
                                    else if (intResult[2] != RESULT_NOFILE)
                                    {
                                        _DocumentConvertUpdateCount = _DocumentConvertUpdateCount + intResult[2];
                                    }
                                }
                            }
                        }
                        // The summary line uses _DocTitle and the warning count gathered for the
                        // whole document, with an empty URL.
                        _Logger.WriteMossDocumentInformation(
                            LogLevel.Simple, "", this._DocTitle, this._DocumentConvertWarningCount);
                        GC.Collect();
                    }
                }
                // The plain-add branch runs when update mode is off or when the query found no
                // items for this ID.
                if (!blnRecord)
                {
                    // ファイル登録処理を動作させる
                    intResult = AddDocumentSub();
                    // The error logic is the same as in the update branch, but successful counts
                    // go to the add counter instead.
                    if (intResult[0] == RESULT_ERROR)
                    {
                        _DocumentConvertErrorCount++;
                    }
                    else
                    {
                        if (intResult[1] == RESULT_ERROR)
                        {
                            _DocumentConvertErrorCount++;
                        }
                        else
                        {
                            if (intResult[2] == RESULT_ERROR)
                            {
                                _DocumentConvertErrorCount++;
                            }
                            else
                            {
                                if (intResult[1] != RESULT_NOFILE)
                                {
                                    // Example: slot 1 = 2 and slot 2 = 1 add 3 to
                                    // _DocumentConvertAddCount; both slots as RESULT_NOFILE add
                                    // nothing.
                                    _DocumentConvertAddCount = _DocumentConvertAddCount + intResult[1];
                                    if (intResult[2] != RESULT_NOFILE)
                                    {
                                        _DocumentConvertAddCount = _DocumentConvertAddCount + intResult[2];
                                    }
                                }
                                else if (intResult[2] != RESULT_NOFILE)
                                {
                                    _DocumentConvertAddCount = _DocumentConvertAddCount + intResult[2];
                                }
                            }
                        }
                    }
                    _Logger.WriteMossDocumentInformation(
                        LogLevel.Simple, "", this._DocTitle, this._DocumentConvertWarningCount);
                    GC.Collect();
                }
                // Closes the document's log group opened at the start. The catch below closes it
                // too, so the group is always closed.
                _Logger.WriteMossDocumentGroupEntryEndMessage(
                    LogLevel.Simple,
                    LogMessageType.Document);
            }
            catch (Exception err)
            {
                // Failures in the query, the date parsing or the deletion end up here. Items that
                // were already deleted are not restored.
                _Logger.WriteEntry(LogLevel.Simple, LogMessageType.DocField, _DocReader.GetID(), "",
                    MessageLevel.Error, "AddDocument()", "文書のコンバートでエラーが発生しました。");
                _Logger.WriteException(LogLevel.Simple, LogMessageType.DocField, _DocReader.GetID(), "",
                    MessageLevel.Error, "AddDocument()", err);
                _Logger.WriteMossDocumentGroupEntryEndMessage(
                    LogLevel.Simple,
                    LogMessageType.Document);
                // The whole document counts as a single error, whatever had already been uploaded.
                _DocumentConvertErrorCount++;
            }
        }
    }
}
