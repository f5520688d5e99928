/*
 * Converts a NotesViewBean's layout columns into a SharePoint view on the list supplied through
 * the constructor or MyList. CreateView first looks for a view with the requested name and either
 * returns it or deletes it for re-creation. It then walks the layout columns twice: once to build
 * a CAML GroupBy of up to two categorized fields, and once to collect display fields and an
 * OrderBy of up to two sort keys. SetDefaultViewField adds standard columns the layout lacked and
 * that are not grouped, matching names through CheckViewField, CheckCategoryField and the alias
 * arrays. Discussion boards get a clone of a built-in thread or flat view, other lists a new view
 * from Views.Add; failures are logged and give null.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using Microsoft.SharePoint;

using MOSSConverter.ConverterSchemas;
using MOSSConverter.MOSSAccessors.Beans;
using MOSSConverter.MOSSAccessors.Designs;
using ConvertFormListRow = MOSSConverter.ConverterSchemas.OSSConvertEntryDataSet.ConvertFormListRow;

namespace MOSSConverter.MOSSAccessors
{
	public class ViewAccessor
	{
		#region メンバ

		#region 定数
		/// <summary>
		/// Row limit passed both to Clone for discussion boards and to Views.Add for other lists,
		/// so every view built here pages at 30 rows.
		/// </summary>
		private const uint VIEW_ROW_LIMIT = 30;
		#endregion

		#region メンバ変数
		/// <summary>
		/// List that views are read, deleted and added on; it must be set before CreateView, whose
		/// first use of it, reading Views, sits outside any try, so a null list throws to the
		/// caller instead of being logged.
		/// </summary>
		private SPList _MyList = null;											// SPList
		/// <summary>
		/// Every CreateView path writes through this logger, so it must be set as well.
		/// </summary>
		private LogWriter _Logger = null;										// Logger
		/// <summary>
		/// True only after CreateView found a same-named view and returned it unchanged; set false
		/// when the view is missing, deleted for re-creation, or the lookup fails.
		/// </summary>
		private bool _IsViewExists = false;										//ビューの存在識別プロパティ

		#region タイトルフィールド名
		/// <summary>
		/// Each alias array lists the names counted as one standard column. CheckViewField compares
		/// view field names against them exactly, and CheckCategoryField looks each one up as a
		/// grouping key, so a name added here changes both the "already shown" and the "already
		/// grouped" decision.
		/// </summary>
		private string[] _Titles = {	
										"件名",
										"タイトル",
										"Title",
										"LinkTitle"
									};
		#endregion

		#region 作成者フィールド名
		private string[] _Authors = {	
										"作成者",
										"投稿者",
										"Author"
									};
		#endregion

		#region 作成日フィールド名
		private string[] _Creates = {	
										"作成日",
										"作成日時",
										"Created_x0020_Date",
										"投稿日",
										"投稿日時",
										"Created"
									};			
		#endregion

		#region 更新日フィールド名
		/// <summary>
		/// Declared without a modifier, which for a class field still means private.
		/// </summary>
		string[] _Modifies = {	
									"更新日",
									"更新日時",
									"Modified",
									"最終更新日時"
								 };	
		#endregion


		#endregion

		#region プロパティ
		/// <summary>
		/// Microsoft.SharePoint.SPListオブジェクト 参照プロパティ
		/// </summary>
		public SPList MyList
		{
			set { _MyList = value; }
		}

		/// <summary>
		/// MOSSConverter.ConverterShemas.LogWriterオブジェクト　参照プロパティ
		/// </summary>
		public LogWriter Logger
		{
			set { _Logger = value; }
		}

		public bool IsViewExists
		{
			get { return _IsViewExists; }
		}
		#endregion

		#endregion

		#region コンストラクタ

		/// <summary>
		/// 標準コンストラクタ
		/// </summary>
		public ViewAccessor()
		{
			_MyList = null;
			_Logger = null;
		}
		/// <summary>
		/// Chains to the parameterless constructor and then overwrites its null assignments,
		/// leaving the accessor ready without setting MyList and Logger separately.
		/// </summary>
		public ViewAccessor(SPList myList, LogWriter logger) : this()
		{
			_MyList = myList;
			_Logger = logger;
		}
		#endregion

		#region processing methods
		/// <summary>
		/// ディフォルトビューのチェック(既定でデフォルトが表示されない不具合対応)
		/// </summary>
		/// <param name="myViewFields">ビューフィールドコレクション</param>
		/// <param name="htCategorize">カテゴライズされていないフィールド名のハッシュ</param>
		/// <param name="bThreading">スレッド情報設定フラグ</param>
		private void SetDefaultViewField(
											StringCollection myViewFields, 
											Hashtable htCategorize,
											bool bThreading)
		{
			// サブフォルダ生成エラー対応
			int intCnt = 0;
			// intCnt and bInsert are used only to place the attachments column when a title column
			// is already present.
			bool bInsert = false;
			//ビューのデフォルトフィールドの存在チェック結果
			bool bExistsDefTitleField = true;
			// Each flag starts true, meaning "still to be added"; the scan below sets it false
			// once a matching field is found in myViewFields.
			bool bExistsDefAuthorField = true;
			bool bExistsDefCreatedField = true;
			bool bExistsDefModifiedField = true;
			bool bExistsDefLinkFilenameField = true;
			bool bExistsDefThumbnailField = true;
			bool bExistsDefDocIconField = true;
			string strInternalName = "";
			string strAttachmentsInternalName = "";

			// The scan clears flags for columns already present, then each flag still set appends
			// that column's internal name to myViewFields in place; this is the same collection
			// CreateView later uses for the view. Title, author, created and modified are also
			// skipped when CheckCategoryField finds them grouped.
			try
			{
				//メールビューのデフォルトフィールドすべてをチェックする
				foreach (string strViewFieldName in myViewFields)
				{
					// タイトルフィールドの存在チェック
					if (CheckViewField(strViewFieldName
										, ViewCheckType.Title))
					{
						// タイトルフィールドが存在した場合は、
						// すでにデフォルトのビューにタイトルが存在していたことになる
						// 登録チェックフラグを降ろす
						bExistsDefTitleField = false;
						continue;
					}

					// 作成者フィールドの存在チェック
					if (CheckViewField(strViewFieldName
										, ViewCheckType.Author))
					{
						// 作成者フィールドが存在した場合は、
						// すでにデフォルトのビューに作成者フィールドが存在していたことになる
						// 登録チェックフラグを降ろす
						bExistsDefAuthorField = false;
						continue;
					}

					// 作成日フィールドの存在チェック
					if (CheckViewField(strViewFieldName
										, ViewCheckType.Created))
					{
						// 作成日フィールドが存在した場合は、
						// すでにデフォルトのビューに作成日フィールドが存在していたことになる
						// 登録チェックフラグを降ろす
						bExistsDefCreatedField = false;
						continue;
					}

					// 更新日フィールドの存在チェック
					if (CheckViewField(strViewFieldName
										, ViewCheckType.Modified))
					{
						// 更新日フィールドが存在した場合は、
						// すでにデフォルトのビューに更新日フィールドが存在していたことになる
						// 登録チェックフラグを降ろす
						bExistsDefModifiedField = false;
						continue;
					}

					// ドキュメントライブラリ・画像ライブラリ(リンク項目フィールド)存在チェック
					if (strViewFieldName == "名前")
					{
						// "名前" and "LinkFilename" count as the link column only on document and
						// picture libraries; on other lists the name is skipped without clearing a
						// flag, and the library-only columns are never added there.
						if ((_MyList.BaseTemplate == 
								SPListTemplateType.DocumentLibrary) ||
							(_MyList.BaseTemplate == 
								SPListTemplateType.PictureLibrary))
						{
							bExistsDefLinkFilenameField = false;
						}
						continue;
					}
					if (strViewFieldName == "LinkFilename")
					{
						if ((_MyList.BaseTemplate == 
								SPListTemplateType.DocumentLibrary) ||
							(_MyList.BaseTemplate == 
								SPListTemplateType.PictureLibrary))
						{
							bExistsDefLinkFilenameField = false;
						}
						continue;
					}

					// 画像ライブラリ(サムネイル項目)存在チェック
					if (strViewFieldName == "縮小表示")
					{
						// The thumbnail flag is cleared only for picture libraries, the only list
						// type that adds it below.
						if (_MyList.BaseTemplate == 
								SPListTemplateType.PictureLibrary)
						{
							bExistsDefThumbnailField = false;
						}
						continue;
					}
					if (strViewFieldName == "Thumbnail")
					{
						if (_MyList.BaseTemplate == 
								SPListTemplateType.PictureLibrary)
						{
							bExistsDefThumbnailField = false;
						}
						continue;
					}

					// ドキュメントライブラリ・画像ライブラリ(ドキュメントアイコン項目)存在チェック
					if (strViewFieldName == "種類")
					{
						if ((_MyList.BaseTemplate == 
								SPListTemplateType.DocumentLibrary) ||
							(_MyList.BaseTemplate == 
								SPListTemplateType.PictureLibrary))
						{
							bExistsDefDocIconField = false;
						}
						continue;
					}
					if (strViewFieldName == "DocIcon")
					{
						if ((_MyList.BaseTemplate == 
								SPListTemplateType.DocumentLibrary) ||
							(_MyList.BaseTemplate == 
								SPListTemplateType.PictureLibrary))
						{
							bExistsDefDocIconField = false;
						}
					}

				}

				//ビューのデフォルトフィールド追加チェックがtrueの(≒ビューのデフォルトフィールドが存在しない)場合は、
				//ビューのデフォルトフィールドの追加処理を行う（但しNotes側でカテゴライズされているフィールドは除く）
				//①タイトル
				if (bExistsDefTitleField)
				{
					// CheckCategoryField returns true when no title alias is a grouping key, so a
					// grouped title is not added a second time as a column.
					if (CheckCategoryField(htCategorize, ViewCheckType.Title))
					{
						//タイトルフィールドの取得
						strInternalName = DesignUtilities.GetInternalName(_MyList, "件名");
						// On a discussion board with thread display off, a "Threading" column
						// becomes "BodyAndMore", the same substitution CreateView applies to
						// layout columns.
						if ((_MyList.BaseTemplate == 
								SPListTemplateType.DiscussionBoard) &&
								(strInternalName == "Threading") && !(bThreading))
						{
							// スレッドフィールドかつスレッド非表示の場合
							strInternalName = "BodyAndMore";
						}
						// An empty internal name means the display name was not found, so "タイトル"
						// is tried next; the same "" test marks "not found" throughout.
						if (strInternalName == "")
						{
							strInternalName = DesignUtilities.GetInternalName(_MyList, "タイトル");
						}

						if (strInternalName != "")
						{
							//添付ファイルフィールドの取得
							strAttachmentsInternalName = DesignUtilities.GetInternalName(_MyList, "添付ファイル");
							// When the list has an attachments column it is added just ahead of
							// the title in field order.
							if (strAttachmentsInternalName != "")
							{
								//添付ファイルフィールドの登録
								myViewFields.Add(strAttachmentsInternalName);
							}
							myViewFields.Add(strInternalName);
						}
					}
				}
				else
				{
					// 添付ファイルフィールド（暗黙に表示する）
					strAttachmentsInternalName = DesignUtilities.GetInternalName(_MyList, "添付ファイル");
					// With a title already present, the attachments column is inserted only if a
					// LinkTitle field exists and the attachments field is not already in the
					// collection (compared case-insensitively).
					if (strAttachmentsInternalName != "")
					{
						intCnt = 0;
						bInsert = false;
						// intCnt counts the non-LinkTitle fields seen before the loop ends. For
						// [Author, LinkTitle, Created] it ends at 2, giving [Author, LinkTitle,
						// attachments, Created]. Meeting the attachments field anywhere stops the
						// loop with bInsert false.
						foreach (string strViewName in myViewFields)
						{
							// 件名が取り込んだ場合のアイテム挿入位置調整
							if (strViewName.ToUpper() == "LINKTITLE")
							{
								bInsert = true;
							}
							else
							{
								// 添付フィールドが既に取り込まれている場合は
								// 取込み対象外にする
								if (strViewName.ToUpper() == strAttachmentsInternalName.ToUpper())
								{
									bInsert = false;
									break;
								}
								intCnt++;
							}
						}
						// 添付ファイルフィールドの強制表示
						if (bInsert == true)
						{
							myViewFields.Insert(intCnt, strAttachmentsInternalName);
						}
					}
				}

				//②作成者
				if ((bExistsDefAuthorField) && (CheckCategoryField(htCategorize, 
																	ViewCheckType.Author)))
				{
					// Tries "作成者", then "投稿者"; the author column is added only if one resolves.
					strInternalName = DesignUtilities.GetInternalName(_MyList, "作成者");
					if (strInternalName == "")
					{
						strInternalName = DesignUtilities.GetInternalName(_MyList, "投稿者");
					}
					if (strInternalName != "")
					{
						myViewFields.Add(strInternalName);
					}
				}

				//③作成日
				if ((bExistsDefCreatedField) && (CheckCategoryField(htCategorize, 
																	ViewCheckType.Created)))
				{
					// Document and picture libraries skip "作成日" and start at "作成日時"; other lists
					// try "作成日" first. "投稿日" and "投稿日時" follow, and the first non-empty internal
					// name is used.
					if ((_MyList.BaseTemplate != 
							SPListTemplateType.DocumentLibrary) &&
						(_MyList.BaseTemplate != 
							SPListTemplateType.PictureLibrary))
					{
						// ドキュメントライブラリ,画像ライブラリ以外の場合
						strInternalName = DesignUtilities.GetInternalName(_MyList, "作成日");
					}
					else
					{
						strInternalName = "";
					}
					if (strInternalName == "")
					{
						strInternalName = DesignUtilities.GetInternalName(_MyList, "作成日時");
					}
					if (strInternalName == "")
					{
						strInternalName = DesignUtilities.GetInternalName(_MyList, "投稿日");
					}
					if (strInternalName == "")
					{
						strInternalName = DesignUtilities.GetInternalName(_MyList, "投稿日時");
					}
					if (strInternalName != "")
					{
						myViewFields.Add(strInternalName);
					}
				}

				//④更新日
				if ((bExistsDefModifiedField) && (CheckCategoryField(htCategorize, 
																	ViewCheckType.Modified)))
				{
					// Non-library lists try "更新日" and then "更新日時"; document and picture libraries
					// are reset to "" in both blocks, so for them only "最終更新日時" is tried.
					if ((_MyList.BaseTemplate != 
							SPListTemplateType.DocumentLibrary) &&
						(_MyList.BaseTemplate != 
							SPListTemplateType.PictureLibrary))
					{
						// ドキュメントライブラリ,画像ライブラリ以外の場合
						strInternalName = DesignUtilities.GetInternalName(_MyList, "更新日");
					}
					else
					{
						strInternalName = "";
					}
					if ((_MyList.BaseTemplate != 
							SPListTemplateType.DocumentLibrary) &&
						(_MyList.BaseTemplate != 
							SPListTemplateType.PictureLibrary))
					{
						// ドキュメントライブラリ,画像ライブラリ以外の場合
						if (strInternalName == "")
						{
							strInternalName = DesignUtilities.GetInternalName(_MyList, "更新日時");
						}
					}
					else
					{
						strInternalName = "";
					}
					if ((_MyList.BaseTemplate == 
							SPListTemplateType.DocumentLibrary) ||
						(_MyList.BaseTemplate == 
							SPListTemplateType.PictureLibrary))
					{
						// ドキュメントライブラリ,画像ライブラリの場合
						if (strInternalName == "")
						{
							strInternalName = DesignUtilities.GetInternalName(_MyList, "最終更新日時");
						}
					}
					if (strInternalName != "")
					{
						myViewFields.Add(strInternalName);
					}
				}

				//⑤種類(ドキュメントアイコン項目)
				if (bExistsDefDocIconField)
				{
					// The document icon column is added by its literal internal name, without a
					// GetInternalName lookup, and only on document or picture libraries.
					if ((_MyList.BaseTemplate == 
							SPListTemplateType.DocumentLibrary) ||
						(_MyList.BaseTemplate == 
							SPListTemplateType.PictureLibrary))
					{
						myViewFields.Add("DocIcon");
					}
				}

				//⑥画像(サムネイル項目)
				if ((bExistsDefThumbnailField) && (_MyList.BaseTemplate == 
											SPListTemplateType.PictureLibrary))
				{
					myViewFields.Add("Thumbnail");
				}

				//⑦名前（リンク項目）
				if (bExistsDefLinkFilenameField)
				{
					// Document libraries get LinkFilename; picture libraries get NameOrTitle and
					// RequiredField instead. Other list types get neither.
					if (_MyList.BaseTemplate == 
						SPListTemplateType.DocumentLibrary)
					{
						myViewFields.Add("LinkFilename");
					}
					else if (_MyList.BaseTemplate == 
								SPListTemplateType.PictureLibrary)
					{
						myViewFields.Add("NameOrTitle");
						myViewFields.Add("RequiredField");
					}
				}

			}
			catch (Exception ex)
			{
				// Only the message is kept; CreateView's outer catch logs this and returns null,
				// so any failure here means no view is produced.
				throw (new InvalidOperationException(ex.Message));
			}
		}

		/// <summary>
		/// ビューの指定フィールドの存在チェック
		/// </summary>
		/// <param name="strFieldName"></param>
		/// <param name="chkType"></param>
		/// <returns>指定したフィールドが存在したか否か</returns>
		private bool CheckViewField(string strFieldName, ViewCheckType chkType)
		{
			bool bExists = false;
			string[] strFields = null;

			// Picks the alias array for chkType; an enum value without a case leaves strFields
			// null and throws below.
			switch (chkType)
			{
				// ビューフィールドタイトルチェック
				case ViewCheckType.Title:
					strFields = _Titles;
					break;
				// ビューフィールド作成者チェック
				case ViewCheckType.Author:
					strFields = _Authors;
					break;
				// ビューフィールド作成日チェック
				case ViewCheckType.Created:
					strFields = _Creates;
					break;
				// ビューフィールド更新日チェック
				case ViewCheckType.Modified:
					strFields = _Modifies;
					break;
			}
			if (strFields != null)
			{
				foreach (string strViewField in strFields)
				{
					// Exact, case-sensitive comparison, so "title" would not match "Title".
					if (strViewField == strFieldName)
					{
						bExists = true;
						break;
					}
				}
			}
			else
			{
				throw (new System.InvalidOperationException("指定されたフィールドタイプが存在しません。"));
			}

			return bExists;
		}
		/// <summary>
		/// カテゴライズされていないフィールド存在チェック
		/// </summary>
		/// <param name="htCategorize">カテゴライズされていないフィールド名のハッシュ</param>
		/// <param name="chkType">カテゴライズされていないフィールドチェックタイプ</param>
		/// <returns>true:存在しなかった false:存在した</returns>
		private bool CheckCategoryField(Hashtable htCategorize, ViewCheckType chkType)
		{
			object objField = null;
			// Starts true, meaning no alias is grouped; the first alias present as a key in
			// htCategorize makes it false.
			bool bFlag = true;
			string[] strFields = null;

			switch (chkType)
			{
				// ビューフィールドタイトルチェック
				case ViewCheckType.Title:
					strFields = _Titles;
					break;
				// ビューフィールド作成者チェック
				case ViewCheckType.Author:
					strFields = _Authors;
					break;
				// ビューフィールド作成日チェック
				case ViewCheckType.Created:
					strFields = _Creates;
					break;
				// ビューフィールド更新日チェック
				case ViewCheckType.Modified:
					strFields = _Modifies;
					break;
			}
			if (strFields != null)
			{
				foreach (string strField in strFields)
				{
					try
					{
						// A missing key gives null from the Hashtable indexer rather than an
						// exception; the empty catch skips any lookup error and moves on to the
						// next alias.
						objField = htCategorize[strField];
						if (objField != null)
						{
							bFlag = false;
							break;
						}
					}
					catch
					{
					}
				}
			}
			else
			{
				throw (new System.InvalidOperationException("指定されたフィールドタイプが存在しません。"));
			}
			return bFlag;
		}
		#endregion
		#region public methods

		/// <summary>
		/// SPViewに対する指定したビューの登録
		/// </summary>
		/// <param name="strViewName">登録ビュー名</param>
		/// <param name="ntsViewBean">ビュー情報ビーン</param>
		/// <param name="formListRow">フォームリスト情報</param>
		/// <param name="bReCreateView">同一名称ビュー存在時再作成</param>
		/// <param name="bThreadView">スレッド表示フラグ</param>
		/// <returns>SPView(作成に失敗した場合はnull)</returns>
		public SPView CreateView(	
									string strViewName,
									NotesViewBean ntsViewBean,
									ConvertFormListRow formListRow,
									bool bReCreateView,
									bool bThreadView
								)
		{
			SPView NewView = null;			// 戻り値用ビュー
			SPView threadView = null;
			SPView threadViewSave = null;
			SPViewCollection views = null;						//ビューに含まれるビューコレクション
			SPViewFieldCollection newViewFields = null;			//新規ビューのビューフィールドコレクション
			StringCollection strViewFields = null;				//ビューフィールド名文字列コレクション
			StringBuilder sbGroup = null;						//カテゴリークエリー文字列ビルダー
			StringBuilder sbOrder = null;						//ソートクエリー文字列ビルダー
			StringBuilder sbGroups = null;						//カテゴリー・ソートクエリー文字列ビルダー
			Hashtable htCategorizedFields = null;				//カテゴリー適用フィールド文字列ハッシュ
			object objCategorizedField = null;
			int intOrderIndex = 0;								//並べ替えインデックス
			int intCategoryIndex = 0;							//カテゴリーインデックス
			bool bCategorized = false;							//カテゴリー作成フラグ
			bool bOrdered = false;								//並べ替え作成フラグ
			bool bExists = false;								// インデックス存在フラグ
			//ビューレイアウト情報用文字列

			string strListName = string.Empty;					//LN対フィールド名文字列
			string strFieldName = string.Empty;					//SharePoint対フィールド名文字列
			string strTitleName = string.Empty;					//フィールド説明文字列
			string strFormulaName = string.Empty;				//計算式フィールド名文字列
			string strUseFormulaName = null;					//計算式をフィールド名として扱う文字列
			string strMappedFieldName = string.Empty;			//フィールド名称変換情報文字列
			string strInternalName = string.Empty;				//SPフィールドの表示名
			// ビューの存在チェック
			views = _MyList.Views;

			// 表示フィールド用文字列コレクション
			strViewFields = new StringCollection();
			//条件文字列用文字列
			sbOrder = new StringBuilder();
			sbGroup = new StringBuilder();
			//並び替え・条件文字列用文字列
			sbGroups = new StringBuilder();

			//カテゴリー・ソートクエリー記憶ハッシュ
			htCategorizedFields = new Hashtable();

			// The code treats an ArgumentException from the name lookup as "no such view" and goes
			// on to build one. An existing view is returned as is when bReCreateView is false, or
			// deleted so a new view can take its name. Any other error is logged and null
			// returned.
			try
			{
				// ViewNames[0] is read for every log entry, so the bean needs at least one view
				// name.
				_Logger.WriteEntry(	
									LogWriter.LogLevel.Detail,
									LogWriter.LogMessageType.View,
									ntsViewBean.ViewNames[0].ToString(),
									strViewName,
									LogWriter.MessageLevel.Information,
									"CreateView()",
									"ビューの存在チェックを行います。");
				NewView = views[strViewName];
				_IsViewExists = true;
				if (bReCreateView)
				{
					_Logger.WriteEntry(	
										LogWriter.LogLevel.Detail,
										LogWriter.LogMessageType.View,
										ntsViewBean.ViewNames[0].ToString(),
										strViewName,
										LogWriter.MessageLevel.Information,
										"CreateView()",
										"既に同一名称のビューが存在します。再作成します。");
					// The old view is deleted before the new one is built, so if a later step
					// fails it is gone and null is returned.
					views.Delete(NewView.ID);
					NewView = null;
					_IsViewExists = false;
				}
				else
				{
					_Logger.WriteEntry(	
										LogWriter.LogLevel.Detail,
										LogWriter.LogMessageType.View,
										ntsViewBean.ViewNames[0].ToString(),
										strViewName,
										LogWriter.MessageLevel.Information,
										"CreateView()",
										"既に同一名称のビューが存在します。");
					return NewView;
				}
			}
			catch (ArgumentException)
			{
				_Logger.WriteEntry(	
									LogWriter.LogLevel.Detail,
									LogWriter.LogMessageType.View,
									ntsViewBean.ViewNames[0].ToString(),
									strViewName,
									LogWriter.MessageLevel.Information,
									"CreateView()",
									"ビューは存在しません。新規作成します。");
				NewView = null;
				_IsViewExists = false;
			}
			catch (Exception ex)
			{
				_Logger.WriteException(	
										LogWriter.LogLevel.Normal,
										LogWriter.LogMessageType.View,
										ntsViewBean.ViewNames[0].ToString(),
										strViewName,
										LogWriter.MessageLevel.Error,
										"CreateView()",
										ex);
				NewView = null;
				_IsViewExists = false;
				return NewView;
			}

			//スレッド表形式の生成
			try
			{
				_Logger.WriteEntry(	
									LogWriter.LogLevel.Detail,
									LogWriter.LogMessageType.View,
									ntsViewBean.ViewNames[0].ToString(),
									strViewName,
									LogWriter.MessageLevel.Information,
									"CreateView()",
									"カテゴリー情報を変換します。");

				// カテゴリー情報登録
				// <GroupBy Collapse="FALSE | TRUE" GroupLimit="number">  
				//		<FieldRef Name="ColName1" Ascending="TRUE | FALSE"/> 
				//		[<FieldRef Name="ColName2" Ascending="TRUE | FALSE"/>] 
				//	</GroupBy>  
				sbGroup.Append(@"<GroupBy Collapse=""TRUE"">");

				// intCategoryIndex is the next group slot, starting at 1, and advances only when
				// MakeGroupByFieldRef succeeds. After two successes it is 3, so every further
				// categorized column is skipped with a warning.
				intCategoryIndex = 1;
				foreach (NotesViewColumnBean LayoutInfo in ntsViewBean.LayoutInfos)
				{
					if (LayoutInfo.IsSortCategorize)
					{
						if (intCategoryIndex > 2)
						{
							// カテゴリーフィールドの最大値超え
							_Logger.WriteEntry(	
												LogWriter.LogLevel.Normal,
												LogWriter.LogMessageType.View,
												ntsViewBean.ViewNames[0].ToString(),
												strViewName,
												LogWriter.MessageLevel.Warning,
												"CreateView()",
												"グループ化の可能最大値(2個)に達しました。グループ化フィールド["
												+ LayoutInfo.ItemName + "]はグループ化できません。");
							continue;
						}
						//カテゴリーフィールド作成
						if ((LayoutInfo.Formula == null) || (LayoutInfo.Formula == ""))
						{
							if (DesignUtilities.MakeGroupByFieldRef(
																	formListRow,
																	LayoutInfo.ItemName,
																	sbGroup,
																	_MyList,
																	htCategorizedFields))
							{
								bCategorized = true;
								intCategoryIndex++;
							}
						}
						else
						{
							switch (LayoutInfo.Formula.ToUpper())
							{
								// 名前文字列
								case "@AUTHOR":
								case "@CREATED":
								case "@MODIFIED":
									// Substring(1) keeps the remaining case, so "@Created" gives
									// "Created", which on document and picture libraries becomes
									// "Created_x0020_Date".
									strTitleName = LayoutInfo.Formula.Substring(1);
									if ((_MyList.BaseTemplate == SPListTemplateType.DocumentLibrary) ||
										(_MyList.BaseTemplate == SPListTemplateType.PictureLibrary))
									{
										// ドキュメントライブラリまたは画像ライブラリの場合
										// 作成日時フィールドを置換
										if (strTitleName.ToUpper() == "CREATED")
										{
											strTitleName = "Created_x0020_Date";
										}
									}
									if (DesignUtilities.MakeGroupByFieldRef(
																			formListRow,
																			strTitleName,
																			sbGroup,
																			_MyList,
																			htCategorizedFields))
									{
										bCategorized = true;
										intCategoryIndex++;
									}
									break;
								// 計算式文字列
								default:
									if (DesignUtilities.MakeGroupByFieldRef(
																			formListRow,
																			LayoutInfo.Formula,
																			sbGroup,
																			_MyList,
																			htCategorizedFields))
									{
										_Logger.WriteEntry(	
															LogWriter.LogLevel.Normal,
															LogWriter.LogMessageType.View,
															ntsViewBean.ViewNames[0].ToString(),
															strViewName,
															LogWriter.MessageLevel.Warning,
															"CreateView()",
															"ビューフィールド[" + LayoutInfo.ItemName
															+ "] には計算式 [" + LayoutInfo.Formula
															+ "] が定義されていますが、計算式にフィールド名"
															+ "が指定されています。ビューのカテゴリとして登録します。");
										bCategorized = true;
										intCategoryIndex++;
									}
									break;
							}
						}
					}
				}
				// カテゴリ終了
				sbGroup.Append(@"</GroupBy>");

				_Logger.WriteEntry(	
									LogWriter.LogLevel.Detail,
									LogWriter.LogMessageType.View,
									ntsViewBean.ViewNames[0].ToString(),
									strViewName,
									LogWriter.MessageLevel.Information,
									"CreateView()",
									"並べ替え情報を変換します。");

				//並び替え情報登録
				// <OrderBy Override="FALSE | TRUE (0 OR 1次ソートしか指定できない)"> 
				//		<FieldRef Name="ColName1" Ascending="TRUE | FALSE"/> 
				//		[<FieldRef Name="ColName2" Ascending="TRUE | FALSE"/>] 
				//	</OrderBy>
				sbOrder.Append(@"<OrderBy Override=""TRUE"">");
				// A second pass over the same columns builds both the display field list, in
				// layout order, and up to two sort keys; intOrderIndex caps sorting the same way
				// intCategoryIndex caps grouping.
				intOrderIndex = 1;
				foreach (NotesViewColumnBean LayoutInfo in ntsViewBean.LayoutInfos)
				{
					//対象フィールド文字列の取得
					strListName = LayoutInfo.ItemName;			//LN対フィールド名
					strFieldName = LayoutInfo.Title;			//SharePoint対フィールド名
					strFormulaName = LayoutInfo.Formula;		//ビューフィールド計算式
					strUseFormulaName = null;				//取得したフィールド名文字列
					// A non-empty formula takes precedence over the column's ItemName as the name
					// to resolve.
					if ((strFormulaName == null) || (strFormulaName == ""))
					{
						//計算式が未定義の場合はタイトル名を使用する
						strUseFormulaName = strListName;
					}
					else if (strFormulaName.Length > 0)
					{
						//計算式が定義されている場合は、計算式をフィールド名として使用する
						strUseFormulaName = strFormulaName;
					}
					else
					{
						strUseFormulaName = strListName;
					}
					// A column with neither formula nor ItemName ends up as "" and is ignored
					// below.
					if ((strUseFormulaName == null) || (strUseFormulaName == ""))
					{
						strUseFormulaName = "";
					}
					else
					{
						// タイトルを対象フィールドとして使用している場合の名称置き換えチェック
						switch (strUseFormulaName.ToUpper())
						{
							// 名前文字列
							case "@AUTHOR":
							case "@CREATED":
							case "@MODIFIED":
								strUseFormulaName = strUseFormulaName.Substring(1);
								if ((_MyList.BaseTemplate == 
									SPListTemplateType.DocumentLibrary) ||
									(_MyList.BaseTemplate == 
									SPListTemplateType.PictureLibrary))
								{
									// ドキュメントライブラリまたは画像ライブラリの場合
									// 作成日時フィールドを置換
									if (strUseFormulaName.ToUpper() == "CREATED")
									{
										strUseFormulaName = "Created_x0020_Date";
									}
								}
								break;
						}
					}

					//フィールド名称文字列が定義されている場合は、2次ソート情報の登録
					if (strUseFormulaName != "")
					{
						// GetSPListFieldName maps the name through formListRow, and "" means no
						// mapping. Only "Created_x0020_Date" on a library is then kept as is.
						// Otherwise the column is dropped by the check below.
						strMappedFieldName = 
							DesignUtilities.GetSPListFieldName(formListRow, strUseFormulaName);
						if (strMappedFieldName == "")
						{
							if ((_MyList.BaseTemplate == 
										SPListTemplateType.DocumentLibrary) ||
								(_MyList.BaseTemplate == 
										SPListTemplateType.PictureLibrary))
							{
								// ドキュメントライブラリまたは画像ライブラリの場合
								// 作成日時フィールドを置換
								if (strUseFormulaName == "Created_x0020_Date")
								{
									strMappedFieldName = strUseFormulaName;
								}
							}
						}
						strInternalName = 
							DesignUtilities.GetInternalName(_MyList, strMappedFieldName);

						// Same Threading to BodyAndMore substitution as SetDefaultViewField, keyed
						// on bThreadView.
						if ((_MyList.BaseTemplate == 
									SPListTemplateType.DiscussionBoard) &&
								(strInternalName == "Threading") && !(bThreadView))
						{
							// スレッドフィールドかつスレッド非表示の場合
							strInternalName = "BodyAndMore";
						}

						// A column with a non-null entry under its mapped name in
						// htCategorizedFields is kept out of the display list. Sorting is decided
						// separately, so a grouped column can still be a sort key.
						if ((strMappedFieldName != "") && (strInternalName != ""))
						{
							// カテゴリー対象のフィールドかどうかのチェック
							try
							{
								objCategorizedField = htCategorizedFields[strMappedFieldName];
								if (objCategorizedField == null)
								{
									strViewFields.Add(strInternalName);
								}
							}
							catch (ArgumentException)
							{
								strViewFields.Add(strInternalName);
							}

							// Once two sort keys exist, the continue skips only sorting; the
							// column was already added to strViewFields above, so it is still
							// displayed.
							if (LayoutInfo.IsSort)
							{
								//並び替え条件作成
								if (intOrderIndex > 2)
								{
									// ソートフィールドの最大値超え
									_Logger.WriteEntry(	
														LogWriter.LogLevel.Normal,
														LogWriter.LogMessageType.View,
														ntsViewBean.ViewNames[0].ToString(),
														strViewName,
														LogWriter.MessageLevel.Warning,
														"CreateView()",
														"並べ替えに指定可能なフィールド数の最大値(2個)に達しました。" +
														"並び替えフィールド[" + strUseFormulaName
														+ "]は並び替えフィールドにできません。");
									continue;
								}
								// Ascending is passed as true unless the column is marked
								// descending.
								if (LayoutInfo.IsSortDescending)
								{
									DesignUtilities.MakeOrderByFieldRef(
																		strInternalName,
																		false,
																		sbOrder);
								}
								else
								{
									DesignUtilities.MakeOrderByFieldRef(
																		strInternalName,
																		true,
																		sbOrder);
								}
								intOrderIndex++;
								bOrdered = true;
							}
						}
					}
				}
				// ビューのデフォルトフィールド調立
				SetDefaultViewField(strViewFields, htCategorizedFields, bThreadView);

				// This runs after SetDefaultViewField has completed strViewFields. Discussion
				// boards start from a clone of the built-in "スレッド形式" view when thread display is
				// on, otherwise "フラット形式". The clone takes strViewName and the 30-row limit.
				if (_MyList.BaseTemplate == 
					SPListTemplateType.DiscussionBoard)
				{
					// スレッド情報の処理
					// スレッド表示ビューを取得
					if (bThreadView)
					{
						threadView = views["スレッド形式"];
					}
					else
					{
						threadView = views["フラット形式"];
					}
					// クローンの生成
					threadViewSave = threadView.Clone(strViewName, VIEW_ROW_LIMIT, true, false);
					// ビュークエリを取得
					strFormulaName = threadViewSave.Query;
					// The clone's own sort keys are kept by copying its query text from the first
					// "<FieldRef" up to "</OrderBy>" into sbOrder after the converted keys. For
					// "<OrderBy><FieldRef Name="A"/></OrderBy>" the text "<FieldRef Name="A"/>" is
					// appended. These keys do not count toward the two-key limit.
					if (strFormulaName != null && strFormulaName != "")
					{
						strUseFormulaName = 
							strFormulaName.Substring(
													strFormulaName.IndexOf("<FieldRef"));
						strUseFormulaName = 
							strUseFormulaName.Substring(
													0,
													strUseFormulaName.IndexOf("</OrderBy>"));
						sbOrder.Append(strUseFormulaName);
						bOrdered = true;
					}
				}

				sbOrder.Append("</OrderBy>");

				// sbGroups holds GroupBy and then OrderBy, each only when used; with neither it
				// stays empty and the view gets an empty query.
				if (bCategorized)
				{
					sbGroups.Append(sbGroup.ToString());
				}
				if (bOrdered)
				{
					sbGroups.Append(sbOrder.ToString());
				}

				_Logger.WriteEntry(	
									LogWriter.LogLevel.Detail,
									LogWriter.LogMessageType.View,
									ntsViewBean.ViewNames[0].ToString(),
									strViewName,
									LogWriter.MessageLevel.Information,
									"CreateView()",
									"ビューを新規作成します。");
				if (_MyList.BaseTemplate == 
						SPListTemplateType.DiscussionBoard)
				{
					// The clone's query is replaced entirely by the composed text, which already
					// carries its copied sort keys.
					threadViewSave.Query = sbGroups.ToString();

					newViewFields = threadViewSave.ViewFields;
					// Adds each collected field not already among the clone's ViewFields, using
					// exact string comparison, so the built-in columns stay first and none is
					// duplicated.
					foreach (string strField in strViewFields)
					{
						bExists = false;
						for (int i = 0; i < newViewFields.Count; i++)
						{
							if (newViewFields[i] == strField)
							{
								bExists = true;
								break;
							}
						}
						if (!bExists)
						{
							threadViewSave.ViewFields.Add(strField);
						}
					}
					threadViewSave.Update();

					NewView = threadViewSave;
				}
				else
				{
					// Other list types get a new paged view built from the collected fields and
					// composed query; it is not made the list's default view.
					NewView = views.Add(strViewName,
										 strViewFields,
										 sbGroups.ToString(),
										 VIEW_ROW_LIMIT,
										 true,
										 false);

					// サーバ標準コンテンツタイプ修正（なし）※"" GUID"0x"
					NewView.ContentTypeId = SPContentTypeId.Empty.Parent;

					// ビューの更新
					NewView.Update();
				}

				_Logger.WriteEntry(	
									LogWriter.LogLevel.Detail,
									LogWriter.LogMessageType.View,
									ntsViewBean.ViewNames[0].ToString(),
									strViewName,
									LogWriter.MessageLevel.Information,
									"CreateView()",
									"ビューを新規作成しました。");
			}
			catch (Exception ex)
			{
				// Any failure after the existence check ends here, including the rethrow from
				// SetDefaultViewField. It is logged and null is returned, while IsViewExists keeps
				// the value set earlier.
				_Logger.WriteException(	
										LogWriter.LogLevel.Detail,
										LogWriter.LogMessageType.View,
										ntsViewBean.ViewNames[0].ToString(),
										strViewName,
										LogWriter.MessageLevel.Error,
										"CreateView()",
										ex);
				NewView = null;
			}
			return NewView;
		}
		#endregion

		#region types
		/// <summary>
		/// ビュー存在チェックタイプ
		/// </summary>
		private enum ViewCheckType
		{
			//ビューフィールドタイトルチェック
			Title = 1,
			//ビューフィールド作成者チェック
			Author,
			//ビューフィールド作成日チェック
			Created,
			//ビューフィールド更新日チェック
			Modified
		}
		#endregion
	}
}
