/*
 * Opens a SharePoint site collection and its web for a given web application name and site URL,
 * and records that application's upload size limit in bytes. It also sets up site-specific
 * permission levels. The public constructor runs GetSite, which checks both inputs and reads the
 * limit. GetSite then opens SPSite and SPWeb and keeps them in fields that Site, Web and the other
 * methods share. CreateUniqueRole stops the web from inheriting role assignments and definitions,
 * then creates or updates one role definition per UniqueRoleEnum value with a mask from
 * GetUniquePermission. The caller must call Dispose when done, because the class does not
 * implement IDisposable.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
namespace MOSSConverter.MOSSAccessors
{
    public class SiteAccessor
    {
        /// <summary>
        /// This is the fallback limit in megabytes, used when the application is not found or its
        /// limit cannot be read.
        /// </summary>
        const int DEFAULT_MAX_ATTACH_SIZE = 50;
        /// <summary>
        /// Factor from megabytes to bytes, 1,048,576; for example, the 50 MB default becomes
        /// 52,428,800 bytes.
        /// </summary>
        const int MB_TO_BYTES = (1024*1024);
        /* サイトコレクション関連 */
        private SPSite _MySite;
        private SPWeb _MyWeb;
        /// <summary>
        /// The byte count is held in an int, and the long property only widens it on return.
        /// </summary>
        private int _AttachmentMaxSize;
        public SPSite Site { get { return _MySite; } }
        public SPWeb Web { get { return _MyWeb; } }
        /// <summary>
        /// In bytes; 50 MB when the web application was not found.
        /// </summary>
        public long AttachmentMaxSize { get { return _AttachmentMaxSize; } }
        string _SiteUrl = "";
        /// <summary>
        /// Resets all state; it is reached only through the public constructor, so every instance
        /// goes through GetSite.
        /// </summary>
        private SiteAccessor()
        {
            _AttachmentMaxSize = 0;
            _MySite = null;
            _MyWeb = null;
            _SiteUrl = "";
        }
        //
        // コンストラクタ
        //
        public SiteAccessor(string strWebAppName, string strUrl)
            : this()
        {
            // The URL must be stored before GetSite runs, because GetSite reads it from the field
            // and not from a parameter.
            _SiteUrl = strUrl;
            try
            {
                GetSite(strWebAppName);
            }
            catch (Exception e)
            {
                // Every failure from GetSite reaches the caller as an ApplicationException
                // carrying just the message, including the plain Exception thrown for a missing
                // input.
                throw new ApplicationException(e.Message);
            }
        }
        //
        // 参照を解除
        //
        public void Dispose()
        {
            // The web is disposed before the site it was opened from, and each field is nulled so
            // a second call does nothing.
            if (_MyWeb != null)
            {
                _MyWeb.Dispose();
                _MyWeb = null;
            }
            if (_MySite != null)
            {
                _MySite.Dispose();
                _MySite = null;
            }
        }
        //
        // サイト取得
        //
        private void GetSite(string strWebAppName)
        {
            SPWebApplication webApp = null;
            /* Webアプリケーションの指定がない場合はエラー */
            if (strWebAppName == null || strWebAppName == "")
            {
                throw new Exception("コンバート先のWebアプリケーション名が指定されていません。");
            }
            /* サイトURLの指定がない場合はエラー */
            if (_SiteUrl == null || _SiteUrl == "")
            {
                throw new Exception("コンバート先サイトのURLが指定されていません。");
            }
            /* サイト取得 */
            try
            {
                /* 添付ファイルの最大サイズを取得する */
                webApp = SPWebService.ContentService.WebApplications[strWebAppName];
                if (webApp != null)
                {
                    try
                    {
                        // MaximumFileSize is the application's upload limit in megabytes; if
                        // reading it throws, the default of 50 takes its place.
                        _AttachmentMaxSize = webApp.MaximumFileSize;
                    }
                    catch
                    {
                        _AttachmentMaxSize = DEFAULT_MAX_ATTACH_SIZE;
                    }
                    // Converts the megabytes to bytes; for example, a 250 MB limit becomes
                    // 262,144,000 bytes.
                    _AttachmentMaxSize = _AttachmentMaxSize * MB_TO_BYTES;
                }
                else
                {
                    // The default in megabytes, converted to bytes as on the branch above.
                    _AttachmentMaxSize = DEFAULT_MAX_ATTACH_SIZE * MB_TO_BYTES;
                }
                // The size limit is set before the site opens, so it already holds a value even
                // when opening the site fails.
                _MySite = new SPSite(_SiteUrl);
                // OpenWeb without arguments opens the web addressed by the URL given to SPSite.
                _MyWeb = _MySite.OpenWeb();
            }
            catch (SPException e)
            {
                /* 例外発生時は、いったんサイトとWebは解放する */
                if (_MyWeb != null)
                {
                    // Whatever opened before the failure is disposed and nulled, so a failed
                    // constructor leaves no open site or web behind.
                    _MyWeb.Dispose();
                    _MyWeb = null;
                }
                if (_MySite != null)
                {
                    _MySite.Dispose();
                    _MySite = null;
                }
                // SharePoint errors are rewrapped with the original as inner exception, but the
                // constructor then rewraps again and keeps only the message.
                throw new ApplicationException(e.Message, e);
            }
            catch (Exception e)
            {
                /* 例外発生時は、いったんサイトとWebは解放する */
                if (_MyWeb != null)
                {
                    _MyWeb.Dispose();
                    _MyWeb = null;
                }
                if (_MySite != null)
                {
                    _MySite.Dispose();
                    _MySite = null;
                }
                throw new Exception(e.Message, e);
            }
        }
        //
        // ユニークロールを作成
        //
        public void CreateUniqueRole()
        {
            SPRoleDefinitionCollection defines = null;
            SPRoleDefinition role = null;
            SPBasePermissions permission = SPBasePermissions.EmptyMask;
            bool isUpdate = false;
            string[] roleStrings = null;
            try
            {
                /* アクセス権継承を解除 */
                if (!_MyWeb.HasUniqueRoleAssignments)
                {
                    // Passing true copies the current role assignments onto the web, so existing
                    // access stays in place once inheritance stops.
                    _MyWeb.BreakRoleInheritance(true);
                }
                /* ロール定義継承を解除 */
                if (!_MyWeb.HasUniqueRoleDefinitions)
                {
                    // The arguments copy the parent's role definitions and keep the current role
                    // assignments, so the changes below touch only this web's own definitions.
                    _MyWeb.RoleDefinitions.BreakInheritance(true, true);
                }
                defines = _MyWeb.RoleDefinitions;
                // The loop runs once per enum value, ten times in all, in ascending numeric order
                // from 0 to 9.
                foreach (UniqueRoleEnum roleEnum in Enum.GetValues(typeof(UniqueRoleEnum)))
                {
                    // The enum number is the row index; element 0 is the role name used for lookup
                    // and creation, and element 1 is the description given to a new role.
                    roleStrings = Designs.DesignUtilities.UniqueRoleStrings[(int)roleEnum];
                    try
                    {
                        // Cleared before each lookup, so a role that is not found is treated as
                        // new even when the previous role was an update.
                        isUpdate = false;
                        // The name indexer throws when no definition has that name, which sends
                        // control to the catch that builds a new definition.
                        role = defines[roleStrings[0]];
                        isUpdate = true;
                    }
                    catch
                    {
                        role = new SPRoleDefinition();
                        role.Name = roleStrings[0];
                        // The description is set only on new roles, so an existing role keeps its
                        // current description.
                        role.Description = roleStrings[1];
                    }
                    permission = GetUniquePermission(roleEnum);
                    // An empty mask skips the role entirely: it is not added and, if it exists,
                    // not updated, which is the case for UNIQUE_ROLE_DEPOSITOR.
                    if (permission != SPBasePermissions.EmptyMask)
                    {
                        // An existing role's permissions are replaced by the computed mask, not
                        // merged with what it had.
                        role.BasePermissions = permission;
                        if (isUpdate)
                        {
                            role.Update();
                        }
                        else
                        {
                            defines.Add(role);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure part-way leaves earlier roles already changed and inheritance already
                // broken, and only the message is passed on.
                throw new ApplicationException(e.Message);
            }
        }
        //
        // パーミション取得
        //
        private SPBasePermissions GetUniquePermission(UniqueRoleEnum roleEnum)
        {
            // Each tier has a pair of values that share one permission set, and only the value
            // without NODELETE adds DeleteListItems.
            SPBasePermissions permission = SPBasePermissions.EmptyMask;
            switch (roleEnum)
            {
                /* 自分の文章のみ */
                case UniqueRoleEnum.UNIQUE_ROLE_CREATER:
                case UniqueRoleEnum.UNIQUE_ROLE_CREATER_NODELETE:
                    permission = SPBasePermissions.ViewListItems |
                                SPBasePermissions.AddListItems |
                                SPBasePermissions.EditListItems |
                                SPBasePermissions.ApproveItems |
                                SPBasePermissions.OpenItems |
                                SPBasePermissions.ViewVersions |
                                SPBasePermissions.DeleteVersions |
                                SPBasePermissions.ViewFormPages |
                                SPBasePermissions.Open;
                    // For example, UNIQUE_ROLE_CREATER (0) gets these nine flags plus
                    // DeleteListItems, while UNIQUE_ROLE_CREATER_NODELETE (1) gets just the nine.
                    if (roleEnum == UniqueRoleEnum.UNIQUE_ROLE_CREATER)
                    {
                        permission = permission | SPBasePermissions.DeleteListItems;
                    }
                    break;
                /* 全文章編集可能 */
                case UniqueRoleEnum.UNIQUE_ROLE_EDITOR:
                case UniqueRoleEnum.UNIQUE_ROLE_EDITOR_NODELETE:
                    // This is the creator set plus CreateAlerts, so UNIQUE_ROLE_EDITOR_NODELETE
                    // (3) gets ten flags and UNIQUE_ROLE_EDITOR (2) gets eleven.
                    permission = SPBasePermissions.ViewListItems |
                                SPBasePermissions.AddListItems |
                                SPBasePermissions.EditListItems |
                                SPBasePermissions.ApproveItems |
                                SPBasePermissions.OpenItems |
                                SPBasePermissions.ViewVersions |
                                SPBasePermissions.DeleteVersions |
                                SPBasePermissions.ViewFormPages |
                                SPBasePermissions.Open |
                                SPBasePermissions.CreateAlerts;
                    if (roleEnum == UniqueRoleEnum.UNIQUE_ROLE_EDITOR)
                    {
                        permission = permission | SPBasePermissions.DeleteListItems;
                    }
                    break;
                /* デザイン変更可能 */
                case UniqueRoleEnum.UNIQUE_ROLE_DESIGNER:
                case UniqueRoleEnum.UNIQUE_ROLE_DESIGNER_NODELETE:
                    // This is the editor set plus CancelCheckout and ManagePersonalViews, twelve
                    // flags before the delete flag is added.
                    permission = SPBasePermissions.ViewListItems |
                                SPBasePermissions.AddListItems |
                                SPBasePermissions.EditListItems |
                                SPBasePermissions.ApproveItems |
                                SPBasePermissions.OpenItems |
                                SPBasePermissions.ViewVersions |
                                SPBasePermissions.DeleteVersions |
                                SPBasePermissions.CancelCheckout |
                                SPBasePermissions.ManagePersonalViews |
                                SPBasePermissions.ViewFormPages |
                                SPBasePermissions.Open |
                                SPBasePermissions.CreateAlerts;
                    if (roleEnum == UniqueRoleEnum.UNIQUE_ROLE_DESIGNER)
                    {
                        permission = permission | SPBasePermissions.DeleteListItems;
                    }
                    break;
                /* 管理可能 */
                case UniqueRoleEnum.UNIQUE_ROLE_ADMINISTRATOR:
                case UniqueRoleEnum.UNIQUE_ROLE_ADMINISTRATOR_NODELETE:
                    // This is the designer set plus ManageLists, thirteen flags before the delete
                    // flag is added.
                    permission = SPBasePermissions.ViewListItems |
                                SPBasePermissions.AddListItems |
                                SPBasePermissions.EditListItems |
                                SPBasePermissions.ApproveItems |
                                SPBasePermissions.OpenItems |
                                SPBasePermissions.ViewVersions |
                                SPBasePermissions.DeleteVersions |
                                SPBasePermissions.CancelCheckout |
                                SPBasePermissions.ManagePersonalViews |
                                SPBasePermissions.ManageLists |
                                SPBasePermissions.ViewFormPages |
                                SPBasePermissions.Open |
                                SPBasePermissions.CreateAlerts;
                    if (roleEnum == UniqueRoleEnum.UNIQUE_ROLE_ADMINISTRATOR)
                    {
                        permission = permission | SPBasePermissions.DeleteListItems;
                    }
                    break;
                /* 投稿のみ */
                case UniqueRoleEnum.UNIQUE_ROLE_DEPOSITOR:
                    // An empty mask makes CreateUniqueRole neither add nor update this role.
                    permission = SPBasePermissions.EmptyMask;
                    break;
                /* 読者 */
                case UniqueRoleEnum.UNIQUE_ROLE_READER:
                    // This set views and opens items, versions and form pages and allows alerts;
                    // it has no add, edit or delete flag and lacks the Open flag that the other
                    // sets carry.
                    permission = SPBasePermissions.ViewListItems |
                                SPBasePermissions.OpenItems |
                                SPBasePermissions.ViewVersions |
                                SPBasePermissions.ViewFormPages |
                                SPBasePermissions.CreateAlerts;
                    break;
                /* その他 */
                default:
                    // Any number outside the enum also maps to an empty mask, so that role is
                    // skipped as well.
                    permission = SPBasePermissions.EmptyMask;
                    break;
            }
            return permission;
        }
    }
}
