/*
 * Writes a converter run's log as one XML file, built in order through a forward-only XmlWriter.
 * OpenLogFile must run first: it checks the path and name, creates the file, and writes a
 * stylesheet instruction and the open MOSSConverterLog root. CloseLogFile ends the document. In
 * between, paired start and end calls open and close nested containers (DetailInfo, DetailGroup,
 * LogSpecialMessage). One-shot calls write CommonInfo blocks, counts, item data and LogMessage
 * entries into whatever element is open at that moment. Every write method does nothing while no
 * writer is open and discards its own exceptions, so the caller must keep start and end calls
 * balanced for the tree to nest as intended.
 */
using System;
using System.IO;
using System.Xml;
using Microsoft.VisualBasic;

namespace MOSSConverter.ConverterSchemas {

    /// <summary>
    /// Reads and sets fields it inherits from LogWriter: the output level, path and name fields,
    /// start and end times, DATETIME_FORMAT, TIME_FORMAT and the enum-to-text tables. The only
    /// state it adds is the XmlWriter it writes through.
    /// </summary>
    public class XmlLogWriter : LogWriter {

        private const string TYPE_DESIGN            = "DESIGN";
        private const string TYPE_DOCUMENT          = "DOCUMENT";
        /// <summary>
        /// Text used for the From, To and MsgID attributes when a caller gives no context.
        /// WriteEntry's short overload and the first WriteException overload pass it for all three.
        /// </summary>
        private const string DEFAULT_STRING         = "Default";
        private const LogMessageType DEFAULT_TYPE   = LogMessageType.Default;
        private const MessageLevel DEFAULT_MESSAGELEVEL = MessageLevel.None;
        private const string XML_STYLESHEET         = "xml-stylesheet";
        /// <summary>
        /// Only the opening of the instruction's pseudo-attributes. OpenLogFile appends the file
        /// name and the closing quote, which gives the instruction text type='text/xsl'
        /// href='MOSSConverter.xsl'.
        /// </summary>
        private const string XML_STYLETYPE          = "type='text/xsl' href='";

        //Root要素・属性
        private const string ELEMENT_ROOT           = "MOSSConverterLog";
        private const string ATTR_ROOT_ENTRYID      = "EntryID";
        /// <summary>
        /// The root carries the output level as the enum's name, for example LogLevel="Normal"
        /// after the constructor's default.
        /// </summary>
        private const string ATTR_ROOT_LOGLEVEL     = "LogLevel";

        //共通情報(DesignConvert/DocumentConvert)要素・属性
        private const string ELEMENT_COMMON                             = "CommonInfo";
        /// <summary>
        /// Children of CommonInfo. Design runs write their times under DesignDateTime and document
        /// runs under DocumentDateTime. A start call puts StartTime there; an end call puts
        /// EndTime, RequiredTime and the counts there.
        /// </summary>
        private const string ELEMENT_COMMON_DESIGN_DATETIME             = "DesignDateTime";
        private const string ELEMENT_COMMON_DOCUMENT_DATETIME           = "DocumentDateTime";
        private const string ELEMENT_COMMON_CONVERT_STARTTIME           = "StartTime";
        private const string ELEMENT_COMMON_CONVERT_ENDTIME             = "EndTime";
        private const string ELEMENT_COMMON_CONVERT_REQUIREDTIME        = "RequiredTime";
        /// <summary>
        /// These count names reappear below in the ELEMENT_DETAIL_* set. A TotalCount is told apart
        /// only by whether it sits under CommonInfo or inside the detail tree.
        /// </summary>
        private const string ELEMENT_COMMON_TOTAL_COUNT                 = "TotalCount";
        private const string ELEMENT_COMMON_ADD_COUNT                   = "AddCount";
        private const string ELEMENT_COMMON_UPDATE_COUNT                = "UpdateCount";
        private const string ELEMENT_COMMON_WARNING_COUNT               = "WarningCount";
        private const string ELEMENT_COMMON_ERROR_COUNT                 = "ErrorCount";
        /// <summary>
        /// For a Notes design dump, NotesDB holds server, title and path. The SharePoint design
        /// start writes only the title there and adds MOSSSite with the site title and URL.
        /// </summary>
        private const string ELEMENT_COMMON_NOTESDB_NAME                = "NotesDB";
        private const string ELEMENT_COMMON_MOSSSITE_NAME               = "MOSSSite";
        private const string ATTR_COMMON_NOTESDB_SERVER                 = "NotesServer";
        private const string ATTR_COMMON_NOTESDB_TITLE                  = "NotesTitle";
        private const string ATTR_COMMON_NOTESDB_PATH                   = "NotesPath";
        private const string ATTR_COMMON_MOSSSITE_TITLE                 = "MOSSSiteTitle";
        private const string ATTR_COMMON_MOSSSITE_URL                   = "MOSSSiteUrl";

        //詳細要素・属性
        private const string ELEMENT_DETAIL                             = "DetailInfo";
        /// <summary>
        /// DetailInfo and DetailGroup are containers. A start call opens one and leaves it open;
        /// the matching end call closes it.
        /// </summary>
        private const string ELEMENT_DETAIL_GROUP                       = "DetailGroup";
        /// <summary>
        /// WriteEntry writes each LogMessage as a complete element with the message as its text. A
        /// document group start opens LogSpecialMessage and leaves it open, so the item URL, title
        /// and counts written afterwards land inside it.
        /// </summary>
        private const string ELEMENT_DETAIL_MESSAGE                     = "LogMessage";
        private const string ELEMENT_DETAIL_SPECIALMESSAGE              = "LogSpecialMessage";
        private const string ELEMENT_DETAIL_TOTAL                       = "TotalCount";
        private const string ELEMENT_DETAIL_ADD_COUNT                   = "AddCount";
        private const string ELEMENT_DETAIL_UPDATE_COUNT                = "UpdateCount";
        private const string ELEMENT_DETAIL_WARNING_COUNT               = "WarningCount";
        private const string ELEMENT_DETAIL_ERROR_COUNT                 = "ErrorCount";
        private const string ELEMENT_DETAIL_ITEMURL                     = "ItemURL";
        private const string ELEMENT_DETAIL_ITEMTITLE                   = "ItemTitle";
        /// <summary>
        /// Attributes of DetailGroup. The Notes group start writes no ConvertTo.
        /// </summary>
        private const string ATTR_GROUP_TYPE                            = "GroupType";
        private const string ATTR_GROUP_CONVERTFROM                     = "ConvertFrom";
        private const string ATTR_GROUP_CONVERTTO                       = "ConvertTo";
        private const string ATTR_GROUP_START_DATETIME                  = "GroupStartDateTime";
        /// <summary>
        /// The LogMessage and LogSpecialMessage attribute sets hold the same strings, so both
        /// elements carry the same attribute names.
        /// </summary>
        private const string ATTR_MSG_LOGLEVEL                          = "LogLevel";
        private const string ATTR_MSG_TYPE                              = "LogType";
        private const string ATTR_MSG_CONVERTFROM                       = "ConvertFrom";
        private const string ATTR_MSG_CONVERTTO                         = "ConvertTo";
        private const string ATTR_MSG_START_DATETIME                    = "ConvertStartDateTime";
        private const string ATTR_MSG_LEVEL                             = "MsgLevel";
        private const string ATTR_MSG_ID                                = "MsgID";
        private const string ATTR_SPECIALMSG_LOGLEVEL                   = "LogLevel";
        private const string ATTR_SPECIALMSG_TYPE                       = "LogType";
        private const string ATTR_SPECIALMSG_CONVERTFROM                = "ConvertFrom";
        private const string ATTR_SPECIALMSG_CONVERTTO                  = "ConvertTo";
        private const string ATTR_SPECIALMSG_START_DATETIME             = "ConvertStartDateTime";
        private const string ATTR_SPECIALMSG_LEVEL                      = "MsgLevel";
        private const string ATTR_SPECIALMSG_ID                         = "MsgID";

        /// <summary>
        /// The open writer for the log file. It is null before OpenLogFile, after CloseLogFile, and
        /// whenever the output level was None at open time. Each write method does nothing while it
        /// is null.
        /// </summary>
        private XmlWriter _XmlWriter;

        /// <summary>
        /// Starts at Normal output with an empty path and name. The caller must set both before
        /// OpenLogFile, which rejects empty values.
        /// </summary>
        public XmlLogWriter() {
            _OutputLogLevel                 = LogLevel.Normal;
            _LogFilePath                    = "";
            _LogFileName                    = "";
            _LogFileFullName                = "";
            _LogFileExtension               = EXTENSION_XML;
        }
        /// <summary>
        /// Checks the path settings and builds the full file name. Unless output is None, it then
        /// creates the file and writes the prolog and the open root element that every later call
        /// nests under. The three checks throw before the try, so the caller sees
        /// NullReferenceException or DirectoryNotFoundException as thrown. A failure inside the try
        /// reaches the caller as an ApplicationException.
        /// </summary>
        public override void OpenLogFile() {

            XmlWriterSettings oSettings     = null;
            string strStyleSheet = string.Empty;

            // Null and empty are both rejected; a value made only of spaces passes.
            if (_LogFilePath == null || _LogFilePath == "") {
                throw new NullReferenceException("ログファイルのパスが指定されていません。");
            }
            if (_LogFileName == null || _LogFileName == "" ) {
                throw new NullReferenceException("ログファイル名が指定されていません。");
            }
            // Only the directory has to exist; the file itself is created below.
            if (!Directory.Exists(_LogFilePath)) {
                throw new DirectoryNotFoundException("ログファイルパス[" + _LogFilePath + "]は存在しません。");
            }

            try {
                // For example, a path of logs and a name of run.xml give logs\run.xml on Windows.
                // If the name is itself a rooted path, Path.Combine returns the name alone.
                _LogFileFullName    = Path.Combine(_LogFilePath, _LogFileName);
                _LogFileExtension   = EXTENSION_XML;
                strStyleSheet       = XML_STYLETYPE + "MOSSConverter.xsl'";
                
                // At None output no file is created and _XmlWriter is not assigned, so later
                // writes and CloseLogFile find it null and do nothing. _LogFileFullName is still
                // set.
                if (_OutputLogLevel != LogLevel.None) {

                    // _IsOpened is set only on this branch, before the file is created.
                    _IsOpened           = true;

                    oSettings           = new XmlWriterSettings();
                    oSettings.Indent    = true;
                    // Indent puts each element on its own line. CloseOutput ties closing the
                    // underlying file to the writer's Close in CloseLogFile.
                    oSettings.CloseOutput = true;
                    //文字がUTF-16範囲に含まれていなくてもエラーを返さない
                    oSettings.CheckCharacters = false;

                    // Creating the writer from a file name replaces any existing file with that
                    // name.
                    _XmlWriter = XmlWriter.Create(_LogFileFullName, oSettings);

                    // The order is fixed: XML declaration, then the stylesheet instruction, then
                    // the root start tag with its LogLevel attribute. The root stays open until
                    // CloseLogFile.
                    _XmlWriter.WriteStartDocument();
                    _XmlWriter.WriteProcessingInstruction(XML_STYLESHEET, strStyleSheet);
                    _XmlWriter.WriteStartElement(ELEMENT_ROOT);
                    _XmlWriter.WriteAttributeString(ATTR_ROOT_LOGLEVEL, _OutputLogLevel.ToString());
                }

            } catch (Exception oException) {
                // Only the message text is passed to the new exception, so the original
                // exception's type and stack trace are not part of what the caller receives.
                throw new ApplicationException(oException.Message);
            }
        }
        /// <summary>
        /// Ends the log. A second call, or a call after an open at None output, does nothing
        /// because _XmlWriter is null.
        /// </summary>
        public override void CloseLogFile() {

            if (_XmlWriter != null) {
                try {
                    // WriteEndElement closes only the innermost open element, which is the root
                    // only if every start call has had its end. WriteEndDocument then closes
                    // whatever elements remain, so the file still ends well-formed after
                    // unbalanced calls.
                    _XmlWriter.WriteEndElement();
                    _XmlWriter.WriteEndDocument();

                    // Pushes the buffered tail to the file before the finally block closes it.
                    _XmlWriter.Flush();
                } finally {
                    // The file is released even when a writer in error state throws above.
                    _XmlWriter.Close();
                    _XmlWriter = null;
                }
            }
        }

        //ログ初期メッセージ(Notes設計情報変換)
        public override void WriteNotesDesignDumpStartMessage(LogLevel logLevel, string strNtsServerName, string strNtsTitle, string strNtsPath) {

            // Records the design start time and writes one CommonInfo holding that time and the
            // Notes database's server, title and path.
            string strServerName = "";

            // The time is stored even when nothing is written, because the matching end call
            // subtracts it to get RequiredTime.
            _DesignConvertStartTime = System.DateTime.Now;

            // An empty server name is replaced by a fixed label. A null name does not equal "" and
            // is passed through unchanged.
            if(strNtsServerName == "") {
                strServerName     = "ローカル";
            }else {
                strServerName     = strNtsServerName;
            }

            try {

                // Whether anything is written depends on the writer's own output level, not on the
                // logLevel argument; at None nothing is written.
                if (_XmlWriter != null && _OutputLogLevel != LogLevel.None) {

                    //共通情報設定
                    _XmlWriter.WriteStartElement(ELEMENT_COMMON);
                        //変換時刻
                        _XmlWriter.WriteStartElement(ELEMENT_COMMON_DESIGN_DATETIME);
                            // StartTime uses DATETIME_FORMAT. The end call later writes EndTime
                            // into a separate DesignDateTime inside its own CommonInfo, so start
                            // and end appear as sibling CommonInfo blocks.
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_CONVERT_STARTTIME);
                                _XmlWriter.WriteString(_DesignConvertStartTime.ToString(DATETIME_FORMAT));
                            _XmlWriter.WriteEndElement();
                        _XmlWriter.WriteEndElement();
                        //対象Notes設計情報
                        _XmlWriter.WriteStartElement(ELEMENT_COMMON_NOTESDB_NAME);
                            // The attributes follow NotesDB's start tag directly, because
                            // XmlWriter accepts attributes only before any child content.
                            _XmlWriter.WriteAttributeString(ATTR_COMMON_NOTESDB_SERVER, strServerName);
                            _XmlWriter.WriteAttributeString(ATTR_COMMON_NOTESDB_TITLE, strNtsTitle);
                            _XmlWriter.WriteAttributeString(ATTR_COMMON_NOTESDB_PATH, strNtsPath);
                        _XmlWriter.WriteEndElement();
                    _XmlWriter.WriteEndElement();
                    // Flushing after each block keeps the file on disk current as the run
                    // proceeds; each call costs one write.
                    _XmlWriter.Flush();
                }
            }catch {
            }
        }
        //ログ初期メッセージ(SharePoint設計情報変換)
        public override void WriteMossDesignConvertStartMessage(LogLevel logLevel, string strNtsTitle, string strSpsSiteTitle, string strSpsSiteUrl) {

            // Keeps the same start-time bookkeeping as the Notes design start. This block names
            // the Notes database by title only and adds the target site's title and URL.
            _DesignConvertStartTime = System.DateTime.Now;

            try {

                if (_XmlWriter != null && _OutputLogLevel != LogLevel.None) {

                    //共通情報設定
                    _XmlWriter.WriteStartElement(ELEMENT_COMMON);
                        //変換時刻
                        _XmlWriter.WriteStartElement(ELEMENT_COMMON_DESIGN_DATETIME);
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_CONVERT_STARTTIME);
                                _XmlWriter.WriteString(_DesignConvertStartTime.ToString(DATETIME_FORMAT));
                            _XmlWriter.WriteEndElement();
                        _XmlWriter.WriteEndElement();
                        //対象Notes/SharePoint設計情報
                        _XmlWriter.WriteStartElement(ELEMENT_COMMON_NOTESDB_NAME);
                            _XmlWriter.WriteAttributeString(ATTR_COMMON_NOTESDB_TITLE, strNtsTitle);
                        _XmlWriter.WriteEndElement();
                        // MOSSSite is a sibling of NotesDB inside the same CommonInfo.
                        _XmlWriter.WriteStartElement(ELEMENT_COMMON_MOSSSITE_NAME);
                            _XmlWriter.WriteAttributeString(ATTR_COMMON_MOSSSITE_TITLE, strSpsSiteTitle);
                            _XmlWriter.WriteAttributeString(ATTR_COMMON_MOSSSITE_URL, strSpsSiteUrl);
                        _XmlWriter.WriteEndElement();
                    _XmlWriter.WriteEndElement();
                    _XmlWriter.Flush();
                }
            }catch {
            }
        }

        //ログ終了メッセージ(Notes設計情報変換)
        public override void WriteNotesDesignDumpEndMessage(LogLevel logLevel, Int32 nSuccess, Int32 nError) {

            // End time for the design run. It pairs with _DesignConvertStartTime from whichever
            // design start call ran last, since both design starts set that one field.
            _DesignConvertEndTime = System.DateTime.Now;

            try {

                TimeSpan oTimeSpan      = _DesignConvertEndTime.Subtract(_DesignConvertStartTime);
                // TimeSerial builds a time of day from the span's hour, minute and second parts,
                // dropping whole days and milliseconds. For example, 1 day 2 h 3 min 4.5 s gives
                // 02:03:04 before TIME_FORMAT is applied.
                DateTime oRequiredTime  = DateAndTime.TimeSerial(oTimeSpan.Hours, oTimeSpan.Minutes, oTimeSpan.Seconds);

                // The duration is computed even when nothing is written.
                if (_XmlWriter != null && _OutputLogLevel != LogLevel.None) {

                    //共通情報設定
                    _XmlWriter.WriteStartElement(ELEMENT_COMMON);
                        //変換時刻
                        _XmlWriter.WriteStartElement(ELEMENT_COMMON_DESIGN_DATETIME);
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_CONVERT_ENDTIME);
                                _XmlWriter.WriteString(_DesignConvertEndTime.ToString(DATETIME_FORMAT));
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_CONVERT_REQUIREDTIME);
                                _XmlWriter.WriteString(oRequiredTime.ToString(TIME_FORMAT));
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_TOTAL_COUNT);
                                // TotalCount here holds the success count passed in, and errors go
                                // to ErrorCount. Design ends write no add, update or warning
                                // counts.
                                _XmlWriter.WriteString(nSuccess.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_ERROR_COUNT);
                                _XmlWriter.WriteString(nError.ToString());
                            _XmlWriter.WriteEndElement();
                        _XmlWriter.WriteEndElement();
                    _XmlWriter.WriteEndElement();
                    _XmlWriter.Flush();
                }
            }catch {
            }
        }
        //ログ終了メッセージ(SharePoint設計情報変換)
        public override void WriteMossDesignConvertEndMessage(LogLevel logLevel, Int32 nSuccess, Int32 nError) {

            // Same output as the Notes design end and the same start-time field, so this call
            // measures from the most recent design start of either kind.
            _DesignConvertEndTime = System.DateTime.Now;

            try {

                TimeSpan oTimeSpan      = _DesignConvertEndTime.Subtract(_DesignConvertStartTime);
                DateTime oRequiredTime  = DateAndTime.TimeSerial(oTimeSpan.Hours, oTimeSpan.Minutes, oTimeSpan.Seconds);

                if (_XmlWriter != null && _OutputLogLevel != LogLevel.None) {

                    //共通情報設定
                    _XmlWriter.WriteStartElement(ELEMENT_COMMON);
                        //変換時刻
                        _XmlWriter.WriteStartElement(ELEMENT_COMMON_DESIGN_DATETIME);
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_CONVERT_ENDTIME);
                                _XmlWriter.WriteString(_DesignConvertEndTime.ToString(DATETIME_FORMAT));
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_CONVERT_REQUIREDTIME);
                                _XmlWriter.WriteString(oRequiredTime.ToString(TIME_FORMAT));
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_TOTAL_COUNT);
                                _XmlWriter.WriteString(nSuccess.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_ERROR_COUNT);
                                _XmlWriter.WriteString(nError.ToString());
                            _XmlWriter.WriteEndElement();
                        _XmlWriter.WriteEndElement();
                    _XmlWriter.WriteEndElement();
                    _XmlWriter.Flush();
                }
            }catch {
            }
        }
        //ログ初期メッセージ(Notesドキュメント情報変換)
        public override void WriteNotesDocumentConvertStartMessage(LogLevel logLevel) {

            // Stores the document start time that both document end methods subtract from. It
            // writes a CommonInfo holding only StartTime under DocumentDateTime.
            _DocumentConvertStartTime = System.DateTime.Now;

            try {

                if (_XmlWriter != null && _OutputLogLevel != LogLevel.None) {

                    //共通情報
                    _XmlWriter.WriteStartElement(ELEMENT_COMMON);
                        //変換時刻
                        _XmlWriter.WriteStartElement(ELEMENT_COMMON_DOCUMENT_DATETIME);
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_CONVERT_STARTTIME);
                                // Formatted with DATETIME_FORMAT, as in the design blocks.
                                _XmlWriter.WriteString(_DocumentConvertStartTime.ToString(DATETIME_FORMAT));
                            _XmlWriter.WriteEndElement();
                        _XmlWriter.WriteEndElement();
                    _XmlWriter.WriteEndElement();
                    _XmlWriter.Flush();
                }
            }catch {
            }
        }
        //ログ初期メッセージ(SharePointドキュメント情報変換)
        public override void WriteMossDocumentConvertStartMessage(LogLevel logLevel) {

            // Same as the Notes document start; a call to either one sets
            // _DocumentConvertStartTime.
            _DocumentConvertStartTime = System.DateTime.Now;

            try {

                if (_XmlWriter != null && _OutputLogLevel != LogLevel.None) {

                    //共通情報設定
                    _XmlWriter.WriteStartElement(ELEMENT_COMMON);
                        //変換時刻
                        _XmlWriter.WriteStartElement(ELEMENT_COMMON_DOCUMENT_DATETIME);
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_CONVERT_STARTTIME);
                                _XmlWriter.WriteString(_DocumentConvertStartTime.ToString(DATETIME_FORMAT));
                            _XmlWriter.WriteEndElement();
                        _XmlWriter.WriteEndElement();
                    _XmlWriter.WriteEndElement();
                    _XmlWriter.Flush();
                }
            }catch {
            }
        }

        //ログ終了メッセージ(Notesドキュメント情報変換)
        public override void WriteNotesDocumentConvertEndMessage(LogLevel logLevel, Int32 nTotal, Int32 nAdded, Int32 nUpdated, Int32 nWarning, Int32 nError) {

            // Writes the end time, required time and five counts for the document run into a new
            // CommonInfo.
            _DocumentConvertEndTime = System.DateTime.Now;

            try {

                // RequiredTime follows the same rule as the design end: only the span's hours,
                // minutes and seconds are kept. For example, 45 min 10 s gives 00:45:10 before
                // formatting.
                TimeSpan oTimeSpan      = _DocumentConvertEndTime.Subtract(_DocumentConvertStartTime);
                DateTime oRequiredTime  = DateAndTime.TimeSerial(oTimeSpan.Hours, oTimeSpan.Minutes, oTimeSpan.Seconds);

                if (_XmlWriter != null && _OutputLogLevel != LogLevel.None) {

                    //共通情報設定
                    _XmlWriter.WriteStartElement(ELEMENT_COMMON);
                        //変換時刻
                        _XmlWriter.WriteStartElement(ELEMENT_COMMON_DOCUMENT_DATETIME);
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_CONVERT_ENDTIME);
                                _XmlWriter.WriteString(_DocumentConvertEndTime.ToString(DATETIME_FORMAT));
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_CONVERT_REQUIREDTIME);
                                _XmlWriter.WriteString(oRequiredTime.ToString(TIME_FORMAT));
                            _XmlWriter.WriteEndElement();

                            // The five counts go out in a fixed order (total, added, updated,
                            // warnings, errors), each as its decimal text.
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_TOTAL_COUNT);
                                _XmlWriter.WriteString(nTotal.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_ADD_COUNT);
                                _XmlWriter.WriteString(nAdded.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_UPDATE_COUNT);
                                _XmlWriter.WriteString(nUpdated.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_WARNING_COUNT);
                                _XmlWriter.WriteString(nWarning.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_ERROR_COUNT);
                                _XmlWriter.WriteString(nError.ToString());
                            _XmlWriter.WriteEndElement();
                        _XmlWriter.WriteEndElement();
                    _XmlWriter.WriteEndElement();
                    _XmlWriter.Flush();
                }
            }catch {
            }
        }
        //ログ終了メッセージ(SharePointドキュメント情報変換)
        public override void WriteMossDocumentConvertEndMessage(LogLevel logLevel, Int32 nTotal, Int32 nAdded, Int32 nUpdated, Int32 nWarning, Int32 nError) {

            // Same output as the Notes document end, measured from the same start-time field.
            _DocumentConvertEndTime = System.DateTime.Now;

            try {

                TimeSpan oTimeSpan      = _DocumentConvertEndTime.Subtract(_DocumentConvertStartTime);
                DateTime oRequiredTime  = DateAndTime.TimeSerial(oTimeSpan.Hours, oTimeSpan.Minutes, oTimeSpan.Seconds);

                if (_XmlWriter != null && _OutputLogLevel != LogLevel.None) {

                    //共通情報設定
                    _XmlWriter.WriteStartElement(ELEMENT_COMMON);
                        //変換時刻
                        _XmlWriter.WriteStartElement(ELEMENT_COMMON_DOCUMENT_DATETIME);
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_CONVERT_ENDTIME);
                                _XmlWriter.WriteString(_DocumentConvertEndTime.ToString(DATETIME_FORMAT));
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_CONVERT_REQUIREDTIME);
                                _XmlWriter.WriteString(oRequiredTime.ToString(TIME_FORMAT));
                            _XmlWriter.WriteEndElement();

                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_TOTAL_COUNT);
                                _XmlWriter.WriteString(nTotal.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_ADD_COUNT);
                                _XmlWriter.WriteString(nAdded.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_UPDATE_COUNT);
                                _XmlWriter.WriteString(nUpdated.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_WARNING_COUNT);
                                _XmlWriter.WriteString(nWarning.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_COMMON_ERROR_COUNT);
                                _XmlWriter.WriteString(nError.ToString());
                            _XmlWriter.WriteEndElement();
                        _XmlWriter.WriteEndElement();
                    _XmlWriter.WriteEndElement();
                    _XmlWriter.Flush();
                }
            } catch {
            }
        }
        //ログエントリ開始メッセージ(Notesドキュメント変換)
        public override void WriteNotesLogEntryStartMessage(LogLevel logLevel, LogMessageType logMsgType) {

            // Opens a DetailInfo container and leaves it open for groups and messages. The test
            // uses the logLevel argument, not the output level. The matching end call must get the
            // same level and type to close what this opened.
            try {
                if (_XmlWriter != null) {

                    // The Document type opens at any level except None; other types open at any
                    // level except None and Simple.
                    if (logMsgType == LogMessageType.Document) {

                        if(logLevel != LogLevel.None) {
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL);
                            _XmlWriter.Flush();
                        }

                    } else if (logLevel != LogLevel.None && logLevel != LogLevel.Simple) {
                        _XmlWriter.WriteStartElement(ELEMENT_DETAIL);
                        _XmlWriter.Flush();
                    }
                }
            }catch {
            }
        }
        //ログエントリ開始メッセージ(SharePointドキュメント変換)
        public override void WriteMossLogEntryStartMessage(LogLevel logLevel, LogMessageType logMsgType) {

            // Same rule as the Notes entry start.
            try {
                if (_XmlWriter != null) {

                    if (logMsgType == LogMessageType.Document) {

                        if(logLevel != LogLevel.None) {
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL);
                            _XmlWriter.Flush();
                        }

                    } else if (logLevel != LogLevel.None && logLevel != LogLevel.Simple) {
                        _XmlWriter.WriteStartElement(ELEMENT_DETAIL);
                        _XmlWriter.Flush();
                    }
                }
            }catch {
            }
        }

        //ログエントリ終了メッセージ(Notes)
        public override void WriteNotesLogEntryEndMessage(LogLevel logLevel, LogMessageType logMsgType) {

            // Closes the innermost open element under the same conditions the entry start used to
            // open DetailInfo. Whatever element is innermost at that moment is the one closed.
            try {
                if (_XmlWriter != null) {

                    if (logMsgType == LogMessageType.Document) {

                        if(logLevel != LogLevel.None) {
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.Flush();
                        }

                    } else if (logLevel != LogLevel.None && logLevel != LogLevel.Simple) {
                        _XmlWriter.WriteEndElement();
                        _XmlWriter.Flush();
                    }
                }
            }catch {
            }
        }
        //ログエントリ終了メッセージ(SharePoint)
        public override void WriteMossLogEntryEndMessage(LogLevel logLevel, LogMessageType logMsgType) {

            // Same rule as the Notes entry end.
            try {
                if (_XmlWriter != null) {

                    if (logMsgType == LogMessageType.Document) {

                        if(logLevel != LogLevel.None) {
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.Flush();
                        }

                    } else if (logLevel != LogLevel.None && logLevel != LogLevel.Simple) {
                        _XmlWriter.WriteEndElement();
                        _XmlWriter.Flush();
                    }
                }
            }catch {
            }
        }

        //ロググループエントリ開始メッセージ(Notes変換)
        public override void WriteNotesLogGroupEntryStartMessage(LogLevel logLevel, LogMessageType logMsgType, string strFrom) {

            // Opens a DetailGroup under the same level-and-type rule as the entry start and leaves
            // it open. The current time becomes its start attribute.
            DateTime oNow = System.DateTime.Now;

            try {
                if (_XmlWriter != null) {

                    if (logMsgType == LogMessageType.Document) {

                        if(logLevel != LogLevel.None) {
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_GROUP);
                            // GroupType is looked up in LogMessageTypeAsString by the enum's
                            // integer value, so that table's order has to follow the enum.
                            _XmlWriter.WriteAttributeString(ATTR_GROUP_TYPE, LogMessageTypeAsString[(int)logMsgType]);
                            _XmlWriter.WriteAttributeString(ATTR_GROUP_CONVERTFROM, strFrom);
                            _XmlWriter.WriteAttributeString(ATTR_GROUP_START_DATETIME, oNow.ToString(DATETIME_FORMAT));
                            _XmlWriter.Flush();
                        }

                    }else if(logLevel != LogLevel.None && logLevel != LogLevel.Simple) {
                        // Non-Document types get the same element and attributes, with Simple also
                        // excluded.
                        _XmlWriter.WriteStartElement(ELEMENT_DETAIL_GROUP);
                        _XmlWriter.WriteAttributeString(ATTR_GROUP_TYPE, LogMessageTypeAsString[(int)logMsgType]);
                        _XmlWriter.WriteAttributeString(ATTR_GROUP_CONVERTFROM, strFrom);
                        _XmlWriter.WriteAttributeString(ATTR_GROUP_START_DATETIME, oNow.ToString(DATETIME_FORMAT));
                        _XmlWriter.Flush();
                    }
                }
            }catch {
            }
        }
        //ロググループエントリ開始メッセージ(SharePoint変換)
        public override void WriteMossLogGroupEntryStartMessage(LogLevel logLevel, LogMessageType logMsgType, string strFrom, string strTo) {

            // SharePoint version of the group start; it adds ConvertTo after ConvertFrom.
            DateTime oNow = System.DateTime.Now;

            try {
                if (_XmlWriter != null) {

                    if (logMsgType == LogMessageType.Document) {

                        if(logLevel != LogLevel.None) {
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_GROUP);
                            _XmlWriter.WriteAttributeString(ATTR_GROUP_TYPE, LogMessageTypeAsString[(int)logMsgType]);
                            _XmlWriter.WriteAttributeString(ATTR_GROUP_CONVERTFROM, strFrom);
                            _XmlWriter.WriteAttributeString(ATTR_GROUP_CONVERTTO, strTo);
                            _XmlWriter.WriteAttributeString(ATTR_GROUP_START_DATETIME, oNow.ToString(DATETIME_FORMAT));
                            _XmlWriter.Flush();
                        }

                    }else if(logLevel != LogLevel.None && logLevel != LogLevel.Simple) {
                        _XmlWriter.WriteStartElement(ELEMENT_DETAIL_GROUP);
                        _XmlWriter.WriteAttributeString(ATTR_GROUP_TYPE, LogMessageTypeAsString[(int)logMsgType]);
                        _XmlWriter.WriteAttributeString(ATTR_GROUP_CONVERTFROM, strFrom);
                        _XmlWriter.WriteAttributeString(ATTR_GROUP_CONVERTTO, strTo);
                        _XmlWriter.WriteAttributeString(ATTR_GROUP_START_DATETIME, oNow.ToString(DATETIME_FORMAT));
                        _XmlWriter.Flush();
                    }
                }
            }catch {
            }
        }

        //ロググループエントリ終了メッセージ(Notes)
        public override void WriteNotesLogGroupEntryEndMessage(LogLevel logLevel, LogMessageType logMsgType) {

            // Closes the innermost element under the same conditions the Notes group start used to
            // open DetailGroup.
            try {
                if (_XmlWriter != null) {

                    if (logMsgType == LogMessageType.Document) {

                        if(logLevel != LogLevel.None) {
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.Flush();
                        }

                    } else if (logLevel != LogLevel.None && logLevel != LogLevel.Simple) {
                        _XmlWriter.WriteEndElement();
                        _XmlWriter.Flush();
                    }
                }
            }catch {
            }
        }
        //ロググループエントリ終了メッセージ(SharePoint)
        public override void WriteMossLogGroupEntryEndMessage(LogLevel logLevel, LogMessageType logMsgType) {

            // Same rule as the Notes group end.
            try {
                if (_XmlWriter != null) {

                    if (logMsgType == LogMessageType.Document) {

                        if(logLevel != LogLevel.None) {
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.Flush();
                        }

                    } else if (logLevel != LogLevel.None && logLevel != LogLevel.Simple) {
                        _XmlWriter.WriteEndElement();
                        _XmlWriter.Flush();
                    }
                }
            }catch {
            }
        }
        //ログドキュメントエントリ開始メッセージ(Notes変換)
        public override void WriteNotesDocumentGroupEntryStartMessage(LogLevel logLevel, LogMessageType logMsgType, string strFrom, MessageLevel msgLevel, string strMsgID) {

            // Opens a LogSpecialMessage element and leaves it open, so the document information
            // and total writers can add children; the document group end closes it. Unlike the
            // entry and group starts, the filter here is the writer's output level.
            DateTime oNow;

            oNow = System.DateTime.Now;

            try {
                if (_XmlWriter != null) {

                    // At None nothing is written. At Detail every message is written whatever its
                    // level. At any other output level a message is written only when the output
                    // level's enum value is at least the message level's; a message at the same
                    // level as the output always passes.
                    switch(_OutputLogLevel) {
                        case LogLevel.None:
                            break;

                        case LogLevel.Detail:

                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_SPECIALMESSAGE);
                            _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_LOGLEVEL, logLevel.ToString());
                            _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_TYPE, LogMessageTypeAsString[(int)logMsgType]);
                            _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_CONVERTFROM, strFrom);
                            // MsgLevel is looked up by the MessageLevel's integer value, just as
                            // the type is looked up by its own.
                            _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_LEVEL, MessageLevelAsString[(int)msgLevel]);
                            _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_ID, strMsgID);
                            _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_START_DATETIME, oNow.ToString(DATETIME_FORMAT));
                            _XmlWriter.Flush();

                            break;

                        default:

                            // The comparison uses the underlying enum values, so the filter
                            // depends on LogLevel's declared order.
                            if (_OutputLogLevel >= logLevel) {
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_SPECIALMESSAGE);
                                _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_LOGLEVEL, logLevel.ToString());
                                _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_TYPE, LogMessageTypeAsString[(int)logMsgType]);
                                _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_CONVERTFROM, strFrom);
                                _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_LEVEL, MessageLevelAsString[(int)msgLevel]);
                                _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_ID, strMsgID);
                                _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_START_DATETIME, oNow.ToString(DATETIME_FORMAT));
                                _XmlWriter.Flush();
                            }
                            break;
                    }
                }
            }catch {
            }
        }
        //ログエントリ開始メッセージ(SharePoint変換)
        public override void WriteMossDocumentGroupEntryStartMessage(LogLevel logLevel, LogMessageType logMsgType, string strFrom, string strTo, MessageLevel msgLevel, string strMsgID) {

            // SharePoint version of the document group start, with a ConvertTo attribute.
            DateTime oNow;

            oNow = System.DateTime.Now;

            try {
                if (_XmlWriter != null) {

                    switch(_OutputLogLevel) {
                        case LogLevel.None:
                            break;

                        case LogLevel.Detail:

                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_SPECIALMESSAGE);
                            _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_LOGLEVEL, logLevel.ToString());
                            _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_TYPE, LogMessageTypeAsString[(int)logMsgType]);
                            _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_CONVERTFROM, strFrom);
                            _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_CONVERTTO, strTo);
                            _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_LEVEL, MessageLevelAsString[(int)msgLevel]);
                            _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_ID, strMsgID);
                            _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_START_DATETIME, oNow.ToString(DATETIME_FORMAT));
                            _XmlWriter.Flush();

                            break;

                        default:

                            // Same numeric comparison as the Notes version.
                            if (_OutputLogLevel >= logLevel) {
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_SPECIALMESSAGE);
                                _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_LOGLEVEL, logLevel.ToString());
                                _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_TYPE, LogMessageTypeAsString[(int)logMsgType]);
                                _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_CONVERTFROM, strFrom);
                                _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_CONVERTTO, strTo);
                                _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_LEVEL, MessageLevelAsString[(int)msgLevel]);
                                _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_ID, strMsgID);
                                _XmlWriter.WriteAttributeString(ATTR_SPECIALMSG_START_DATETIME, oNow.ToString(DATETIME_FORMAT));
                                _XmlWriter.Flush();
                            }
                            break;
                    }
                }
            }catch {
            }
        }

        //ログドキュメントエントリ終了メッセージ(Notes)
        public override void WriteNotesDocumentGroupEntryEndMessage(LogLevel logLevel, LogMessageType logMsgType) {

            // Closes the innermost element, normally the LogSpecialMessage from the Notes document
            // group start. The caller passes the level and type that were used for that start.
            try {
                if (_XmlWriter != null) {

                    if (logMsgType == LogMessageType.Document) {

                        // A Document-type close needs a level other than None that the output
                        // level reaches in enum order.
                        if(logLevel != LogLevel.None && _OutputLogLevel >= logLevel) {
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.Flush();
                        }

                    } else if (logLevel != LogLevel.None && logLevel != LogLevel.Simple) {
                        // As in the SharePoint version, only a group whose start was written is
                        // closed.
                        if (_OutputLogLevel >= logLevel) {
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.Flush();
                        }
                    }
                }
            }catch {
            }
        }
        //ログドキュメントエントリ終了メッセージ(SharePoint)
        public override void WriteMossDocumentGroupEntryEndMessage(LogLevel logLevel, LogMessageType logMsgType) {

            // Same rule as the Notes document group end.
            try {
                if (_XmlWriter != null) {

                    if (logMsgType == LogMessageType.Document) {

                        if(logLevel != LogLevel.None && _OutputLogLevel >= logLevel) {
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.Flush();
                        }

                    } else if (logLevel != LogLevel.None && logLevel != LogLevel.Simple) {
                        // This compares the enum values directly, as the start methods do.
                        if (_OutputLogLevel >= logLevel) {
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.Flush();
                        }
                    }
                }
            }catch {
            }
        }
        //ログ情報項目(Notes変換)
        public override void WriteNotesDocumentInformation(LogLevel logLevel, string strUrl, string strTitle, Int32 nWarning) {

            // Writes the item's URL, title and warning count as children of whatever element is
            // open, normally the LogSpecialMessage from a document group start. It uses the same
            // output-level filter as that start.
            try {
                if (_XmlWriter != null) {

                    switch(_OutputLogLevel) {
                        case LogLevel.None:
                            break;

                        case LogLevel.Detail:
                            // ItemURL is left out when the URL is null or empty. When the filter
                            // passes, ItemTitle and WarningCount are always written.
                            if(strUrl != null && strUrl != "") {
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ITEMURL);
                                _XmlWriter.WriteString(strUrl);
                                _XmlWriter.WriteEndElement();
                            }
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ITEMTITLE);
                            _XmlWriter.WriteString(strTitle);
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_WARNING_COUNT);
                            _XmlWriter.WriteString(nWarning.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.Flush();

                            break;

                        default:

                            // Given the same level as the document group start, items are written
                            // exactly when their enclosing LogSpecialMessage was opened.
                            if (_OutputLogLevel >= logLevel) {
                                if(strUrl != null && strUrl != "") {
                                    _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ITEMURL);
                                    _XmlWriter.WriteString(strUrl);
                                    _XmlWriter.WriteEndElement();
                                }
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ITEMTITLE);
                                _XmlWriter.WriteString(strTitle);
                                _XmlWriter.WriteEndElement();
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_WARNING_COUNT);
                                _XmlWriter.WriteString(nWarning.ToString());
                                _XmlWriter.WriteEndElement();
                                _XmlWriter.Flush();
                            }
                            break;
                    }
                }
            }catch {
            }
        }
        //ログ情報項目(SharePoint変換)
        public override void WriteMossDocumentInformation(LogLevel logLevel, string strUrl, string strTitle, Int32 nWarning) {
            
            // Same output and filter as the Notes version.
            try {
                if (_XmlWriter != null) {

                    switch(_OutputLogLevel) {
                        case LogLevel.None:
                            break;

                        case LogLevel.Detail:

                            // An empty or null URL leaves out ItemURL here too.
                            if(strUrl != null && strUrl != "") {
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ITEMURL);
                                _XmlWriter.WriteString(strUrl);
                                _XmlWriter.WriteEndElement();
                            }
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ITEMTITLE);
                            _XmlWriter.WriteString(strTitle);
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_WARNING_COUNT);
                            _XmlWriter.WriteString(nWarning.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.Flush();

                            break;

                        default:

                            if (_OutputLogLevel >= logLevel) {

                                if(strUrl != null && strUrl != "") {
                                    _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ITEMURL);
                                    _XmlWriter.WriteString(strUrl);
                                    _XmlWriter.WriteEndElement();
                                }
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ITEMTITLE);
                                _XmlWriter.WriteString(strTitle);
                                _XmlWriter.WriteEndElement();
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_WARNING_COUNT);
                                _XmlWriter.WriteString(nWarning.ToString());
                                _XmlWriter.WriteEndElement();
                                _XmlWriter.Flush();
                            }
                            break;
                    }
                }
            }catch {
            }
        }
        //ログ集計メッセージ(Notes変換)
        public override void WriteNotesConvertTotal(LogLevel logLevel, Int32 nTotal, Int32 nAdded, Int32 nUpdated, Int32 nWarning, Int32 nError) {

            // Writes five count elements into the currently open element, using the same
            // output-level filter as the other detail writers. The values are written as given,
            // including zero or negative numbers.
            try {
                if (_XmlWriter != null) {

                    switch(_OutputLogLevel) {
                        case LogLevel.None:
                            break;

                        case LogLevel.Detail:

                            // These use the detail names; they carry the same strings as the
                            // CommonInfo counts but sit inside the detail tree.
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_TOTAL);
                            _XmlWriter.WriteString(nTotal.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ADD_COUNT);
                            _XmlWriter.WriteString(nAdded.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_UPDATE_COUNT);
                            _XmlWriter.WriteString(nUpdated.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_WARNING_COUNT);
                            _XmlWriter.WriteString(nWarning.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ERROR_COUNT);
                            _XmlWriter.WriteString(nError.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.Flush();

                            break;

                        default:

                            if (_OutputLogLevel >= logLevel) {
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_TOTAL);
                                _XmlWriter.WriteString(nTotal.ToString());
                                _XmlWriter.WriteEndElement();
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ADD_COUNT);
                                _XmlWriter.WriteString(nAdded.ToString());
                                _XmlWriter.WriteEndElement();
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_UPDATE_COUNT);
                                _XmlWriter.WriteString(nUpdated.ToString());
                                _XmlWriter.WriteEndElement();
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_WARNING_COUNT);
                                _XmlWriter.WriteString(nWarning.ToString());
                                _XmlWriter.WriteEndElement();
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ERROR_COUNT);
                                _XmlWriter.WriteString(nError.ToString());
                                _XmlWriter.WriteEndElement();
                                _XmlWriter.Flush();
                            }
                            break;
                    }
                }
            }catch {
            }
        }
        //ログ集計メッセージ(SharePoint変換)
        public override void WriteMossConvertTotal(LogLevel logLevel, Int32 nTotal, Int32 nAdded, Int32 nUpdated, Int32 nWarning, Int32 nError) {

            // Same output and filter as the Notes total.
            try {
                if (_XmlWriter != null) {

                    switch(_OutputLogLevel) {
                        case LogLevel.None:
                            break;

                        case LogLevel.Detail:

                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_TOTAL);
                            _XmlWriter.WriteString(nTotal.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ADD_COUNT);
                            _XmlWriter.WriteString(nAdded.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_UPDATE_COUNT);
                            _XmlWriter.WriteString(nUpdated.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_WARNING_COUNT);
                            _XmlWriter.WriteString(nWarning.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ERROR_COUNT);
                            _XmlWriter.WriteString(nError.ToString());
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.Flush();

                            break;

                        default:

                            if (_OutputLogLevel >= logLevel) {

                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_TOTAL);
                                _XmlWriter.WriteString(nTotal.ToString());
                                _XmlWriter.WriteEndElement();
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ADD_COUNT);
                                _XmlWriter.WriteString(nAdded.ToString());
                                _XmlWriter.WriteEndElement();
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_UPDATE_COUNT);
                                _XmlWriter.WriteString(nUpdated.ToString());
                                _XmlWriter.WriteEndElement();
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_WARNING_COUNT);
                                _XmlWriter.WriteString(nWarning.ToString());
                                _XmlWriter.WriteEndElement();
                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_ERROR_COUNT);
                                _XmlWriter.WriteString(nError.ToString());
                                _XmlWriter.WriteEndElement();
                                _XmlWriter.Flush();
                            }
                            break;
                    }
                }
            }catch {
            }
        }

        //ログエントリ
        public override void WriteEntry(LogLevel logLevel, string strMsg) {
            // Shorthand for an entry without context: type Default, message level None, and the
            // default text for From, To and MsgID.
            this.WriteEntry(logLevel, LogMessageType.Default, DEFAULT_STRING, DEFAULT_STRING, MessageLevel.None, DEFAULT_STRING, strMsg);
        }
        //ログエントリ
        public override void WriteEntry(LogLevel logLevel, LogMessageType logMsgType, string strFrom, string strTo, MessageLevel msgLevel, string strMsgID, string strMsg) {

            // Writes one closed LogMessage element carrying the level name, type, From, To,
            // message level, ID and the current time, with the message as its text. It goes into
            // whatever element is open, so where it lands follows the surrounding start and end
            // calls.
            DateTime oNow;

            oNow = System.DateTime.Now;

            try {
                if (_XmlWriter != null) {

                    // Same filter as the other detail writers: nothing at None, every message at
                    // Detail, and otherwise only when the output level's enum value is not below
                    // the message's.
                    switch(_OutputLogLevel) {
                        case LogLevel.None:
                            break;

                        case LogLevel.Detail:

                            _XmlWriter.WriteStartElement(ELEMENT_DETAIL_MESSAGE);
                            // The LogLevel attribute holds the message's level name, not the
                            // output level.
                            _XmlWriter.WriteAttributeString(ATTR_MSG_LOGLEVEL, logLevel.ToString());
                            // The type and message-level text come from the inherited tables,
                            // indexed by enum value. If an index fell outside a table, the
                            // exception would be discarded by the catch after the start tag had
                            // been written.
                            _XmlWriter.WriteAttributeString(ATTR_MSG_TYPE, LogMessageTypeAsString[(int)logMsgType]);
                            _XmlWriter.WriteAttributeString(ATTR_MSG_CONVERTFROM, strFrom);
                            _XmlWriter.WriteAttributeString(ATTR_MSG_CONVERTTO, strTo);
                            _XmlWriter.WriteAttributeString(ATTR_MSG_LEVEL, MessageLevelAsString[(int)msgLevel]);
                            _XmlWriter.WriteAttributeString(ATTR_MSG_ID, strMsgID);
                            _XmlWriter.WriteAttributeString(ATTR_MSG_START_DATETIME, oNow.ToString(DATETIME_FORMAT));
                            // Line breaks become spaces so each message stays on one line.
                            // "a\r\nb" becomes "a  b", with two spaces. A null message is written
                            // as an empty one, so the element is still closed.
                            _XmlWriter.WriteString((strMsg ?? "").Replace("\r", " ").Replace("\n", " "));
                            _XmlWriter.WriteEndElement();
                            _XmlWriter.Flush();

                            break;

                        default:

                            // For example, a message whose level equals the output level is
                            // written; one whose level has a larger enum value than the output
                            // level is skipped.
                            if (_OutputLogLevel >= logLevel) {

                                _XmlWriter.WriteStartElement(ELEMENT_DETAIL_MESSAGE);
                                _XmlWriter.WriteAttributeString(ATTR_MSG_LOGLEVEL, logLevel.ToString());
                                _XmlWriter.WriteAttributeString(ATTR_MSG_TYPE, LogMessageTypeAsString[(int)logMsgType]);
                                _XmlWriter.WriteAttributeString(ATTR_MSG_CONVERTFROM, strFrom);
                                _XmlWriter.WriteAttributeString(ATTR_MSG_CONVERTTO, strTo);
                                _XmlWriter.WriteAttributeString(ATTR_MSG_LEVEL, MessageLevelAsString[(int)msgLevel]);
                                _XmlWriter.WriteAttributeString(ATTR_MSG_ID, strMsgID);
                                _XmlWriter.WriteAttributeString(ATTR_MSG_START_DATETIME, oNow.ToString(DATETIME_FORMAT));
                                // Same line-break and null rule as the Detail branch.
                                _XmlWriter.WriteString((strMsg ?? "").Replace("\r", " ").Replace("\n", " "));
                                _XmlWriter.WriteEndElement();
                                _XmlWriter.Flush();
                            }
                            break;
                    }
                }
            }catch {
            }
        }
        //例外メッセージ
        public override void WriteException(LogLevel logLevel, Exception ex) {

            // The incoming level is replaced with Detail, so every exception entry is filtered as
            // a Detail message whatever the caller passed.
            logLevel = LogLevel.Detail;

            // A null ex throws at ex.Message and the catch discards it, so nothing is written.
            try {

                // The outer message comes first. Then, for each exception in the chain, come its
                // type name and stack trace, followed by the next inner exception's message. For
                // an exception with one inner exception that gives six entries: outer message,
                // outer type, outer stack, inner message, inner type, inner stack.
                this.WriteEntry(logLevel, LogMessageType.Others, DEFAULT_STRING, DEFAULT_STRING, MessageLevel.None, DEFAULT_STRING, ex.Message);

                while (true) {
                    this.WriteEntry(logLevel, LogMessageType.Others, DEFAULT_STRING, DEFAULT_STRING, MessageLevel.None, DEFAULT_STRING, ex.GetType().ToString());
                    // A null StackTrace is written as an empty entry.
                    this.WriteEntry(logLevel, LogMessageType.Others, DEFAULT_STRING, DEFAULT_STRING, MessageLevel.None, DEFAULT_STRING, ex.StackTrace);

                    // The loop ends at the innermost exception. It follows InnerException only, so
                    // for an AggregateException only the first inner exception is listed.
                    if (ex.InnerException == null) {
                        break;
                    }

                    // Moving ex down the chain before writing keeps each message directly ahead of
                    // that exception's type and stack.
                    ex = ex.InnerException;
                    this.WriteEntry(logLevel, LogMessageType.Others, DEFAULT_STRING, DEFAULT_STRING, MessageLevel.None, DEFAULT_STRING, ex.Message);
                }
            }catch {
            }
        }
        //例外メッセージ
        public override void WriteException(LogLevel logLevel, LogMessageType logMsgType, string strFrom, string strTo, MessageLevel msgLevel, string strMsgID, Exception ex) {

            // Same as the short overload, but each entry carries the caller's type, From, To,
            // message level and ID. The level is still forced to Detail.
            logLevel = LogLevel.Detail;

            try {

                this.WriteEntry(logLevel, logMsgType, strFrom, strTo, msgLevel, strMsgID, ex.Message);

                // Same order of entries as the other overload: type and stack for each exception,
                // then the next inner message.
                while (true) {
                    this.WriteEntry(logLevel, logMsgType, strFrom, strTo, msgLevel, strMsgID, ex.GetType().ToString());
                    // A null StackTrace, as on an exception that was never thrown, comes out as an
                    // empty entry, because WriteEntry treats a null message as empty.
                    this.WriteEntry(logLevel, logMsgType, strFrom, strTo, msgLevel, strMsgID, ex.StackTrace);

                    if (ex.InnerException == null) {
                        break;
                    }

                    ex = ex.InnerException;
                    this.WriteEntry(logLevel, logMsgType, strFrom, strTo, msgLevel, strMsgID, ex.Message);
                }
            }catch {
            }
        }
    }
}
