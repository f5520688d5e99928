/*
 * Abstract base for conversion logs. It keeps the output folder, the file name, the writer-wide
 * output level and the start and end times of the design and document stages, and it declares
 * every write operation that a concrete writer must supply. frmMain sets LogFilePath, LogFileName
 * and OutputLogLevel on each new XmlLogWriter before handing it to a job. Every write call also
 * names the LogLevel of its own message. The enums and their string tables are read together by
 * numeric value.
 */
using System;

namespace MOSSConverter.ConverterSchemas {

    /// <summary>
    /// 変換ログ出力の基底クラス。出力先(パス・ファイル名)と出力レベルを保持し、
    /// 書き込み処理は派生クラス(XmlLogWriter)が実装する。
    /// 列挙型と文字列定義は ConverterUtilities の CommonValues と同じもの。
    /// </summary>
    public abstract class LogWriter {

        /// <summary>
        /// ログレベル（今ログ出力している文字列が何か）の定義
        /// </summary>
        public enum LogMessageType {
            /// <summary>
            /// Values count from 0 in declaration order and index LogMessageTypeAsString, so List
            /// (3) reads "リスト". The 17 members and 17 strings must stay in the same order, and a
            /// new member needs its string at the same position.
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
        public enum LogLevel {
            /// <summary>
            /// Ordered from None (0) to Detail (3). In ListAccessor a created list or granted
            /// permission is written at Detail and a failed ACL entry at Normal.
            /// </summary>
            None = 0,
            Simple,
            Normal,
            Detail
        }

        /// <summary>
        /// ステータスバーにメッセージを表示するレベルの定義
        /// </summary>
        public enum MessageLevel {
            /// <summary>
            /// Also indexes MessageLevelAsString by value: Information (1) gives "I" and Special
            /// (4) gives "S". The enum and the array must keep the same count and order.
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
        /// These constants are for derived writers. DATETIME_FORMAT is a four-digit year with
        /// 24-hour time, and TIME_FORMAT keeps only the clock part.
        /// </summary>
        protected const string EXTENSION_XML    = ".xml";
        protected const string DATETIME_FORMAT  = "yyyy/MM/dd HH:mm:ss";
        protected const string TIME_FORMAT      = "HH:mm:ss";

        /// <summary>
        /// The backing fields are protected so that derived writers read them directly. This class
        /// never sets _LogFileFullName or _LogFileExtension, and they have no property here.
        /// </summary>
        protected LogLevel _OutputLogLevel;
        protected string _LogFilePath;
        protected string _LogFileName;
        protected string _LogFileFullName;
        protected string _LogFileExtension;
        /// <summary>
        /// Exposed read-only through IsOpened. Nothing in this class assigns it, so only a derived
        /// writer changes it.
        /// </summary>
        protected bool _IsOpened;

        /// <summary>
        /// Stage timings kept for derived writers; this class does not set them.
        /// </summary>
        protected DateTime _DesignConvertStartTime;
        protected DateTime _DesignConvertEndTime;
        protected DateTime _DocumentConvertStartTime;
        protected DateTime _DocumentConvertEndTime;

        public bool IsOpened {
            get { return _IsOpened; }
        }
        /// <summary>
        /// LogFilePath and LogFileName are plain stores with no checks. Any path joining is left to
        /// the writer.
        /// </summary>
        public string LogFilePath {
            get { return _LogFilePath; }
            set { _LogFilePath = value; }
        }
        public string LogFileName {
            get { return _LogFileName; }
            set { _LogFileName = value; }
        }
        public LogLevel OutputLogLevel {
            get { return _OutputLogLevel; }
            set { _OutputLogLevel = value; }
        }

        /// <summary>
        /// Most operations come as Notes and Moss pairs with matching parameters. Where a group
        /// entry has a target, the Moss side adds strTo.
        /// </summary>
        public abstract void OpenLogFile();
        public abstract void CloseLogFile();
        public abstract void WriteNotesDesignDumpStartMessage(LogLevel logLevel, string strNtsServerName, string strNtsTitle, string strNtsPath);
        public abstract void WriteMossDesignConvertStartMessage(LogLevel logLevel, string strNtsTitle, string strSpsSiteTitle, string strSpsSiteUrl);
        public abstract void WriteNotesDesignDumpEndMessage(LogLevel logLevel, Int32 nSuccess, Int32 nError);
        public abstract void WriteMossDesignConvertEndMessage(LogLevel logLevel, Int32 nSuccess, Int32 nError);
        public abstract void WriteNotesDocumentConvertStartMessage(LogLevel logLevel);
        public abstract void WriteMossDocumentConvertStartMessage(LogLevel logLevel);
        /// <summary>
        /// End and total messages take the counts in the order total, added, updated, warning,
        /// error.
        /// </summary>
        public abstract void WriteNotesDocumentConvertEndMessage(LogLevel logLevel, Int32 nTotal, Int32 nAdded, Int32 nUpdated, Int32 nWarning, Int32 nError);
        public abstract void WriteMossDocumentConvertEndMessage(LogLevel logLevel, Int32 nTotal, Int32 nAdded, Int32 nUpdated, Int32 nWarning, Int32 nError);
        public abstract void WriteNotesLogEntryStartMessage(LogLevel logLevel, LogMessageType logMsgType);
        public abstract void WriteMossLogEntryStartMessage(LogLevel logLevel, LogMessageType logMsgType);
        public abstract void WriteNotesLogEntryEndMessage(LogLevel logLevel, LogMessageType logMsgType);
        public abstract void WriteMossLogEntryEndMessage(LogLevel logLevel, LogMessageType logMsgType);
        public abstract void WriteNotesLogGroupEntryStartMessage(LogLevel logLevel, LogMessageType logMsgType, string strFrom);
        public abstract void WriteMossLogGroupEntryStartMessage(LogLevel logLevel, LogMessageType logMsgType, string strFrom, string strTo);
        public abstract void WriteNotesLogGroupEntryEndMessage(LogLevel logLevel, LogMessageType logMsgType);
        public abstract void WriteMossLogGroupEntryEndMessage(LogLevel logLevel, LogMessageType logMsgType);
        public abstract void WriteNotesDocumentGroupEntryStartMessage(LogLevel logLevel, LogMessageType logMsgType, string strFrom, MessageLevel msgLevel, string strMsgID);
        public abstract void WriteMossDocumentGroupEntryStartMessage(LogLevel logLevel, LogMessageType logMsgType, string strFrom, string strTo, MessageLevel msgLevel, string strMsgID);
        public abstract void WriteNotesDocumentGroupEntryEndMessage(LogLevel logLevel, LogMessageType logMsgType);
        public abstract void WriteMossDocumentGroupEntryEndMessage(LogLevel logLevel, LogMessageType logMsgType);
        public abstract void WriteNotesDocumentInformation(LogLevel logLevel, string strUrl, string strTitle, Int32 nWarning);
        public abstract void WriteMossDocumentInformation(LogLevel logLevel, string strUrl, string strTitle, Int32 nWarning);
        public abstract void WriteNotesConvertTotal(LogLevel logLevel, Int32 nTotal, Int32 nAdded, Int32 nUpdated, Int32 nWarning, Int32 nError);
        public abstract void WriteMossConvertTotal(LogLevel logLevel, Int32 nTotal, Int32 nAdded, Int32 nUpdated, Int32 nWarning, Int32 nError);
        /// <summary>
        /// A message can be written in two ways: a bare message, or a message with its type, source
        /// and target names, status-bar level and an ID. ListAccessor passes the calling method's
        /// name, such as "CreateList()", as that ID.
        /// </summary>
        public abstract void WriteEntry(LogLevel logLevel, string strMsg);
        public abstract void WriteEntry(LogLevel logLevel, LogMessageType logMsgType, string strFrom, string strTo, MessageLevel msgLevel, string strMsgID, string strMsg);
        /// <summary>
        /// These mirror the two WriteEntry forms but take the exception. ListAccessor writes one
        /// failure twice: a Normal warning entry, then the exception at Detail.
        /// </summary>
        public abstract void WriteException(LogLevel logLevel, Exception ex);
        public abstract void WriteException(LogLevel logLevel, LogMessageType logMsgType, string strFrom, string strTo, MessageLevel msgLevel, string strMsgID, Exception ex);
    }
}
