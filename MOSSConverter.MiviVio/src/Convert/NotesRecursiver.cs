/*
 * Runs one conversion pass over a Notes database and reports it through events and a log.
 * DoProcess opens the log and sets up the Notes thread, then runs ProcessMain and raises Start,
 * Complete or Abort. ProcessMain opens the database and feeds its database info, design documents
 * and data documents to abstract hooks that subclasses supply. It then always closes the database
 * and runs Cleanup. Progress has two levels: each InitProgressDetail moves the category counter
 * on, and each StepProgressDetail moves the detail counter on. Aborting is cooperative: a flag is
 * checked at set points, and a private exception unwinds the run back to DoProcess.
 */
using System;

using MOSSConverter.MiviVio.Databases;
using MOSSConverter.MiviVio.Documents;
using MOSSConverter.ConverterSchemas;

namespace MOSSConverter.MiviVio.Convert
{
	public abstract class NotesRecursiver : IConvertProcess
	{
		/// <summary>
		/// Set by AbortProcess and read only by ThrowIfAborted. DoProcess resets it to false, so an
		/// earlier abort does not stop a new run.
		/// </summary>
		private bool fAbort;
		protected LogWriter logger;
		protected string sServerName;
		protected string sDatabasePath;

		/// <summary>
		/// Leaves both server and path null, so ProcessMain throws before opening anything unless
		/// the fields are assigned first.
		/// </summary>
		public NotesRecursiver()
			: this(null, null) { }

		/// <summary>
		/// Passes an empty server name rather than null, so the null check in ProcessMain lets this
		/// form through.
		/// </summary>
		public NotesRecursiver(string sDatabasePath)
			: this("", sDatabasePath) { }

		public NotesRecursiver(string sServerName, string sDatabasePath)
		{
			this.sServerName = sServerName;
			this.sDatabasePath = sDatabasePath;
		}

		/// <summary>
		/// The logger is stored for ProcessMain and subclasses. It is opened before the try, so the
		/// finally can close it.
		/// </summary>
		public virtual void DoProcess(LogWriter logger)
		{
			this.logger = logger;
			logger.OpenLogFile();

			try
			{
				// Paired with TerminateThread in the finally, which runs on success, abort or
				// error.
				NNotesDll.InitializeThread();
				fAbort = false;
				OnStart();
				OnMessage(MessageLevel.ProgressMessage, "処理を開始しました。", null);

				ProcessMain();

				OnMessage(MessageLevel.ProgressMessage, "処理を終了しました。", null);
				OnComplete();
			}
			catch (ProcessAbortException)
			{
				// Reached when ThrowIfAborted fires. The abort is reported as progress rather than
				// as an error, and Complete is not raised.
				OnMessage(MessageLevel.ProgressMessage, "処理を中断しました。", null);
				OnAbort();
			}
			catch (Exception ex)
			{
				// Any other failure is reported as FatalError and written as its own Simple-level
				// log entry. It is not rethrown, so callers learn of it only through the Message
				// event.
				OnMessage(MessageLevel.FatalError, "処理中にエラーが発生しました。", ex);

				logger.WriteNotesLogEntryStartMessage(
					LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Others);
				logger.WriteNotesLogGroupEntryStartMessage(
					LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Others, null);
				logger.WriteException(LogWriter.LogLevel.Simple, ex);
				logger.WriteNotesLogGroupEntryEndMessage(
					LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Others);
				logger.WriteNotesLogEntryEndMessage(
					LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Others);
			}
			finally
			{
				NNotesDll.TerminateThread();
				if (logger != null && logger.IsOpened)
					logger.CloseLogFile();
			}
		}

		public virtual void AbortProcess()
		{
			fAbort = true;
		}

		private void ThrowIfAborted()
		{
			if (fAbort)
				throw new ProcessAbortException();
		}

		private class ProcessAbortException : Exception { }

		/// <summary>
		/// Makes six InitProgressDetail calls: init, open, design, data, close and cleanup,
		/// matching InitProgressCategory(6). If DumpDatabase fails, the data stage is skipped and
		/// the category count stops at 5.
		/// </summary>
		protected virtual void ProcessMain()
		{
			InitProgressCategory(6);	//大分類:6分類

			//-0- 初期化
			InitProgressDetail(1, "初期化しています。");
			Initialize();
			StepProgressDetail("初期化しました。");

			//-1- データベースオープン
			InitProgressDetail(1, "データベースをオープンしています。");

			OnMessage(MessageLevel.DatabaseInfo,
				"データベースをオープンします。", null);

			// Checked before the Database is built, so a missing name or path never reaches the
			// open.
			if (sServerName == null || sDatabasePath == null)
				throw new NullReferenceException(
					"サーバー名、データベースパスが指定されていません。");

			Database db = new Database(sServerName, sDatabasePath);

			StepProgressDetail("データベースをオープンしました。");

			// The finally below closes the database and runs Cleanup whether the stages finish,
			// abort, return early or throw.
			try
			{
				ThrowIfAborted();

				//-2- 設計文書の処理
				InitProgressDetail(db.Designs.Count + 1, "設計情報を変換しています。");

				logger.WriteNotesDesignDumpStartMessage(
					LogWriter.LogLevel.Detail, db.ServerName, db.Title, db.FullPath);

				logger.WriteNotesLogEntryStartMessage(
					LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Design);
				try
				{
					logger.WriteNotesLogGroupEntryStartMessage(
						LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Design,
						"データベース情報");

					//対象データベース情報
					DumpDatabase(db);
					StepProgressDetail("データベース情報を変換しました。");

					logger.WriteNotesLogGroupEntryEndMessage(
						LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Design);
				}
				catch (Exception ex)
				{
					// After a database-info failure, the open log group and entry are closed, and
					// the design summary records 0 successes and 1 error. The early return skips
					// both document stages, but the outer finally still runs.
					string sMessage = string.Format(
						"データベース「{0}」を処理中にエラーが発生しました。", db.Title);
					OnMessage(MessageLevel.DatabaseError, sMessage, ex);

					logger.WriteException(LogWriter.LogLevel.Detail, ex);
					logger.WriteNotesLogGroupEntryEndMessage(
						LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Design);
					logger.WriteNotesLogEntryEndMessage(
						LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Design);
					logger.WriteNotesDesignDumpEndMessage(
						LogWriter.LogLevel.Detail, 0, 1);
					return;
				}

				LogHelper hlp = new LogHelper();
				hlp.LogMessageType = LogWriter.LogMessageType.Design;

				try {
					DumpDesignDocumentCollection(db.Designs, hlp);
				}
				finally
				{
					logger.WriteNotesLogEntryEndMessage(
						LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Design);

					// The +1 counts the database info as a success. For example, 3 added and 2
					// updated give 6.
					logger.WriteNotesDesignDumpEndMessage(
						LogWriter.LogLevel.Detail, hlp.Success + 1, hlp.Error);
				}

				//-3- 通常の文書の処理
				InitProgressDetail(db.Documents.Count, "データを変換しています。");
				// The detail max is Documents.Count, which matches the one step per document that
				// DumpDocumentCollection makes.
				logger.WriteNotesDocumentConvertStartMessage(LogWriter.LogLevel.Detail);
				logger.WriteNotesLogEntryStartMessage(
					LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Document);

				hlp = new LogHelper();
				hlp.LogMessageType = LogWriter.LogMessageType.Document;

				try {
					DumpDataDocumentCollection(db.Documents, hlp);
				}
				finally
				{
					logger.WriteNotesLogEntryEndMessage(
						LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Document);
					logger.WriteNotesDocumentConvertEndMessage(
						LogWriter.LogLevel.Detail,
						hlp.Total, hlp.Added, hlp.Updated, hlp.Warning, hlp.Error);
				}
			}
			catch (ProcessAbortException)
			{
				// Rethrown unchanged so DoProcess reports the abort. The finally below still runs
				// first.
				throw;
			}
			finally
			{
				//-4- データベースクローズ
				InitProgressDetail(1, "データベースをクローズしています。");

				string sMessage = string.Format("データベース「{0}」をクローズします。", db.Title);
				OnMessage(MessageLevel.DatabaseInfo, sMessage, null);
				// The database is disposed before Cleanup, so Cleanup must not use it.
				db.Dispose();

				StepProgressDetail("データベースをクローズしました。");

				//-5- 終了処理
				InitProgressDetail(1, "終了処理を行っています。");
				Cleanup();
				StepProgressDetail("終了処理を完了しました。");
			}
		}

		/// <summary>
		/// Shared loop for the collection hooks. It sets Total, then disposes each document after
		/// processing it. A failure in one document only bumps Error and does not stop the loop.
		/// Added, Updated and Warning are left for the delegate to update.
		/// </summary>
		protected virtual void DumpDocumentCollection(
			DocumentCollection docs, DumpDocumentDelegate dgDumpDocument,
			LogHelper hlp)
		{
			hlp.Total = docs.Count;

			foreach (Document doc in docs)
			using (doc)
			{
				logger.WriteNotesLogGroupEntryStartMessage(
LogWriter.LogLevel.Detail, hlp.LogMessageType, doc.Title);
				try
				{
					string sMessage = string.Format("文書「{0}」を処理しています。", doc.Title);
					OnMessage(MessageLevel.DocumentInfo, sMessage, null);
					dgDumpDocument(doc, hlp);
				}
				catch (Exception ex)
				{
					string sMessage = string.Format(
						"文書「{0}」を処理中にエラーが発生しました。", doc.Title);
					OnMessage(MessageLevel.DocumentError, sMessage, ex);
					logger.WriteException(LogWriter.LogLevel.Detail, ex);
					hlp.Error++;
				}
				finally
				{
					string sMessage = string.Format("文書「{0}」を処理しました。", doc.Title);
					// Steps progress once per document, whether it succeeded or failed, so the
					// detail counter reaches Count.
					StepProgressDetail(sMessage);
					logger.WriteNotesLogGroupEntryEndMessage(
						LogWriter.LogLevel.Detail, hlp.LogMessageType);
				}

				// Checked after the group entry closes, so an abort lets the current document
				// finish and keeps the log balanced.
				ThrowIfAborted();
			}
		}

		/// <summary>
		/// Per-stage counters. ProcessMain creates a fresh instance for each of the design and data
		/// stages.
		/// </summary>
		protected class LogHelper
		{
			public int Total;
			public int Added;
			public int Updated;
			public int Warning;
			public int Error;
			public LogWriter.LogMessageType LogMessageType;
			/// <summary>
			/// Added plus Updated. Warning and Error are not included.
			/// </summary>
			public int Success { get { return Added + Updated; } }
		}

		/// <summary>
		/// 文書を処理するメソッドのデリゲート
		/// </summary>
		protected delegate void DumpDocumentDelegate(Document doc, LogHelper hlp);

		protected virtual void DumpDocumentDefault(Document doc) { }

		/// <summary>
		/// 初期化
		/// </summary>
		protected abstract void Initialize();

		/// <summary>
		/// 終了処理
		/// </summary>
		protected abstract void Cleanup();

		/// <summary>
		/// 対象設計情報(データベース)を処理します。
		/// </summary>
		/// <param name="db">対象とするデータベース</param>
		protected abstract void DumpDatabase(Database db);

		/// <summary>
		/// 対象設計情報(文書)を処理します。
		/// </summary>
		/// <param name="docs">対象とする文書</param>
		protected abstract void DumpDesignDocumentCollection(DocumentCollection docs, LogHelper hlp);

		/// <summary>
		/// 対象データ情報(文書)を処理します。
		/// </summary>
		/// <param name="docs">対象とする文書</param>
		protected abstract void DumpDataDocumentCollection(DocumentCollection docs, LogHelper hlp);


		#region IConvertProcess Members

		#region Message

		public delegate void MessageDelegate
			(NotesRecursiver sender, MessageLevel nMessageLevel, string sMessage, Exception ex);

		public event MessageDelegate Message;

		public enum MessageLevel
		{
			FatalError,
			ProgressMessage,
			DatabaseError,
			DatabaseInfo,
			DocumentError,
			DocumentInfo,
			Debug
		}

		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		protected virtual void OnMessage(MessageLevel nMessageLevel, string sMessage, Exception ex)
		{
			if (Message != null)
				Message(this, nMessageLevel, sMessage, ex);
		}

		#endregion


		#region Progress

		/// <summary>
		/// Current and max for both progress levels. They are shared by the three Init/Step methods
		/// below.
		/// </summary>
		private int iCurrentProgressCategory;
		private int iMaxProgressCategory;
		private int iCurrentProgressDetail;
		private int iMaxProgressDetail;

		protected virtual void InitProgressCategory(int iMax)
		{
			iCurrentProgressCategory = 0;
			iMaxProgressCategory = iMax;
			OnProgressCategory(0, iMax, string.Empty);
		}

		/// <summary>
		/// Increments the category before reporting it, so the first call after
		/// InitProgressCategory(6) reports 1 of 6. It then resets the detail counter to 0 of iMax.
		/// </summary>
		protected virtual void InitProgressDetail(int iMax, string sCategory)
		{
			OnProgressCategory(++iCurrentProgressCategory, iMaxProgressCategory, sCategory);
			iCurrentProgressDetail = 0;
			iMaxProgressDetail = iMax;
			OnProgressDetail(0, iMax, string.Empty);
		}

		/// <summary>
		/// Increments before reporting. After InitProgressDetail(3, ...), three calls report 1/3,
		/// 2/3 and 3/3.
		/// </summary>
		protected virtual void StepProgressDetail(string sDetail)
		{
			OnProgressDetail(++iCurrentProgressDetail, iMaxProgressDetail, sDetail);
		}

		#endregion


		#region Start, Abort, Complete

		public event ConvertProcessEventHandler.Start Start;

		/// <summary>
		/// Raised by DoProcess after the Notes thread is set up and before ProcessMain runs.
		/// </summary>
		protected virtual void OnStart()
		{
			if (Start != null)
			    Start(this);
		}

		public event ConvertProcessEventHandler.Abort Abort;

		/// <summary>
		/// Raised only when a ProcessAbortException reaches DoProcess.
		/// </summary>
		protected virtual void OnAbort()
		{
			if (Abort != null)
				Abort(this);
		}

		public event ConvertProcessEventHandler.Complete Complete;

		/// <summary>
		/// Raised only after ProcessMain returns without throwing, which includes the early return
		/// after a database-info failure.
		/// </summary>
		protected virtual void OnComplete()
		{
			if (Complete != null)
				Complete(this);
		}

		#endregion


		#region ProgressCategory, ProgressDetail

		public event ConvertProcessEventHandler.ProgressCategory ProgressCategory;

		/// <summary>
		/// Carries the category index, the total and a label. The first report is 0 with an empty
		/// label.
		/// </summary>
		protected virtual void OnProgressCategory(int iCurrent, int iMax, string sCategory)
		{
			if (ProgressCategory != null)
				ProgressCategory(this, iCurrent, iMax, sCategory);
		}

		public event ConvertProcessEventHandler.ProgressDetail ProgressDetail;

		/// <summary>
		/// Carries the detail index, the current stage's max and a label. Each new stage starts at
		/// 0.
		/// </summary>
		protected virtual void OnProgressDetail(int iCurrent, int iMax, string sDetail)
		{
			if (ProgressDetail != null)
				ProgressDetail(this, iCurrent, iMax, sDetail);
		}

		#endregion

		#endregion
	}
}
