/*
 * Turns exported Notes form and view designs into SharePoint lists and views, driven by the
 * conversion profile dataset. InitDesignConvert must run first. It reads every Document.xml under
 * the form and view folders into _DesignIndex (profile form ID to NotesFormBean) and _ViewIndex
 * (first view name to NotesViewBean), then fills in any missing field and view rows in the profile
 * and saves it. ExecuteDesignConvert then uses those indexes to build lists in one of three modes
 * chosen by the target entry: one list per form, forms merged into a default list, or a single
 * default-form list. _Total and _Error count the outcome per list, and the indexes are disposed
 * when the run ends.
 */
using Microsoft.SharePoint;

using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;

using MOSSConverter.ConverterSchemas;
using static MOSSConverter.ConverterSchemas.LogWriter;
using MOSSConverter.ConverterUtilities;
using MOSSConverter.MOSSAccessors.Beans;

namespace MOSSConverter.MOSSAccessors.Designs
{
	/// <summary>
	/// デザイン変換クラスのNOTES用実装クラスの定義。
	/// DesignConvertを継承したクラスであり、NOTES用のスキーマファイルを対象に、
	/// スキーマファイルから必要な情報を取得し、生成されたプロファイルを作成する。
	/// プロファイルの詳細については、「NOTESからMOSSへの変換プロファイルの仕様について」を参照のこと。
	/// </summary>
	public class NotesConvertDesign : ConvertDesign
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NotesConvertDesign() : base(){}

		#region オーバーライドキー
		/// <summary>
		/// Order matters here: CreateNotesIndex builds the form and view indexes and may generate
		/// the form rows, and both default builders look forms and views up in those indexes. An
		/// exception from either stage propagates unchanged to the caller.
		/// </summary>
		public override void InitDesignConvert()
		{
			// ドキュメントのリフレクション
			try
			{
				this.CreateNotesIndex();
			}
			catch
			{
				throw;
			}

			try
			{
				// Field rows are filled before view rows; each builder saves the profile itself
				// when it adds anything.
				this.CreateDefaultDocumentFieldList();
				this.CreateDefaultViewList();
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// 実行メソッド
		/// </summary>
		public override void ExecuteDesignConvert()
		{

			NotesFormBean	notesFormBean = null;
			NotesFormBean	mergeFormBean = null;
			
			// ffListRow and mergeFormBean hold a form row and its parsed design that a later step
			// reuses; in default-form mode they feed the fallback list.
			OSSConvertEntryDataSet.ConvertFormListRow ffListRow			= null;
			OSSConvertEntryDataSet.ConvertFormListRow fDefaultListRow	= null;
			
			SPList	targetList	= null;
			
			// IsDfGetTarget becomes true once a default-form list has actually been produced; the
			// fallback block runs only while it is false.
			bool	IsDfGetTarget	= false;
			// IsMgError is set when the merge target list could not be obtained, which skips
			// merging every other form.
			bool	IsMgError		= false;
			string	strMessage		= string.Empty;
			
			try
			{
				// A fresh ListAccessor is built on the site web for each run, and its CreatedField
				// event advances the detail progress once per field it creates.
				this._AccOSSList = new ListAccessor(this._AccOSSSite.Web, this._Logger);
				this._AccOSSList.CreatedField +=new CreatedListField(this._AccOSSList_CreatedField);

				#region デフォルト

				// The counters are reset per run and reported by the end message in the finally
				// block, so they reflect only this execution.
				this._Total		= 0;
				this._Warning	= 0;
				this._Error		= 0;
				
				// Separate mode: every row of _TargetFormTable gets its own list. A row whose form
				// ID is not in the index, or a list build that throws, adds one error and stops
				// the remaining rows.
				if (this._TargetEntry.SeparateForm)
				{
					// それぞれのオブジェクトをリストにコンバートする場合
					foreach(OSSConvertEntryDataSet.ConvertFormListRow fListRow in this._TargetFormTable)
					{
						notesFormBean = this.GetNotesForm(fListRow.FormID);
						
						if (notesFormBean != null)
						{

							_Logger.WriteMossLogGroupEntryStartMessage(
								LogLevel.Normal,
								LogMessageType.List,
								fListRow.NtsFormName,
								fListRow.SpsListName);

							try
							{

								// CreateSPSListAndView logs its own failures and returns null, so
								// a null result is counted as an error and gets no ACL.
								targetList = this.CreateSPSListAndView(notesFormBean, fListRow);

								if (targetList != null)
								{
									if(this._IsConvertACL)
									{
										// AddListACL returns the list it worked on, and that
										// result replaces targetList.
										targetList = this._AccOSSList.AddListACL(targetList, true, this._IsConvertDefaultACL, this._IsCreateUniqueRole, this._DbInfoBean.AclInfoList);
									}
									this._Total++;
								}
								else
								{
									this._Error++;
								}
							}
							catch
							{
								// コンバート先のサイト→ドキュメントリスト作成処理(分割アプリ作成可)
								_Logger.WriteMossLogGroupEntryEndMessage(
									LogLevel.Normal,
									LogMessageType.List);
								this._Error++;

								// The end message is written inside the catch because break skips
								// the shared end message after the try.
								break;

							}


							_Logger.WriteMossLogGroupEntryEndMessage(
								LogLevel.Normal,
								LogMessageType.List);

						}
						else
						{
							// コンバート先のサイト→ドキュメントリスト作成処理(分割アプリ作成可)
							this._Error++;

							break;
						}
					}
				}
				else
				{
					#region マージ作成

					// デフォルトフォームのプロファイルを取得し、マージ先のリストを作成する
					if(!this._TargetEntry.DefaultForm)
					{
						// Merge mode: the row returned by GetDefaultFormProfile names the form and
						// list into which all other forms are merged.
						fDefaultListRow			= this.GetDefaultFormProfile();
						
						// If that row's form ID was not indexed, mergeFormBean is null, nothing is
						// created, and IsMgError blocks the merge loop.
						mergeFormBean = this.GetNotesForm(fDefaultListRow.FormID);

						if (mergeFormBean != null)
						{
							IsMgError = false;

							_Logger.WriteMossLogGroupEntryStartMessage(
								LogLevel.Normal,
								LogMessageType.List,
								fDefaultListRow.NtsFormName,
								fDefaultListRow.SpsListName);

							try
							{
								
								// CreateSPSListAndViewDefault differs from the plain builder in
								// how it treats an existing list, using _IsCreatedListNow.
								targetList = this.CreateSPSListAndViewDefault(mergeFormBean, fDefaultListRow);

								if (targetList != null)
								{
									if(this._IsConvertACL)
									{
										targetList = this._AccOSSList.AddListACL(targetList, true, this._IsConvertDefaultACL, this._IsCreateUniqueRole, this._DbInfoBean.AclInfoList);
									}
									this._Total++;
								}
								else
								{
									this._Error++;
									IsMgError = true;
								}
							}
							catch
							{
								// コンバート先のサイト→ドキュメントリスト作成処理(マージ)
								this._Error++;
								IsMgError = true;
							}


							_Logger.WriteMossLogGroupEntryEndMessage(
								LogLevel.Normal,
								LogMessageType.List);



						}
						else
						{
							IsMgError = true;
						}

						// Other forms are merged only after the default list was created or
						// updated without error.
						if(!IsMgError)
						{
							// The flag is cleared before the merge loop.
							this._IsCreatedListNow = false;
							IsDfGetTarget			= false;

							foreach(OSSConvertEntryDataSet.ConvertFormListRow fListRow in this._TargetFormTable)
							{
								notesFormBean = this.GetNotesForm(fListRow.FormID);

								// The default form's own row is not merged into itself; every
								// other row is passed to the merge call along with the default
								// row, whose list name is the target.
								if (fListRow.FormID != fDefaultListRow.FormID)
								{

									_Logger.WriteMossLogGroupEntryStartMessage(
										LogLevel.Normal,
										LogMessageType.List,
										fListRow.NtsFormName,
										fListRow.SpsListName);

									try
									{
										
										// A null return is not counted as an error here (a failed
										// update counts itself). An exception is, and it also
										// stops the remaining forms.
										targetList = this.CreateSPSListAndViewMerge(notesFormBean, fListRow, mergeFormBean, fDefaultListRow);

									}
									catch
									{
										// マージ先のリストマージ処理(マージ)
										_Logger.WriteMossLogGroupEntryEndMessage(
											LogLevel.Normal,
											LogMessageType.List);
										this._Error++;
										break;
									}

									_Logger.WriteMossLogGroupEntryEndMessage(
										LogLevel.Normal,
										LogMessageType.List);

									// _Total counts every merge call that returned without
									// throwing, including null results, whose failures
									// CreateSPSListAndViewMerge already counts itself.
									this._Total++;

									if(fListRow.ConvertForm)
									{
										IsDfGetTarget = true;
									}
									
								}
								else
								{
									mergeFormBean	= notesFormBean;
									ffListRow			= fListRow;
								}
							}
						}
					}
					else
					{
						#region デフォルトフォーム
						// Default-form mode: the first row flagged DefaultForm whose form is
						// indexed becomes the single list, and the loop stops there whatever the
						// outcome.
						IsDfGetTarget = false;
						
						foreach(OSSConvertEntryDataSet.ConvertFormListRow fListRow in this._TargetFormTable)
						{
							notesFormBean = this.GetNotesForm(fListRow.FormID);

							if (notesFormBean != null)
							{

								// Rows whose form is not indexed are passed over silently in this
								// mode; no error is counted for them.
								if (fListRow.DefaultForm)
								{

									_Logger.WriteMossLogGroupEntryStartMessage(
										LogLevel.Normal,
										LogMessageType.List,
										fListRow.NtsFormName,
										fListRow.SpsListName);

									try
									{
										
										targetList = this.CreateSPSListAndView(notesFormBean, fListRow);

										if (targetList != null)
										{
											if(this._IsConvertACL)
											{
												targetList = this._AccOSSList.AddListACL(targetList, true, this._IsConvertDefaultACL, this._IsCreateUniqueRole, this._DbInfoBean.AclInfoList);
											}
											this._Total += 1;
											IsDfGetTarget = true;
										}
										else
										{
											this._Error++;
										}
									}
									catch
									{
										this._Error++;
									}

		
									_Logger.WriteMossLogGroupEntryEndMessage(
										LogLevel.Normal,
										LogMessageType.List);
									// Only the first DefaultForm row is tried; later rows,
									// including further DefaultForm rows, are never reached.
									break;
								}
								else
								{
									// A row not flagged in the profile, but whose Notes design
									// says it is the default form, is remembered as the fallback;
									// the last such row seen before the break wins.
									if (notesFormBean.IsDefault)
									{
										mergeFormBean	= notesFormBean;
										ffListRow			= fListRow;
									}
								}
							}
						}

					
						// This fallback runs when no DefaultForm row produced a list, and only if a
						// design form marked default was met before; without one, ffListRow is
						// still null and there is nothing to fall back to.
						if (! IsDfGetTarget && ffListRow != null)
						{
							// コンバート先のサイト→ドキュメントリスト作成処理(分割アプリ作成可)
							this._Logger.WriteMossLogGroupEntryStartMessage(
								LogLevel.Normal,
								LogMessageType.List,
								ffListRow.NtsFormName,
								ffListRow.SpsListName);

							try
							{
								
								// The fallback uses the remembered design bean and row, not the
								// profile's DefaultForm row.
								targetList = this.CreateSPSListAndView(mergeFormBean, ffListRow);

								if (targetList != null)
								{
									if(this._IsConvertACL)
									{
										targetList = this._AccOSSList.AddListACL(targetList, true, this._IsConvertDefaultACL, this._IsCreateUniqueRole, this._DbInfoBean.AclInfoList);
									}
								}
								else
								{
									this._Error++;
								}

							}
							catch
							{
								// コンバート先のサイト→ドキュメントリスト作成処理(分割アプリ作成可)
								this._Error++;
							}

							this._Logger.WriteMossLogGroupEntryEndMessage(LogLevel.Normal, LogMessageType.List);
							// _Total counts the fallback attempt whether or not it produced a
							// list; a failure also adds one to _Error.
							this._Total++;
						}
						#endregion
					}

					#endregion
				}

				#endregion
				
			}
			catch (Exception e)
			{
				// Any exception that escapes the mode logic is logged against the database title
				// and site, then rethrown. The finally block still runs.
				this._Logger.WriteException(
					LogLevel.Normal,
					LogMessageType.List,
					_DbInfoBean.Title,
					_TargetEntry.SpsSiteName,
					MessageLevel.Error,
					"ExecuteDesignConvert()",
					e);

				throw;
			}
			finally
			{
				// These steps sit in finally so the indexes are released and the summary with
				// _Total and _Error is written on both success and failure.
				this.DisposeIndex();
				this.DisposeViewIndex();

				this._Logger.WriteMossLogEntryEndMessage(LogLevel.Normal, LogMessageType.List);
				this._Logger.WriteMossDesignConvertEndMessage(LogLevel.Normal, this._Total, this._Error);
			}

			// The design status is set only when no exception escaped. Per-list failures that were
			// only counted in _Error do not stop it from being set.
			this._TargetEntry.DesignConvertStatus = (int)CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DESIGN;
		}

		/// <summary>
		/// スキーマファイルから取得したカレントデータベースのインデックス作成
		/// </summary>
		/// <exception cref="System.ApplicationException">スキーマファイルを正常に取得できない時にスローされます。</exception>
		public virtual void CreateNotesIndex()
		{
			#region ローカル変数

			// アイテム設定用変数
			OSSConvertEntryDataSet.ConvertFormListRow	fListRow	= null;

			// ファイル操作系
			DirectoryInfo dInfo;
			// Both the form pass and the view pass reuse these directory variables; each
			// subdirectory holds one exported design element.
			DirectoryInfo[] dirs;
					
			//Documentファイル解析系
			FormReader fReader					= null;
			ViewReader vReader					= null;
			NotesFormBean ntsFormBean			= null;
			NotesFieldBean ntsFieldBean			= null;
			NotesViewBean ntsViewBean			= null;
			NotesViewColumnBean ntsViewColBean	= null;

			XmlNode xNodeFields		= null;
			XmlNode xNodeColumns	= null;

			ArrayList arrFieldList		= null;
			ArrayList arrViewColList	= null;

			Hashtable htKeywords		= null;
			StringBuilder sbNtsFormAlias= null;
			
			// フォーム情報
			bool bIsCreate				= true;
			// bIsGetDefalt records whether any generated row came from a form marked default;
			// without one, generating the profile fails.
			bool bIsGetDefalt			= false;

			// リンク解析系
			string strFieldFlag			= String.Empty;
			string strValue				= String.Empty;
			string strSort				= String.Empty;
			string strData				= String.Empty;
			
			string[] arrFieldFlag		= null;

			char[] delimiter =new char[]{','};

			SortedList<int, String> sortedKeywords	= null;

			// The keyword key keeps counting across all keyword fields in this call. For example,
			// a first field with three keywords uses keys 0 to 2 and the next field starts at 3,
			// which still keeps each field's list in document order.
			int SortedKeywordKey					= 0;


			#endregion

			// インデックス格納用Hashtableを作成
			this._DesignIndex = new Hashtable();
			// _ViewIndex is a SortedList keyed by the first view name, so later passes over its
			// keys run in name order.
			this._ViewIndex = new SortedList();


			// An empty form table means the profile has no form rows yet, so rows are generated
			// from the design files. Otherwise the existing rows are kept and only matched by
			// name.
			if(this._TargetFormTable.Count == 0)
			{
				bIsCreate	= false;
			}

			//---------------------------
			// フォーム情報の解析
			//---------------------------
			try
			{
				// ドキュメント名で決められたカレントデータベースのディレクトリを取得
				dInfo = new DirectoryInfo(this._ConvertFormFolder);
				// Only subdirectories that contain a Document.xml are read; any other subdirectory
				// is ignored.
				dirs = dInfo.GetDirectories();

				// One reader is reused, and each OpenXmlFile call replaces the document it reads
				// from.
				fReader = FormReader.NewInstance(FormReader.FormTypeEnum.NOTES);

				// ドキュメント名で決められたカレントデータベースのディレクトリ内のファイルから情報を取得し、プロファイルを作る
				foreach(DirectoryInfo diChild in dirs)
				{
					if (File.Exists(Path.Combine(diChild.FullName, "Document.xml")))
					{
						//---------------------------
						// Documentファイルの読み込み
						//---------------------------
						fReader.OpenXmlFile("Document.xsd", Path.Combine(diChild.FullName, "Document.xml"));
						
						// Subforms are skipped entirely: they get no profile row and no index
						// entry.
						if(!fReader.IsSubForm())
						{
							#region フォームフォーム情報の取得
							
							ntsFormBean					= new NotesFormBean();
							ntsFormBean.FormNames	= fReader.GetFormNames();
							ntsFormBean.IsDefault		= fReader.IsDefault();
							ntsFormBean.IsPrivate		= fReader.IsPrivate();
							ntsFormBean.IsForm			= fReader.IsForm();
							ntsFormBean.IsSubForm		= fReader.IsSubForm();
							#endregion

							#region プロファイルの作成

							// プロファイルが存在しない場合のみ作成
							if(! bIsCreate)
							{
									#region プロファイルフォームリンク数の取得

									// When generating, a row is added for every element that is
									// not a subform, whether or not it is a form.
									fListRow = OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertFormList.NewConvertFormListRow();

									try
									{
										// The first form name is the display name. If it cannot be
										// read, the exception is caught and an empty name is used,
										// which then matches no row in the indexing step.
										strValue = ntsFormBean.FormNames[0].ToString();
									}
									catch
									{
										strValue = "";
									}

																		
									// SPSへのコンバート設定
									fListRow.ConvertForm	= true;
									fListRow.DefaultForm	= ntsFormBean.IsDefault;


									// Only a form marked default gets a list name and the custom
									// list template; other rows get empty list and template names.
									if (fListRow.DefaultForm)
									{
										bIsGetDefalt = true;

										// SPSにコンバートされる際のリスト名(リスト名)
										fListRow.SpsListName = strValue;
										
										// SPSにコンバートされる際のリストテンプレート名(リストテンプレート名)
										fListRow.SpsListTemplateName	= "カスタム リスト";
										fListRow.SpsListTemplateType	= "GenericList";
									}
									else
									{
										// SPSにコンバートされる際のリスト名(リスト名)
										fListRow.SpsListName = "";
										
										// SPSにコンバートされる際のリストテンプレート名(リストテンプレート名)
										fListRow.SpsListTemplateName	= "";
										fListRow.SpsListTemplateType	= "";
									}



									// SPSにコンバートされる際のリスト説明(リスト説明)
									fListRow.SpsListDesc			= "";
									
									// クイック起動への表示
									fListRow.SpsListQuickLaunch		= true;
									
									// リストの新規作成
									fListRow.SpsListCreate		= true;

									//-------------
									// NOTESフォーム名
									//-------------
									
									// コンバートするNOTESフォーム名(フォーム名)
									fListRow.NtsFormName = strValue;
									
									// コンバートするNOTESフォームのエイリアス(フォーム名(エイリアス))
									sbNtsFormAlias	= new StringBuilder();

									// All form names, the first included, are joined with "|";
									// names "Memo" and "M" give the alias "Memo|M".
									foreach(string s in ntsFormBean.FormNames)
									{
										if (sbNtsFormAlias.Length > 0)
										{
											sbNtsFormAlias.Append("|");
										}

										sbNtsFormAlias.Append(s);
									}

									fListRow.NtsFormAlias =sbNtsFormAlias.ToString();

									sbNtsFormAlias = null;

									// The row is attached to the target entry and added to the
									// shared dataset. _TargetFormTable is then pointed at that
									// table, and the matching step below and later methods iterate
									// it.
									fListRow.SetParentRow(this._TargetEntry);
									OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertFormList.AddConvertFormListRow(fListRow);

									this._TargetFormTable = OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertFormList;

									#endregion
							}


							#endregion
	
							#region アイテム情報の取得

							arrFieldList = new ArrayList();

							// Each child of the fields node is one field. A missing name, type or
							// flags attribute throws, and the whole build fails through the outer
							// catch.
							xNodeFields = fReader.GetFields();

							foreach(XmlNode xNodeField in xNodeFields.ChildNodes)
							{	
								ntsFieldBean 			= new NotesFieldBean();
								ntsFieldBean.FieldName	= xNodeField.Attributes[FormReader.ATTR_NAME].Value;
								// The type attribute text is parsed by enum name; a name ItemType
								// does not define throws ArgumentException.
								ntsFieldBean.FieldType	= (ItemType)Enum.Parse(typeof(ItemType), xNodeField.Attributes[FormReader.ATTR_TYPE].Value);

								//フィールドの説明
								ntsFieldBean.FieldDescription	= fReader.GetFieldDescription(xNodeField);

								//フィールドに代替値ノードがない場合は""が戻る
								ntsFieldBean.DefaultValueFormula = fReader.GetFieldDefaultValueFormula(xNodeField);

								#region フラグ関連
								
								// Flags come as a comma-separated list, and each entry is parsed
								// as an ItemFieldFlags name. Flags with no case below are parsed
								// but ignored. When several UI flags appear, the last one wins in
								// KeywordsUI.
								strFieldFlag = xNodeField.Attributes[FormReader.ATTR_FLAGS].Value;

								arrFieldFlag = strFieldFlag.Split(delimiter); 
							
								foreach(string s in arrFieldFlag)
								{
									switch((ItemFieldFlags)Enum.Parse(typeof(ItemFieldFlags), s))
									{
											#region $MULTIVALUESEPARATORキーワード

										case ItemFieldFlags.Keywords:
											XmlNode xMultivalueSeparatorFormula = null;

											// IsKeywordFormula is true only when a formula node
											// exists and its value is non-empty.
											xMultivalueSeparatorFormula = fReader.GetKeywordFormula(xNodeField);
											
											// $MULTIVALUESEPARATORキーワードの設定
											if (xMultivalueSeparatorFormula != null && xMultivalueSeparatorFormula.Value != ""
												 && xMultivalueSeparatorFormula.Value != null)
											{
												ntsFieldBean.IsKeywordFormula	= true;
											}
											else
											{
												ntsFieldBean.IsKeywordFormula	= false;
											}

											#region　選択肢

											//--------------------------
											// キーワードリストの作成
											//--------------------------
											sortedKeywords	= new SortedList<int, String>();

											// htKeywords is keyed by each keyword's value
											// attribute. sortedKeywords holds the same texts under
											// the running counter, so the original order survives.
											htKeywords = new Hashtable();

											XmlNodeList xNodeKeywords = fReader.GetKeywords(xNodeField).ChildNodes;

											foreach(XmlNode xNodeKeyword in xNodeKeywords)
											{
												strSort		= null;
												strData		= null;
												
												// A keyword node without a value attribute throws on
												// .Value; the catch turns this into a null sort key,
												// and the node is skipped.
												try
												{
													strSort	= xNodeKeyword.Attributes["value"].Value;
													strData	= xNodeKeyword.InnerText;	
												}
												catch
												{
													strSort	= null;
													strData	= null;
												}

												if (strSort != null)
												{
													try
													{
														// Hashtable.Add runs first, so a duplicate value
														// throws before the sorted list is touched. The
														// duplicate ends up in neither collection and does
														// not advance the counter.
														htKeywords.Add(strSort, strData);
														sortedKeywords.Add(SortedKeywordKey, strData);
														SortedKeywordKey++;
													}
													catch(ArgumentException)
													{
														// Only duplicate values are tolerated, with a
														// warning; any other exception from the adds is
														// rethrown and aborts the build.
														this._Logger.WriteEntry(LogLevel.Normal, LogMessageType.Field, String.Empty, String.Empty, MessageLevel.Warning, "CreateNotesIndex()", String.Format("値={0}, 内容={1}:キーワードに含まれるこの値は既に登録されているため、スキップします。", strSort, strData));
													}
													catch(Exception)
													{
														throw;
													}
												}
											}


											ntsFieldBean.IsKeyword			= true;
											ntsFieldBean.KeywordSortedValues	= sortedKeywords;
											ntsFieldBean.KeywordValues		= htKeywords;
											#endregion

											break;
											#endregion	
										
											#region $NAMESコモンユーザー名入力支援

										case ItemFieldFlags.ReadWriters:
											ntsFieldBean.KeywordsUI		= ItemFieldFlags.ReadWriters;
											
											break;
											#endregion	
										
											#region $READERSコモンユーザー名入力支援
										case ItemFieldFlags.Readers:
											ntsFieldBean.KeywordsUI		= ItemFieldFlags.Readers;																					
											break;
											#endregion	
										
										
											#region $USERSコモンユーザー名入力支援
										case ItemFieldFlags.Names:
											ntsFieldBean.KeywordsUI		= ItemFieldFlags.Names;
											break;
											#endregion			
										// キーワードの表示形式(チェックボックス・ラジオボタン・新規値の許可)
										case ItemFieldFlags.Keywords_UI_CheckBox:
										case ItemFieldFlags.Keywords_UI_RadioButton:
										case ItemFieldFlags.Keywords_UI_Allow_New:
											// The UI flag is parsed again from the same text s, so
											// KeywordsUI gets exactly the flag that matched this
											// case.
											ntsFieldBean.KeywordsUI		= (ItemFieldFlags)Enum.Parse(typeof(ItemFieldFlags), s);
											break;
									}							
								}
								#endregion

								#region アイテムのタイプに関する処理

								// Number and Time fields need their format nodes and attributes;
								// if one is missing, the dereference or parse throws and fails the
								// whole build.
								switch(ntsFieldBean.FieldType)
								{
									case ItemType.Number:
										XmlNode xNumberFormat = null;

										// 数値タイプ情報の取得
										xNumberFormat = fReader.GetNumberFormat(xNodeField);
										ntsFieldBean.NumberFormat = (NumberFormatType)Enum.Parse(typeof(NumberFormatType), xNumberFormat.Attributes[FormReader.ATTR_FORMAT].Value);
										ntsFieldBean.NumberAttribute = (NumberAttribute)Enum.Parse(typeof(NumberAttribute), xNumberFormat.Attributes[FormReader.ATTR_ATTRIBUTES].Value);
										break;
									case ItemType.Time:
										XmlNode xDateTimeFormat = null;

										// 日時タイプ情報の取得
										xDateTimeFormat = fReader.GetDateTimeFormat(xNodeField);
										ntsFieldBean.DateTimeOverAllFormat = (DateTimeOverAllFormatType)Enum.Parse(typeof(DateTimeOverAllFormatType), xDateTimeFormat.Attributes[FormReader.ATTR_STRUCTURE].Value);
										break;
								}
								#endregion

								// ItemBeanをリストに追加
								arrFieldList.Add(ntsFieldBean);
							}

							// The bean keeps every parsed field in document order;
							// GetNotesFieldToRows later turns each into a profile field row.
							ntsFormBean.FieldList = arrFieldList;

							// Only real forms are indexed, under the FormID of each profile row
							// whose NtsFormName equals the first form name. If a second form
							// matches an already indexed row, Hashtable.Add throws on the
							// duplicate key and the build aborts.
							if (ntsFormBean.IsForm)
							{
								foreach(OSSConvertEntryDataSet.ConvertFormListRow fromRow in this._TargetFormTable)
								{
									if(fromRow.NtsFormName == ntsFormBean.FormNames[0].ToString())
									{
										this._DesignIndex.Add(fromRow.FormID, ntsFormBean);
									}
								}
							}


							#endregion
						}
					}
				}

				// This exception is thrown inside the try, so the outer catch turns it into an
				// ApplicationException with the same message.
				if(! bIsCreate
					&& ! bIsGetDefalt)
				{
					// デフォルトフォーム設定が見つからなかった場合は例外とする
					throw new NoDefaultFormException("デフォルトフォーム設定が存在しません。");
				}


				//---------------------------
				// プロファイルの保存
				//---------------------------
				if(! bIsCreate)
				{
					// Generated rows are saved before the views are parsed, so a failure in the
					// view pass still leaves the generated form rows on disk.
					OSSConvertEntryDataStore.Save(this._ConvertProfilePath);
				}


				//---------------------------
				// ビュー情報の解析
				//---------------------------
				// ドキュメント名で決められたカレントデータベースのディレクトリを取得
				dInfo = new DirectoryInfo(this._ConvertViewFolder);
				// The view folder has the same layout; only elements that are views and not
				// calendars are indexed.
				dirs = dInfo.GetDirectories();

				vReader = ViewReader.NewInstance(ViewReader.ViewTypeEnum.NOTES);
				// ドキュメント名で決められたカレントデータベースのディレクトリ内のファイルから情報を取得し、プロファイルを作る
				foreach(DirectoryInfo diChild in dirs)
				{
					if (File.Exists(Path.Combine(diChild.FullName, "Document.xml")))
					{
						//---------------------------
						// Documentファイルの読み込み
						//---------------------------
						vReader.OpenXmlFile("Document.xsd", Path.Combine(diChild.FullName, "Document.xml"));
						
						if(vReader.IsView() && !vReader.IsCalendar())
						{
							ntsViewBean	= new NotesViewBean();
							
							#region アイテム情報の取得

							ntsViewBean.ViewNames = vReader.GetViewNames();

							arrViewColList = new ArrayList();

							xNodeColumns = vReader.GetColumns();
						
							foreach(XmlNode xNodeColumn in xNodeColumns.ChildNodes)
							{	
								ntsViewColBean			= new NotesViewColumnBean();

								// The column's name attribute is required; if it is missing,
								// .Value throws and the build aborts.
								ntsViewColBean.ItemName	= xNodeColumn.Attributes[ViewReader.ATTR_NAME].Value;
								ntsViewColBean.Title	= vReader.GetColumnTitle(xNodeColumn);
								ntsViewColBean.Formula	= vReader.GetColumnFormula(xNodeColumn);
									
								#region 昇順・降順の判定
								
								// The sort order text is parsed by enum name. Any value other than
								// Ascending or Descending leaves IsSort false and IsSortDescending
								// at its default.
								strSort	= vReader.GetColumnSortOrder(xNodeColumn);

								switch((ViewColumnFormatSortOrder)Enum.Parse(typeof(ViewColumnFormatSortOrder), strSort))
								{
									case ViewColumnFormatSortOrder.Ascending:
										ntsViewColBean.IsSort = true;
										ntsViewColBean.IsSortDescending = false;
										break;
									case ViewColumnFormatSortOrder.Descending:
										ntsViewColBean.IsSort = true;
										ntsViewColBean.IsSortDescending = true;
										break;
									default:
										ntsViewColBean.IsSort = false;
										break;
								}


								#endregion

								#region カテゴリーソートの判定

								bool blCategorySort = false;
								// If the categorize setting cannot be read, the column is treated
								// as not categorized rather than failing the build.
								try
								{
									blCategorySort = vReader.GetColumnSortCategorize(xNodeColumn);
								}
								catch
								{
									blCategorySort = false;
								}
								ntsViewColBean.IsSortCategorize	= blCategorySort;

								#endregion

								// ViewBeanをリストに追加
								arrViewColList.Add(ntsViewColBean);
							}

							ntsViewBean.LayoutInfos = arrViewColList;

							// Views are keyed by their first name. A second view with the same
							// first name makes SortedList.Add throw and aborts the build.
							this._ViewIndex.Add(ntsViewBean.ViewNames[0].ToString(), ntsViewBean);

							#endregion
						}
					}
				}

			}



			catch(Exception e)
			{
				// Every failure in this method, NoDefaultFormException included, reaches the
				// caller as an ApplicationException that carries only the message.
				throw new ApplicationException(e.Message);
			}
		}

		/// <summary>
		/// 与えられたNOTESフォームIDに合致するフォームの解析結果(NotesFormBean)を返す
		/// </summary>
		/// <param name="nFormID">フォームID</param>
		/// <returns>フォームの解析結果NotesFormBeanを返す</returns>
		protected virtual NotesFormBean GetNotesForm(int nFormID)
		{
			// The Hashtable indexer returns null for an unknown form ID, which is why callers test
			// the result for null.
			return (NotesFormBean)this._DesignIndex[nFormID];
		}

		/// <summary>
		/// 与えられたNOTESビュー名に合致するビューの解析結果(NotesViewBean)を返す
		/// </summary>
		/// <param name="strViewName">ビュー名</param>
		/// <returns>ビューの解析結果NotesViewBeanを返す</returns>
		protected virtual NotesViewBean GetNotesView(string strViewName)
		{
			// The non-generic SortedList indexer also returns null for an unknown name;
			// CreateSPSListAndView checks for that, and CreateSPSListAndViewDefault does not.
			return (NotesViewBean)this._ViewIndex[strViewName];
		}

		/// <summary>
		/// Notes用のデフォルトドキュメントフィールドリストを作成する。
		/// </summary>
		private void CreateDefaultDocumentFieldList()
		{
			// Only form rows with no document field rows yet are filled, so field mappings already
			// in the profile are left untouched. For each row, the SharePoint fields come first,
			// then the author and updater rows, then the Notes fields. The profile is saved once
			// at the end if any row was filled.
			OSSConvertEntryDataSet.ConvertFormListRow fListRow = null;
			
			NotesFormBean ntsFormBean = null;

			bool isSaved = false;

			// 分割アプリかチェック
			if (this._TargetEntry.SeparateForm)
			{
				// Separate mode fills every row that is flagged for conversion and whose form is
				// indexed.
				foreach(OSSConvertEntryDataSet.ConvertFormListRow f in this._TargetFormTable)
				{
					if(f.ConvertForm && f.GetConvertDocumentFieldListRows().Length == 0)
					{
						// デフォルトドキュメント設定作成メッセージ
						this._Logger.WriteEntry(LogLevel.Normal, LogMessageType.Document, f.NtsFormName, f.SpsListName, MessageLevel.Information, "CreateDefaultDocumentFieldList()", "(別々のリストに展開)プロファイルにコンバートするフィールド設定が存在しません。デフォルトフォームの設定を使用して作成します。");

						ntsFormBean = this.GetNotesForm(f.FormID);

						if (ntsFormBean != null)
						{
							// SpS列名取得・設定
							this.SetDefaultSPSListFieldsToRow(f);

							// 作成者、更新者リストの作成
							this.SetDefaultNotesCreaterAndModifierListFieldsToRow(f);

							// ノーツ列名取得・設定
							this.GetNotesFieldToRows(ntsFormBean, f);
							
							isSaved = true;
						}
					}
				}
			}
			else if (!this._TargetEntry.DefaultForm)
			{
				fListRow = this.GetDefaultFormProfile();				
				this.GetNotesForm(fListRow.FormID);
				
				// Merge mode fills every convertible row as well, not only the default one.
				foreach(OSSConvertEntryDataSet.ConvertFormListRow f in this._TargetFormTable)
				{
					if(f.ConvertForm && f.GetConvertDocumentFieldListRows().Length == 0)
					{
						// デフォルトドキュメント設定作成メッセージ
						this._Logger.WriteEntry(LogLevel.Normal, LogMessageType.Document, f.NtsFormName, f.SpsListName, MessageLevel.Information, "CreateDefaultDocumentFieldList()", "(マージして展開)プロファイルにコンバートするフィールド設定が存在しません。デフォルトフォームの設定を使用して作成します。");

						ntsFormBean = this.GetNotesForm(f.FormID);

						if (ntsFormBean != null)
						{
							// SpS列名取得・設定
							this.SetDefaultSPSListFieldsToRow(f);

							// 作成者、更新者リストの作成
							this.SetDefaultNotesCreaterAndModifierListFieldsToRow(f);

							// ノーツ列名取得・設定
							this.GetNotesFieldToRows(ntsFormBean, f);
							
							isSaved = true;
						}
					}
				}
			}
			else
			{			
				// Single-list mode fills only the first default, convertible row without fields. A
				// null form bean stops the search without filling anything.
				foreach(OSSConvertEntryDataSet.ConvertFormListRow f in this._TargetFormTable)
				{
					if(f.DefaultForm && f.ConvertForm && f.GetConvertDocumentFieldListRows().Length == 0)
					{
						// デフォルトドキュメント設定作成メッセージ
						this._Logger.WriteEntry(LogLevel.Normal, LogMessageType.Document, f.NtsFormName, f.SpsListName, MessageLevel.Information, "CreateDefaultDocumentFieldList()", "(単一リスト展開)プロファイルにコンバートするフィールド設定が存在しません。デフォルトフォームの設定を使用して作成します。");
						
						ntsFormBean = this.GetNotesForm(f.FormID);

						if (ntsFormBean == null)
						{
							break;
						}
						
						// SpS列名取得・設定
						this.SetDefaultSPSListFieldsToRow(f);

						// 作成者、更新者リストの作成
						this.SetDefaultNotesCreaterAndModifierListFieldsToRow(f);

						// ノーツ列名取得・設定
						this.GetNotesFieldToRows(ntsFormBean, f);
							
						isSaved = true;

						break;
					}
				}

			}

			if(isSaved)
			{
				OSSConvertEntryDataStore.Save(this._ConvertProfilePath);
			}
		}

		/// <summary>
		/// SharePointリストに存在するフィールドを最終行にセットする。
		/// </summary>
		/// <param name="fListRow">フォーム</param>
		private void SetDefaultSPSListFieldsToRow(OSSConvertEntryDataSet.ConvertFormListRow fListRow)
		{
			// The default SharePoint columns come from one of two sources: the template's field
			// list when the list is to be created, or the fields of the existing list. Rows from
			// either source have no Notes field and ListFieldCreate false, because those columns
			// already exist or come with the template.
			OSSConvertEntryDataSet.ConvertDocumentFieldListRow fieldRow;
			SPWeb web = null;
			SPList spList = null;

			// 新規作成モードの場合はリストテンプレートタイプからデフォルトフィールドを生成
			if (fListRow.SpsListCreate)
			{
                // ConvertTemplateElement is given the template display name stored in the row,
                // such as the one set for generated default rows.
                foreach(CommonFunctions.TemplateFieldInfo tInfo in CommonFunctions.ConvertTemplateElement(fListRow.SpsListTemplateName))
				{
					fieldRow = OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertDocumentFieldList.NewConvertDocumentFieldListRow();

					fieldRow.NtsDocField					= String.Empty;
					fieldRow.NtsDocFieldType				= String.Empty;
					fieldRow.SpsListField					= tInfo.Name;
					fieldRow.SpsListFieldType				= tInfo.Type.ToString();
                    
					fieldRow.ConvertField					= true;
					fieldRow.ListFieldCreate				= false;

					fieldRow.SetParentRow(fListRow);
					OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertDocumentFieldList.AddConvertDocumentFieldListRow(fieldRow);
				}
			
			}
			else
			{
				// リストテンプレートを作成しない場合、リストが存在する場合もあるため、指定リストが存在するかどうかをチェックする。
				try
				{
					web			= this._AccOSSSite.Web;
					// Looking up a list by a title that does not exist makes SPListCollection
					// throw ArgumentException, which is logged below; no field rows are added
					// then.
					spList		= web.Lists[fListRow.SpsListName];

					foreach(SPField f in spList.Fields)
					{
						// Only titled, visible, writable fields are kept, and the Attachments
						// field is also left out.
						if (f.Title != ""
							&& f.Hidden == false
							&& f.ReadOnlyField == false
							&& f.Type != SPFieldType.Attachments)
						{
							fieldRow = OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertDocumentFieldList.NewConvertDocumentFieldListRow();

							fieldRow.NtsDocField					= String.Empty;
							fieldRow.NtsDocFieldType				= String.Empty;
							fieldRow.SpsListField					= f.Title;
							fieldRow.SpsListFieldType				= f.TypeAsString;
                    
							fieldRow.ConvertField					= true;
							fieldRow.ListFieldCreate				= false;

							fieldRow.SetParentRow(fListRow);
							OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertDocumentFieldList.AddConvertDocumentFieldListRow(fieldRow);
						}
					}

				}
				catch(ArgumentException)
				{
					this._Logger.WriteEntry(LogLevel.Normal, LogMessageType.Field, fListRow.SpsListName, fListRow.SpsListName, MessageLevel.Error, "SetDefaultSPSListFieldsToRow()", "指定されたリストが存在しないため、デフォルトフィールドの設定ができませんでした。");
				}
				catch(Exception e)
				{
					this._Logger.WriteException(LogLevel.Normal, LogMessageType.Field, fListRow.SpsListName, fListRow.SpsListName, MessageLevel.Error, "SetDefaultSPSListFieldsToRow()", e);
				}
				finally
				{
					// The web reference taken from _AccOSSSite is disposed on every path of this
					// branch.
					if(web != null)
					{
						web.Dispose();
						web = null;
					}
				}
			}
		}

		/// <summary>
		/// Notesの標準アイテムにあたる作成者及び更新者フィールドをリストフィールドテーブル最終行に追加する。
		/// </summary>
		/// <param name="fListRow">フォーム</param>
		private void SetDefaultNotesCreaterAndModifierListFieldsToRow(OSSConvertEntryDataSet.ConvertFormListRow fListRow)
		{
			// Two fixed rows map the Notes author and updater names (TYPE_COMMONDATA) to new
			// SharePoint columns; ListFieldCreate true marks those columns for creation.
			OSSConvertEntryDataSet.ConvertDocumentFieldListRow fieldRow;

			// 作成者行を作成
			fieldRow = OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertDocumentFieldList.NewConvertDocumentFieldListRow();

			fieldRow.NtsDocField					= "作成者名";
			fieldRow.NtsDocFieldType				= "TYPE_COMMONDATA";
			fieldRow.SpsListField					= "Notesの作成者名(Author)";
			fieldRow.SpsListFieldType				= "";
            
			fieldRow.ConvertField					= true;
			fieldRow.ListFieldCreate				= true;

			fieldRow.SetParentRow(fListRow);			
			OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertDocumentFieldList.AddConvertDocumentFieldListRow(fieldRow);

			// 変更者行を作成
			fieldRow = OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertDocumentFieldList.NewConvertDocumentFieldListRow();

			fieldRow.NtsDocField					= "更新者名";
			fieldRow.NtsDocFieldType				= "TYPE_COMMONDATA";
			fieldRow.SpsListField					= "Notesの更新者名(UpdateBy)";
			fieldRow.SpsListFieldType				= "";
            
			fieldRow.ConvertField					= true;
			fieldRow.ListFieldCreate				= true;
			
			fieldRow.SetParentRow(fListRow);
			OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertDocumentFieldList.AddConvertDocumentFieldListRow(fieldRow);
		}

		/// <summary>
		/// スキーマから取得したフィールドをリストフィールドの最終行に追加する。
		/// </summary>
		private void GetNotesFieldToRows(NotesFormBean ntsFormBean, OSSConvertEntryDataSet.ConvertFormListRow fListRow)
		{
			// One row is added per parsed Notes field. It keeps the same name on both sides, has
			// an empty SharePoint type, and is marked for creation.
			OSSConvertEntryDataSet.ConvertDocumentFieldListRow fieldRow;

			foreach(NotesFieldBean fBean in ntsFormBean.FieldList)
			{
			
				fieldRow = OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertDocumentFieldList.NewConvertDocumentFieldListRow();

				fieldRow.NtsDocField					= fBean.FieldName;
				fieldRow.NtsDocFieldType				= fBean.FieldType.ToString();

				fieldRow.SpsListField					= fBean.FieldName;
				fieldRow.SpsListFieldType				= "";
                    
				fieldRow.ConvertField					= true;
				fieldRow.ListFieldCreate				= true;

				fieldRow.SetParentRow(fListRow);
				OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertDocumentFieldList.AddConvertDocumentFieldListRow(fieldRow);
			}
		}

		/// <summary>
		/// Notes用のデフォルトビューリストを作成する。
		/// </summary>
		private void CreateDefaultViewList()
		{
			// 分割アプリかチェック
			if (this._TargetEntry.SeparateForm)
			{
				// In separate mode every convertible row gets default views, and the profile is
				// saved after each row that received any.
				foreach(OSSConvertEntryDataSet.ConvertFormListRow f in this._TargetFormTable)
				{
					if(f.ConvertForm)
					{
						if(this.GetSpsAndNotesViewToRows(f))
						{
							OSSConvertEntryDataStore.Save(this._ConvertProfilePath);
						}
					}
				}

			}
			else if (!this._TargetEntry.DefaultForm)
			{
				// In the other two modes only rows flagged both convertible and default get views,
				// because those are the only rows that produce their own list.
				foreach(OSSConvertEntryDataSet.ConvertFormListRow f in this._TargetFormTable)
				{
					if(f.ConvertForm 
						&& f.DefaultForm)
					{
						if(this.GetSpsAndNotesViewToRows(f))
						{
							OSSConvertEntryDataStore.Save(this._ConvertProfilePath);
						}
					}
				}
			}
			else
			{
				foreach(OSSConvertEntryDataSet.ConvertFormListRow f in this._TargetFormTable)
				{
					if(f.ConvertForm
						&& f.DefaultForm)
					{
						if(this.GetSpsAndNotesViewToRows(f))
						{
							OSSConvertEntryDataStore.Save(this._ConvertProfilePath);
						}
					}
				}
			}
		}

		/// <summary>
		/// SharePoint及びNotesのビューリストテーブルの行に追加する。
		/// </summary>
		/// <param name="fListRow">フォーム</param>
		private bool GetSpsAndNotesViewToRows(OSSConvertEntryDataSet.ConvertFormListRow fListRow)
		{
			// Default views are generated only when the form row has no view rows, so view
			// settings already in the profile are kept. Returns true when at least one row was
			// added, which tells the caller to save.
			OSSConvertEntryDataSet.ConvertViewListRow viewListRow;
			NotesViewBean notesViewBean;
			
			bool blStatus = false;

			string strSpsViewName	= string.Empty;

			if(fListRow.GetConvertViewListRows().Length == 0)
			{
				this._Logger.WriteEntry(LogLevel.Normal, LogMessageType.Document, fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Information, "GetNotesViewToRows()", "ビューの設定が存在しないため、デフォルトの設定を作成します。");

				// One convertible row is added per indexed Notes view, in view-name order.
				// ListViewCreate is not set on these rows; both list builders catch the failed
				// read of an unset value and treat it as true, so these views are created.
				foreach(String strNtsViewName in this._ViewIndex.Keys)
				{
					notesViewBean	= (NotesViewBean)this._ViewIndex[strNtsViewName];
					
					if (notesViewBean != null && notesViewBean.ViewNames != null && notesViewBean.ViewNames.Count > 0)
					{
						viewListRow = OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertViewList.NewConvertViewListRow();

						viewListRow.FormID			= fListRow.FormID;

						viewListRow.ConvertView	= true;
						viewListRow.ThreadFormat	= false;

						viewListRow.NtsViewName	= ((String)notesViewBean.ViewNames[0]);
						viewListRow.SpsViewName	= ((String)notesViewBean.ViewNames[0]);
					
						viewListRow.SetParentRow(fListRow);
						OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertViewList.AddConvertViewListRow(viewListRow);
					
						blStatus = true;
					}
				}
				

				// デフォルト：SharePointリストフィールドビューリスト
				Microsoft.VisualBasic.Collection colSPViewNames = CommonFunctions.ConvertTemplateElementView(fListRow.SpsListTemplateName);

				// デフォルト：SharePointリストフィールドビューリスト
				foreach(string view in colSPViewNames)
				{
					viewListRow				= OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertViewList.NewConvertViewListRow();
					viewListRow.FormID		= fListRow.FormID;
					
					// ビュー変換しない
					viewListRow.ConvertView	= false;

					// スレッド表示しない
					viewListRow.ThreadFormat	= false;

					// リスト
					viewListRow.ListViewCreate	= false;

					// Notes名
					viewListRow.NtsViewName = view;

					// OSS名
					viewListRow.SpsViewName = view;
					
					viewListRow.SetParentRow(fListRow);
					OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertViewList.AddConvertViewListRow(viewListRow);
					
					blStatus = true;
				}
			}

			return blStatus;
		}

		/// <summary>
		/// Notes用フォームインデックスよりSharepointリストを作成、ビューを作成する。
		/// </summary>
		/// <param name="ntsFormBean">フォームインデックス</param>
		/// <param name="fListRow">フォーム</param>
		/// <returns>成功ステータス</returns>
		protected virtual SPList CreateSPSListAndView(NotesFormBean ntsFormBean, OSSConvertEntryDataSet.ConvertFormListRow fListRow)
		{
			// Chooses among five cases. A missing list with no create flag is an error. A missing
			// list with the create flag is created. An existing list with the create flag is
			// deleted and recreated if ListAddErrorContinue is set, and is an error otherwise. An
			// existing list without the create flag is updated. Views are then built for the
			// resulting list. Every failure is logged and returns null, and the caller counts null
			// as one error.
			NotesViewBean notesViewBean;

			SPList spsList			= null;
			SPView spsView			= null;

			ViewAccessor vAccessor	= null;

			bool blListViewCreate	= false;

			// A row not flagged for conversion is logged and returns null, which
			// ExecuteDesignConvert counts as an error.
			if (fListRow.ConvertForm)
			{
				try
				{
					spsList = this._AccOSSList.GetList(fListRow.SpsListName);

					if (spsList == null)
					{
						// リストが存在していない場合の処理
						if (!fListRow.SpsListCreate)
						{
							this._Logger.WriteEntry(LogLevel.Normal, LogMessageType.Field, fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Error, "CreateSPSListAndView()", "リストが存在しませんが、新規作成モードではありません。");
							spsList = null;
						}
						else
						{
							// リスト未存在かつ新規作成モードの場合
							this._Logger.WriteEntry(LogLevel.Detail, LogMessageType.Field, fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Information, "CreateSPSListAndView()", "リストを新規作成します。");
							spsList = this.CreateSPSList(ntsFormBean, fListRow);
						}
					}
					else if(fListRow.SpsListCreate && this._TargetEntry.ListAddErrorContinue)
					{
						// リスト存在するが同じ名前で作成する場合、リストを削除するオプションがONの場合
						this._Logger.WriteEntry(LogLevel.Detail, LogMessageType.Field, fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Information, "CreateSPSListAndView()", "既存リストを削除します。");
						this._AccOSSList.DeleteList(fListRow.SpsListName);
						spsList = this.CreateSPSList(ntsFormBean, fListRow);
					}
					else if (fListRow.SpsListCreate)
					{
						// リストが存在し、新規作成モードだがリストを存在する場合にリストを削除しないモードの場合:エラー
						this._Logger.WriteEntry(LogLevel.Normal, LogMessageType.Field, fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Error, "CreateSPSListAndView()", "リストが存在していますが、新規作成モードになっています。対象となるSharePointのリストを削除後に再実行してください。");
						spsList = null;
					}
					else
					{
						// リスト存在し、新規作成モードでなければ、リスト及びフィールドは作られないため、取得できたリストをそのまま返す。
						this._Logger.WriteEntry(LogLevel.Detail, LogMessageType.Field, fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Information, "CreateSPSListAndView()", "リストは既に存在します。");
						spsList = this._AccOSSList.UpdateList(fListRow.SpsListName, fListRow, ntsFormBean, this._DbInfoBean.ReplicaID);
					}

					// Progress advances once for the list step whether or not it succeeded.
					this.ProgressDetailStepup();

					// リストが作成失敗している場合はその時点でリターンする
					if (spsList == null)
					{
						return null;
					}

					
					
					// アクセッサオブジェクトの初期化
					vAccessor = new ViewAccessor(spsList, this._Logger);


					// A view is built only when its row is flagged to convert and to create;
					// template views registered with creation off are passed over.
					foreach(OSSConvertEntryDataSet.ConvertViewListRow vrow in fListRow.GetConvertViewListRows())
					{

						try
						{
							blListViewCreate = vrow.ListViewCreate;
						}
						catch
						{
							blListViewCreate = true;
						}

						if(vrow.ConvertView)
						{

							if(blListViewCreate)
							{
								this._Logger.WriteEntry(LogLevel.Detail, LogMessageType.View, vrow.NtsViewName, vrow.SpsViewName, MessageLevel.Information, "CreateSPSListAndView()", "ビューを作成します。");
								notesViewBean = this.GetNotesView(vrow.NtsViewName);

								// A view name missing from the index, such as a calendar, is
								// logged as a warning and skipped without failing the list.
								if(notesViewBean != null)
								{
									try
									{
										spsView = vAccessor.CreateView(
																			vrow.SpsViewName,
																			notesViewBean,
																			fListRow,
																			this._TargetEntry.ViewAddErrorContinue,
																			vrow.ThreadFormat
																		);
									}
									catch
									{
										spsView = null;
									}

									if (spsView == null)
									{
										// One failed view makes the whole call return null even
										// though the list already exists, so the caller counts an
										// error and applies no ACL.
										return null;
									}
								}
								else
								{
									// 解析済みのビューに該当しない場合はコンバートできない
									this._Logger.WriteEntry(LogLevel.Detail, LogMessageType.View, vrow.NtsViewName, vrow.SpsViewName, MessageLevel.Warning, "CreateSPSListAndView()", "指定されたビューはSharePointにコンバートできないタイプです。");
								}

								this.ProgressDetailStepup();
							}

						}

					}


				}
				catch(Exception e)
				{
					this._Logger.WriteException(LogLevel.Normal, LogMessageType.Field, fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Error, "CreateSPSListAndView()", e);
					spsList = null;
				}
			}
			else
			{
				this._Logger.WriteEntry(LogLevel.Normal,LogMessageType.Field,fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Information, "CreateSPSListAndView()", "変換フラグがOFFのためスキップします。");
			}
			
			return spsList;
		}

		/// <summary>
		/// Notes用フォームインデックスよりSharepointリスト＋ビューをデフォルト値の設定に従って作成する。
		/// </summary>
		/// <param name="ntsFormBean">フォームインデックス</param>
		/// <param name="fListRow">フォーム</param>
		/// <returns>成功ステータス</returns>
		protected virtual SPList CreateSPSListAndViewDefault(NotesFormBean ntsFormBean, OSSConvertEntryDataSet.ConvertFormListRow fListRow)
		{
			// Same flow as CreateSPSListAndView, with three differences: a missing list with no
			// create flag logs an error and leaves the result null; creating a list sets
			// _IsCreatedListNow; and an existing list with the create flag is an error only while
			// _IsCreatedListNow is false, otherwise it is updated.
			NotesViewBean notesViewBean;

			SPList	spsList	= null;
			SPView	spsView	= null;

			bool blListViewCreate	= false;

			ViewAccessor vAccessor	= null;
			


			// 変換フラグがONの場合のみ処理を実施する
			if (fListRow.ConvertForm)
			{

				try
				{
					spsList = this._AccOSSList.GetList(fListRow.SpsListName);

					if (spsList == null)
					{
						// リストが存在していない場合の処理
						if (!fListRow.SpsListCreate)
						{
							// ユーザーがテンプレートの作成を望まなかった場合
							this._Logger.WriteEntry(LogLevel.Normal, LogMessageType.Field, fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Error, "CreateSPSListAndViewDefault()", "デフォルトリストが存在しませんが、新規作成モードではありません。");
						}
						else
						{
							// リスト未存在かつ新規作成モードの場合
							this._Logger.WriteEntry(LogLevel.Detail, LogMessageType.Field, fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Information, "CreateSPSListAndViewDefault()", "デフォルトリストを新規作成します。");
							spsList					= this.CreateSPSList(ntsFormBean, fListRow);

							// 新規作成モードの場合はリストが既に存在しているが内容が空のリストでしかなく
							// 退避する値が何もないため、戻り値に退避する値はない値とセット
							this._IsCreatedListNow	= true;
						}
					}
					else if(fListRow.SpsListCreate && this._TargetEntry.ListAddErrorContinue)
					{
						// リスト存在するが、同じ名前のリストを作成する場合かつ、
						// リストを削除するオプションがONの場合
						this._Logger.WriteEntry(LogLevel.Detail, LogMessageType.Field, fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Information, "CreateSPSListAndViewDefault()", "既存リストを削除します。");
						this._AccOSSList.DeleteList(fListRow.SpsListName);
						spsList					= this.CreateSPSList(ntsFormBean, fListRow);
					}
					else if (fListRow.SpsListCreate
						&& !this._IsCreatedListNow)
					{
						// リストが存在し、新規作成モードだが既に新規作成したリストではない場合: NG
						this._Logger.WriteEntry(LogLevel.Normal, LogMessageType.Field, fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Error, "CreateSPSListAndViewDefault()", "リストが存在していますが、新規作成モードになっています。対象となるSharePointのリストを削除後に再実行してください。");
						spsList = null;
					}
					else
					{
						// 単一モードで作成する時のデフォルトリストの場合でリストが存在する場合で、フラグが新規作成モードの場合以外
						// リスト存在し、対象リストが作成中の新規リスト以外ならばそのまま返す。
						this._Logger.WriteEntry(LogLevel.Detail, LogMessageType.Field, fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Information, "CreateSPSListAndViewDefault()", "リストは既に存在します。");
						spsList					= this._AccOSSList.UpdateList(fListRow.SpsListName, fListRow, ntsFormBean, this._DbInfoBean.ReplicaID);
					}

					this.ProgressDetailStepup();

					// リストが作成失敗している場合はその時点でリターンする
					if (spsList == null)
					{
						return null;
					}

					vAccessor =new ViewAccessor(spsList, this._Logger);

					// Every view row flagged to convert and create is built here; a failed or null
					// view returns null for the whole call.
					foreach(OSSConvertEntryDataSet.ConvertViewListRow vrow in fListRow.GetConvertViewListRows())
					{
						try
						{
							blListViewCreate = vrow.ListViewCreate;
						}
						catch
						{
							blListViewCreate = true;
						}

						if(vrow.ConvertView)
						{
							if(blListViewCreate)
							{
								this._Logger.WriteEntry(LogLevel.Detail, LogMessageType.View, vrow.NtsViewName, vrow.SpsViewName, MessageLevel.Information, "CreateSPSListAndView()", "ビューを作成します。");

								notesViewBean		= this.GetNotesView(vrow.NtsViewName);
								
								try
								{
									spsView = vAccessor.CreateView(
										vrow.SpsViewName,
										notesViewBean,
										fListRow,
										this._TargetEntry.ViewAddErrorContinue,
										vrow.ThreadFormat
										);
								}
								catch
								{
									spsView = null;
								}

								if (spsView == null)
								{
									return null;
								}

								this.ProgressDetailStepup();
							}
						}
					}
				}
				catch(Exception e)
				{
					this._Logger.WriteException(LogLevel.Normal, LogMessageType.Field, fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Error, "CreateSPSListAndViewDefault()", e);
					spsList = null;
				}
			}
			else
			{
				this._Logger.WriteEntry(LogLevel.Normal, LogMessageType.Field, fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Information, "CreateSPSListAndView()", "デフォルトリストの変換フラグがOFFのためスキップします。");
			}
			
			return spsList;
		}
	

		/// <summary>
		/// Notes用フォームインデックスよりSharepointリスト＋ビューをマージリストの設定に従って作成しデフォルトリストにマージを行う。
		/// </summary>
		/// <param name="ntsFormBean">フォームインデックス</param>
		/// <param name="fListRow">フォーム</param>
		/// <returns>成功ステータス</returns>
		protected virtual SPList CreateSPSListAndViewMerge(NotesFormBean ntsFormBean, OSSConvertEntryDataSet.ConvertFormListRow fListRow, NotesFormBean ntsDefaultFormBean, OSSConvertEntryDataSet.ConvertFormListRow fDefaultListRow)
		{
			// Merging does not create a list. It updates the default form's list, named by
			// fDefaultListRow, with the merged form's row and parsed design, and returns that list
			// or null.
			SPList spsList	= null;

			// 変換フラグがONの場合のみ処理を実施する

			if (fListRow.ConvertForm)
			{
				try
				{
					# region マージ先のリスト
					// The target is looked up by the default row's list name, so the default list
					// must already exist from the earlier step in ExecuteDesignConvert.
					spsList = this._AccOSSList.GetList(fDefaultListRow.SpsListName);

					if (spsList == null)
					{
						// マージしようとしているリストが存在しないためエラー
						this._Logger.WriteEntry(LogLevel.Normal, LogMessageType.Field, fDefaultListRow.NtsFormName, fDefaultListRow.SpsListName, MessageLevel.Error, "CreateSPSListAndViewMerge()", "マージしようとしているリストが存在しません。");
						spsList = null;
						return null;
					}
					else
					{
						try
						{
							spsList					= this._AccOSSList.UpdateList(fDefaultListRow.SpsListName, fListRow, ntsFormBean, this._DbInfoBean.ReplicaID);
						}
						catch (Exception e)
						{
							// The caller counts a null result as merged, so the failure is
							// logged and counted as an error here.
							this._Logger.WriteException(LogLevel.Normal, LogMessageType.Field, fListRow.NtsFormName, fDefaultListRow.SpsListName, MessageLevel.Error, "CreateSPSListAndViewMerge()", e);
							this._Error++;
							spsList					= null;
						}
					}

					this.ProgressDetailStepup();

					// リストが作成失敗している場合はその時点でリターンする
					if (spsList == null)
					{
						return null;
					}
					#endregion
					
					// デフォルトリスト段階でビュー作成はしているため、ビューの作成は不要
				}
				catch
				{
					// Any other exception in this block is swallowed and yields null, which the
					// caller still counts as merged.
					spsList = null;
				}
			}
			else
			{
				this._Logger.WriteEntry(LogLevel.Normal, LogMessageType.Field, fListRow.NtsFormName, fDefaultListRow.SpsListName, MessageLevel.Information, "CreateSPSListAndViewMerge()", "マージするリストの変換フラグがOFFのためスキップします。");
			}
			
			return spsList;
		}	

		/// <summary>
		/// Notes用フォームの定義に沿ってSharePointリストを作成する
		/// </summary>
		/// <param name="ntsFormBean">フォームファイルのインデックス</param>
		/// <param name="fListRow">フォーム行</param>
		/// <returns>結果</returns>
		protected virtual SPList CreateSPSList(NotesFormBean ntsFormBean, OSSConvertEntryDataSet.ConvertFormListRow fListRow)
		{
			// Creates a new list from the profile row. Returns null after logging if the template
			// type cannot be parsed or creation fails.
			SPListTemplateType spListTemplateType	= SPListTemplateType.GenericList;
			SPList spList				= null;
			string strMess				= String.Empty;
			string strDesc				= String.Empty;

			try
			{
				//---------------------------
				// リストテンプレートの変換
				//---------------------------
				spListTemplateType			= (SPListTemplateType)Enum.Parse(typeof(SPListTemplateType), fListRow.SpsListTemplateType);

				// When a replica ID is known, it is appended to the list description. For example,
				// description "Orders" with replica ID "R1" becomes "Orders\nNotesレプリカID = R1";
				// with no description the text is just the replica line.
				if (this._DbInfoBean.ReplicaID != null
					&& this._DbInfoBean.ReplicaID != "")
				{
					strMess = "NotesレプリカID = " + this._DbInfoBean.ReplicaID;
				}
				else
				{
					strMess = "";
				}


				strDesc = fListRow.SpsListDesc;
			
				if(strDesc != null
					&& strDesc != "")
				{
					strDesc = strDesc + "\n" + strMess;
				}
				else
				{
					strDesc = strMess;
				}

				switch(spListTemplateType)
				{
					// Picture and document libraries use the CreateList overload that takes two
					// extra flags; every other template type uses the shorter overload.
					case SPListTemplateType.PictureLibrary:
					case SPListTemplateType.DocumentLibrary:
						spList	= this._AccOSSList.CreateList(
																fListRow.SpsListName, 
																strDesc, 
																fListRow.SpsListQuickLaunch,
																spListTemplateType,
																true,
																true,
																fListRow,
																ntsFormBean
															);
						break;
					default:
						spList	= this._AccOSSList.CreateList(
																fListRow.SpsListName, 
																strDesc, 
																fListRow.SpsListQuickLaunch, 
																spListTemplateType, 
																fListRow, 
																ntsFormBean
															);
						break;
				}

				
			}
			catch(Exception e)
			{
				this._Logger.WriteException(LogLevel.Normal, LogMessageType.Field, fListRow.NtsFormName, fListRow.SpsListName, MessageLevel.Error, "CreateSPSList()", e);
				spList = null;
			}

			return spList;

		}
		
		/// <summary>
		/// Handler for ListAccessor.CreatedField, wired up in ExecuteDesignConvert: each created
		/// field advances the detail progress by one step.
		/// </summary>
		private void _AccOSSList_CreatedField()
		{
			this.ProgressDetailStepup();
		}
		#endregion
	}
}
