/*
 * Converts one Notes document, read through _DocReader, into an item of a SharePoint list.
 * AddDocument decides the target. In update mode it uses every list item whose UNID column matches
 * the document ID; otherwise it adds a new item. For each target item, AddDocumentSub runs
 * AddCommon, AddForm, AddFiles, AddImages and AddUNID in that order, and it stops after AddCommon
 * if that step fails. The methods share the base-class state: the reader, the target list and
 * site, the option flags, the warning, error, add, update and total counters, and
 * _AttachFileTotalSize. AddCommon and AddForm clear a column's ReadOnlyField before writing to it
 * and set it back afterwards, so system and read-only columns can take Notes values.
 */
using System;
using System.IO;
using System.Xml;
using System.Web;
using System.Text;
using System.Collections.Specialized;
using Microsoft.SharePoint;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.ConverterUtilities;

namespace MOSSConverter.MOSSAccessors.Documents
{
	/// <summary>
	/// 文書をSPSの文書リストにコンバートするクラスの初期化
	/// </summary>
	public class ConvertDocumentToGeneric : ConvertDocument
	{
		public ConvertDocumentToGeneric()
		{
		}

		#region 共通処理

		/// <summary>
		/// Notesデータ登録(共通データ)
		/// </summary>
		/// <param name="myListItem"></param>
		/// <returns></returns>
		private int AddCommon(SPListItem myListItem)
		{
			// Sets the author, updater, created and modified values and returns CONVERT_SUCCESS or
			// CONVERT_ERROR as an int. User mapping runs only when _IsConvertUser is set.
			// ConvertNotesNameToWindows turns a Notes name into a Windows name, and GetSPSUser
			// turns that into a site user. When either step gives an empty result,
			// _IsConvertDefaultUser decides the outcome: true leaves the column unset, counts one
			// warning and keeps success, while false turns the result into an error.
			SPField mySPField = null;
			int iReturn = (int)DocumentConvertStatus.CONVERT_SUCCESS;
			bool isReadOnly = false;
			string notesName = string.Empty;
			string convertNotesName = string.Empty;
			string windowsName = string.Empty;
			string spsName = string.Empty;

			try
			{
				if (this._IsConvertUser)
				{
					//Author
					mySPField = myListItem.Fields["作成者"];
					// The saved flag is put back after the inner try. Its catch handles any
					// exception, so the restore further down runs after both success and failure
					// of the author mapping.
					isReadOnly = mySPField.ReadOnlyField;
					mySPField.ReadOnlyField = false;
					try
					{
						//Notesドキュメント作成者名を取得する
						try
						{
							// convertNotesName feeds the author's log entries. If either call
							// throws, windowsName is set to empty, and that takes the same branch
							// as a name that converts to an empty string.
							convertNotesName = this._DocReader.GetAuthor();
							windowsName = CommonFunctions.ConvertNotesNameToWindows(convertNotesName);
						}
						catch (Exception ex)
						{
							_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, convertNotesName, "", LogWriter.MessageLevel.Error, "AddCommon()", "Notesの作成者からドメインユーザ名を取得できませんでした。");
							_Logger.WriteException(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, convertNotesName, "", LogWriter.MessageLevel.Error, "AddCommon()", ex);
							windowsName = string.Empty;
						}
						if (windowsName != string.Empty)
						{
							_Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, convertNotesName, windowsName, LogWriter.MessageLevel.Information, "AddCommon()", "文書作成者を変換します。");

							spsName = CommonFunctions.GetSPSUser(_MyWebSite, windowsName, _Logger);
							// An empty result from GetSPSUser counts as no matching site user, and
							// the default-user rule below decides what happens.
							if (spsName != "")
							{
								myListItem["作成者"] = spsName;
							}
							else
							{
								// With the default-user option, the author column is not written,
								// one warning is counted and the status stays success.
								if (this._IsConvertDefaultUser)
								{
									_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, convertNotesName, convertNotesName, LogWriter.MessageLevel.Warning, "AddCommon()", "文書作成者を取得できなかったため、リストのデフォルトユーザーで登録します。");
									this._DocumentConvertWarningCount++;
								}
								else
								{
									// Without the option, the status becomes an error. This branch
									// writes no log entry of its own, unlike the branch for an
									// empty Windows name.
									iReturn = (int)DocumentConvertStatus.CONVERT_ERROR;
								}
							}
						}
						else
						{
							if (this._IsConvertDefaultUser)
							{
								_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, convertNotesName, convertNotesName, LogWriter.MessageLevel.Warning, "AddCommon()", "文書作成者のWindowsユーザ名を取得できなかったため、リストのデフォルトユーザーで登録します。");
								this._DocumentConvertWarningCount++;
							}
							else
							{
								_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, convertNotesName, convertNotesName, LogWriter.MessageLevel.Error, "AddCommon()", "文書作成者の登録に失敗しました。");
								iReturn = (int)DocumentConvertStatus.CONVERT_ERROR;
							}
						}
					}
					catch (Exception ex)
					{
						_Logger.WriteException(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, convertNotesName, convertNotesName, LogWriter.MessageLevel.Error, "AddCommon()", ex);
						if (this._IsConvertDefaultUser)
						{
							_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, convertNotesName, convertNotesName, LogWriter.MessageLevel.Warning, "AddCommon()", "文書作成者の変換でエラーが発生したため、リストのデフォルトユーザーで登録します。");
							this._DocumentConvertWarningCount++;
						}
						else
						{
							_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, convertNotesName, convertNotesName, LogWriter.MessageLevel.Error, "AddCommon()", "文書作成者の変換でエラーが発生しました。ユーザの登録に失敗しました。");
							iReturn = (int)DocumentConvertStatus.CONVERT_ERROR;
						}
					}
					// The column's original read-only state is restored whether the mapping
					// succeeded or not.
					mySPField.ReadOnlyField = isReadOnly;

					//UpdateBy
					mySPField = myListItem.Fields[ITEM_UPDATER];
					isReadOnly = mySPField.ReadOnlyField;
					mySPField.ReadOnlyField = false;
					try
					{
						//Notesドキュメント更新者名を取得する
						try
						{
							notesName = this._DocReader.GetUpdatedBy();
							windowsName = CommonFunctions.ConvertNotesNameToWindows(notesName);
						}
						catch (Exception ex)
						{
							_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, notesName, "", LogWriter.MessageLevel.Error, "AddCommon()", "Notesの更新者からドメインユーザ名を取得できませんでした。");
							_Logger.WriteException(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, notesName, "", LogWriter.MessageLevel.Error, "AddCommon()", ex);
							windowsName = string.Empty;
						}
						if (windowsName != string.Empty)
						{
							_Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, notesName, windowsName, LogWriter.MessageLevel.Information, "AddCommon()", "文書更新者を変換します。");

							spsName = CommonFunctions.GetSPSUser(_MyWebSite, windowsName, _Logger);
							if (spsName != "")
							{
								myListItem[ITEM_UPDATER] = spsName;
							}
							else
							{
								if (this._IsConvertDefaultUser)
								{
									_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, notesName, notesName, LogWriter.MessageLevel.Warning, "AddCommon()", "文書更新者を取得できなかったため、リストのデフォルトユーザーで登録します。");
									this._DocumentConvertWarningCount++;
								}
								else
								{
									iReturn = (int)DocumentConvertStatus.CONVERT_ERROR;
								}
							}
						}
						else
						{
							if (this._IsConvertDefaultUser)
							{
								_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, notesName, notesName, LogWriter.MessageLevel.Warning, "AddCommon()", "文書更新者のWindowsユーザ名を取得できなかったため、リストのデフォルトユーザーで登録します。");
								this._DocumentConvertWarningCount++;
							}
							else
							{
								_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, notesName, notesName, LogWriter.MessageLevel.Error, "AddCommon()", "文書更新者の登録に失敗しました。");
								iReturn = (int)DocumentConvertStatus.CONVERT_ERROR;
							}
						}
					}
					catch (Exception ex)
					{
						_Logger.WriteException(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, notesName, notesName, LogWriter.MessageLevel.Error, "AddCommon()", ex);

						if (this._IsConvertDefaultUser)
						{
							_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, notesName, notesName, LogWriter.MessageLevel.Warning, "AddCommon()", "文書更新者の変換でエラーが発生したため、リストのデフォルトユーザーで登録します。");
							this._DocumentConvertWarningCount++;
						}
						else
						{
							_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.User, notesName, notesName, LogWriter.MessageLevel.Error, "AddCommon()", "文書更新者の変換でエラーが発生しました。ユーザの登録に失敗しました。");
							iReturn = (int)DocumentConvertStatus.CONVERT_ERROR;
						}
					}
					// The updater column's read-only flag is restored before the status check and
					// the date columns.
					mySPField.ReadOnlyField = isReadOnly;
				}
				// Stop before the dates when a user could not be mapped and no fallback to the
				// list's default user is allowed; the caller then deletes the item it added.
				if (iReturn == (int)DocumentConvertStatus.CONVERT_ERROR)
					return iReturn;

				//Created
				mySPField = myListItem.Fields["作成日時"];
				// Both dates arrive as strings from the reader and go through DateTime.Parse with
				// the current culture. A string that does not parse throws, and the outer catch
				// then turns the whole call into an error, even if the user columns were already
				// set.
				isReadOnly = mySPField.ReadOnlyField;
				mySPField.ReadOnlyField = false;
				myListItem["作成日時"] = DateTime.Parse(this._DocReader.GetCreatedDate());
				mySPField.ReadOnlyField = isReadOnly;

				//Modified
				mySPField = myListItem.Fields[ITEM_UPDATED];
				isReadOnly = mySPField.ReadOnlyField;
				mySPField.ReadOnlyField = false;
				// AddDocument later reads this ITEM_UPDATED value back and compares it with the
				// Notes modified date to decide whether an existing item needs updating.
				myListItem[ITEM_UPDATED] = DateTime.Parse(this._DocReader.GetModifiedDate());
				mySPField.ReadOnlyField = isReadOnly;
			}
			catch (Exception ex)
			{
				// Catches failures outside the user blocks, such as a column name missing from the
				// list or a date that does not parse, and reports them as a document-level error.
				_Logger.WriteException(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Document, "", "", LogWriter.MessageLevel.Error, "AddCommon()", ex);
				iReturn = (int)DocumentConvertStatus.CONVERT_ERROR;
			}

			return iReturn;
		}

		/// <summary>
		/// Notesデータ登録(文書データ)
		/// </summary>
		/// <param name="myListItem"></param>
		/// <returns></returns>
		private int AddForm(SPListItem myListItem)
		{
			// Writes each mapped Notes item into its SharePoint column. The work is driven by the
			// field list rows of _EntryFormListRow that have ConvertField set. The column object
			// is read with spsField, while values are written through targetField, the internal
			// name that GetInternalName returns for it. The value is then converted according to
			// the column's SPFieldType. A failing row sets the status to CONVERT_ERROR, and the
			// loop goes on with the next row. Column types not handled by the switch receive no
			// value.
			XmlNode myItems = null;
			XmlNode myItem = null;
			SPField mySPField = null;
			SPFieldChoice mySPFieldChoice = null;
			SPFieldMultiChoice mySPFieldMulti = null;
			StringCollection myList = null;
			DocumentPlaceHolder myHolder = null;
			int iReturn = (int)DocumentConvertStatus.CONVERT_SUCCESS;
			bool notesFieldUnreadable = false;
			bool isReadOnly = false;
			bool isCommonData = false;
			bool isFind = false;
			bool isAdd = false;
			bool isCheckSpace = false;
			string notesField = string.Empty;
			string spsField = string.Empty;
			string targetField = string.Empty;
			string notesData = string.Empty;
			string strChoices = string.Empty;

			try
			{
				//ノードの取得
				myItems = this._DocReader.GetItems();

				//SPSフィールドリスト行を巡回する
				foreach (OSSConvertEntryDataSet.ConvertDocumentFieldListRow myRow in this._EntryFormListRow.GetConvertDocumentFieldListRows())
				{
					if (myRow.ConvertField)
					{
						// The per-row flags and myItem are reset first, so a row that skips or
						// fails never sees the previous row's Notes item.
						notesFieldUnreadable = false;
						isCommonData = false;
						myItem = null;
						notesField = myRow.NtsDocField;
						spsField = myRow.SpsListField;
						targetField = CommonFunctions.GetInternalName(this._MyList, spsField);

						_Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.DocField, notesField, spsField, LogWriter.MessageLevel.Information, "AddForm()", "フィールドにデータをセットします。");
						try
						{
							//Notesドキュメントに目的のフィールドデータが存在するかをチェックする
							try
							{
								// Common-data rows have no matching Notes item; they take the
								// author or editor from the document itself, and myItem stays null.
								if (myRow.NtsDocFieldType == "TYPE_COMMONDATA")
								{
									//共通データ
									isCommonData = true;
								}
								else
								{
									//Notesフォームから目的の要素を取得する
									myItem = this._DocReader.GetItem(myItems, notesField);
									// A Notes item missing from the document skips the row with no
									// log entry or warning, and the column keeps its current
									// value. Continue here also bypasses the read-only handling
									// below.
									if (myItem == null)
										continue;
								}
							}
							catch
							{
								_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, notesField, spsField, LogWriter.MessageLevel.Error, "AddForm()", "Notesフォームからデータを取得できませんでした。該当するフィールドが存在しない可能性があります。スキップします。");
								// The Notes field could not be read; the row only raises the
								// warning count.
								notesFieldUnreadable = true;
							}

							//フィールドチェック
							mySPField = null;
							if (!notesFieldUnreadable)
							{
								//フィールドチェック
								mySPField = myListItem.Fields[spsField];
								// The flag is saved before it is cleared. It is restored after the
								// switch, or in the row's catch if a conversion throws.
								isReadOnly = mySPField.ReadOnlyField;
								mySPField.ReadOnlyField = false;
								switch (mySPField.Type)
								{
									case SPFieldType.Text:  //1行テキスト型のフィールド
										// Only the author-name and updater-name entries are
										// written for common-data rows. Any other common-data name
										// leaves the column untouched.
										if (isCommonData)
										{
											if (notesField == "作成者名")
											{
												//作成者を取得し、1行テキスト型フィールドに格納する
												try
												{
													// A failure reading the author is logged and
													// swallowed, so the row still counts as a success.
													myListItem[targetField] = this._DocReader.GetAuthor();
												}
												catch (Exception ex)
												{
													_Logger.WriteException(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, notesField, spsField, LogWriter.MessageLevel.Error, "AddForm()", ex);
												}
											}
											else if (notesField == "更新者名")
											{
												//更新者を取得し、1行テキスト型フィールドに格納する
												try
												{
													myListItem[targetField] = this._DocReader.GetUpdatedBy();
												}
												catch (Exception ex)
												{
													_Logger.WriteException(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, notesField, spsField, LogWriter.MessageLevel.Error, "AddForm()", ex);
												}
											}
										}
										else
										{
											// Rich text goes through DocumentPlaceHolder with
											// empty attachment and image URL formats, unlike the
											// multi-line case below. HtmlToText then reduces the
											// result to text before the length check. The search
											// formats append a k query parameter to
											// _DocLinkSearchURL using positional placeholders that
											// DocumentPlaceHolder fills.
											if (myItem.Attributes[DocumentReader.ATTR_TYPE].Value == DocumentReader.TYPE_RICHTEXT)
											{
												string strSource = myItem.InnerText;

												myHolder = new DocumentPlaceHolder();
												myHolder.EscapeAttachmentName = new DocumentPlaceHolder.EscapeAttachmentNameDelegate(CommonFunctions.CheckInvalidCharacter);
												myHolder.AttachmentUrlFormat = "";
												myHolder.ImageUrlFormat = "";
												// _ServerURL is prefixed onto the resource format
												// that the new placeholder object starts with.
												myHolder.ResorceUrlFormat = this._ServerURL + myHolder.ResorceUrlFormat;
												myHolder.SearchItemUrlFormat = this._DocLinkSearchURL + "?k={5}";
												myHolder.SearchListUrlFormat = this._DocLinkSearchURL + "?k={3}";
												myHolder.LinkSetting = _LinkSetting;
												strSource = myHolder.Replace(strSource);
												strSource = HtmlToText(strSource);

												SPFieldText spsText;
												spsText = (SPFieldText)mySPField;
												// Text longer than MaxLength is cut rather than
												// rejected. For example, with MaxLength 255 a
												// 300-character result keeps its first 255
												// characters. A warning is logged, but the warning
												// counter is not raised.
												if (spsText.MaxLength < strSource.Length)
												{
													_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, notesField, spsField, LogWriter.MessageLevel.Warning, "AddForm()", string.Format("文字列の長さが{0}文字を超えているため、{1}文字以降の文字はカットして登録します。", spsText.MaxLength, spsText.MaxLength));
													myListItem[targetField] = strSource.Substring(0, spsText.MaxLength);
												}
												else
												{
													myListItem[targetField] = strSource;
												}
											}
											else
											{
												// Any other Notes item type stores its InnerText
												// under the same truncation rule, without
												// placeholder processing.
												string strSource = myItem.InnerText;
												SPFieldText spsText;
												spsText = (SPFieldText)mySPField;
												if (spsText.MaxLength < strSource.Length)
												{
													_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, notesField, spsField, LogWriter.MessageLevel.Warning, "AddForm()", string.Format("文字列の長さが{0}文字を超えているため、{1}文字以降の文字はカットして登録します。", spsText.MaxLength, spsText.MaxLength));
													myListItem[targetField] = strSource.Substring(0, spsText.MaxLength);
												}
												else
												{
													myListItem[targetField] = strSource;
												}
											}
										}
										break;
									case SPFieldType.Number:        //数値型のフィールド
									case SPFieldType.Currency:      //通貨型のフィールド
										// myItem can be null here only for common-data rows,
										// because rows with a missing item are skipped earlier.
										// These column types write nothing for such rows.
										if (myItem != null)
										{
											// A blank text-typed value is logged as an error and
											// skipped, while the row status stays success. Any
											// other value goes through double.Parse with the
											// current culture, and a parse failure makes the row
											// an error through the catch below.
											if (myItem.Attributes[DocumentReader.ATTR_TYPE].Value == DocumentReader.TYPE_TEXT)
											{
												if (myItem.InnerText.Trim() != "")
												{
													myListItem[targetField] = double.Parse(myItem.InnerText);
												}
												else
												{
													if (mySPField.Type == SPFieldType.Number)
													{
														_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, notesField, spsField, LogWriter.MessageLevel.Error, "AddForm()", "(数値フィールド)型が正しくありません。データのセットをスキップします。");
													}
													else if (mySPField.Type == SPFieldType.Currency)
													{
														_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, notesField, spsField, LogWriter.MessageLevel.Error, "AddForm()", "(通貨フィールド)型が正しくありません。データのセットをスキップします。");
													}

												}
											}
											else
											{
												myListItem[targetField] = double.Parse(myItem.InnerText);
											}
										}
										break;
									case SPFieldType.Note:          //複数行テキスト型のフィールド
										if (myItem != null)
										{
											// A multi-line column keeps the rich-text markup.
											// Attachment and image references become links built
											// from the item's attachment UrlPrefix plus the name
											// escaped by CheckInvalidCharacter. AddFiles and
											// AddImages apply that same function to stored names
											// when _IsInvalidCheck is set.
											if (myItem.Attributes[DocumentReader.ATTR_TYPE].Value == DocumentReader.TYPE_RICHTEXT)
											{
												string strSource = myItem.InnerText;

												myHolder = new DocumentPlaceHolder();
												myHolder.EscapeAttachmentName = new DocumentPlaceHolder.EscapeAttachmentNameDelegate(CommonFunctions.CheckInvalidCharacter);
												myHolder.AttachmentUrlFormat = myListItem.Attachments.UrlPrefix + "{0}";
												myHolder.ImageUrlFormat = myListItem.Attachments.UrlPrefix + "{0}";
												myHolder.ResorceUrlFormat = this._ServerURL + myHolder.ResorceUrlFormat;
												myHolder.SearchItemUrlFormat = this._DocLinkSearchURL + "?k={5}";
												myHolder.SearchListUrlFormat = this._DocLinkSearchURL + "?k={3}";
												myHolder.LinkSetting = _LinkSetting;
												strSource = myHolder.Replace(strSource);
												myListItem[targetField] = strSource;
											}
											else
											{
												myListItem[targetField] = myItem.InnerText;
											}
										}
										break;
									case SPFieldType.DateTime:      //日時型のフィールド
										if (myItem != null)
										{
											// A text-typed value is handed to the column as the
											// raw string. Other types go through DateTime.Parse. A
											// blank text value is logged as an error, but the row
											// status stays success.
											if (myItem.Attributes[DocumentReader.ATTR_TYPE].Value == DocumentReader.TYPE_TEXT)
											{
												//日付データが存在するかどうかをチェックする
												if (myItem.InnerText.Trim() != "")
												{
													myListItem[targetField] = myItem.InnerText;
												}
												else
												{
													_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, notesField, spsField, LogWriter.MessageLevel.Error, "AddForm()", "(日付フィールド)型が正しくありません。データのセットをスキップします。");
												}
											}
											else
											{
												myListItem[targetField] = DateTime.Parse(myItem.InnerText);
											}
										}
										break;
									case SPFieldType.Boolean:       //はい/いいえ型のフィールド
										if (myItem != null)
										{
											// bool.Parse accepts only "True" or "False", ignoring
											// case and surrounding white space. Any other Notes
											// text throws, and the row becomes an error.
											myListItem[targetField] = bool.Parse(myItem.InnerText);
										}
										break;
									case SPFieldType.Choice:        //選択肢型のフィールド
										if (myItem != null)
										{
											// Each keyword child is mapped through
											// GetKeywordValue, and the results are joined with
											// semicolons. For example, keywords mapping to "A" and
											// "B" give "A;B". A keyword that throws or maps to
											// empty contributes no value.
											StringBuilder sbResult = new StringBuilder();
											foreach (XmlNode keyword in myItem.ChildNodes)
											{
												if (sbResult.Length != 0)
													sbResult.Append(";");
												try
												{
													strChoices = this.GetKeywordValue(keyword.InnerText, notesField);
												}
												catch
												{
													strChoices = "";
												}
												if (strChoices != "")
												{
													sbResult.Append(strChoices);
												}
											}

											notesData = sbResult.ToString();

											mySPFieldChoice = (SPFieldChoice)mySPField;
											myList = mySPFieldChoice.Choices;
											isFind = false;
											isCheckSpace = false;

											//追加対象の値とフィールド選択肢を比較し、存在しなかったら追加する
											foreach (string choice in myList)
											{
												if (choice == "(選択肢なし:SharePointConverter)")
												{
													isCheckSpace = true;
												}
												if (choice == notesData)
												{
													isFind = true;
													break;
												}
											}
											if (isCheckSpace && !isFind)
											{
												myList.Remove("(選択肢なし:SharePointConverter)");
											}
											if (!isFind)
											{
												myList.Add(notesData);
												mySPFieldChoice.Update();
												mySPField = mySPFieldChoice;
											}
											myListItem[targetField] = notesData;
										}
										break;
									case SPFieldType.MultiChoice:   //選択肢(複数)型のフィールド
										if (myItem != null)
										{
											StringBuilder sbResult = new StringBuilder();
											// The value starts with CONBINE_STRING, and every kept
											// entry is followed by another one. For example,
											// values A and B give CONBINE_STRING + "A" +
											// CONBINE_STRING + "B" + CONBINE_STRING.
											sbResult.Append(CONBINE_STRING);
											foreach (XmlNode keyword in myItem.ChildNodes)
											{
												try
												{
													strChoices = this.GetKeywordValue(keyword.InnerText, notesField);
												}
												catch
												{
													strChoices = "";
												}
												if (strChoices != "")
												{
													sbResult.Append(strChoices).Append(CONBINE_STRING);
												}
											}

											mySPFieldMulti = (SPFieldMultiChoice)mySPField;
											myList = mySPFieldMulti.Choices;
											isFind = false;
											isAdd = false;

											//追加対象の値とフィールド選択肢を比較し、存在しなかったら追加する
											foreach (XmlNode keyword in myItem.ChildNodes)
											{
												notesData = this.GetKeywordValue(keyword.InnerText, notesField);

												isFind = false;
												isCheckSpace = false;
												foreach (string choice in myList)
												{
													if (choice == "(選択肢なし:SharePointConverter)")
													{
														isCheckSpace = true;
													}
													if (notesData == choice)
													{
														isFind = true;
														break;
													}
												}
												// The marker choice is dropped in the same pass that
												// finds a missing value, before that value is added.
												if (isCheckSpace && !isFind)
												{
													myList.Remove("(選択肢なし:SharePointConverter)");
												}
												if (!isFind)
												{
													myList.Add(notesData);
													isAdd = true;
												}
											}
											// The column is saved only once per row, and only when
											// at least one choice was added.
											if (isAdd)
											{
												mySPFieldMulti.Update();
												mySPField = mySPFieldMulti;
											}

											myListItem[targetField] = sbResult.ToString();
										}
										break;
								}
								// Restores the flag on the column object, which the Choice
								// branches reassigned to the same column after Update.
								mySPField.ReadOnlyField = isReadOnly;
							}
							else
							{
								// 空データで登録する場合
								this._DocumentConvertWarningCount++;
							}
						}
						catch (Exception ex)
						{
							// The row's failure is logged, and the cleared read-only flag is put
							// back if the column had been found. The status becomes an error,
							// while the loop continues with the next row.
							_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, notesField, spsField, LogWriter.MessageLevel.Error, "AddForm()", "フィールドの変換に失敗しました。");
							_Logger.WriteException(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, notesField, spsField, LogWriter.MessageLevel.Error, "AddForm()", ex);
							if (mySPField != null)
							{
								mySPField.ReadOnlyField = isReadOnly;
							}
							iReturn = (int)DocumentConvertStatus.CONVERT_ERROR;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Reached only for failures outside the per-row handling, such as GetItems or
				// reading the field list rows. notesField and spsField then name the last row
				// handled, or are empty.
				_Logger.WriteException(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, notesField, spsField, LogWriter.MessageLevel.Error, "AddForm()", ex);
				iReturn = (int)DocumentConvertStatus.CONVERT_ERROR;
			}

			return iReturn;
		}

		/// <summary>
		/// フィールドデータ登録(添付ファイル)
		/// </summary>
		/// <param name="myListItem"></param>
		/// <returns></returns>
		private int AddFiles(SPListItem myListItem)
		{
			// Attaches each file listed under the reader's attachment node, reading it from the
			// ATTCHMENT_FOLDER_NAME folder under _TargetDir. A blocked file type, a name over 128
			// characters or a total size over _AttachFileSize skips that file and adds a warning.
			// A read or attach exception logs, sets CONVERT_ERROR and breaks the loop, so later
			// files stay unattached.
			SPAttachmentCollection mySPAttachmentCollection = null;
			FileStream myStream = null;
			byte[] buffer = null;
			int iReturn = (int)DocumentConvertStatus.CONVERT_SUCCESS;
			string filePath = string.Empty;
			string fileName = string.Empty;
			string spsFileName = string.Empty;

			//添付ファイルコレクションの取得
			mySPAttachmentCollection = myListItem.Attachments;

			//添付ファイル情報が格納されたノードを巡回する
			foreach (XmlNode item in this._DocReader.GetAttachments().ChildNodes)
			{
				//添付ファイル名の取得
				// Without the ref attribute, the name attribute gives the file name.
				fileName = item.Attributes[DocumentReader.ATTR_REF]?.Value;
				if (fileName == null)
				{
					fileName = item.Attributes[DocumentReader.ATTR_NAME].Value;
				}
				//添付ファイルのパスを取得する
				filePath = Path.Combine(this._TargetDir, ATTCHMENT_FOLDER_NAME);
				// For example, _TargetDir "C:\work" and the name "a.pdf" give the path C:\work,
				// then the attachment folder, then a.pdf.
				filePath = Path.Combine(filePath, fileName);

				try
				{
					//ファイルを開く
					myStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);

					//ファイルをメモリに読み込む
					buffer = new byte[myStream.Length]; //バッファサイズを定義する
					// The buffer is sized from the stream length, so the whole file is held in
					// memory before it is handed to Attachments.Add.
					myStream.Read(buffer, 0, buffer.Length);

					//添付ファイルの登録
					try
					{
						// ファイルタイプをチェックし、「ブロックされているファイルの種類」でないことを確認する
						if (CommonFunctions.IsNoBlockedFile(_EntryListRow.SpsWebApplicationName, fileName))
						{
							// CheckSameNameFile receives the item's current attachments. When its
							// result differs from fileName, the rename is logged as a warning.
							spsFileName = CommonFunctions.CheckSameNameFile(mySPAttachmentCollection, fileName, Path.GetExtension(filePath));
							if (spsFileName == fileName)
							{
								_Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Attachment, fileName, spsFileName, LogWriter.MessageLevel.Information, "AddFiles()", "ファイルを添付します。");
							}
							else
							{
								_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Attachment, fileName, spsFileName, LogWriter.MessageLevel.Warning, "AddFiles()", "同名のファイルが既に登録済みのため、ファイル名を変換して添付します。");
							}

							// The 128-character limit is checked on the name before any
							// invalid-character conversion.
							if (spsFileName.Length > 128)
							{
								_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Attachment, spsFileName, spsFileName, LogWriter.MessageLevel.Error, "AddFiles()", "ファイル名がSPSの許容範囲(128文字)を超えています。添付できません。");
								this._DocumentConvertWarningCount++;
							}
							else
							{
								// _AttachFileTotalSize is shared with AddImages, so attachments
								// and images draw on one budget. For example, with a 10 MB limit
								// and 8 MB already attached, a 3 MB file gives 11 MB and is
								// skipped with a warning. The total stays at 8 MB, so a later 1 MB
								// file still fits.
								if ((this._AttachFileTotalSize + myStream.Length) > this._AttachFileSize)
								{
									_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Attachment, spsFileName, spsFileName, LogWriter.MessageLevel.Error, "AddFiles()", "SPSに添付可能な最大サイズを超えました。このファイルは添付できません。");
									this._DocumentConvertWarningCount++;
								}
								else
								{
									this._AttachFileTotalSize += myStream.Length;
									// With _IsInvalidCheck, the stored name is the
									// CheckInvalidCharacter result. That is the same escape
									// DocumentPlaceHolder applied to the links written by AddForm.
									if (this._IsInvalidCheck)
									{
										string convertedFileName = CommonFunctions.CheckInvalidCharacter(spsFileName);
										if (spsFileName != convertedFileName)
										{
											_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Attachment, spsFileName, convertedFileName, LogWriter.MessageLevel.Warning, "AddFiles()", "ファイル名に禁則文字が使用されているため、ファイル名を変換して登録します。");
										}
										mySPAttachmentCollection.Add(convertedFileName, buffer);
									}
									else
									{
										mySPAttachmentCollection.Add(spsFileName, buffer);
									}
								}
							}
						}
						else
						{
							_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Attachment, fileName, "", LogWriter.MessageLevel.Error, "AddFiles()", "このファイルはSharePointによりブロックされているタイプのファイルのため、添付できません。");
							this._DocumentConvertWarningCount++;
						}
					}
					catch (Exception ex)
					{
						// An attach failure ends processing of this document's remaining
						// attachments. Files already added stay on the item.
						_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Attachment, fileName, "", LogWriter.MessageLevel.Error, "AddFiles()", "添付ファイルの登録でエラーが発生しました。");
						_Logger.WriteException(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Attachment, fileName, "", LogWriter.MessageLevel.Error, "AddFiles()", ex);
						iReturn = (int)DocumentConvertStatus.CONVERT_ERROR;
						break;
					}
				}
				catch (Exception ex)
				{
					_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Attachment, fileName, "", LogWriter.MessageLevel.Error, "AddFiles()", "添付ファイルの登録でエラーが発生しました。");
					_Logger.WriteException(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Attachment, fileName, "", LogWriter.MessageLevel.Error, "AddFiles()", ex);
					iReturn = (int)DocumentConvertStatus.CONVERT_ERROR;
					break;
				}
				finally
				{
					//ファイルストリームを閉じる
					if (myStream != null)
					{
						// The finally block runs on every exit from the try, including the breaks
						// in both catch blocks, so each opened stream is closed.
						myStream.Close();
					}
				}
			}

			return iReturn;
		}

		/// <summary>
		/// フィールドデータ登録(画像ファイル)
		/// </summary>
		/// <param name="myListItem"></param>
		/// <returns></returns>
		private int AddImages(SPListItem myListItem)
		{
			// Works like AddFiles, but for the nodes returned by GetImages. It reads files from
			// IMAGE_FOLDER_NAME, takes the name from ATTR_REF only and logs entries as Image.
			// Because it runs after AddFiles and shares _AttachFileTotalSize, images get only what
			// remains of the size budget.
			SPAttachmentCollection mySPAttachmentCollection = null;
			FileStream myStream = null;
			byte[] buffer = null;
			int iReturn = (int)DocumentConvertStatus.CONVERT_SUCCESS;
			string filePath = string.Empty;
			string fileName = string.Empty;
			string spsFileName = string.Empty;

			//添付ファイルコレクションの取得
			mySPAttachmentCollection = myListItem.Attachments;

			// 添付ファイルの URL プレフィックス取得
			string filePrefix = mySPAttachmentCollection.UrlPrefix;

			//イメージファイル情報が格納されたノードを巡回する
			foreach (XmlNode item in this._DocReader.GetImages().ChildNodes)
			{
				//イメージファイル名の取得
				fileName = item.Attributes[DocumentReader.ATTR_REF].Value;

				//イメージファイルのパスを取得する
				filePath = Path.Combine(this._TargetDir, IMAGE_FOLDER_NAME);
				// For example, _TargetDir "C:\work" and the ref "img1.gif" give the path C:\work,
				// then the image folder, then img1.gif.
				filePath = Path.Combine(filePath, fileName);

				try
				{
					//ファイルを開く
					myStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);

					//ファイルをメモリに読み込む
					buffer = new byte[myStream.Length]; //バッファサイズを定義する
					myStream.Read(buffer, 0, buffer.Length);

					//添付ファイルの登録
					try
					{
						// ファイルタイプをチェックし、「ブロックされているファイルの種類」でないことを確認する
						if (CommonFunctions.IsNoBlockedFile(_EntryListRow.SpsWebApplicationName, fileName))
						{
							spsFileName = CommonFunctions.CheckSameNameFile(mySPAttachmentCollection, fileName, Path.GetExtension(filePath));
							if (spsFileName == fileName)
							{
								_Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Image, fileName, spsFileName, LogWriter.MessageLevel.Information, "AddImages()", "イメージファイルを添付します。");
							}
							else
							{
								_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Image, fileName, spsFileName, LogWriter.MessageLevel.Warning, "AddImages()", "同名のイメージファイルが既に登録済みのため、ファイル名を変換して添付します。");
							}

							if (spsFileName.Length > 128)
							{
								_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Image, spsFileName, spsFileName, LogWriter.MessageLevel.Error, "AddImages()", "イメージファイル名がSPSの許容範囲(128文字)を超えています。添付できません。");
								this._DocumentConvertWarningCount++;
							}
							else
							{
								// The same cumulative size rule as AddFiles applies, counted
								// against the total that attachments have already used.
								if ((this._AttachFileTotalSize + myStream.Length) > this._AttachFileSize)
								{
									_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Image, spsFileName, spsFileName, LogWriter.MessageLevel.Error, "AddImages()", "SPSに添付可能な最大サイズを超えました。このファイルは添付できません。");
									this._DocumentConvertWarningCount++;
								}
								else
								{
									this._AttachFileTotalSize += myStream.Length;
									if (this._IsInvalidCheck)
									{
										string convertedFileName = CommonFunctions.CheckInvalidCharacter(spsFileName);
										if (spsFileName != convertedFileName)
										{
											_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Image, spsFileName, convertedFileName, LogWriter.MessageLevel.Warning, "AddImages()", "イメージファイル名に禁則文字が使用されているため、ファイル名を変換して登録します。");
										}
										mySPAttachmentCollection.Add(convertedFileName, buffer);
									}
									else
									{
										mySPAttachmentCollection.Add(spsFileName, buffer);
									}
								}
							}
						}
						else
						{
							_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Image, fileName, "", LogWriter.MessageLevel.Error, "AddImages()", "このイメージファイルはSharePointによりブロックされているタイプのファイルのため、添付できません。");
							this._DocumentConvertWarningCount++;
						}
					}
					catch (Exception ex)
					{
						// An image failure stops the remaining images and marks the status as an
						// error. Images already added stay on the item.
						_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Image, fileName, "", LogWriter.MessageLevel.Error, "AddImages()", "イメージファイルの登録でエラーが発生しました。");
						_Logger.WriteException(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Image, fileName, "", LogWriter.MessageLevel.Error, "AddImages()", ex);
						iReturn = (int)DocumentConvertStatus.CONVERT_ERROR;
						break;
					}
				}
				catch (Exception ex)
				{
					_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Image, fileName, "", LogWriter.MessageLevel.Error, "AddImages()", "イメージファイルの登録でエラーが発生しました。");
					_Logger.WriteException(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Image, fileName, "", LogWriter.MessageLevel.Error, "AddImages()", ex);
					iReturn = (int)DocumentConvertStatus.CONVERT_ERROR;
					break;
				}
				finally
				{
					//ファイルストリームを閉じる
					if (myStream != null)
					{
						myStream.Close();
					}
				}
			}
			return iReturn;
		}

		#endregion

		#region リスト変換作業用

		/// <summary>
		/// 文書をリストに登録する
		/// </summary>
		/// <param name="myListItem"></param>
		/// <returns></returns>
		private int[] AddDocumentSub(SPListItem myListItem)
		{
			// Returns the five step statuses in a fixed order: 0 for AddCommon, 1 for AddForm, 2
			// for AddFiles, 3 for AddImages and 4 for AddUNID. Only index 0 decides whether the
			// later steps run. Those four run in turn even if one of them reports an error, and
			// callers look only at index 0 before saving.
			int[] iReturn = new int[5];
			// A new item has no ID until its first Update; an existing item being updated has one.
			bool isNewItem = myListItem.ID == 0;
			// All entries start as success, so the steps skipped after an AddCommon error still
			// read as success.
			iReturn[0] = (int)DocumentConvertStatus.CONVERT_SUCCESS;
			iReturn[1] = (int)DocumentConvertStatus.CONVERT_SUCCESS;
			iReturn[2] = (int)DocumentConvertStatus.CONVERT_SUCCESS;
			iReturn[3] = (int)DocumentConvertStatus.CONVERT_SUCCESS;
			iReturn[4] = (int)DocumentConvertStatus.CONVERT_SUCCESS;
			try
			{
				// A new item is saved once before anything is written, so it has an ID and an
				// attachment URL prefix; AddForm builds attachment and image links in Note fields
				// from that prefix. An existing item has both and is saved only by the caller.
				if (isNewItem)
				{
					myListItem.Update();
				}

				//文書の登録
				iReturn[0] = this.AddCommon(myListItem);
				// A common-data error skips the form, files, images and UNID steps entirely.
				if (iReturn[0] != (int)DocumentConvertStatus.CONVERT_ERROR)
				{
					iReturn[1] = this.AddForm(myListItem);
					iReturn[2] = this.AddFiles(myListItem);
					iReturn[3] = this.AddImages(myListItem);
					iReturn[4] = this.AddUNID(myListItem);
				}
				else
				{
					//共通データの登録でエラーが発生したら、アイテムを削除する
					// Only the item added for this document is deleted; an existing item that was
					// to be updated is left as it was, since the caller does not save it.
					if (isNewItem)
					{
						myListItem.Delete();
					}
				}
			}
			catch (Exception ex)
			{
				// An exception escaping the steps, such as from the first Update, marks all five
				// entries as errors. The caller then neither sets permissions nor saves the item.
				_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, this._DocReader.GetID(), "", LogWriter.MessageLevel.Error, "AddDocumentSub()", "文書のコンバートでエラーが発生しました。");
				_Logger.WriteException(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, this._DocReader.GetID(), "", LogWriter.MessageLevel.Error, "AddDocumentSub()", ex);
				iReturn[0] = (int)DocumentConvertStatus.CONVERT_ERROR;
				iReturn[1] = (int)DocumentConvertStatus.CONVERT_ERROR;
				iReturn[2] = (int)DocumentConvertStatus.CONVERT_ERROR;
				iReturn[3] = (int)DocumentConvertStatus.CONVERT_ERROR;
				iReturn[4] = (int)DocumentConvertStatus.CONVERT_ERROR;
			}
			return iReturn;
		}

		/// <summary>
		/// 文書をリストに登録する
		/// </summary>
		/// <returns></returns>
		public override void AddDocument()
		{
			// Converts the current Notes document. When _IsUpdateListItem is set, it first updates
			// the list items whose UNID column equals the document ID. Any match sets isUpdate,
			// even one that is skipped by the date check, and that prevents a new item from being
			// added. Otherwise it adds one item. Each processed item is wrapped in start and end
			// group log messages and counted in the total.
			XmlNode myItems = null;
			SPListItemCollection myListItemCollection = null;
			SPListItem myListItem = null;
			SPQuery myQuery = null;
			StringBuilder sbQuery = null;
			DateTime dateSource;
			DateTime dateTarget;
			int[] iResult = null;
			bool isUpdate = false;
			string unidInternalName = string.Empty;
			string accessUrl = string.Empty;
			string dealUrl = string.Empty;

			try
			{
				//カウンタの初期化
				this.InitializeCounter();

				//ノードの取得
				myItems = this._DocReader.GetItems();

				if (this._IsUpdateListItem)
				{
					//ドキュメントID(UNID)をキーに、リストアイテムを取得する
					sbQuery = new StringBuilder();
					// The CAML query is assembled from QUERY_BEGIN_START, the UNID column's
					// internal name, QUERY_BEGIN_END, the document ID and QUERY_END.
					sbQuery.Append(QUERY_BEGIN_START);
					unidInternalName = CommonFunctions.GetInternalName(this._MyList, "Notesの文書ID(UNID)");
					sbQuery.Append(unidInternalName);
					sbQuery.Append(QUERY_BEGIN_END);
					sbQuery.Append(this._DocReader.GetID());
					sbQuery.Append(QUERY_END);

					myQuery = new SPQuery();
					myQuery.Query = sbQuery.ToString();
					myListItemCollection = this._MyList.GetItems(myQuery);
					// When several items share the UNID, each one is checked and converted
					// separately.
					foreach (SPListItem updateItem in myListItemCollection)
					{
						//更新日時チェック
						dateSource = DateTime.Parse(this._DocReader.GetModifiedDate());
						dateTarget = (DateTime)updateItem[ITEM_UPDATED];
						isUpdate = true;

						//ログの開始
						_Logger.WriteMossDocumentGroupEntryStartMessage(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Document, this._DocReader.GetID(), "", LogWriter.MessageLevel.None, "AddDocument()");

						// A list value later than the Notes modified date skips the update, and an
						// equal value also skips it. Only an older list value leads to conversion.
						// For example, Notes modified at 10:00 and a list value of 09:00 converts
						// the item, while a list value of 10:00 does not. AddCommon writes the
						// Notes modified date into this column, so equality means the item matches
						// that conversion.
						if (dateTarget > dateSource)
						{
							_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, this._DocReader.GetID(), "", LogWriter.MessageLevel.Warning, "AddDocument()", "該当する文書は、SharePoint上で変更されている可能性があるため、更新はスキップします。");

						}
						else if (dateTarget == dateSource)
						{
							_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, this._DocReader.GetID(), "", LogWriter.MessageLevel.Warning, "AddDocument()", "該当する文書は変更されていないため、更新は行いません。");
						}
						else
						{
							//文書の変換
							this._DocTitle = this.GetDocumentTitle(myItems);

							_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, this._DocReader.GetID(), "", LogWriter.MessageLevel.Information, "AddDocument()", "文書を更新モードで変換します。");
							iResult = this.AddDocumentSub(updateItem);

							// すべてのアイテムアクセス権を付与オプションチェック
							if (iResult[0] != (int)DocumentConvertStatus.CONVERT_ERROR && _IsConvertUser && _IsEveryItemAccessConvert)
							{
								AddListItemACL(updateItem, this._DocReader.GetReaders(), this._DocReader.GetReadWriters());
							}

							if (iResult[0] != (int)DocumentConvertStatus.CONVERT_ERROR)
							{
								// This save persists the field, attachment and ACL changes made
								// in AddDocumentSub, which does not save an existing item.
								updateItem.Update();
								this._DocumentConvertUpdateCount++;

								// メインログにファイル情報を詳細ログに出力
								accessUrl = this._MyWebSite.Url;
								// For example, a default view URL
								// "/sites/a/Lists/Docs/AllItems.aspx" becomes "/Lists/Docs" after
								// both Substring calls. With item ID 12, the logged link is the
								// site URL + "/Lists/Docs/DispForm.aspx?ID=12".
								dealUrl = this._MyList.DefaultViewUrl.Substring(this._MyList.DefaultViewUrl.IndexOf("/Lists/"));
								dealUrl = dealUrl.Substring(0, dealUrl.LastIndexOf("/"));
								accessUrl = accessUrl + dealUrl + "/DispForm.aspx?ID=" + updateItem.ID.ToString();
								_Logger.WriteMossDocumentInformation(LogWriter.LogLevel.Simple, accessUrl, this._DocTitle, this._DocumentConvertWarningCount);
							}
							else
							{
								this._DocumentConvertErrorCount++;
							}
						}
						// The total is raised for every matched item, including those skipped by
						// the date check.
						this._DocumentConvertTotalCount++;

						//ログの終了
						_Logger.WriteMossDocumentGroupEntryEndMessage(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Document);

						// A full collection runs after each processed item.
						GC.Collect();
					}
				}

				if (!isUpdate)
				{
					//更新対象がなかった場合は、追加する

					myListItem = this._MyList.Items.Add();

					//ログの開始
					_Logger.WriteMossDocumentGroupEntryStartMessage(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Document, this._DocReader.GetID(), "", LogWriter.MessageLevel.None, "AddDocument()");

					//文書の変換
					this._DocTitle = this.GetDocumentTitle(myItems);

					// AddDocumentSub saves the new item once before writing and deletes it again
					// when AddCommon fails. The second save below happens only on success and also
					// stores the field, attachment and permission changes.
					iResult = this.AddDocumentSub(myListItem);

					// すべてのアイテムアクセス権を付与オプションチェック
					if (iResult[0] != (int)DocumentConvertStatus.CONVERT_ERROR && _IsConvertUser && _IsEveryItemAccessConvert)
					{
						AddListItemACL(myListItem, this._DocReader.GetReaders(), this._DocReader.GetReadWriters());
					}

					// A new item counts as added whenever the common step succeeded, even if
					// AddForm, AddFiles, AddImages or AddUNID reported an error.
					if (iResult[0] != (int)DocumentConvertStatus.CONVERT_ERROR)
					{
						myListItem.Update();
						this._DocumentConvertAddCount++;

						// メインログにファイル情報を詳細ログに出力
						accessUrl = this._MyWebSite.Url;
						// Builds the same display-form link as the update path, using the ID that
						// the first save gave the new item.
						dealUrl = this._MyList.DefaultViewUrl.Substring(this._MyList.DefaultViewUrl.IndexOf("/Lists/"));
						dealUrl = dealUrl.Substring(0, dealUrl.LastIndexOf("/"));
						accessUrl = accessUrl + dealUrl + "/DispForm.aspx?ID=" + myListItem.ID.ToString();
						_Logger.WriteMossDocumentInformation(LogWriter.LogLevel.Simple, accessUrl, this._DocTitle, this._DocumentConvertWarningCount);
					}
					else
					{
						this._DocumentConvertErrorCount++;
					}
					this._DocumentConvertTotalCount++;

					//ログの終了
					_Logger.WriteMossDocumentGroupEntryEndMessage(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Document);

					GC.Collect();
				}
			}
			catch (Exception ex)
			{
				// Any exception in this method is logged with the document ID. The end group
				// message closes the log group opened for the item, and the error count is raised,
				// while the total count is not raised on this path.
				_Logger.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, this._DocReader.GetID(), "", LogWriter.MessageLevel.Error, "AddDocument()", "文書のコンバートでエラーが発生しました。");
				_Logger.WriteException(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.DocField, this._DocReader.GetID(), "", LogWriter.MessageLevel.Error, "AddDocument()", ex);
				_Logger.WriteMossDocumentGroupEntryEndMessage(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Document);
				this._DocumentConvertErrorCount++;
			}
		}

		#endregion
	}
}
