/*
 * Migrates exported Notes data into a SharePoint site in three steps. Initialize reads
 * convertSetting.xml and Option.xml into flags. ExecuteConvertDesign connects to the site and
 * hands forms and views to a ConvertDesign object, unless the saved status shows design already
 * succeeded. ExecuteConvertDocument then walks the year/month folders of Document.xml files and
 * passes each one to a ConvertDocument built for the target list. Initialize must run first,
 * because both other methods read _TargetRootEntry and _TargetFormTable. The site accessor, list
 * accessor and design index are shared fields that the design step fills and the document step
 * reuses or creates on demand.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using Microsoft.SharePoint;

using MOSSConverter.ConverterSchemas;
using MOSSConverter.ConverterUtilities;
using MOSSConverter.MOSSAccessors.Designs;
using MOSSConverter.MOSSAccessors.Documents;

using System.Reflection;


namespace MOSSConverter.MOSSAccessors.Convert
{
    /// <summary>
    /// 変換処理実行クラス
    /// </summary>
    public class ConvertToMoss : MossRecursiver
    {

        
	#region 内部固定定義

		private const string SEARCH_URL		  = "/_layouts/OSSSearchResults.aspx";
		private const string FIXED_SEARCH_PARAM = "?k=";
        private const string DOCLINK_ICON_URL = "/_layouts/images/page.gif";
		private const string DBLINK_ICON_URL  = "/_layouts/images/list.gif";

	#endregion

		/// <summary>
		/// Tells ConvertDocumentMain how to choose its list and filter documents. SeparateForm uses
		/// the row's own list. MergeForm uses the default form's list. UseDefaultForm uses the
		/// row's list and accepts a document whose form matches any alias in the whole form table.
		/// </summary>
		private enum DocumentConvertType : ushort {
			SeparateForm = 0,
			MergeForm = 1,
			UseDefaultForm = 2
		}

        #region ■ プロパティの定義 ■

		/// <summary>
		/// Holds the first row of ConvertEntryList, loaded in Initialize. After a successful design
		/// conversion it is replaced by the row from the reloaded settings file.
		/// </summary>
		private OSSConvertEntryDataSet.ConvertEntryListRow _TargetRootEntry;
		/// <summary>
		/// Has one row per form, with ConvertForm and DefaultForm flags and a target list name. The
		/// three document loops, the alias lookups and GetDefaultFormProfile all iterate it.
		/// </summary>
		private OSSConvertEntryDataSet.ConvertFormListDataTable _TargetFormTable;

		/// <summary>
		/// Created in ExecuteConvertDesign, or in ExecuteConvertDocument when still null. Its Web
		/// and Site are disposed at the end of ExecuteConvertDocument.
		/// </summary>
		private SiteAccessor _AccOSSSite;
		/// <summary>
		/// Built in the design skip branch or lazily by ConvertDocumentMain. Once set, it is reused
		/// for every later form row.
		/// </summary>
		private ListAccessor _AccOSSList;


		/// <summary>
		/// These three option flags come from Option.xml in Initialize. They decide whether
		/// ExecuteConvertDocument builds the invalid-character array and the two extension check
		/// arrays.
		/// </summary>
		private bool _IsCheckWrapFileName       = false;
		private bool _IsCheckImageFileExtension = false;
		private bool _IsCheckDocLibFileExtension = false;

		/// <summary>
		/// Handed to each ConvertDocument as IsConvertDefaultUser. ExecuteConvertDocument forces it
		/// false whenever user conversion is off or the name dictionary cannot be loaded.
		/// </summary>
		private bool _IsUserConvertErrorContinue = false;

		private bool _IsConvertDefaultUser = false;

		/// <summary>
		/// Gates the Notes-to-Windows name dictionary in both steps. ExecuteConvertDocument clears
		/// it when loading the dictionary throws, and the cleared value applies to every later
		/// form.
		/// </summary>
		private bool _IsConvertUser = false;

		/// <summary>
		/// This flag and _IsCreateUniqueRole are forced off together with user conversion in
		/// ExecuteConvertDocument. The design step reads _IsCreateUniqueRole before that happens.
		/// </summary>
		private bool _IsEveryItemAccessConvert = false;

		private bool _IsCreateUniqueRole = false;

		private int _DocumentConvertBeforeTotalCount = 0;
		/// <summary>
		/// These public counters are reset at the start of every ExecuteConvertDocument call.
		/// ConvertDocumentMain adds each form row's results to them once that row's folders are
		/// done.
		/// </summary>
		private int _DocumentConvertTotalCount = 0;
		private int _DocumentConvertAddCount   = 0;
		private int _DocumentConvertUpdateCount = 0;

		private int _DocumetnConvertWarningCount = 0;
		private int _DocumentConvertErrorCount = 0;

		/// <summary>
		/// When enabled, ConvertDocumentMain stops a form row once its own adds plus updates exceed
		/// _MaxDocumentConvertCount. The count is local to each call, so the limit applies per form
		/// row, not to the whole run.
		/// </summary>
		private bool _IsDocumentMaxSetting = false;
		private int  _MaxDocumentConvertCount = 0;


		/// <summary>
		/// A second set of totals, increased alongside the _DocumentConvert* counters. They are
		/// passed to the final document log message, and are reset only when document conversion is
		/// enabled.
		/// </summary>
		private int _Total = 0;
		private int _Add = 0;
		private int _Update = 0;
		private int _Warning = 0;
		private int _Error = 0;


		/// <summary>
		/// Overwritten in ExecuteConvertDocument with the result of building the invalid-character
		/// array, or with false when wrapping is off. The value is then copied to every
		/// ConvertDocument.
		/// </summary>
		private bool _IsInvalidCheck = true;
		/// <summary>
		/// Set from the extension-array builders in ExecuteConvertDocument. They are passed to
		/// ConvertDocument only for document and picture libraries.
		/// </summary>
		private bool _IsDocLibExtCheck = false;
		private bool _IsPicLibExtCheck = false;

        /// <summary>
        /// A clone of the design converter's index, taken right after InitDesignConvert. That
        /// happens before the design-status check, so the index is filled even when design
        /// conversion is skipped.
        /// </summary>
        private Hashtable _DesignIndex;

		/// <summary>
		/// Initialize assigns this field from Option.xml, so a value set before Initialize runs is
		/// replaced.
		/// </summary>
		public bool IsCheckDocLibFileExtension
		{
			set { this._IsCheckDocLibFileExtension = value; }
		}

		/// <summary>
		/// Like IsCheckDocLibFileExtension, this is overwritten by Initialize from the MossExt
		/// option.
		/// </summary>
		public bool IsCheckImageFileExtension
		{
			set { this._IsCheckImageFileExtension = value; }
		}

		/// <summary>
		/// Read only by ConvertDocumentMain after each document, together with
		/// MaxDocumentConvertCount.
		/// </summary>
		public bool IsDocumentMaxSetting
		{
			set { this._IsDocumentMaxSetting = value; }
		}

		public int MaxDocumentConvertCount
		{
			set { this._MaxDocumentConvertCount = value; }
		}

		public int ConvertDocumentBeforeTotal
		{
			get { return this._DocumentConvertBeforeTotalCount; }
		}

		/// <summary>
		/// These getters report the counters of the latest ExecuteConvertDocument call. Read them
		/// after it returns.
		/// </summary>
		public int ConvertDocumentTotal
		{
			get { return this._DocumentConvertTotalCount; }
		}

		public int ConvertDocumentAdd
		{
			get { return this._DocumentConvertAddCount; }
		}

		public int ConvertDocumentUpdate
		{
			get { return this._DocumentConvertUpdateCount; }
		}

		public int ConvertDocumentWarning
		{
			get { return this._DocumetnConvertWarningCount; }
		}

		public int ConvertDocumentError
		{
			get { return this._DocumentConvertErrorCount; }
		}


		#region ロガーにアクセスするプロパティ

		/// <summary>
		/// Writes the inherited _Logger. ExecuteConvertDesign and ExecuteConvertDocument call it
		/// without a null check, so it must be set before they run.
		/// </summary>
		public LogWriter Logger
		{
			set { this._Logger = value; }
		}

		#endregion

	#endregion ■ プロパティの定義 ■

        #region ■ コンストラクタの定義 ■

        // コンストラクタ
        public ConvertToMoss()
        {

        }

		// コンストラクタ(ルートフォルダをセット)
		public ConvertToMoss( string strRootFolder ) : base( strRootFolder )
        {
			
        }

        #endregion ■ コンストラクタの定義 ■


        #region ■ メソッドの定義 ■

        /// <summary>
		/// コンバートを行う前の初期化処理
        /// </summary>
        protected override void Initialize()
        {
			Assembly assm = null;
			OptionDataSet optDS = null;
			OptionDataSet.OptionRow optRow = null;
			Stream strmOptDS = null;

			string convertSettingFile = string.Empty;
			string optionFolder = string.Empty;
			string optionXmlFile = string.Empty;

			try {


				// Loads the settings into the shared OSSConvertEntryDataStore and uses only the
				// first entry row. If the file has no entry rows, indexing row 0 throws, and the
				// error reaches the caller as an ApplicationException carrying only the message.
				convertSettingFile = Path.Combine( this._ConvertRootFolder, "convertSetting.xml" );
				OSSConvertEntryDataStore.Load( convertSettingFile );
				this._TargetRootEntry = OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertEntryList[ 0 ];
				this._TargetFormTable = OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertFormList;

				this._IsConvertUser					= _TargetRootEntry.ConvertUser;												
				this._IsConvertDefaultUser	= _TargetRootEntry.ConvertDefaultACLUser;
				this._IsCreateUniqueRole    = _TargetRootEntry.CreateUniqueRole;
                this._IsEveryItemAccessConvert = _TargetRootEntry.EveryItemAccessConvert;
				// UserAddErrorContinue is read on its own because a typed-DataSet column holding
				// DBNull throws when read. In that case the flag becomes false instead of aborting
				// Initialize.
				try
				{
					this._IsUserConvertErrorContinue = _TargetRootEntry.UserAddErrorContinue;
				}
				catch
				{
					this._IsUserConvertErrorContinue = false;
				}

			}
			catch( Exception ex )
			{
				throw new ApplicationException( ex.Message );
			}


			try {

                // Option.xml is looked for in an OptionSetting folder next to the executing
                // assembly, not under the conversion root.
                assm = Assembly.GetExecutingAssembly();
				optionFolder = Path.GetDirectoryName( assm.Location );
				optionFolder = Path.Combine( optionFolder, "OptionSetting" );
                optionXmlFile = Path.Combine( optionFolder, "Option.xml" );
				

				optDS = new OptionDataSet();
				// When no Option.xml exists, the embedded OptionTemplate.xml resource supplies the
				// defaults. It is read with its schema ignored, and the using block disposes the
				// stream afterwards.
				if ( File.Exists( optionXmlFile ) )
				{
					optDS.ReadXml( optionXmlFile );
				}
				else
				{
					
                    strmOptDS = XmlAccessor.LoadXMLStreamFromResource( "OptionTemplate.xml" );
                    using ( strmOptDS )
                    {
                        optDS.ReadXml( strmOptDS, System.Data.XmlReadMode.IgnoreSchema );
                    }

				}

				// Only the first option row is used. MossInvalid turns on file-name wrapping and
				// MossExt turns on the picture extension check.
				optRow = optDS.Option[ 0 ];

				this._IsCheckWrapFileName = optRow.MossInvalid;
				// Same DBNull fallback as UserAddErrorContinue: a missing MossDocLibExt value
				// leaves the document library extension check off.
				try
				{
					this._IsCheckDocLibFileExtension  = optRow.MossDocLibExt;
				}
				catch
				{
					this._IsCheckDocLibFileExtension = false;
				}
				this._IsCheckImageFileExtension = optRow.MossExt;

			}
			catch( Exception ex )
			{
				throw new ApplicationException( ex.Message );
			}

		}

		/// <summary>
		/// 設計情報(フォーム・ビュー)のコンバートを行う処理
		/// </summary>
        /// 
		protected override void ExecuteConvertDesign()
		{
			//コンバートする設計対象データベースのフォルダ
			string convertNotesDesignFolder = string.Empty;

			ConvertDesign designConverter = null;
			CommonValues.ConvertStatusEnum  convRetCode;

			// A disabled entry returns before any logging or site connection.
			// ExecuteConvertDocument checks the same flag.
			if ( !this._TargetRootEntry.Enabled )
			{
				return;
			}


			//設計情報コンバート開始ログメッセージ
			this._Logger.WriteMossDesignConvertStartMessage( LogWriter.LogLevel.Simple, 
															this._DbInfoBean.Title,
															this._TargetRootEntry.SpsSiteName,
															this._TargetRootEntry.SpsSiteURL );


			// Log Entry Start
			this._Logger.WriteMossLogEntryStartMessage( LogWriter.LogLevel.Normal,
															LogWriter.LogMessageType.Default );
			// The log group opened here is closed on every path the method handles: after a
			// connection or initialization failure, before the design conversion, and in the skip
			// branch.
			this._Logger.WriteMossLogGroupEntryStartMessage( LogWriter.LogLevel.Normal,
															LogWriter.LogMessageType.Default,
															"中間ファイル"
															,this._TargetRootEntry.SpsSiteName);


			//インジケータを初期化する。(Step1)
			this.InitProgressDetail( 1, "SharePointサイトに接続しています..." );


			//サイト更新開始
			try
			{
				this.OnMessage( MossRecursiver.MessageLevelEnum.DesignInfo, "サイト (" + this._TargetRootEntry.SpsSiteName + ") に接続しています。", null );

				// The SiteAccessor is built between these two detail log entries from the web
				// application name and the site URL. Only an ApplicationException from it is
				// handled in this block.
				this._Logger.WriteEntry( LogWriter.LogLevel.Detail,
										 LogWriter.LogMessageType.Default,
										 this._TargetRootEntry.SpsSiteName,
										 this._TargetRootEntry.SpsSiteName,
										 LogWriter.MessageLevel.Information,
										 "ExecuteConvertDesign()",
										 "サイトに接続します。");


				//更新サイトへ接続
				this._AccOSSSite = new SiteAccessor( this._TargetRootEntry.SpsWebApplicationName,
													 this._TargetRootEntry.SpsSiteURL );

				this._Logger.WriteEntry( LogWriter.LogLevel.Detail,
										 LogWriter.LogMessageType.Default,
										 this._TargetRootEntry.SpsSiteName,
										 this._TargetRootEntry.SpsSiteName,
										 LogWriter.MessageLevel.Information,
										 "ExecuteConvertDesign()",
										 "サイトに接続しました。");

				this.OnMessage( MossRecursiver.MessageLevelEnum.DesignInfo, "接続しました。", null );
			}
			catch( ApplicationException ex ) 
			{
				// Without a site nothing further can run. The open log group and entry are closed,
				// the design end message is written with counts 0 and 1, and the error is rethrown
				// as an ApplicationException.
				this.OnMessage( MossRecursiver.MessageLevelEnum.DesignError, "サイトへの接続に失敗しました。", ex );

				this._Logger.WriteException( LogWriter.LogLevel.Normal,
											 LogWriter.LogMessageType.Default,
										     this._TargetRootEntry.SpsSiteName,
										     this._TargetRootEntry.SpsSiteName,
											 LogWriter.MessageLevel.Error,
											 "ExecuteConvertDesign()",
											 ex );

				// Log Group Entry End
				this._Logger.WriteMossLogGroupEntryEndMessage( LogWriter.LogLevel.Normal,
															 LogWriter.LogMessageType.Default );
				// Log Entry End
				this._Logger.WriteMossLogEntryEndMessage( LogWriter.LogLevel.Normal,
													  LogWriter.LogMessageType.Default );

				//設計情報コンバート終了ログメッセージ
				this._Logger.WriteMossDesignConvertEndMessage( LogWriter.LogLevel.Simple, 0, 1 );

				throw  new ApplicationException( ex.Message );
			}

			//インジケータを更新する。(Step1)
			this.StepProgressDetail( "接続しました。" );




			//設計情報読込用DB
			//変換対象DBフォルダ
			convertNotesDesignFolder = Path.Combine( this._ConvertRootFolder, "Notes" );
			// The design folders must exist as root/Notes/designs/Form and
			// root/Notes/designs/View. Each missing level throws DirectoryNotFoundException naming
			// that exact path.
			if ( !Directory.Exists( convertNotesDesignFolder ) )
			{
				throw new DirectoryNotFoundException( "コンバートするデータベースフォルダ[" + convertNotesDesignFolder + "]が存在しません。" );
			}

			convertNotesDesignFolder = Path.Combine( convertNotesDesignFolder, "designs" );
			if ( !Directory.Exists( convertNotesDesignFolder ) )
			{
				throw new DirectoryNotFoundException( "コンバートする設計情報フォルダ[" + convertNotesDesignFolder + "]が存在しません。" );
			}

			//コンバートフォルダ(Form)
			this._ConvertFormFolder = Path.Combine( convertNotesDesignFolder, "Form" );
			if ( !Directory.Exists( this._ConvertFormFolder ) )
			{
				throw new DirectoryNotFoundException( "コンバートするフォーム情報フォルダ[" + this._ConvertFormFolder + "]が存在しません。" );
			}

			//コンバートフォルダ(View)
			this._ConvertViewFolder = Path.Combine( convertNotesDesignFolder, "View" );
			if ( !Directory.Exists( this._ConvertViewFolder ) )
			{
				throw new DirectoryNotFoundException( "コンバートするビュー情報フォルダ[" + this._ConvertViewFolder + "]が存在しません。" );
			}



            //デザインの作成


            designConverter = ConvertDesign.NewInstance( ConvertDesign.DesignDataTypeEnum.NOTES );

			// The design converter gets the same settings file, folders, logger, entry row, form
			// table and site connection that this object uses, so both work on the same profile
			// and site.
			designConverter.ConvertProfilePath = Path.Combine( this._ConvertRootFolder, "convertSetting.xml" );
			designConverter.ConvertFormFolder  = this._ConvertFormFolder;
			designConverter.ConvertViewFolder  = this._ConvertViewFolder;

			designConverter.Logger			= this._Logger;
            designConverter.TargetEntry     = this._TargetRootEntry;            
            designConverter.TargetFormTable = this._TargetFormTable;



			designConverter.OSSSiteAccessor = this._AccOSSSite;
			designConverter.IsCreateUniqueRole = this._IsCreateUniqueRole;


			designConverter.NotesDBInfo = this._DbInfoBean;

			// ACL conversion starts from the entry's setting. It is switched off again below when
			// user conversion is disabled or the name dictionary cannot be built.
			designConverter.IsConvertACL = this._TargetRootEntry.ConvertACL;                       
			designConverter.IsConvertDefaultACL = this._TargetRootEntry.ConvertDefaultACLUser;      

			// Each step the design converter reports advances this object's progress indicator by
			// one.
			designConverter.ProgressDetailStep += new DetailStep( designConverter_ProgressDetailStep );


			//インジケータを初期化する。(Step1)
			this.InitProgressDetail( 1, "設計情報を取得しています..." );

			try
			{
				// InitDesignConvert runs before the status check, so the cloned design index is
				// ready for ExecuteConvertDocument whichever branch follows.
				designConverter.InitDesignConvert();

                // 2008/4/30 追加
                this._DesignIndex = (Hashtable)designConverter.DesignIndex.Clone();

            }
			catch( Exception ex )
			{
				this.OnMessage( MossRecursiver.MessageLevelEnum.DesignError, "設計情報の初期化に失敗しました。", ex );

				this._Logger.WriteException( LogWriter.LogLevel.Normal,
											 LogWriter.LogMessageType.Default,
										     this._TargetRootEntry.SpsSiteName,
										     this._TargetRootEntry.SpsSiteName,
											 LogWriter.MessageLevel.Error,
											 "ExecuteConvertDesign()",
											 ex ); 

				// Log Group Entry End
				this._Logger.WriteMossLogGroupEntryEndMessage( LogWriter.LogLevel.Normal,
														 LogWriter.LogMessageType.Default );
				// Log Entry End
				this._Logger.WriteMossLogEntryEndMessage( LogWriter.LogLevel.Normal,
													  LogWriter.LogMessageType.Default );


				//設計情報コンバート終了ログメッセージ
				this._Logger.WriteMossDesignConvertEndMessage( LogWriter.LogLevel.Simple, 0, 1 );

				
				throw new ApplicationException( ex.Message );
			}


			//インジケータを更新する。(Step1)
			this.StepProgressDetail( "取得しました。" );


			//アクセス権のコンバートを行う。

			convRetCode = CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DESIGN;

			this.InitProgressDetail( 1, "設計情報コンバートのチェック中です..." );
			// DesignConvertStatus is stored in convertSetting.xml. When an earlier run saved
			// CONVERT_SUCCESS_DESIGN, the else branch skips design conversion and only prepares
			// the list accessor.
			if (this._TargetRootEntry.DesignConvertStatus != (int)CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DESIGN)
			{

				//アクセス権・ユーザ名のコンバートを行う。

				//一意的なアクセス許可
				try
				{
					// A failure to create the unique role is logged as an error but does not stop
					// the design conversion.
					if ( this._IsCreateUniqueRole )
					{
						//承認、変更、読み取り等のアクセス権レベルを設定して、
						//サイトに対して、一意的なアクセス許可を殖やす。

						this.OnMessage( MossRecursiver.MessageLevelEnum.DesignInfo,
										"独自のアクセス権をサイト[" + this._TargetRootEntry.SpsSiteName + "]に設定します。",
										null );


						this._Logger.WriteEntry( LogWriter.LogLevel.Detail,
						                         LogWriter.LogMessageType.Default,
										         this._TargetRootEntry.SpsSiteName,
										         this._TargetRootEntry.SpsSiteName,
						                         LogWriter.MessageLevel.Information,
						                         "ExecuteConvertDesign()",
						                         "独自のアクセス権をサイトに設定します。" );



						this._AccOSSSite.CreateUniqueRole();

						this._Logger.WriteEntry( LogWriter.LogLevel.Detail,
						                         LogWriter.LogMessageType.Default,
										         this._TargetRootEntry.SpsSiteName,
										         this._TargetRootEntry.SpsSiteName,
						                         LogWriter.MessageLevel.Information,
						                         "ExecuteConvertDesign()",
						                         "独自のアクセス権をサイトに設定しました。" );

						this.OnMessage( MossRecursiver.MessageLevelEnum.DesignInfo, "設定が完了しました。", null );
					}

				}
				catch( ApplicationException ex ) 
				{
					this._Logger.WriteException( LogWriter.LogLevel.Normal,
					                       LogWriter.LogMessageType.Default,
										   this._TargetRootEntry.SpsSiteName,
										   this._TargetRootEntry.SpsSiteName,
					                       LogWriter.MessageLevel.Error,
					                       "ExecuteConvertDesign()",
					                       ex );
				}

				//ユーザ変換辞書作成

				try
				{
					// The dictionary is cleared before it is rebuilt from _ConvertDBFolder, so
					// entries from a previous call are not mixed in. With user conversion off, ACL
					// conversion is always disabled.
					if ( this._IsConvertUser )
					{
						CommonFunctions.NotesToWindowsNameDictionaryClear();
						CommonFunctions.GetNotesToWindowsNameDictionary( this._ConvertDBFolder );
					}
					else
					{
						designConverter.IsConvertACL = false;
					}
				}
				catch ( Exception ex )
				{
					// The user-facing error entry appears only when ACL conversion was requested.
					// The exception detail is always written at Detail level.
					if ( this._TargetRootEntry.ConvertACL )
					{
						this._Logger.WriteEntry( LogWriter.LogLevel.Normal,
							LogWriter.LogMessageType.User,
							"ユーザ変換辞書", "",
							LogWriter.MessageLevel.Error,
							"ExecuteConvertDesign()",
							"ユーザ名変換辞書の取得でエラーが発生したため、ACLのコンバートは行いません。" );
					}
                    this._Logger.WriteException( LogWriter.LogLevel.Detail,
                     LogWriter.LogMessageType.User,
                      "ユーザ変換辞書", "",
                       LogWriter.MessageLevel.Error,
                       "ExecuteConvertDesign()",
                      ex );

					//ユーザ変換辞書が作成できなかったのでACLのコンバートをOffする。
					designConverter.IsConvertACL = false;

				}


				// Log Group Entry End
				this._Logger.WriteMossLogGroupEntryEndMessage( LogWriter.LogLevel.Normal,
														 LogWriter.LogMessageType.Default );

				this.StepProgressDetail( "設計情報コンバートを開始します。" );

				// DesignDataCount must run before the three counts are read to size the progress
				// bar. For example, 3 lists, 5 views and 20 fields give 28 steps.
				designConverter.DesignDataCount();

				this.InitProgressDetail( designConverter.DesignListCount + designConverter.DesignViewCount + designConverter.DesignFieldCount, "設計情報をコンバートしています。" );

				try
				{
					//設計情報(ビュー・フォーム)のコンバートを行う。
					designConverter.ExecuteDesignConvert();
				}
				catch ( Exception ex )
				{
					// The throw leaves the method before the status is saved. The stored
					// DesignConvertStatus therefore stays unsuccessful, and the next run converts
					// the design again.
					convRetCode = CommonValues.ConvertStatusEnum.CONVERT_FAILED_DESIGN;
					throw new ApplicationException( ex.Message );
				}
			}
			else
			{
				this._Logger.WriteMossLogGroupEntryEndMessage( LogWriter.LogLevel.Normal,
														 LogWriter.LogMessageType.Default );

				this.OnMessage( MossRecursiver.MessageLevelEnum.DesignInfo, "デザインは以前に正常に作成されたため、コンバートは行いません。", null );
				this.StepProgressDetail( string.Empty );


				this.InitProgressDetail( 1, "設計情報のコンバートはスキップします。" );


				//ログ出力
				this._Logger.WriteMossLogGroupEntryStartMessage( LogWriter.LogLevel.Normal,
																 LogWriter.LogMessageType.User,
																 this._DbInfoBean.Title,
																 this._TargetRootEntry.SpsSiteName );

				this._Logger.WriteEntry( LogWriter.LogLevel.Normal,
									     LogWriter.LogMessageType.User,
							             this._DbInfoBean.Title,
                                         this._TargetRootEntry.SpsSiteName,
										 LogWriter.MessageLevel.Information,
										 "ExecuteConvertDesign()",
										 "このプロファイルのデザインは既に正常に作成されたため、コンバートをスキップします。" );


				convRetCode = CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DESIGN;


				// In the skip branch the list accessor is created here, with IncludeRootFolder set
				// on the web's list collection. After a real conversion it is created later by
				// ConvertDocumentMain.
				this._AccOSSSite.Web.Lists.IncludeRootFolder = true;
				this._AccOSSList  = new ListAccessor( this._AccOSSSite.Web, this._Logger );

				// Log Group Entry End
				this._Logger.WriteMossLogGroupEntryEndMessage( LogWriter.LogLevel.Normal,
															 LogWriter.LogMessageType.User );


				//Log Entry End
				this._Logger.WriteMossLogEntryEndMessage( LogWriter.LogLevel.Normal,
														  LogWriter.LogMessageType.User );

				//設計情報コンバート終了ログメッセージ
				this._Logger.WriteMossDesignConvertEndMessage( LogWriter.LogLevel.Normal, 0, 0 );


				this.StepProgressDetail( "設計情報のコンバートをスキップしました。" );

			}


			if (convRetCode != CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DESIGN)
			{
				this.OnMessage( MossRecursiver.MessageLevelEnum.DesignError, "デザインのコンバートに失敗しました。", null );

			}
			else
			{
				// The settings file is reloaded before the success status is written, so the save
				// starts from the file's current content. _TargetRootEntry then points at the
				// reloaded row, and later runs take the skip branch.
				OSSConvertEntryDataStore.ReLoad( Path.Combine( this._ConvertRootFolder, "convertSetting.xml" ) );
				this._TargetRootEntry = OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertEntryList[ 0 ];
				this._TargetRootEntry.DesignConvertStatus = (int)CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DESIGN;
				OSSConvertEntryDataStore.Save( Path.Combine( this._ConvertRootFolder, "convertSetting.xml" ) );
			}

		}


		/// <summary>
		/// ドキュメント情報のコンバートを行う処理
		/// </summary>
		protected override void ExecuteConvertDocument()
		{

			CommonValues.ConvertStatusEnum convRetCode;
			CommonValues.ConvertStatusEnum tempConvRetCode;

            // Used only for thread-view list templates, where one log group covers every checked
            // form. Its label joins the form names with " | ", e.g. "Main | Response".
            StringBuilder allFormAlias = null;
            bool IsFirst = true;

			if ( !this._TargetRootEntry.Enabled )
			{
				return;
			}

			this._Logger.WriteMossDocumentConvertStartMessage( LogWriter.LogLevel.Normal );


			// Four preparation steps follow, one StepProgressDetail each: invalid characters,
			// extension arrays, user dictionary and site connection.
			this.InitProgressDetail( 4, "ドキュメントコンバートの前準備中です..." );


			//添付ファイル名のInvalidな文字を「_」に変換する対象の文字列の配列を作成する。
		
			try 
			{
				// With wrapping enabled, the flag takes the builder's result, so a failed build
				// switches the invalid-name check off for every document.
				if ( this._IsCheckWrapFileName )
				{
					this._IsInvalidCheck = CommonFunctions.MakeInvalidCheckArray( this._Logger );
				}
				else
				{
					this._IsInvalidCheck = false;
				}
			}
			catch 
			{
				this._IsInvalidCheck = CommonFunctions.MakeInvalidCheckArray( this._Logger );
			}

			this.StepProgressDetail( string.Empty );


			//ドキュメントライブラリの拡張子チェック用配列を作成する。

			try
			{
				// Document and picture library extension checks follow the same pattern. Each
				// option flag decides whether its array is built, and the builder's result becomes
				// the flag passed to ConvertDocument.
				if ( this._IsCheckDocLibFileExtension )
				{
					this._IsDocLibExtCheck = CommonFunctions.MakeDocLibFileExtensionCheckArray( this._Logger );
				}
				else
				{
					this._IsDocLibExtCheck = false;
				}
			}
			catch 
			{
                this._IsDocLibExtCheck = CommonFunctions.MakeDocLibFileExtensionCheckArray( this._Logger );
			}

			//画像ライブラリの拡張子チェック用配列を作成する。
			try
			{
				if ( this._IsCheckImageFileExtension )
				{
					this._IsPicLibExtCheck = CommonFunctions.MakePicLibFileExtensionCheckArray( this._Logger );
				}
				else
				{
					this._IsPicLibExtCheck = false;
				}
			}
			catch
			{
				this._IsPicLibExtCheck = CommonFunctions.MakePicLibFileExtensionCheckArray( this._Logger );
			}


			this.StepProgressDetail( string.Empty );


			try
			{
				// The name dictionary is rebuilt here even if the design step already built one.
				// When user conversion is off, the dependent continue, per-item access and unique
				// role flags are cleared with it.
				if ( this._IsConvertUser )
				{
					CommonFunctions.NotesToWindowsNameDictionaryClear();
					CommonFunctions.GetNotesToWindowsNameDictionary( this._ConvertDBFolder );
				}
				else
				{
					this._IsUserConvertErrorContinue = false;
					this._IsEveryItemAccessConvert = false;
					this._IsCreateUniqueRole = false;
				}
			}
			catch ( ApplicationException )
			{
				// An ApplicationException while loading the dictionary disables user conversion
				// and its dependent flags for all form rows. The error entry is written only if
				// user conversion had been requested.
				if ( this._IsConvertUser )
				{
					this._Logger.WriteEntry( LogWriter.LogLevel.Normal,
						LogWriter.LogMessageType.Document,
						"ユーザ変換辞書", "",
						LogWriter.MessageLevel.Error,
						"ExecuteConvertDocument()",
						"ユーザ名変換辞書を取得できなかったため、ユーザ名のコンバートは行いません。" );
				}
				this._IsConvertUser = false;
				this._IsUserConvertErrorContinue = false;
				this._IsEveryItemAccessConvert = false;
				this._IsCreateUniqueRole = false;
			}
			catch( Exception ex ) 
			{
				// Any other exception has the same effect, but only the exception detail is
				// logged, at Detail level.
				this._Logger.WriteException( LogWriter.LogLevel.Detail,
					LogWriter.LogMessageType.Document,
					"ユーザ変換辞書", "",
					LogWriter.MessageLevel.Error,
					"ExecuteConvertDocument()",
					ex );

				this._IsConvertUser = false;
				this._IsUserConvertErrorContinue = false;
				this._IsEveryItemAccessConvert = false;
				this._IsCreateUniqueRole = false;
			}


			this.StepProgressDetail( string.Empty );


			try
			{
				//更新サイトへ接続
				if ( this._AccOSSSite == null )
				{
					// Reuses the connection from ExecuteConvertDesign and connects only when the
					// design step did not get that far. A connection failure closes the log entry
					// and is rethrown.
					this._AccOSSSite = new SiteAccessor( this._TargetRootEntry.SpsWebApplicationName,
														 this._TargetRootEntry.SpsSiteURL );
				}
			}
			catch ( ApplicationException ex ) 
			{
				this._Logger.WriteException( LogWriter.LogLevel.Normal,
						                     LogWriter.LogMessageType.Document,
						                     this._TargetRootEntry.SpsSiteName,
						                     this._TargetRootEntry.SpsSiteName,
											 LogWriter.MessageLevel.Error,
											 "ExecuteConvertDocument()",
											 ex );

				// Log Entry End
				this._Logger.WriteMossLogEntryEndMessage( LogWriter.LogLevel.Normal,
													  LogWriter.LogMessageType.Default );
				throw  new ApplicationException( ex.Message );
			}


			this.StepProgressDetail( string.Empty );


			//変数初期化
			this._DocumentConvertTotalCount = 0;
            this._DocumentConvertAddCount   = 0;
            this._DocumentConvertUpdateCount = 0;

			this._DocumetnConvertWarningCount = 0;
			this._DocumentConvertErrorCount = 0;

			// When ConvertDocument is false, nothing is read from the document folders and the
			// status becomes CONVERT_SKIPPED_DOCUMENT. The summary log message is still written
			// below.
			if ( this._TargetRootEntry.ConvertDocument )
			{

				//インジケータを更新する。(Step1)
				this.InitProgressDetail( this._ConvertDocumentNumber + 1, "ドキュメントのコンバート中..." );
				

				//カウンタ初期化
				this._Total = 0;
				this._Add = 0;
				this._Update = 0;
				this._Warning = 0;
				this._Error = 0;

                // Log Entry Start
                this._Logger.WriteMossLogEntryStartMessage( LogWriter.LogLevel.Simple,
																LogWriter.LogMessageType.Document );

				//コンバート処理開始
				this.OnMessage( MossRecursiver.MessageLevelEnum.DocumentInfo, "ドキュメントのコンバートを開始します。", null );

				//ドキュメントの全体としての戻り値
				// CONVERT_SUCCESS_DESIGN in either variable means that no form has failed, or run, yet.
				convRetCode = CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DESIGN;
				tempConvRetCode = CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DESIGN;


				// Three modes. SeparateForm converts each checked form into its own list. Without
				// DefaultForm, every checked form is merged into the default form's list. With
				// DefaultForm, only rows that are both default and checked are converted.
				if ( this._TargetRootEntry.SeparateForm )
				{
					//フォーム別に作成	
					foreach( OSSConvertEntryDataSet.ConvertFormListRow fListRow in this._TargetFormTable )
					{

						if ( fListRow.ConvertForm )
						{
							// Checking for an abort before each form lets a user stop between
							// forms. ConvertDocumentMain checks again before each document and
							// rethrows the abort.
							this.ThrowIfAborted();

                            //Log Group Entry Start
							this._Logger.WriteMossLogGroupEntryStartMessage( LogWriter.LogLevel.Simple,
				                                                 LogWriter.LogMessageType.Document,
                                                                 fListRow.NtsFormName,
                                                                 fListRow.SpsListName );

							tempConvRetCode = this.ConvertDocumentMain( fListRow, DocumentConvertType.SeparateForm );

							// convRetCode ends as the last non-SUCCESS result reported. The check
							// after the loops turns it into SUCCESS only when no form failed and
							// at least one ran.
							if ( tempConvRetCode != CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DOCUMENT )
							{
								convRetCode = tempConvRetCode;
							}

							// Log Group Entry End
							this._Logger.WriteMossLogGroupEntryEndMessage( LogWriter.LogLevel.Simple,
																		 LogWriter.LogMessageType.Document );
							
						}
					}

				}
				else if ( !this._TargetRootEntry.DefaultForm )
				{

					//フォーム定義を全て利用して「ドキュメント」にコンバート
					foreach ( OSSConvertEntryDataSet.ConvertFormListRow fListRow in this._TargetFormTable )
					{
						if ( fListRow.ConvertForm  )
						{
							this.ThrowIfAborted();

                            // For a list template in ThreadViewListTemplateType, one merged list
                            // holds every checked form. The log group is therefore labelled with
                            // all checked form names.
                            if (Array.IndexOf<string>(CommonValues.ThreadViewListTemplateType, fListRow.SpsListTemplateType) >= 0)
                            {
                                allFormAlias = new StringBuilder();
                                IsFirst = true;
                                foreach (OSSConvertEntryDataSet.ConvertFormListRow tFormRow in this._TargetFormTable )
                                {
                                    if (tFormRow.ConvertForm)
                                    {
                                        if (IsFirst)
                                        {
                                            allFormAlias.Append( tFormRow.NtsFormName );
                                            IsFirst = false;
                                        }
                                        else
                                        {
                                            allFormAlias.Append( " | " ).Append( tFormRow.NtsFormName );
                                        }
                                    }
                                }

                                //Log Group Entry Start
                                this._Logger.WriteMossLogGroupEntryStartMessage( LogWriter.LogLevel.Simple,
                                                                     LogWriter.LogMessageType.Document,
                                                                     allFormAlias.ToString(),
                                                                     fListRow.SpsListName );
                            }
                            else
                            {
                                //Log Group Entry Start
                                this._Logger.WriteMossLogGroupEntryStartMessage( LogWriter.LogLevel.Simple,
                                                                     LogWriter.LogMessageType.Document,
                                                                     fListRow.NtsFormName,
                                                                     fListRow.SpsListName );
                            }

							

							// In MergeForm mode ConvertDocumentMain writes into the default form's
							// list, whatever list this row names, and filters the documents by
							// this row's aliases.
							tempConvRetCode = this.ConvertDocumentMain( fListRow, DocumentConvertType.MergeForm );

							if ( tempConvRetCode != CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DOCUMENT )
							{
								convRetCode = tempConvRetCode;
							}


							// Log Group Entry End
							this._Logger.WriteMossLogGroupEntryEndMessage( LogWriter.LogLevel.Simple,
															  LogWriter.LogMessageType.Document );
                            // After the first checked thread-view row the loop stops, so that
                            // merged list is converted once rather than once per form.
                            if (Array.IndexOf<string>(CommonValues.ThreadViewListTemplateType, fListRow.SpsListTemplateType) >= 0)
                            {
                                break;
                            }

						}
					}
				}
				else
				{
					//デフォルトフォームを利用して「ドキュメント」にコンバート
					foreach ( OSSConvertEntryDataSet.ConvertFormListRow fListRow in this._TargetFormTable  )
					{
						// Only rows flagged both DefaultForm and ConvertForm are converted. Each
						// of them accepts documents of any form listed in the table.
						if ( fListRow.DefaultForm && fListRow.ConvertForm )
						{
							this.ThrowIfAborted();


							//Log Group Entry Start
							this._Logger.WriteMossLogGroupEntryStartMessage( LogWriter.LogLevel.Simple,
                                                                  LogWriter.LogMessageType.Document,
                                                                  fListRow.NtsFormName,
                                                                  fListRow.SpsListName );

							tempConvRetCode = this.ConvertDocumentMain( fListRow, DocumentConvertType.UseDefaultForm );

							if ( tempConvRetCode != CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DOCUMENT )
							{
								convRetCode = tempConvRetCode;
							}

							// Log Group Entry End
							this._Logger.WriteMossLogGroupEntryEndMessage( LogWriter.LogLevel.Simple,
																  LogWriter.LogMessageType.Document );
						}
					}
				}

				// Log Entry End
				this._Logger.WriteMossLogEntryEndMessage( LogWriter.LogLevel.Simple,
														  LogWriter.LogMessageType.Document );


				// Any earlier failure has replaced convRetCode, so it is kept even when the last form
				// succeeds. If no form ran at all, tempConvRetCode is still CONVERT_SUCCESS_DESIGN,
				// not CONVERT_SUCCESS_DOCUMENT, so the run is reported as an error.
				if ( convRetCode == CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DESIGN )
				{
					convRetCode = tempConvRetCode == CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DOCUMENT
						? tempConvRetCode : CommonValues.ConvertStatusEnum.CONVERT_FAILED_DOCUMENT;
				}

				if ( convRetCode != CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DOCUMENT )
				{
					this.OnMessage( MossRecursiver.MessageLevelEnum.DocumentError, "ドキュメントのコンバートでエラーがありました。ログを確認してください。", null );
				}
				else
				{
					this.OnMessage( MossRecursiver.MessageLevelEnum.DocumentInfo, "ドキュメントのコンバートが正常に完了しました。", null );
				}
                // The finish time is reported to listeners in the local clock with the format
                // year/month/day hour:minute:second.
                this.OnMessage(MossRecursiver.MessageLevelEnum.DocumentInfo, "終了時刻：" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), null);

				this.StepProgressDetail( "ドキュメントのコンバート完了。" );
			}
			else
			{
				this.InitProgressDetail( 1, "ドキュメントのコンバートは実行しません。" );

				convRetCode = CommonValues.ConvertStatusEnum.CONVERT_SKIPPED_DOCUMENT;

				this.StepProgressDetail( string.Empty );
			}

			// Written on both branches. When conversion was skipped it reports the current values
			// of the summary counters.
			this._Logger.WriteMossDocumentConvertEndMessage( LogWriter.LogLevel.Simple,
															 this._Total,
															 this._Add,
															 this._Update,
															 this._Warning,
															 this._Error );

			//処理終了。サイトを破棄する。

			try
			{
                // Disposes the site connection at the end of the document step, so the accessor
                // cannot be used for further SharePoint work afterwards. Exceptions during
                // disposal are discarded.
                if (this._AccOSSSite != null)
                {
                    this._AccOSSSite.Web.Dispose();
                    this._AccOSSSite.Site.Dispose();
                }
			}
			catch 
			{
			}

		}


		/// <summary>
		/// コンバート処理を行う。
		/// </summary>
		/// <param name="fListRow"></param>
		/// <returns></returns>
		private CommonValues.ConvertStatusEnum ConvertDocumentMain( OSSConvertEntryDataSet.ConvertFormListRow fListRow,
											 DocumentConvertType convertType )
		{

			// Converts every exported document belonging to one form row into a SharePoint list.
			// It returns CONVERT_SUCCESS_DOCUMENT or CONVERT_FAILED_DOCUMENT and rethrows only
			// ProcessAbortException.
			OSSConvertEntryDataSet.ConvertFormListRow defaultFormProfile = null;
			CommonValues.ConvertStatusEnum retCode;

			DocumentReader docReader = null;
			ConvertDocument convDoc = null;

			SPList targetList = null;
			DirectoryInfo convDocDir;

			DirectoryInfo[] year4Folder = null;
			DirectoryInfo[] month2Folder = null;

			int convertDocTotalCount = 0;
			int convertDocCount = 0;
			int convertDocUpdateCount = 0;
			int convertDocWarnCount = 0;
			int convertDocErrorCount = 0;

			bool isFormAcceptable = false;
			string serverURL = string.Empty;
			
			string[] aliasNames = null;
			string[] allAliasNames = null;

			// Created on first use when the design step did not build it. It relies on _AccOSSSite
			// already being connected by the caller.
			if ( this._AccOSSList == null )
			{
				this._AccOSSList  = new ListAccessor( this._AccOSSSite.Web, this._Logger );
			}
			

			// Merge mode always targets the default form's list. If no row is flagged DefaultForm,
			// targetList stays null and the row fails immediately.
			if ( convertType == DocumentConvertType.MergeForm )
			{
				//OSSのデフォルトフォームのプロファイルを取得
 				defaultFormProfile = this.GetDefaultFormProfile();

				if ( defaultFormProfile != null )
				{
					targetList  = this._AccOSSList.GetList( defaultFormProfile.SpsListName );
				}
			}
			else
			{
				targetList = this._AccOSSList.GetList( fListRow.SpsListName );
			}

			
			if ( targetList == null )
			{
				retCode = CommonValues.ConvertStatusEnum.CONVERT_FAILED_DOCUMENT;
				return retCode;
			}



			// One reader is reused for every Document.xml in the folder tree. The document
			// converter is chosen by the list's base template, so its behaviour follows the list
			// type.
			docReader = DocumentReader.NewInstance( DocumentReader.DocumentTypeEnum.NOTES );

			//ドキュメント変換用クラスにインスタンスを生成
			convDoc = ConvertDocument.NewInstance( targetList.BaseTemplate );

			// The converter gets the site's attachment size limit, the form and entry rows, the
			// user, invalid-name and access flags, and the shared design index cloned during the
			// design step.
			convDoc.AttachFileMaxSize = this._AccOSSSite.AttachmentMaxSize; 
			convDoc.EntryFormList     = fListRow;
			convDoc.EntryList         = this._TargetRootEntry;
			convDoc.IsConvertDefaultUser = this._IsUserConvertErrorContinue;
			convDoc.IsConvertUser        = this._IsConvertUser;
			convDoc.IsInvalidFileNameCheck = this._IsInvalidCheck;
			convDoc.List             = targetList;
			convDoc.WebSite          = this._AccOSSSite.Web;
			convDoc.Logger           = this._Logger;
            convDoc.IsEveryItemAccessConvert = this._IsEveryItemAccessConvert;
            convDoc.IsCreateUniqueRole = this._IsCreateUniqueRole;

            convDoc.DesignIndex = this._DesignIndex;

			//サーバURL取得
			serverURL = this._AccOSSSite.Web.Url;
			if ( serverURL != null && serverURL.Length > 7 )
			{
				string scheme = serverURL.Substring( 0, serverURL.IndexOf( "://" ) );
				string afterScheme = serverURL.Substring( serverURL.IndexOf("://") + 3 );
				string[] host = afterScheme.Split('/');
				serverURL = scheme + "://" + host[ 0 ];
			}
			else
			{
				serverURL = "http://localhost";
			}
			convDoc.ServerURL = serverURL;

			try
			{
				// The search page comes from the entry row. A null or empty value, or an exception
				// while reading it, falls back to the localhost OSSSearchResults page.
				serverURL = this._TargetRootEntry.SearchResultPage;
				if ( serverURL == null || serverURL == "" )
				{
					serverURL = "http://localhost/_layouts/OSSSearchResults.aspx";
				}
			}
			catch
			{
				serverURL = "http://localhost/_layouts/OSSSearchResults.aspx";
			}

			convDoc.DocumentSearchUrl = serverURL;


			//変換後のリンク参照文字列 (Default:SharePoint)
			convDoc.LinkSetting = LinkSettingType.SPS;

	
			//文書の更新を行うかどうか
			bool isUpdateDocument = this._TargetRootEntry.UpdateDocument;


			//ドキュメントライブラリ(101)、または、画像ライブラリ(109)の時は、下記の処理を実施
			if ( targetList.BaseTemplate == SPListTemplateType.DocumentLibrary
				 || targetList.BaseTemplate == SPListTemplateType.PictureLibrary )
			{
				// Versioning and the extension checks are set only for document and picture
				// libraries. Other list types keep the converter's own values.
				convDoc.IsEnableVersioning = targetList.EnableVersioning;
				convDoc.IsDocLibExtCheck   = this._IsDocLibExtCheck;
				convDoc.IsPicLibExtCheck   = this._IsPicLibExtCheck;

				// Reading an absent field by display name from SPFieldCollection throws
				// ArgumentException, so this lookup serves only as an existence test. A missing
				// field fails the whole form row.
				try
				{
					//「Notesのオリジナルファイル名(OrgFileName)」列で、ドキュメント・画像のコンバート実行か判断するので、
					//列がなかった場合は処理をスキップする。
					SPField checkOrgFileName = targetList.Fields[ "Notesのオリジナルファイル名(OrgFileName)" ];
				}
				catch ( ArgumentException )
				{
					this._Logger.WriteEntry( LogWriter.LogLevel.Normal,
										     LogWriter.LogMessageType.Field,
										     "Notesのオリジナルファイル名(OrgFileName)",
										     "Notesのオリジナルファイル名(OrgFileName)",
										     LogWriter.MessageLevel.Error,
								             "ConvertDocumentMain()",
								             "ドキュメントライブラリ、または画像ライブラリのファイルを更新するために必要なフィールドがありません。リストを再作成してください。" );

					retCode = CommonValues.ConvertStatusEnum.CONVERT_FAILED_DOCUMENT;
					return retCode;
				}
				catch( Exception ex ) 
				{
					this._Logger.WriteEntry( LogWriter.LogLevel.Normal,
											 LogWriter.LogMessageType.Field,
											 "Notesのオリジナルファイル名(OrgFileName)",
											 "Notesのオリジナルファイル名(OrgFileName)",
											 LogWriter.MessageLevel.Error,
										     "ConvertDocumentMain()",
										     "ドキュメントライブラリ、または画像ライブラリのファイルを更新するために必要なフィールドのチェックでエラーが発生しました。" );
					this._Logger.WriteException( LogWriter.LogLevel.Normal,
												 LogWriter.LogMessageType.Field,
							                     "Notesのオリジナルファイル名(OrgFileName)",
							                     "Notesのオリジナルファイル名(OrgFileName)",
												 LogWriter.MessageLevel.Error,
							                     "ConvertDocumentMain()",
											     ex );

					retCode = CommonValues.ConvertStatusEnum.CONVERT_FAILED_DOCUMENT;
					return retCode;
				}
			}

			//ドキュメントの更新をする場合は、下記の処理を実施
			if ( isUpdateDocument )
			{
				// The UNID field is checked only when updating is enabled, since updates find
				// existing items through it. Without it the row fails before any document is read.
				try
				{
					//「Notesの文書ID(UNID)」列で更新対象の文書を判断するので、
					//列がなかった場合は処理をスキップする。
					SPField checkNotesDocID = targetList.Fields[ "Notesの文書ID(UNID)" ];
				}
				catch ( ArgumentException )
				{
					this._Logger.WriteEntry( LogWriter.LogLevel.Normal,
										     LogWriter.LogMessageType.Field,
								             "Notesの文書ID(UNID)",
											 "Notesの文書ID(UNID)",
											 LogWriter.MessageLevel.Error,
								             "ConvertDocumentMain()",
											 "文書を更新するために必要なフィールドがありません。リストを再作成してください。" );

					retCode = CommonValues.ConvertStatusEnum.CONVERT_FAILED_DOCUMENT;
					return retCode;
				}
				catch ( Exception ex ) 
				{
					this._Logger.WriteEntry( LogWriter.LogLevel.Normal,
											 LogWriter.LogMessageType.Field,
											 "Notesの文書ID(UNID)",
											 "Notesの文書ID(UNID)",
											 LogWriter.MessageLevel.Error,
										     "ConvertDocumentMain()",
											 "文書を更新するために必要なフィールドのチェックでエラーが発生しました。" );
					this._Logger.WriteException( LogWriter.LogLevel.Normal,
												 LogWriter.LogMessageType.Field,
							                     "Notesの文書ID(UNID)",
											     "Notesの文書ID(UNID)",
											     LogWriter.MessageLevel.Error,
										         "ConvertDocumentMain()",
										         ex);

					retCode = CommonValues.ConvertStatusEnum.CONVERT_FAILED_DOCUMENT;
					return retCode;

				}
			}


			convDoc.IsUpdateDocument = isUpdateDocument;

			// Success is assumed from here on. Only the overflow and general exception handlers at
			// the end change it to failure.
			retCode = CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DOCUMENT;		

			
			try
			{

				// aliasNames is the form names this row accepts, while allAliasNames is built from
				// the whole form table for the UseDefaultForm path.
				aliasNames = CommonFunctions.ConvertStringToAlias( fListRow.NtsFormAlias );
				allAliasNames = CommonFunctions.ConvertStringToAlias( this._TargetFormTable );


				// Expected layout is documentFolder/YYYY/MM/Document.xml. Files at the upper
				// levels are ignored, and month folders without Document.xml are skipped silently.
				convDocDir = new DirectoryInfo( this._ConvertDocumentFolder );


				//２階層目のディレクトリ内のディレクトリ情報(YYYY=4桁の年数のフォルダー)
				year4Folder = convDocDir.GetDirectories();


				//３階層目のディレクトリ内のディレクトリ情報(MM=2桁の月数のフォルダー)
				foreach( DirectoryInfo year4 in year4Folder )
				{
					// Any exception other than an abort or overflow while handling one document is
					// rethrown as ApplicationException. That ends both loops for this row, and the
					// outer handler logs it and returns failure.
					month2Folder = year4.GetDirectories();

					foreach( DirectoryInfo month2 in month2Folder )
					{
						//４階層目まで取得できたので、文書情報を取得する。

						try
						{
							//Document情報を取得する。
							if ( File.Exists( Path.Combine( month2.FullName, "Document.xml" ) ) )
							{

								ThrowIfAborted();

                                // The reader is reopened for each document and validated against
                                // Document.xsd. convDoc gets the reader and that month folder as
                                // its target directory.
                                docReader.OpenXmlFile( "Document.xsd",
											   Path.Combine( month2.FullName, "Document.xml" ));


                                convDoc.DocReader = docReader;

								//変換対象の格納ディレクトリを知らせる。
								convDoc.TargetDir = month2.FullName;

								if ( convertType != DocumentConvertType.UseDefaultForm )
								{
									
									isFormAcceptable = false;
									
									// For a discussion board in non-default mode, the first
									// checked row whose aliases include the document's form is
									// chosen. It is assigned to convDoc and replaces aliasNames,
									// so the check below passes for it. That row stays on convDoc
									// for later documents until another match replaces it.
									if ( !this._TargetRootEntry.DefaultForm 
										&& targetList.BaseTemplate == SPListTemplateType.DiscussionBoard )
									{
										foreach ( OSSConvertEntryDataSet.ConvertFormListRow tmpFormProfile in this._TargetFormTable )
										{
											if ( tmpFormProfile.ConvertForm )
											{
												aliasNames = CommonFunctions.ConvertStringToAlias( tmpFormProfile.NtsFormAlias );
												if ( CommonFunctions.IsAliasString( aliasNames, docReader.GetFormName() ) )
												{
													//変換文書の形式と、変換対象のフォーマットが一致しているか調べる。
													convDoc.EntryFormList = tmpFormProfile;
													isFormAcceptable = true;
													break;
												}
											}
										}
									}
									else
									{	
										isFormAcceptable = true;
									}

									// A document must be accepted and its form must match
									// aliasNames. Otherwise it is logged as outside this form and
									// counted as one warning, without adding to the total.
									if ( isFormAcceptable && CommonFunctions.IsAliasString( aliasNames, docReader.GetFormName() ) )
									{
										//変換文書の形式と、変換対象のフォーマットが一致したので、コンバートの実行
										convDoc.AddDocument();

                                        // The converter's counters are added after each
                                        // AddDocument call, giving this row's totals. They reach
                                        // the class-wide counters only after all folders are done.
                                        convertDocTotalCount += convDoc.ConvertDocumentTotal;
                                        convertDocCount += convDoc.ConvertDocumentAdd;
                                        convertDocUpdateCount += convDoc.ConvertDocumentUpdate;
                                        convertDocWarnCount += convDoc.ConvertDocumentWarning;
                                        convertDocErrorCount += convDoc.ConvertDocumentError;

                                        this.StepProgressDetail("UNID=[" + docReader.GetID() + "]のコンバート終了");


									}
									else
									{

                                        //該当フォーマットが利用されていないドキュメントはコンバートの対象外なんです。

										this._Logger.WriteMossDocumentGroupEntryStartMessage( LogWriter.LogLevel.Detail,
																							  LogWriter.LogMessageType.DocID,
                                                                                              docReader.GetID(), "", 
																							  LogWriter.MessageLevel.None,
																							  "ConvertDocumentMain()" );


										this._Logger.WriteEntry( LogWriter.LogLevel.Detail,
													             LogWriter.LogMessageType.Document,
																 docReader.GetFormName(),
																 "",
													             LogWriter.MessageLevel.Error,
																 "ConvertDocumentMain()",
																 "この文書のフォームはコンバート対象外です。" );

										this._Logger.WriteMossDocumentGroupEntryEndMessage( LogWriter.LogLevel.Detail,
																							LogWriter.LogMessageType.DocID );

										convertDocWarnCount += 1;
									}
								}
								else
								{
                                    //いずれかのフォームに一致するドキュメントをコンバートする。
                                    if (CommonFunctions.IsAliasString(allAliasNames, docReader.GetFormName()))
                                    {
                                        convDoc.AddDocument();

                                        convertDocTotalCount += convDoc.ConvertDocumentTotal;
                                        convertDocCount += convDoc.ConvertDocumentAdd;
                                        convertDocUpdateCount += convDoc.ConvertDocumentUpdate;
                                        convertDocWarnCount += convDoc.ConvertDocumentWarning;
                                        convertDocErrorCount += convDoc.ConvertDocumentError;

                                        this.StepProgressDetail( "UNID=[" + docReader.GetID() + "]のコンバート終了" );
                                    }
								}


								// Checked after each document, so the document that crosses the
								// limit is already converted. Example: with a maximum of 100, 60
								// adds plus 41 updates give 101 and throw the overflow.
								if ( this._IsDocumentMaxSetting )
								{
									if ( ( convertDocCount + convertDocUpdateCount ) > this._MaxDocumentConvertCount )
									{
										throw new ConvertOverflowException( "ドキュメントコンバート可能最大数に達しました。処理を中止します。" );
									}
								}
							}
						}
						catch ( MossRecursiver.ProcessAbortException ) 
						{
							//中止処理抛出处理情报是再度没有处理，而且抛出。
							throw ;
						}
						catch ( ConvertOverflowException ) 
						{
							// The overflow goes on as it is to its own handler further down.
							throw ;
						}
						catch ( Exception ex ) 
						{
							// Any other failure is rewrapped as ApplicationException.
							throw new ApplicationException( ex.Message );
						}
					} //４階層目のループ
				}//３階層目のループ
			
				
				// With a zero total, zeros are logged and nothing is added to the class-wide
				// counters, so warnings from skipped documents are dropped. With no adds or
				// updates, only the total, warnings and errors are added.
				if ( convertDocTotalCount == 0 )
				{
					this._Logger.WriteEntry( LogWriter.LogLevel.Detail,
											 LogWriter.LogMessageType.Document,
											 fListRow.NtsFormName,
											 fListRow.SpsListName,
											 LogWriter.MessageLevel.Information,
											 "ConvertDocumentMain()",
											 "コンバートする文書がありませんでした。" );

					this._Logger.WriteMossConvertTotal( LogWriter.LogLevel.Simple,
										      0, 0, 0, 0, 0 );
				}
				else if ( convertDocCount == 0 && convertDocUpdateCount == 0 )
				{
					this._Logger.WriteEntry( LogWriter.LogLevel.Detail,
											 LogWriter.LogMessageType.Document,
											 fListRow.NtsFormName,
											 fListRow.SpsListName,
											 LogWriter.MessageLevel.Information,
											 "ConvertDocumentMain()",
											"追加、または更新する文書がありませんでした。" );

					this._Logger.WriteMossConvertTotal( LogWriter.LogLevel.Simple,
										      convertDocTotalCount, 0, 0,
											  convertDocWarnCount, convertDocErrorCount );

					this._DocumentConvertTotalCount += convertDocTotalCount;
					this._DocumetnConvertWarningCount += convertDocWarnCount;
					this._DocumentConvertErrorCount += convertDocErrorCount;

					this._Total += convertDocTotalCount;
					this._Warning += convertDocWarnCount;
					this._Error += convertDocErrorCount;

				}
				else
				{
					this._DocumentConvertTotalCount += convertDocTotalCount;
					this._DocumentConvertAddCount += convertDocCount;
					this._DocumentConvertUpdateCount += convertDocUpdateCount;
					this._DocumetnConvertWarningCount += convertDocWarnCount;
					this._DocumentConvertErrorCount += convertDocErrorCount;

					this._Total += convertDocTotalCount;
					this._Add += convertDocCount;
					this._Update += convertDocUpdateCount;
					this._Warning += convertDocWarnCount;
					this._Error += convertDocErrorCount;

					this._Logger.WriteMossConvertTotal( LogWriter.LogLevel.Simple,
										      convertDocTotalCount, convertDocCount, convertDocUpdateCount,
											  convertDocWarnCount, convertDocErrorCount );

				}


			}
			catch( MossRecursiver.ProcessAbortException ) 
			{
				//中止処理は抛げ捨て。
				throw ;
			}
			catch ( ConvertOverflowException ce ) 
			{
				// An overflow fails only this form row, and the counts collected for it are not
				// added to the totals. The caller continues with the next row, whose limit count
				// starts again from zero.
				this._Logger.WriteEntry( LogWriter.LogLevel.Normal,
										 LogWriter.LogMessageType.Document,
										 fListRow.NtsFormName,
										 fListRow.SpsListName,
									     LogWriter.MessageLevel.Error,
										 "ConvertDocumentMain()",
										 ce.Message );

				this.StepProgressDetail( string.Empty );

				retCode = CommonValues.ConvertStatusEnum.CONVERT_FAILED_DOCUMENT;

			}
			catch ( Exception ex ) 
			{
				// Any other error is logged with its exception under this row's form and list
				// names, and the row returns failure without touching the counters.
				this._Logger.WriteException( LogWriter.LogLevel.Normal,
											 LogWriter.LogMessageType.Document,
                                             fListRow.NtsFormName,
                                             fListRow.SpsListName,
								             LogWriter.MessageLevel.Error,
								             "ConvertDocumentMain()",
								             ex );

				this.StepProgressDetail( string.Empty );

				retCode = CommonValues.ConvertStatusEnum.CONVERT_FAILED_DOCUMENT;
			}

			return retCode;

		}


		/// <summary>
		/// Connected to the design converter's ProgressDetailStep event, this advances this
		/// object's progress indicator by one for each step it reports.
		/// </summary>
		private void designConverter_ProgressDetailStep()
		{
			this.StepProgressDetail( string.Empty );
		}

	
		/// <summary>
		/// Notes時のデフォルトフォームのプロファイルを取得
		/// </summary>
		/// <returns></returns>
		protected OSSConvertEntryDataSet.ConvertFormListRow GetDefaultFormProfile()
		{
			// Returns the first row flagged DefaultForm, whether or not ConvertForm is set, or
			// null when there is none. Only the MergeForm path uses it, to choose the target list.
			OSSConvertEntryDataSet.ConvertFormListRow returnFormList = null;

			foreach( OSSConvertEntryDataSet.ConvertFormListRow  formListRow in this._TargetFormTable )
			{
				if ( formListRow.DefaultForm )
				{
					returnFormList = formListRow;
					break;
				}
			}
			return returnFormList;
		}

	#endregion ■ メソッドの定義 ■

    } //ConvertToMossクラス
} //ConvertToMossクラスの定義
