/*
 * Abstract driver for one conversion run over a folder tree: DoProcess opens the logger, raises
 * Start, runs ProcessMain, then raises Complete, or raises Abort when a ProcessAbortException
 * surfaces, and closes the log file afterwards if it is open. ProcessMain calls the subclass hook
 * Initialize, counts documents under root/Notes/documents, reads the database information, then
 * calls ExecuteConvertDesign and, only when the count is nonzero, ExecuteConvertDocument.
 * Subclasses share state through the protected fields filled here (folders, document count,
 * database info, logger). AbortProcess only sets a flag, which takes effect at the next
 * ThrowIfAborted call. Progress is reported on two levels, category and detail, through the
 * event-raising methods.
 */
using System;
using System.IO;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MOSSAccessors.DatabaseInfos;
using MOSSConverter.MOSSAccessors.Beans;

namespace MOSSConverter.MOSSAccessors.Convert
{
    public abstract class MossRecursiver : IConvertProcess
    {
        public delegate void MessageDelegate(MossRecursiver sender, MessageLevelEnum MessageLevel, string strMessage, Exception ex);
        /// <summary>
        /// Ordered from FatalError (0) to Debug (6); this class itself raises only FatalError,
        /// ProgressMessage, DesignInfo and DocumentInfo.
        /// </summary>
        public enum MessageLevelEnum
        {
            FatalError = 0,
            ProgressMessage = 1,
            DesignError = 2,
            DesignInfo = 3,
            DocumentError = 4,
            DocumentInfo = 5,
            Debug = 6
        }

        /// <summary>
        /// Set by AbortProcess, cleared at the start of DoProcess and read only by ThrowIfAborted.
        /// </summary>
        private bool _IsAbort = false;
        /// <summary>
        /// Category counter advanced by each InitProgressDetail; detail counter reset by
        /// InitProgressDetail and advanced by StepProgressDetail.
        /// </summary>
        private int _CurrentProgressCategory = 0;
        private int _MaxProgressCategory = 0;
        private int _CurrentProgressDetail = 0;
        private int _MaxProgressDetail = 0;

        protected string _ConvertRootFolder = null;
        /// <summary>
        /// _ConvertDBFolder and _ConvertDocumentFolder stay null until CountConvertDocument has
        /// confirmed that each directory exists.
        /// </summary>
        protected string _ConvertDBFolder = null;
        protected string _ConvertFormFolder = null;
        protected string _ConvertViewFolder = null;
        protected string _ConvertDocumentFolder = null;
        protected int _ConvertDocumentNumber = 0;
        protected NotesDatabaseInfoBean _DbInfoBean = null;
        protected LogWriter _Logger = null;

        /// <summary>
        /// Thrown by ThrowIfAborted and rethrown by ProcessMain so that DoProcess reports an abort
        /// rather than a fatal error.
        /// </summary>
        protected class ProcessAbortException : System.Exception
        {
            public ProcessAbortException() : base() { }
        }

        /// <summary>
        /// Called by ProcessMain before the root folder is checked, so an implementation can still
        /// set _ConvertRootFolder here, but the Notes and documents folders are not resolved yet.
        /// </summary>
        protected abstract void Initialize();
        protected abstract void ExecuteConvertDesign();
        protected abstract void ExecuteConvertDocument();

        #region IConvertProcess メンバ

        /// <summary>IConvertProcess.Start</summary>
        public event ConvertProcessEventHandler.Start Start;
        /// <summary>IConvertProcess.OnStart</summary>
        protected virtual void OnStart()
        {
            if (this.Start != null)
                this.Start(this);
        }

        /// <summary>IConvertProcess.Abort</summary>
        public event ConvertProcessEventHandler.Abort Abort;
        /// <summary>IConvertProcess.OnAbort</summary>
        protected virtual void OnAbort()
        {
            if (this.Abort != null)
                this.Abort(this);
        }

        /// <summary>IConvertProcess.Complete</summary>
        public event ConvertProcessEventHandler.Complete Complete;
        /// <summary>IConvertProcess.OnComplete</summary>
        protected virtual void OnComplete()
        {
            if (this.Complete != null)
                this.Complete(this);
        }

        /// <summary>IConvertProcess.ProgressCategory</summary>
        public event ConvertProcessEventHandler.ProgressCategory ProgressCategory;
        /// <summary>IConvertProcess.OnProgressCategory</summary>
        protected virtual void OnProgressCategory(int nCurrent, int nMax, string strCategory)
        {
            if (this.ProgressCategory != null)
                this.ProgressCategory(this, nCurrent, nMax, strCategory);
        }

        /// <summary>IConvertProcess.ProgressDetail</summary>
        public event ConvertProcessEventHandler.ProgressDetail ProgressDetail;
        /// <summary>IConvertProcess.OnProgressDetail</summary>
        protected virtual void OnProgressDetail(int nCurrent, int nMax, string strDetail)
        {
            if (this.ProgressDetail != null)
                this.ProgressDetail(this, nCurrent, nMax, strDetail);
        }

        #endregion

        /// <summary>
        /// イベント Message
        /// </summary>
        public event MessageDelegate Message;


        protected void OnMessage(MessageLevelEnum msgLevel, string strMessage, Exception ex)
        {
            if (this.Message != null)
            {
                this.Message(this, msgLevel, strMessage, ex);
            }
        }

        public MossRecursiver()
            : this(null)
        {
        }

        public MossRecursiver(string strRootFolder)
        {
            _ConvertRootFolder = strRootFolder;
        }

        #region "処理呼び出しメソッド"

        /// <summary>
        /// コンバートを開始する
        /// </summary>
        public virtual void DoProcess(LogWriter logger)
        {
            try
            {
                // Clearing the flag here means an AbortProcess call made before this run starts is
                // discarded.
                _IsAbort = false;
                _Logger = logger;
                this._Logger.OpenLogFile();

                this.OnStart();
                this.OnMessage(MessageLevelEnum.ProgressMessage, "処理を開始しました。", null);
                this.ProcessMain();
                this.OnMessage(MessageLevelEnum.ProgressMessage, "処理を終了しました。", null);
                this.OnComplete();
            }
            catch (ProcessAbortException)
            {
                this.OnMessage(MessageLevelEnum.ProgressMessage, "処理を中断しました。", null);
                this.OnAbort();
            }
            catch (Exception ex)
            {
                // Any other exception is reported as FatalError and is not rethrown, so neither
                // Complete nor Abort is raised; the log entry is written only if the file actually
                // opened.
                this.OnMessage(MessageLevelEnum.FatalError, "処理中にエラーが発生しました。", ex);
                if (this._Logger.IsOpened == true)
                {
                    this._Logger.WriteMossLogEntryStartMessage(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Others);
                    this._Logger.WriteMossLogGroupEntryStartMessage(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Others, "", "");
                    this._Logger.WriteException(LogWriter.LogLevel.Simple, ex);
                    this._Logger.WriteMossLogGroupEntryEndMessage(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Others);
                    this._Logger.WriteMossLogEntryEndMessage(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Others);
                }
            }
            finally
            {
                if (this._Logger != null && this._Logger.IsOpened == true)
                {
                    // ログファイルをクローズする
                    this._Logger.CloseLogFile();
                }
            }
        }

        /// <summary>
        /// Does not stop work directly; the run ends at the next ThrowIfAborted call, either in
        /// ProcessMain or in a subclass hook.
        /// </summary>
        public virtual void AbortProcess()
        {
            this._IsAbort = true;
        }

        protected void ThrowIfAborted()
        {
            if (this._IsAbort)
            {
                throw new ProcessAbortException();
            }
        }


        #endregion

        #region プログレスバー制御処理
        protected virtual void ProcessMain()
        {
            NotesDatabaseInfoAccessor objDb = null;

            // With documents present, ProcessMain uses three category steps (initialise, database
            // info, finish); with none it uses five. The rest are left to the subclass hooks.
            this.InitProgressCategory(9);

            // [初期化中]
            this.InitProgressDetail(1, "初期化中...");
            this.Initialize();

            // [オープン中]
            this.OnMessage(MessageLevelEnum.DesignInfo, "コンバート対象をオープンします。", null);
            // Checked after Initialize, so the value may come from the constructor or from the
            // subclass.
            if (this._ConvertRootFolder == null || this._ConvertRootFolder == "")
            {
                throw new NullReferenceException("オープンするためのフォルダが指定されていません。");
            }

            // 対象ドキュメント数の摘出
            try
            {
                // Besides counting, this call fills _ConvertDBFolder and _ConvertDocumentFolder,
                // which the accessor below and the subclass hooks rely on.
                this._ConvertDocumentNumber = this.CountConvertDocument();
            }
            catch
            {
                // A missing Notes folder leaves nothing to convert, so its error goes on to
                // DoProcess.
                if (this._ConvertDBFolder == null)
                    throw;
                // 例外の発生している項目は 0 件として扱う。
                this._ConvertDocumentNumber = 0;
            }

            this.StepProgressDetail("初期化しました。");

            // Notesデータベースクラス
            objDb = new NotesDatabaseInfoAccessor(this._ConvertDBFolder);

            // [情報取得中]
            this.InitProgressDetail(1, "データベース情報を取得中...");
            // Loaded before the try block so that the catch and finally messages, and the hooks,
            // can read its Title.
            this._DbInfoBean = objDb.GetNotesDatabaseInformation();
            this.StepProgressDetail("取得しました。");

            // Aborts pass through, but any other exception from the hooks is reported and
            // swallowed, so DoProcess still reports completion. The finally block always disposes
            // objDb.
            try
            {
                // 中断チェック
                this.ThrowIfAborted();

                // ----------------------------------------
                // デザインのコンバートを開始する
                // ----------------------------------------
                this.ExecuteConvertDesign();


                // 中断チェック
                this.ThrowIfAborted();


                // ドキュメントがない場合はコンバートを終了する
                if (this._ConvertDocumentNumber == 0)
                {
                    // Two extra category steps, each with a single detail step, keep the progress
                    // display moving when there is no document work.
                    this.InitProgressDetail(1, "コンバート対象となる文書が存在しませんでした。");
                    this.StepProgressDetail("");

                    this.InitProgressDetail(1, "コンバートを終了します。");
                    this.StepProgressDetail("");
                }
                else
                {
                    // ----------------------------------------
                    // 文書のコンバートを開始する
                    // ----------------------------------------
                    this.ExecuteConvertDocument();
                }
            }
            catch (ProcessAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // XXXXXXデータベースをコンバート中にエラーが発生しました。
                string exMessage = string.Format("データベース [{0}] をコンバート中にエラーが発生しました。", this._DbInfoBean.Title);
                this.OnMessage(MessageLevelEnum.FatalError, exMessage, ex);
            }
            finally
            {
                // [処理終了中]
                this.InitProgressDetail(1, "終了処理中です...");
                // XXXXXXデータベースのコンバートが完了しました。
                string infoMessage = string.Format("データベース [{0}] のコンバートが完了しました。", this._DbInfoBean.Title);
                // Runs in finally, so the completion message is sent even after an error or an
                // abort.
                this.OnMessage(MessageLevelEnum.DocumentInfo, infoMessage, null);

                // データベースオブジェクトを開放する
                objDb.Dispose();

                this.StepProgressDetail("終了処理が完了しました。");
            }
        }


        /// <summary>
        /// プログレスバー（カテゴリ）を準備する
        /// </summary>
        /// <param name="nMax"></param>
        protected virtual void InitProgressCategory(int nMax)
        {
            // Restarts the category count; the first InitProgressDetail after
            // InitProgressCategory(9) reports 1 of 9.
            this._CurrentProgressCategory = 0;
            this._MaxProgressCategory = nMax;

            // コールバック呼び出し
            this.OnProgressCategory(0, nMax, "");
        }

        /// <summary>
        ///   プログレスバー（詳細）を準備する
        /// </summary>
        /// <param name="nMax"></param>
        /// <param name="strCategory"></param>
        protected virtual void InitProgressDetail(int nMax, string strCategory)
        {
            // コールバック呼び出し
            this.OnProgressCategory(++this._CurrentProgressCategory, this._MaxProgressCategory, strCategory);

            // Neither counter is clamped. For example, InitProgressDetail(1, ...) reports 0 of 1,
            // one StepProgressDetail reports 1 of 1, and a second would report 2 of 1.
            this._CurrentProgressDetail = 0;
            this._MaxProgressDetail = nMax;

            // コールバック呼び出し
            this.OnProgressDetail(0, nMax, "");
        }

        /// <summary>
        ///   プログレスバーをステップさせる
        /// </summary>
        /// <param name="strDetail"></param>
        protected virtual void StepProgressDetail(string strDetail)
        {
            // コールバック呼び出し
            this.OnProgressDetail(++this._CurrentProgressDetail, this._MaxProgressDetail, strDetail);
        }

        private int CountConvertDocument()
        {
            DirectoryInfo objDirectoryInfo = null;
            int nCount = 0;
            string strTargetFolder = string.Empty;

            // Notesフォルダの確認
            strTargetFolder = Path.Combine(this._ConvertRootFolder, "Notes");
            if (Directory.Exists(strTargetFolder) == false)
            {
                throw new DirectoryNotFoundException("コンバートするデータベースフォルダが見つかりませんでした。");
            }
            // Assigned before the documents folder is checked, so the caller can tell a missing
            // Notes folder (still null) from a missing documents folder.
            this._ConvertDBFolder = strTargetFolder;

            // Documentsフォルダの確認
            strTargetFolder = Path.Combine(strTargetFolder, "documents");
            if (Directory.Exists(strTargetFolder) == false)
            {
                throw new DirectoryNotFoundException("コンバートするドキュメントフォルダが見つかりませんでした。");
            }
            this._ConvertDocumentFolder = strTargetFolder;

            objDirectoryInfo = new DirectoryInfo(strTargetFolder);
            foreach (DirectoryInfo objDocTypeDir in objDirectoryInfo.GetDirectories())
            {
                // 文書タイプフォルダの中から
                foreach (DirectoryInfo objDocDir in objDocTypeDir.GetDirectories())
                {
                    // 文書のルートフォルダを検出
                    if (objDocDir.GetFiles("Document.xml").Length == 1)
                    {
                        // ドキュメントファイルが見つかったらカウンタ値を加算する
                        nCount++;
                    }
                }
            }
            // Zero when the documents folder exists but holds no matching folders; ProcessMain
            // then skips ExecuteConvertDocument.
            return nCount;
        }

    }

    #endregion



}
