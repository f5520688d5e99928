/*
 * Static helpers for building SharePoint lists and views from Notes designs. GetSPListFieldName
 * maps a Notes item name to a list field through the conversion settings rows, and GetInternalName
 * resolves a list display name to an internal name. MakeGroupByFieldRef chains these two to append
 * CAML FieldRef elements for grouping, while MakeOrderByFieldRef appends one for sorting from a
 * name it is given. Other methods map Notes item types to SPFieldType, test which item types are
 * supported, and parse ACL level and flag strings into enums. The class keeps no state apart from
 * its constants and role name tables.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Web;
using Microsoft.SharePoint;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MOSSAccessors.Beans;

namespace MOSSConverter.MOSSAccessors.Designs
{
	public class DesignUtilities
	{
        /// <summary>
        /// Output of GetSPSFieldType: CHECK and RADIO mark keyword fields shown as checkboxes or
        /// option buttons, OTHER marks everything else; CHOICE is not assigned in this class.
        /// </summary>
        public enum FieldTypeEnum { RADIO=1, CHECK=2, CHOICE=3, OTHER=4 };
        private const string FIELD_TITLE = "TITLE";
        /// <summary>
        /// Replacement internal names for the Title column, chosen by list template in
        /// GetInternalName.
        /// </summary>
        private const string FIELD_DISCUSSION_LINK_THREAD = "Threading";
        private const string FIELD_DISCUSSION_LINK_FLAT = "BodyAndMore";
        private const string FIELD_ANNOUNCE_LINK = "LinkTitle";
        /// <summary>
        /// The _NTS names are upper-case Notes item names matched in GetSPListFieldName, and the
        /// _MOSS names are what they map to. MakeGroupByFieldRef uses the _NTS values to recognise
        /// those mapped names after upper-casing.
        /// </summary>
        private const string FIELD_AUTHOR_MOSS = "Author";
        private const string FIELD_AUTHOR_NTS = "AUTHOR";
        private const string FIELD_MODIFIED_MOSS = "Modified";
        private const string FIELD_MODIFIED_NTS = "MODIFIED";
        private const string FIELD_CREATED_MOSS = "Created";
        private const string FIELD_CREATED_NTS = "CREATED";
        /// <summary>
        /// Created_x0020_Date is taken as already being an internal name by GetInternalName and
        /// MakeGroupByFieldRef; the _UPPER forms serve comparisons made after ToUpper.
        /// </summary>
        private const string FIELD_CREATED_DATETIME = "Created_x0020_Date";
        private const string FIELD_MODIFIED_DATETIME = "Last_x0020_Modified";
        private const string FIELD_CREATED_DATETIME_UPPER = "CREATED_X0020_DATE";
        private const string FIELD_MODIFIED_DATETIME_UPPER = "LAST_X0020_MODIFIED";

        /// <summary>
        /// Ten pairs, each holding a role name at index 0 and its description at index 1.
        /// </summary>
        public static readonly string[][] UniqueRoleStrings =
		{
			new string[]{ "作成者(Notes・削除可)", "Notesの作成者(アイテムの削除可能)権限です。"},
			new string[]{ "作成者(Notes・削除不可)", "Notesの作成者(アイテムの削除不可)権限です。"},
			new string[]{ "編集者(Notes・削除可)", "Notesの編集者(アイテムの削除可能)権限です。"},
			new string[]{ "編集者(Notes・削除不可)", "Notesの編集者(アイテムの削除不可)権限です。"},
			new string[]{ "設計者(Notes・削除可)", "Notesの設計者(アイテムの削除可能)権限です。"},
			new string[]{ "設計者(Notes・削除不可)", "Notesの設計者(アイテムの削除不可)権限です。"},
			new string[]{ "管理者(Notes・削除可)", "Notesの管理者(アイテムの削除可能)権限です。"},
			new string[]{ "管理者(Notes・削除不可)", "Notesの管理者(アイテムの削除不可)権限です。"},
			new string[]{ "投稿者(Notes)", "Notesの投稿者権限です。"},
			new string[]{ "読者(Notes)", "Notesの読者権限です。"}
		};

		/// <summary>
		/// Seven role names; the field is static and not readonly, so the one array is shared and
		/// any caller can replace it.
		/// </summary>
		public static string[] DefaultRoleStrings = new string[]{"制限付きアクセス", "投稿", "閲覧", "投稿", "承認", "デザイン", "フル コントロール"};

        /// <summary>
        /// Puts the name into the '{0}' literal of the XPath. XPath has no escape inside a literal, so a
        /// name holding an apostrophe (O'Brien) is put in double quotes instead.
        /// </summary>
        public static string FormatXPath(string strXPath, string strName)
        {
            // Example: with strXPath //item[@name='{0}'], ABC gives //item[@name='ABC'] and
            // O'Brien gives //item[@name="O'Brien"]. Only the exact text '{0}' is switched to
            // double quotes, other braces in strXPath must be doubled for string.Format, and a
            // null name throws at IndexOf.
            return string.Format(strName.IndexOf('\'') < 0 ? strXPath : strXPath.Replace("'{0}'", "\"{0}\""), strName);
        }

        /// <summary>
        /// Walks the form's field rows in order. A row whose NtsDocField equals the Notes name
        /// exactly supplies its SpsListField, unless its ConvertField is off, in which case that
        /// row is skipped. Otherwise the upper-cased names AUTHOR, CREATED and MODIFIED map to
        /// Author, Created and Modified as soon as any non-matching row is reached. With no field
        /// rows the loop never runs, so even AUTHOR yields an empty string, which callers read as
        /// no mapping.
        /// </summary>
        public static string GetSPListFieldName(OSSConvertEntryDataSet.ConvertFormListRow fListRow, string strNotesFieldName)
        {
            string strListFieldName = "";
            try
            {
                // 変換設定の項目一覧を取得する
                OSSConvertEntryDataSet.ConvertDocumentFieldListRow[] arFListFields = fListRow.GetConvertDocumentFieldListRows();
                foreach (OSSConvertEntryDataSet.ConvertDocumentFieldListRow fListFieldRow in arFListFields)
                {
                    // 一覧項目からNotes項目を検索
                    if (fListFieldRow.NtsDocField == strNotesFieldName)
                    {
                        // Skipping moves to the next row, so a later enabled row for the same
                        // Notes name can still supply the mapping.
                        if (fListFieldRow.ConvertField == false)
                        {
                            // 該当項目の設計書の内容変換オプションがオフの場合はスルー
                            continue;
                        }

                        strListFieldName = fListFieldRow.SpsListField;
                        break;
                    }
                    // 作成者
                    if (strNotesFieldName.ToUpper() == FIELD_AUTHOR_NTS)
                    {
                        strListFieldName = FIELD_AUTHOR_MOSS;
                        break;
                    }
                    // 作成日時
                    if (strNotesFieldName.ToUpper() == FIELD_CREATED_NTS)
                    {
                        strListFieldName = FIELD_CREATED_MOSS;
                        break;
                    }
                    // 最終更新日時
                    if (strNotesFieldName.ToUpper() == FIELD_MODIFIED_NTS)
                    {
                        strListFieldName = FIELD_MODIFIED_MOSS;
                        break;
                    }
                }
                return (strListFieldName);

            }
            catch (Exception e)
            {
                // Any exception, such as a null strNotesFieldName reaching ToUpper, leaves as an
                // ApplicationException carrying only the message.
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// 表示名から内部名を取得する
        /// </summary>
        /// <param name="chkList"></param>
        /// <param name="strDisplayName"></param>
        /// <returns></returns>
        public static string GetInternalName(SPList chkList, string strDisplayName)
        {
            SPField itemField = null;
            string strInternalName = "";
            string strInternalNameAlias = "";

            try
            {
                // 使用する内部名がサイト列の場合は表示名から内部名を取得できない。
                // そのため表示名が決まっているサイト列は判定し表示名を返す。
                if (strDisplayName != null)
                {
                    // Exact, case-sensitive match: Author, Created, Modified and
                    // Created_x0020_Date come back unchanged without touching the list, while any
                    // other name, or null, goes on to the field lookup.
                    switch (strDisplayName)
                    {
                        // 作成者
                        case FIELD_AUTHOR_MOSS:
                        // 作成日時
                        case FIELD_CREATED_MOSS:
                        // 最終更新日時
                        case FIELD_MODIFIED_MOSS:
                        // 作成日
                        case FIELD_CREATED_DATETIME:
                            strInternalName = strDisplayName;
                            break;
                        default:
                            break;
                    }

                    if (!String.IsNullOrEmpty(strInternalName))
                    {
                        return (strInternalName);
                    }
                }

                // Indexing by a name the list does not have throws, and both catches below turn
                // that, or any other failure, into an empty string, so an empty result means not
                // found.
                itemField = chkList.Fields[strDisplayName];
                strInternalName = itemField.InternalName;
                strInternalNameAlias = strInternalName.ToUpper();


                // タイトル列の場合
                if (strInternalNameAlias == FIELD_TITLE)
                {
                    switch (chkList.BaseTemplate)
                    {
                        case SPListTemplateType.Announcements:
                        case SPListTemplateType.GenericList:
                            strInternalName = FIELD_ANNOUNCE_LINK;
                            break;

                        case SPListTemplateType.DiscussionBoard:
                            strInternalName = FIELD_DISCUSSION_LINK_THREAD;
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (ArgumentException e)
            {
                strInternalName = "";
            }
            catch (Exception e)
            {
                strInternalName = "";
            }

            return (strInternalName);
        }

        /// <summary>
        /// Returns true only when a FieldRef was appended. The list field name is also added to
        /// htCategorize as both key and value. Hashtable.Add throws on a duplicate key, and because
        /// the append happens first, a repeated field leaves its FieldRef in sbGroupBy while the
        /// error surfaces as an ApplicationException.
        /// </summary>
        public static bool MakeGroupByFieldRef(OSSConvertEntryDataSet.ConvertFormListRow fListRow, string strItemName, StringBuilder sbGroupBy, SPList chkList, Hashtable htCategorize)
        {
            string strListFieldName = "";
            string strInternalName = "";
            bool bResult = false;

            try
            {
                // NotesのフィールドからSP一覧のフィールド名を取得する
                strListFieldName = GetSPListFieldName(fListRow, strItemName);
                // 作成日
                if (strItemName == FIELD_CREATED_DATETIME)
                {
                    // Created_x0020_Date is used as given, even when the settings map it elsewhere
                    // or not at all.
                    strListFieldName = strItemName;
                }

                if (strListFieldName != "")
                {
                    // Example: the Notes item author maps to Author, which upper-cases to AUTHOR
                    // and matches the first case, so it becomes the internal name with no list
                    // lookup; any other name is resolved through GetInternalName.
                    switch (strListFieldName.ToUpper())
                    {
                        // 作成者
                        case FIELD_AUTHOR_NTS:
                        // 作成日時
                        case FIELD_CREATED_NTS:
                        // 最終更新日時
                        case FIELD_MODIFIED_NTS:
                        // 作成日
                        case FIELD_CREATED_DATETIME_UPPER:
                            strInternalName = strListFieldName;
                            break;

                        default:
                            strInternalName = DesignUtilities.GetInternalName(chkList, strListFieldName);
                            break;
                    }

                    // An empty internal name means the field was not found in chkList, so nothing
                    // is written and false is returned.
                    if (strInternalName != "")
                    {
                        sbGroupBy.Append("<FieldRef Name=\"").Append(strInternalName).Append("\"></FieldRef>");
                        htCategorize.Add(strListFieldName, strListFieldName);
                        bResult = true;
                    }
                }
                return (bResult);

            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// Appends one CAML sort element using the name exactly as given; for example, Modified
        /// with bAscending false yields a FieldRef whose Name is Modified and whose Ascending
        /// attribute is FALSE.
        /// </summary>
        public static void MakeOrderByFieldRef(
            string strInternalName, 
            bool bAscending, 
            StringBuilder sbOrderBy)
        {
            sbOrderBy.Append("<FieldRef Name=\"").Append(strInternalName).Append("\"");

            if (bAscending)
            {
                sbOrderBy.Append(" Ascending=\"TRUE\"");
            }
            else
            {
                sbOrderBy.Append(" Ascending=\"FALSE\"");
            }
            sbOrderBy.Append("></FieldRef>");

            return;
        }

        /// <summary>
        /// nFieldType is reset to OTHER on entry and changed only for checkbox and radio keyword
        /// fields. TYPE_COMMONDATA gives Text without reading ntsFieldBean, so only in that case
        /// may the bean be null.
        /// </summary>
        public static SPFieldType GetSPSFieldType(string strNtsFieldType, NotesFieldBean ntsFieldBean, ref FieldTypeEnum nFieldType)
        {
            SPFieldType nSPSFieldType = SPFieldType.Invalid;
            nFieldType = FieldTypeEnum.OTHER;

            // 共通データ型の場合
            if (strNtsFieldType == "TYPE_COMMONDATA")
            {
                nSPSFieldType = SPFieldType.Text;
            }
            // 共通データ型以外の時
            else
            {
                // キーワード項目(TextまたはTextList)はデフォルトの選択肢の判定へ
                switch (ntsFieldBean.IsKeyword ? ItemType.InvalidOrUnknown : ntsFieldBean.FieldType)
                {
                    // 日時
                    case ItemType.Time:
                        nSPSFieldType = SPFieldType.DateTime;
                        break;
                    // テキスト
                    case ItemType.Text:
                        nSPSFieldType = SPFieldType.Text;
                        break;
                    // セクション
                    case ItemType.Composite:
                        nSPSFieldType = SPFieldType.Note;
                        break;
                    // 数値
                    case ItemType.Number:
                        // 数値型
                        nSPSFieldType = SPFieldType.Number;
                        // 数値の指数変換有り
                        if (ntsFieldBean.NumberFormat == NumberFormatType.Scientific)
                        {
                            nSPSFieldType = SPFieldType.Currency;
                        }
                        break;
                    // デフォルト
                    default:
                        // キーワード項目
                        if (ntsFieldBean.IsKeyword == true)
                        {
                            // Example: a keyword field with checkbox UI gives MultiChoice and
                            // CHECK, radio UI gives Choice and RADIO, and any other UI gives
                            // Choice with nFieldType left at OTHER.
                            if (ntsFieldBean.KeywordsUI == ItemFieldFlags.Keywords_UI_CheckBox)
                            {
                                // チェックボックス
                                nFieldType = FieldTypeEnum.CHECK;
                                nSPSFieldType = SPFieldType.MultiChoice;
                            }
                            else if (ntsFieldBean.KeywordsUI == ItemFieldFlags.Keywords_UI_RadioButton)
                            {
                                // オプションボタン
                                nFieldType = FieldTypeEnum.RADIO;
                                nSPSFieldType = SPFieldType.Choice;
                            }
                            else
                            {
                                // そのた
                                nSPSFieldType = SPFieldType.Choice;
                            }
                        }
                        // キーワード項目以外はテキスト
                        else
                        {
                            // SPテキストタイプ
                            nSPSFieldType = SPFieldType.Text;
                        }
                        break;
                }
            }
            return (nSPSFieldType);
        }

        public static Boolean CheckNotesFieldType(string strNtsFieldType, ItemType ntsItemType)
        {
            // The type string is checked first, so TYPE_COMMONDATA is accepted whatever
            // ntsItemType holds.
            Boolean bResult = true;

            // 共通データ型の場合
            if (strNtsFieldType == "TYPE_COMMONDATA")
            {
                return (true);
            }

            switch (ntsItemType)
            {
                case ItemType.Text:
                case ItemType.Time:
                case ItemType.TextList:
                case ItemType.Composite:
                case ItemType.Number:
                    bResult = true;
                    break;
                default:
                    bResult = false;
                    break;
            }

            return (bResult);
        }


		/// <summary>
		/// 権限設定の文字列（nAL_Owner等）からNotesの権限レベル値を返す
		/// </summary>
		/// <param name="strAccessControlString"></param>
		/// <returns></returns>
		public static AccessControlLevel GetAccessControlLevel(string strAccessControlString)
		{
            // Enum.Parse is case-sensitive here, so the text must match a member name exactly, and
            // null, empty or unmatched text falls back to Noaccess. A numeric string such as 5
            // parses without error even when no member has that value, and comma-separated names
            // are combined.
            AccessControlLevel nAccessControlLevel = AccessControlLevel.Noaccess;
            Type enumType = null;
			if(strAccessControlString == null || strAccessControlString == "")
			{
				return (nAccessControlLevel);
			}

            enumType = typeof(AccessControlLevel);

            try
            {
                nAccessControlLevel = (AccessControlLevel)Enum.Parse(enumType, strAccessControlString);
            }
            catch
            {
                nAccessControlLevel = AccessControlLevel.Noaccess;
            }
			return (nAccessControlLevel);
		}
		/// <summary>
		/// 権限設定の文字列（nAF_CanDelete等）からNotesの権限レベル値を返す
		/// </summary>
		/// <param name="strAccessControlFlagString"></param>
		/// <returns></returns>
		public static AccessControlFlags GetAccessControlFlag(string strAccessControlFlagString)
		{
            // Same parsing rules as GetAccessControlLevel, with NoDelete as the fallback for null,
            // empty or unmatched text.
            AccessControlFlags nAccessControlFlag = AccessControlFlags.NoDelete;
            Type enumType = null;
			
			if(strAccessControlFlagString == null || strAccessControlFlagString == "")
			{
				return (nAccessControlFlag);
			}

            enumType = typeof(AccessControlFlags);

            try
            {
                nAccessControlFlag = (AccessControlFlags)Enum.Parse(enumType, strAccessControlFlagString);
            }
            catch
            {
                nAccessControlFlag = AccessControlFlags.NoDelete;
            }                        

			return (nAccessControlFlag);
        }
	}
}
