/*
 * Creates, extends and deletes lists in one SharePoint site, and copies Notes ACL entries onto a
 * list's permissions, logging each step through the supplied LogWriter. CreateList and UpdateList
 * both go through AddListFields. That method turns each selected field row of a form's settings
 * into a column via ListFieldAccessor and raises CreatedField once per column made. The accessor
 * it returns then adds the UNID column and, for libraries, the original-file-name column.
 * AddListACL maps each Notes access level, plus its no-delete flag, to a role definition name.
 */
using System;
using System.Collections;

using Microsoft.SharePoint;

using MOSSConverter.ConverterUtilities;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MOSSAccessors.Beans;
using MOSSConverter.MOSSAccessors.Designs;

namespace MOSSConverter.MOSSAccessors
{
	/// <summary>
	/// サイトのリストの作成・更新・削除とリストのアクセス権設定を司るクラスです。
	/// </summary>
	public class ListAccessor
	{
		/// <summary>
		/// The site that supplies every list lookup and role definition, and the logger that every
		/// step writes to. Both are fixed by the constructor.
		/// </summary>
		private SPWeb _MyWeb;
		private LogWriter _Logger;

		/// <summary>
		/// フィールドを1つ作成するごとに発生します。
		/// </summary>
		public event CreatedListField CreatedField;

		public ListAccessor(SPWeb myWeb, LogWriter logger)
		{
			_MyWeb = myWeb;
			_Logger = logger;
		}

		/// <summary>
		/// リストを取得します。存在しない場合はnullを返します。
		/// </summary>
		public SPList GetList(string strListName)
		{
			// An ArgumentException from the title lookup is read as "no such list" and becomes
			// null. Any other exception still propagates.
			try
			{
				return _MyWeb.Lists[strListName];
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		/// <summary>
		/// リストを削除します。
		/// </summary>
		public void DeleteList(string strListName)
		{
			// There is no catch here, so an exception from the lookup or from Delete reaches the
			// caller.
			_MyWeb.Lists[strListName].Delete();
		}

		/// <summary>
		/// リストを作成し、フォームのフィールドとNotesの文書ID(UNID)フィールドを作成します。
		/// </summary>
		public SPList CreateList(string strListName, string strDescription, bool bQuickLaunch, SPListTemplateType listTemplateType,
								 OSSConvertEntryDataSet.ConvertFormListRow fListRow, NotesFormBean ntsFormBean)
		{
			// Short form for non-library lists: the UNID column is on and the original-file-name
			// column is off.
			return CreateList(strListName, strDescription, bQuickLaunch, listTemplateType, true, false, fListRow, ntsFormBean);
		}

		/// <summary>
		/// リストを作成し、フォームのフィールドを作成します。
		/// ライブラリではNotesの文書ID(UNID)とオリジナルファイル名のフィールドも作成します。
		/// </summary>
		public SPList CreateList(string strListName, string strDescription, bool bQuickLaunch, SPListTemplateType listTemplateType,
								 bool bAddUNIDField, bool bAddOrgFileNameField,
								 OSSConvertEntryDataSet.ConvertFormListRow fListRow, NotesFormBean ntsFormBean)
		{
			// Lists.Add returns the new list's ID, and that ID fetches the list object.
			SPList spList = _MyWeb.Lists[_MyWeb.Lists.Add(strListName, strDescription, listTemplateType)];
			spList.OnQuickLaunch = bQuickLaunch;
			// Update persists the quick-launch flag to the site.
			spList.Update();
			_Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.List, fListRow.NtsFormName, strListName, LogWriter.MessageLevel.Information, "CreateList()", "リストを作成しました。");

			// Form fields are added first, then the UNID and library columns on the same accessor.
			ListFieldAccessor fAccessor = AddListFields(spList, fListRow, ntsFormBean);
			if (bAddUNIDField)
			{
				fAccessor.AddNotesUNIDField();
			}
			if (bAddOrgFileNameField)
			{
				fAccessor.AddLibraryCommonField();
			}
			return spList;
		}

		/// <summary>
		/// 既存のリストに、フォームのフィールドのうち存在しないものを追加します。
		/// </summary>
		public SPList UpdateList(string strListName, OSSConvertEntryDataSet.ConvertFormListRow fListRow, NotesFormBean ntsFormBean, string strReplicaID)
		{
			SPList spList = GetList(strListName);

			if (spList != null)
			{
				// An existing list gets the form fields and the UNID column by the same path as
				// CreateList. A missing list is returned as null and nothing is added.
				AddListFields(spList, fListRow, ntsFormBean).AddNotesUNIDField();
			}
			return spList;
		}

		/// <summary>
		/// 変換設定のフィールド行のうち、変換・作成対象のフィールドをリストに作成します。
		/// </summary>
		private ListFieldAccessor AddListFields(SPList spList, OSSConvertEntryDataSet.ConvertFormListRow fListRow, NotesFormBean ntsFormBean)
		{
			ListFieldAccessor fAccessor = new ListFieldAccessor(spList, _Logger);

			foreach (OSSConvertEntryDataSet.ConvertDocumentFieldListRow fieldRow in fListRow.GetConvertDocumentFieldListRows())
			{
				// Only rows marked both for conversion and for column creation go on.
				if (!fieldRow.ConvertField || !fieldRow.ListFieldCreate)
				{
					continue;
				}

				// 共通データ(作成者名・更新者名)にはNotesのフィールド定義がないため、名前だけの定義を使う
				NotesFieldBean ntsFieldBean = null;
				// The first Notes field whose name matches exactly is used.
				foreach (NotesFieldBean fBean in ntsFormBean.FieldList)
				{
					if (fBean.FieldName == fieldRow.NtsDocField)
					{
						ntsFieldBean = fBean;
						break;
					}
				}
				if (ntsFieldBean == null)
				{
					ntsFieldBean = new NotesFieldBean();
					ntsFieldBean.FieldName = fieldRow.NtsDocField;
				}

				// The event fires only when CreateListField returns a column and a handler is
				// attached. A null return does not count.
				if (fAccessor.CreateListField(fieldRow.NtsDocFieldType, fieldRow.SpsListField, ntsFieldBean) != null && CreatedField != null)
				{
					CreatedField();
				}
			}
			return fAccessor;
		}

		/// <summary>
		/// NotesのACLをリストのアクセス権に変換します。
		/// </summary>
		/// <param name="spList">リスト</param>
		/// <param name="bBreakInheritance">親サイトからのアクセス権の継承を解除するかどうか</param>
		/// <param name="bConvertDefaultACL">-Default- エントリも変換するかどうか</param>
		/// <param name="bCreateUniqueRole">ユニークロール(Notesの権限)を使うかどうか</param>
		/// <param name="aclInfoList">NotesACLInfoBeanの一覧</param>
		public SPList AddListACL(SPList spList, bool bBreakInheritance, bool bConvertDefaultACL, bool bCreateUniqueRole, ArrayList aclInfoList)
		{
			// Inheritance is broken only once, so a list that already has its own assignments
			// keeps them. The true argument copies the parent's assignments in as the starting
			// set.
			if (bBreakInheritance && !spList.HasUniqueRoleAssignments)
			{
				spList.BreakRoleInheritance(true);
			}

			foreach (NotesACLInfoBean aclInfo in aclInfoList)
			{
				AccessControlLevel level = DesignUtilities.GetAccessControlLevel(aclInfo.ACLLevel);

				// アクセス不可のエントリと、変換しない -Default- エントリは対象外
				if (level == AccessControlLevel.Noaccess || (!bConvertDefaultACL && aclInfo.ACLName == "-Default-"))
				{
					continue;
				}

				// Each entry has its own try. An unknown account or role logs a warning, and the
				// loop continues with the next entry.
				try
				{
					string strRole = DesignUtilities.DefaultRoleStrings[(int)level];
					if (bCreateUniqueRole)
					{
						bool bNoDelete = false;
						// NoDelete is OR-ed over all flags, so one NoDelete flag among several is
						// enough.
						foreach (string strFlag in aclInfo.FlagList)
						{
							bNoDelete |= (DesignUtilities.GetAccessControlFlag(strFlag) & AccessControlFlags.NoDelete) != 0;
						}
						// The first element of each UniqueRoleStrings entry is the role definition
						// name. For example, an Editor entry with NoDelete takes
						// UNIQUE_ROLE_EDITOR_NODELETE's name instead of the default Editor role.
						strRole = DesignUtilities.UniqueRoleStrings[(int)GetUniqueRole(level, bNoDelete)][0];
					}

					string strWindowsName = CommonFunctions.ConvertNotesNameToWindows(aclInfo.ACLName);
					// Only the login name is set; email, display name and notes are empty.
					SPRoleAssignment spRoleAssignment = new SPRoleAssignment(strWindowsName, "", "", "");
					// The role is looked up on the site by name. A missing name throws and ends in
					// the catch below.
					spRoleAssignment.RoleDefinitionBindings.Add(_MyWeb.RoleDefinitions[strRole]);
					spList.RoleAssignments.Add(spRoleAssignment);

					_Logger.WriteEntry(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, aclInfo.ACLName, strWindowsName, LogWriter.MessageLevel.Information, "AddListACL()", "アクセス権(" + strRole + ")を設定しました。");
				}
				catch (Exception e)
				{
					_Logger.WriteEntry(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.User, aclInfo.ACLName, spList.Title, LogWriter.MessageLevel.Warning, "AddListACL()", "このACLエントリのアクセス権を設定できませんでした。");
					_Logger.WriteException(LogWriter.LogLevel.Detail, LogWriter.LogMessageType.User, aclInfo.ACLName, spList.Title, LogWriter.MessageLevel.Warning, "AddListACL()", e);
				}
			}
			return spList;
		}

		/// <summary>
		/// Notesの権限レベルと削除不可フラグに対応するユニークロールを返します。
		/// </summary>
		private static UniqueRoleEnum GetUniqueRole(AccessControlLevel level, bool bNoDelete)
		{
			// Depositor and Reader ignore the no-delete flag, and any level not listed maps to an
			// administrator role. Noaccess never arrives here, because AddListACL skips it first.
			switch (level)
			{
				case AccessControlLevel.Depositor:
					return UniqueRoleEnum.UNIQUE_ROLE_DEPOSITOR;
				case AccessControlLevel.Reader:
					return UniqueRoleEnum.UNIQUE_ROLE_READER;
				case AccessControlLevel.Author:
					return bNoDelete ? UniqueRoleEnum.UNIQUE_ROLE_CREATER_NODELETE : UniqueRoleEnum.UNIQUE_ROLE_CREATER;
				case AccessControlLevel.Editor:
					return bNoDelete ? UniqueRoleEnum.UNIQUE_ROLE_EDITOR_NODELETE : UniqueRoleEnum.UNIQUE_ROLE_EDITOR;
				case AccessControlLevel.Designer:
					return bNoDelete ? UniqueRoleEnum.UNIQUE_ROLE_DESIGNER_NODELETE : UniqueRoleEnum.UNIQUE_ROLE_DESIGNER;
				default:
					return bNoDelete ? UniqueRoleEnum.UNIQUE_ROLE_ADMINISTRATOR_NODELETE : UniqueRoleEnum.UNIQUE_ROLE_ADMINISTRATOR;
			}
		}
	}
}
