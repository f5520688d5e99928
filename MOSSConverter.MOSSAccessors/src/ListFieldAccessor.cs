/*
 * Adds fields to a SharePoint list for data converted from Notes, and reuses a field when one with
 * the same display name already exists. Each public method first throws if no list is set. It then
 * looks the field up by name, treats an ArgumentException from that lookup as "not found", creates
 * the field and reads it back. Any other exception in the lookup is logged and turns into a null
 * result. CreateListField asks DesignUtilities for the SharePoint type, which also records the
 * detailed kind in _FieldType, and SetFieldProperty then applies settings per type that depend on
 * that recorded kind. MyList and Logger must be set first, because every path, including the
 * missing-list error, writes through the logger.
 */
using System;
using System.Collections.Specialized;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.WebPartPages;

using MOSSConverter.ConverterUtilities;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MOSSAccessors.Beans;
using MOSSConverter.MOSSAccessors.Designs;

namespace MOSSConverter.MOSSAccessors
{
    /// <summary>
    /// リストのフィールドアクセスを司るクラスです。
    /// </summary>
    public class ListFieldAccessor
    {
        /// <summary>
        /// CAML template used only for discussion boards, where fields are added with
        /// AddFieldAsXml; {0} is the type name and {1} the display name. Formatting
        /// SPFieldType.Text this way gives Type="Text".
        /// </summary>
        private const string FIELD_CAML_DEF = "<Field Type=\"{0}\" DisplayName=\"{1}\"/>";

        /// <summary>
        /// Shared state between calls: GetSPSFieldType writes this through ref, and
        /// SetFieldProperty later reads it to choose radio buttons or a dropdown for choice fields.
        /// It keeps the value from the most recent GetSPSFieldType call.
        /// </summary>
        private DesignUtilities.FieldTypeEnum _FieldType;
        /// <summary>
        /// Target list for every add method; while it is null, each of them logs and throws
        /// NullReferenceException.
        /// </summary>
        private SPList _MyList;
        private LogWriter _Logger;

        /// <summary>
        /// Write-only, so a caller can switch one accessor to another list between calls.
        /// </summary>
        public SPList MyList {
            set { _MyList = value; }
        }
        public LogWriter Logger {
            set { _Logger = value; }
        }

        /// <summary>
        /// Leaves the list unset; MyList must be assigned before any field method is called. Logger
        /// is also left unset here.
        /// </summary>
        public ListFieldAccessor()
        {
            _MyList = null;
        }

        /// <summary>
        /// Chains to the parameterless constructor, then sets both dependencies.
        /// </summary>
        public ListFieldAccessor(SPList myList, LogWriter logger) : this()
        {
            _MyList = myList;
            _Logger = logger;
        }

		/// <summary>
		/// SPFieldオブジェクトをOSS2007のリストに作成するメソッドです。
		/// </summary>
        public SPField CreateListField(String strFieldType, 
                                       String strFieldName,
                                       NotesFieldBean ntsFieldBean)
        {
            // Stays null when the Notes type cannot be mapped or when creation or property setting
            // fails, so callers must check for null.
            SPField fieldObj = null;

            // This check sits outside the try, so the NullReferenceException reaches the caller
            // instead of becoming a null result.
            if (_MyList == null)
            {
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, ntsFieldBean.FieldName, strFieldName, LogWriter.MessageLevel.Error, "CreateListField()", "フィールドを追加するリストが設定されていません。");
                throw (new NullReferenceException("フィールドを追加するリストが設定されていません。"));
            }

            try
            {
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, ntsFieldBean.FieldName, strFieldName, LogWriter.MessageLevel.Information, "CreateListField()", "同名フィールドの存在チェックをします。");
				// The SPFieldCollection string indexer throws ArgumentException when no field has
				// this name, which sends control to the create branch below.
				fieldObj = _MyList.Fields[strFieldName];
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, ntsFieldBean.FieldName, strFieldName, LogWriter.MessageLevel.Information, "CreateListField()", "同名フィールドが存在します。");
                // Called here only for its side effect of setting _FieldType, so that
                // SetFieldProperty sees this field's kind and not the one left over from an
                // earlier call.
                DesignUtilities.GetSPSFieldType(strFieldType, ntsFieldBean, ref _FieldType);
                // set InternalProperties.
                if (SetFieldProperty(strFieldName, fieldObj, ntsFieldBean) == false)
                {
                    // For an existing field, a property failure is only logged and the field is
                    // still returned, unlike the create path, which returns null.
                    _Logger.WriteEntry(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.Field, ntsFieldBean.FieldName, strFieldName, LogWriter.MessageLevel.Error, "CreateListField()", "フィールド固有のプロパティ設定でエラーが発生しました。");
                }
			}
			catch (System.ArgumentException)
			{
				//get exception because field not exists.
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, ntsFieldBean.FieldName, strFieldName, LogWriter.MessageLevel.Information, "CreateListField()", "同名フィールドが存在しません。作成します。");
                // Only Notes types that DesignUtilities accepts get a column; anything else is
                // logged and yields null.
                if (DesignUtilities.CheckNotesFieldType(strFieldType, ntsFieldBean.FieldType))
				{
					// Discussion boards get the field through CAML with AddToAllContentTypes;
					// other lists use Fields.Add with required set to false. Both branches call
					// GetSPSFieldType again, which refreshes _FieldType.
					if (_MyList.BaseTemplate == SPListTemplateType.DiscussionBoard) // check discuss board.
					{
						string strCaml = string.Format(FIELD_CAML_DEF, DesignUtilities.GetSPSFieldType(strFieldType, ntsFieldBean, ref _FieldType), strFieldName);
						_MyList.Fields.AddFieldAsXml(strCaml, false, SPAddFieldOptions.AddToAllContentTypes);
					}
					else
					{
						_MyList.Fields.Add(strFieldName, DesignUtilities.GetSPSFieldType(strFieldType, ntsFieldBean, ref _FieldType), false);
					}
					// Reads the new field back by the display name just used, to get the SPField
					// object that the later steps cast and update.
					fieldObj = _MyList.Fields[strFieldName];

					// Multi-line text fields become full-HTML rich text, except in document and
					// picture libraries, where the type left by Fields.Add is kept.
					if (fieldObj.Type == SPFieldType.Note)
					{
						SPFieldMultiLineText fieldMulti = (SPFieldMultiLineText)fieldObj;
						if (_MyList.BaseTemplate != SPListTemplateType.DocumentLibrary && _MyList.BaseTemplate != SPListTemplateType.PictureLibrary)
						{
							fieldMulti.RichText = true;
							fieldMulti.RichTextMode = SPRichTextMode.FullHtml;
							// Saves the rich-text settings before SetFieldProperty makes its own
							// Update call.
							fieldMulti.Update();
						}
						fieldObj = fieldMulti;
					}
					// If type-specific settings fail, the method returns null even though the new
					// column stays in the list.
					if (SetFieldProperty(strFieldName, fieldObj, ntsFieldBean) == false)
					{
						_Logger.WriteEntry(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.Field, ntsFieldBean.FieldName, strFieldName, LogWriter.MessageLevel.Error, "CreateListField()", "フィールド固有のプロパティ設定でエラーが発生しました。");
						fieldObj = null;
					}
				}
				else
				{
					_Logger.WriteEntry(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.Field, ntsFieldBean.FieldName, strFieldName, LogWriter.MessageLevel.Error, "CreateListField()", "このフィールドはOSS2007で認識できない型のため、作成できません。");
					fieldObj = null;
				}
			}
			catch (Exception e)
			{
                // Handles failures in the lookup or in the existing-field path. Exceptions thrown
                // inside the ArgumentException handler above, for example from Fields.Add, are not
                // caught by this sibling clause and reach the caller.
                _Logger.WriteException(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.Field, ntsFieldBean.FieldName, strFieldName, LogWriter.MessageLevel.Error, "CreateListField()", e);
				fieldObj = null;
			}

			return fieldObj;
		}


        /// <summary>
        /// UNIDフィールドをライブラリに作成するメソッドです。
        /// </summary>
		public SPField AddNotesUNIDField()
		{
			// Text column that holds the Notes document UNID; an existing column with this name is
			// returned as is, whatever its type.
			SPField chkField = null;

			if (_MyList == null)
			{
				_Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの文書ID(UNID)", "Notesの文書ID(UNID)", LogWriter.MessageLevel.Error, "AddUNIDField()", "フィールドを追加するためのリストが存在しません。");
				throw (new NullReferenceException("フィールドを追加するためのリストが指定されていません。"));
			}

			try
			{    // set UNID field into document library
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの文書ID(UNID)", "Notesの文書ID(UNID)", LogWriter.MessageLevel.Information, "AddUNIDField()", "既存のUNIDフィールドの存在チェックを行います。");
				// The thrown ArgumentException marks the column as missing, in the same way as in
				// CreateListField.
				chkField = _MyList.Fields["Notesの文書ID(UNID)"];
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの文書ID(UNID)", "Notesの文書ID(UNID)", LogWriter.MessageLevel.Information, "AddUNIDField()", "既存のUNIDフィールドを発見しました。");
			}
			catch (System.ArgumentException)
			{
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの文書ID(UNID)", "Notesの文書ID(UNID)", LogWriter.MessageLevel.Information, "AddUNIDField()", "既存のUNIDフィールドが存在しません。新規作成します。");
				// Same split as in CreateListField: CAML added to all content types on discussion
				// boards, and Fields.Add everywhere else.
				if (_MyList.BaseTemplate == SPListTemplateType.DiscussionBoard)
				{
					// Formatting SPFieldType.Text puts the enum name "Text" into the CAML type
					// attribute.
					string strCaml = string.Format(FIELD_CAML_DEF, SPFieldType.Text, "Notesの文書ID(UNID)");
					_MyList.Fields.AddFieldAsXml(strCaml, false, SPAddFieldOptions.AddToAllContentTypes);
				}
				else
				{
					_MyList.Fields.Add("Notesの文書ID(UNID)", SPFieldType.Text, false);
				}
				// Reads the field back by display name, so the returned object is the live SPField
				// in the list.
				chkField = _MyList.Fields["Notesの文書ID(UNID)"];
			}
			catch (Exception e)
			{
                _Logger.WriteException(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.Field, "Notesの文書ID(UNID)", "Notesの文書ID(UNID)", LogWriter.MessageLevel.Error, "AddUNIDField()", e);
				chkField = null;
			}

			return chkField;
		}

        /// <summary>
        /// 作成者フィールドをライブラリに作成するメソッドです。
        /// </summary>
        public SPField AddNotesCreatorField()
		{
			// Text column for the Notes author name. Unlike the UNID field, this one is always
			// added with Fields.Add, even on discussion boards.
			SPField chkField = null;

			if (_MyList == null)
			{
				_Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの作成者名(Author)", "Notesの作成者名(Author)", LogWriter.MessageLevel.Error, "AddNotesCreatorField()", "フィールドを追加するためのリストが存在しません。");
				throw (new NullReferenceException("フィールドを追加するためのリストが指定されていません。"));
			}

			try
			{    // set the creator's name field into document library
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの作成者名(Author)", "Notesの作成者名(Author)", LogWriter.MessageLevel.Information, "AddNotesCreatorField()", "既存のNotesの作成者フィールドの存在チェックを行います。");
				// An existing column with this name is returned without any check of its type.
				chkField = _MyList.Fields["Notesの作成者名(Author)"];
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの作成者名(Author)", "Notesの作成者名(Author)", LogWriter.MessageLevel.Information, "AddNotesCreatorField()", "既存のNotesの作成者フィールドを発見しました。");
			}
			catch (System.ArgumentException)
			{
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの作成者名(Author)", "Notesの作成者名(Author)", LogWriter.MessageLevel.Information, "AddNotesCreatorField()", "既存のNotesの作成者フィールドが存在しません。新規作成します。");
				// If this add throws, the exception leaves the method, because the catch clause
				// below does not cover code inside this handler.
				_MyList.Fields.Add("Notesの作成者名(Author)", SPFieldType.Text, false);
				chkField = _MyList.Fields["Notesの作成者名(Author)"];
            }
			catch (Exception e)
			{
                _Logger.WriteException(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.Field, "Notesの作成者名(Author)", "Notesの作成者名(Author)", LogWriter.MessageLevel.Error, "AddNotesCreatorField()", e);
				chkField = null;
			}

			return chkField;
		}

        /// <summary>
        /// 更新者フィールドをライブラリに作成するメソッドです。
        /// </summary>
        public SPField AddNotesModifierField()
		{
			// Text column for the Notes last-modifier name, built the same way as the author
			// column.
			SPField chkField = null;

			if (_MyList == null)
			{
				_Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの更新者名(UpdateBy)", "Notesの更新者名(UpdateBy)", LogWriter.MessageLevel.Error, "AddNotesModifierField()", "フィールドを追加するためのリストが存在しません。");
				throw (new NullReferenceException("フィールドを追加するためのリストが指定されていません。"));
			}

			try
			{    // set the modifier's name field into document library
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの更新者名(UpdateBy)", "Notesの更新者名(UpdateBy)", LogWriter.MessageLevel.Information, "AddNotesModifierField()", "既存のNotesの更新者フィールドの存在チェックを行います。");
				chkField = _MyList.Fields["Notesの更新者名(UpdateBy)"];
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの更新者名(UpdateBy)", "Notesの更新者名(UpdateBy)", LogWriter.MessageLevel.Information, "AddNotesModifierField()", "既存のNotesの更新者フィールドを発見しました。");
			}
			catch (System.ArgumentException)
			{
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの更新者名(UpdateBy)", "Notesの更新者名(UpdateBy)", LogWriter.MessageLevel.Information, "AddNotesModifierField()", "既存のNotesの更新者フィールドが存在しません。新規作成します。");
				// Optional text column; errors here reach the caller instead of becoming null.
				_MyList.Fields.Add("Notesの更新者名(UpdateBy)", SPFieldType.Text, false);
				chkField = _MyList.Fields["Notesの更新者名(UpdateBy)"];
            }
			catch (Exception e)
			{
                _Logger.WriteException(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.Field, "Notesの更新者名(UpdateBy)", "Notesの更新者名(UpdateBy)", LogWriter.MessageLevel.Error, "AddNotesModifierField()", e);
				chkField = null;
			}

			return chkField;
		}

		/// <summary>
		/// ライブラリ用の共通フィールド
		/// </summary>
		public SPField AddLibraryCommonField()
		{
			// Text column for the original file name of a Notes attachment, created in the same
			// way as the author and modifier columns.
			SPField chkField = null;

			if (_MyList == null)
			{
				_Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesのオリジナルファイル名(OrgFileName)", "Notesのオリジナルファイル名(OrgFileName)", LogWriter.MessageLevel.Error, "AddLibraryCommonField()", "フィールドを追加するためのリストが存在しません。");
				throw (new NullReferenceException("フィールドを追加するためのリストが指定されていません。"));
			}

			try
			{
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesのオリジナルファイル名(OrgFileName)", "Notesのオリジナルファイル名(OrgFileName)", LogWriter.MessageLevel.Information, "AddLibraryCommonField()", "既存のオリジナルファイル名フィールドの存在チェックを行います。");
                chkField = _MyList.Fields["Notesのオリジナルファイル名(OrgFileName)"];
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesのオリジナルファイル名(OrgFileName)", "Notesのオリジナルファイル名(OrgFileName)", LogWriter.MessageLevel.Information, "AddLibraryCommonField()", "既存のオリジナルファイル名フィールドを発見しました。");
			}
			catch (System.ArgumentException)
			{
                // The Fields.Add call that creates the column sits at the end of this line, after
                // the log entry.
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesのオリジナルファイル名(OrgFileName)", "Notesのオリジナルファイル名(OrgFileName)", LogWriter.MessageLevel.Information, "AddLibraryCommonField()", "既存のオリジナルファイル名フィールドが存在しません。新規作成します。");                _MyList.Fields.Add("Notesのオリジナルファイル名(OrgFileName)", SPFieldType.Text, false);
				// Reads back the column that was just added, so the method returns the live field.
				chkField = _MyList.Fields["Notesのオリジナルファイル名(OrgFileName)"];
			}
			catch (Exception e)
			{
                _Logger.WriteException(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.Field, "Notesのオリジナルファイル名(OrgFileName)", "Notesのオリジナルファイル名(OrgFileName)", LogWriter.MessageLevel.Error, "AddLibraryCommonField()", e);
                chkField = null;
			}

			return chkField;
		}

		/// <summary>
		/// ディスカッション（拡張フィールド）
		/// </summary>
		public SPField AddDiscussionUpdateDateField()
		{
			// Uses the same display name as AddLibraryModifiedDateField, so whichever runs first
			// on a list creates the column and the other returns it unchanged. This version always
			// adds through CAML with AddToAllContentTypes, whatever the list template.
			SPField chkField = null;

			if (_MyList == null)
			{
				_Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの更新日(Modified)", "Notesの更新日(Modified)", LogWriter.MessageLevel.Error, "AddLibraryCreateDateField()", "フィールドを追加するためのリストが存在しません。");
				throw (new NullReferenceException("フィールドを追加するためのリストが指定されていません。"));
			}

			try
			{
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの更新日(Modified)", "Notesの更新日(Modified)", LogWriter.MessageLevel.Information, "AddLibraryCreateDateField()", "既存のNotes文書更新日フィールドの存在チェックを行います。");
                // When the column already exists, it is returned without the date-time format and
                // default settings applied below.
                chkField = _MyList.Fields["Notesの更新日(Modified)"];
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの更新日(Modified)", "Notesの更新日(Modified)", LogWriter.MessageLevel.Information, "AddLibraryCreateDateField()", "既存のNotes文書更新日フィールドを発見しました。");
			}
			catch (System.ArgumentException)
			{
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの更新日(Modified)", "Notesの更新日(Modified)", LogWriter.MessageLevel.Information, "AddLibraryCreateDateField()", "既存のNotes文書更新日フィールドが存在しません。新規作成します。");
                string strCaml = string.Format(FIELD_CAML_DEF, SPFieldType.DateTime, "Notesの更新日(Modified)");
				_MyList.Fields.AddFieldAsXml(strCaml, false, SPAddFieldOptions.AddToAllContentTypes);
				chkField = _MyList.Fields["Notesの更新日(Modified)"];
				// This cast holds because the CAML above declares the type DateTime. The [today]
				// default value fills the date in on items saved without a value.
				SPFieldDateTime fieldDT = (SPFieldDateTime)chkField;
				// Shows both date and time.
				fieldDT.DisplayFormat = SPDateTimeFieldFormatType.DateTime;
				fieldDT.DefaultValue = "[today]";
				// Saves the format and default on the column; the returned object is the same
				// field after the cast.
				fieldDT.Update();
				chkField = fieldDT;
			}
			catch (Exception e)
			{
                _Logger.WriteException(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.Field, "Notesの更新日(Modified)", "Notesの更新日(Modified)", LogWriter.MessageLevel.Error, "AddLibraryCreateDateField()", e);
				chkField = null;
			}

			return chkField;
		}

        /// <summary>
        /// Plain DateTime column for the Notes creation date, added with Fields.Add; no display
        /// format or default value is set here.
        /// </summary>
        public SPField AddLibraryCreateDateField()
        {
            SPField chkField = null;

            if (_MyList == null)
            {
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの作成日(Created)", "Notesの作成日(Created)", LogWriter.MessageLevel.Error, "AddLibraryCreateDateField()", "フィールドを追加するためのリストが存在しません。");
                throw (new NullReferenceException("フィールドを追加するためのリストが指定されていません。"));
            }

            try
            {
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの作成日(Created)", "Notesの作成日(Created)", LogWriter.MessageLevel.Information, "AddLibraryCreateDateField()", "既存のNotes文書作成日フィールドの存在チェックを行います。");
                chkField = _MyList.Fields["Notesの作成日(Created)"];
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの作成日(Created)", "Notesの作成日(Created)", LogWriter.MessageLevel.Information, "AddLibraryCreateDateField()", "既存のNotes文書作成日フィールドを発見しました。");
            }
            catch (System.ArgumentException)
            {
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの作成日(Created)", "Notesの作成日(Created)", LogWriter.MessageLevel.Information, "AddLibraryCreateDateField()", "既存のNotes文書作成日フィールドが存在しません。新規作成します。");
                // Optional column; an exception from this add is not turned into a null result.
                _MyList.Fields.Add("Notesの作成日(Created)", SPFieldType.DateTime, false);
                chkField = _MyList.Fields["Notesの作成日(Created)"];
            }
            catch (Exception e)
            {
                _Logger.WriteException(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.Field, "Notesの作成日(Created)", "Notesの作成日(Created)", LogWriter.MessageLevel.Error, "AddLibraryCreateDateField()", e);
                chkField = null;
            }

            return chkField;
        }

		/// <summary>
		/// Library counterpart of AddDiscussionUpdateDateField, with the same display name, but it
		/// uses Fields.Add and leaves format and default alone.
		/// </summary>
		public SPField AddLibraryModifiedDateField()
		{
			SPField chkField = null;

			if (_MyList == null)
			{
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの更新日(Modified)", "Notesの更新日(Modified)", LogWriter.MessageLevel.Error, "AddLibraryModifiedDateField()", "フィールドを追加するためのリストが存在しません。");
                throw (new NullReferenceException("フィールドを追加するためのリストが指定されていません。"));
			}

			try
			{
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの更新日(Modified)", "Notesの更新日(Modified)", LogWriter.MessageLevel.Information, "AddLibraryModifiedDateField()", "既存のNotes文書更新日フィールドの存在チェックを行います。");
				chkField = _MyList.Fields["Notesの更新日(Modified)"];
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの更新日(Modified)", "Notesの更新日(Modified)", LogWriter.MessageLevel.Information, "AddLibraryModifiedDateField()", "既存のNotes文書更新日フィールドを発見しました。");
			}
			catch (System.ArgumentException)
			{
                _Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.Field, "Notesの更新日(Modified)", "Notesの更新日(Modified)", LogWriter.MessageLevel.Information, "AddLibraryModifiedDateField()", "既存のNotes文書更新日フィールドが存在しません。新規作成します。");
				_MyList.Fields.Add("Notesの更新日(Modified)", SPFieldType.DateTime, false);
				chkField = _MyList.Fields["Notesの更新日(Modified)"];
			}
			catch (Exception e)
			{
                _Logger.WriteException(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.Field, "Notesの更新日(Modified)", "Notesの更新日(Modified)", LogWriter.MessageLevel.Error, "AddLibraryModifiedDateField()", e);
				chkField = null;
			}

			return chkField;
		}

		/// <summary>
		/// フィールド固有のプロパティを設定するメソッドです。
		/// </summary>
        private bool SetFieldProperty(String strFieldName, SPField chkField, NotesFieldBean ntsFieldBean)
		{
			// Result flag, cleared only by the catch block.
			bool chkFlg = true;
			// Per-keyword flag that the Choice branch uses to skip values already present.
			bool existFlg = true;
			String strChoice = "";

			try
			{
				// フィールド種別ごとのプロパティ
				switch (chkField.Type)
				{
					// NOTES/DB数値型
					case SPFieldType.Number:
						// The cast holds because the case matched SPFieldType.Number.
						SPFieldNumber fieldNum = (SPFieldNumber)chkField;
						// パーセントフィールド設定
						if (ntsFieldBean.NumberAttribute == NumberAttribute.Percent)
						{
							fieldNum.ShowAsPercentage = true;
						}
						fieldNum.Description = ntsFieldBean.FieldDescription;
						fieldNum.Update();
						break;
					// NOTES/DB日付型
					case SPFieldType.DateTime:
						SPFieldDateTime fieldDT = (SPFieldDateTime)chkField;
						// Only the Notes date-only format gives DateOnly; every other format falls
						// back to date plus time.
						if (ntsFieldBean.DateTimeOverAllFormat == DateTimeOverAllFormatType.Date)
							fieldDT.DisplayFormat = SPDateTimeFieldFormatType.DateOnly;
						else
							fieldDT.DisplayFormat = SPDateTimeFieldFormatType.DateTime;

						fieldDT.Description = ntsFieldBean.FieldDescription;
						fieldDT.Update();
						break;
					// NOTES/DB選択型1
					case SPFieldType.Choice:
						SPFieldChoice fieldChoice = (SPFieldChoice)chkField;
						// Relies on _FieldType set by GetSPSFieldType in CreateListField; RADIO
						// gives radio buttons, and CHOICE or any other value gives a dropdown.
						switch (_FieldType)
						{
							case DesignUtilities.FieldTypeEnum.RADIO:
								fieldChoice.EditFormat = SPChoiceFormatType.RadioButtons;
								break;
							case DesignUtilities.FieldTypeEnum.CHOICE:
							default:
								fieldChoice.EditFormat = SPChoiceFormatType.Dropdown;
								break;
						}
						// Users may type values outside the list only when the Notes keyword field
						// allows new entries.
						if (ntsFieldBean.KeywordsUI == ItemFieldFlags.Keywords_UI_Allow_New)
							fieldChoice.FillInChoice = true;
						else
							fieldChoice.FillInChoice = false;

						// New values are added to the collection read from Choices and are saved
						// by the Update below.
						StringCollection choiceValues = fieldChoice.Choices;
						bool choiceAdded = false;
						// Keyword values are used only when they are not computed by a formula and
						// at least one exists. Example: choices {"A"} and sorted keywords {1:"A",
						// 2:"B"}; "A" is found and skipped, "B" is added, giving {"A","B"}.
						if (ntsFieldBean.IsKeywordFormula == false && ntsFieldBean.KeywordValues != null && ntsFieldBean.KeywordValues.Count > 0)
						{
							foreach (int key in ntsFieldBean.KeywordSortedValues.Keys)
							{
								choiceAdded = true;
								existFlg = false;
								strChoice = ntsFieldBean.KeywordSortedValues[key];
								foreach (string choice in choiceValues)
								{
									if (choice == strChoice)
									{
										existFlg = true;
										break;
									}
								}
								if (!existFlg)
									choiceValues.Add(strChoice);
							}
						}
						// Keeps the field from ending up with no choices. The IndexOf check adds
						// the placeholder only once over repeated runs, and it is skipped when
						// keywords were processed, even if all of them were already present.
						if (!choiceAdded)
						{
							strChoice = "(選択肢なし:SharePointConverter)";
							if (choiceValues.IndexOf(strChoice) < 0)
								choiceValues.Add(strChoice);
						}
						fieldChoice.Description = ntsFieldBean.FieldDescription;
						fieldChoice.Update();
						break;
					// NOTES/DB選択型2
					case SPFieldType.MultiChoice:
						// Same keyword handling as Choice, but with no edit format to set, and
						// duplicates are filtered with IndexOf.
						SPFieldMultiChoice fieldMC = (SPFieldMultiChoice)chkField;
						if (ntsFieldBean.KeywordsUI == ItemFieldFlags.Keywords_UI_Allow_New)
							fieldMC.FillInChoice = true;
						else
							fieldMC.FillInChoice = false;

						StringCollection multiChoiceValues = fieldMC.Choices;
						bool multiChoiceAdded = false;
						if (ntsFieldBean.IsKeywordFormula == false && ntsFieldBean.KeywordValues != null && ntsFieldBean.KeywordValues.Count > 0)
						{
							// Adds keywords in the order KeywordSortedValues yields its keys; for
							// example, keys 1 and 2 give "A" before "B".
							foreach (int key in ntsFieldBean.KeywordSortedValues.Keys)
							{
								multiChoiceAdded = true;
								strChoice = ntsFieldBean.KeywordSortedValues[key];
								if (multiChoiceValues.IndexOf(strChoice) < 0)
									multiChoiceValues.Add(strChoice);
							}
						}
						// Same placeholder rule as for single choice: added only when no keyword
						// was processed, and never twice.
						if (!multiChoiceAdded)
						{
							strChoice = "(選択肢なし:SharePointConverter)";
							if (multiChoiceValues.IndexOf(strChoice) < 0)
								multiChoiceValues.Add(strChoice);
						}
						fieldMC.Description = ntsFieldBean.FieldDescription;
						fieldMC.Update();
						break;
					// All other types get only their description updated.
					default:
						// update
						chkField.Description = ntsFieldBean.FieldDescription;
						chkField.Update();
						break;
				}
			}
			catch (Exception e)
			{
				// Logged against both the Notes and SharePoint field names, so a failure can be
				// traced to its source field.
				_Logger.WriteException(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.Field, ntsFieldBean.FieldName, strFieldName, LogWriter.MessageLevel.Error, "SetFieldProperty()", e);
				chkFlg = false;
			}
			return chkFlg;
		}
    }
}
