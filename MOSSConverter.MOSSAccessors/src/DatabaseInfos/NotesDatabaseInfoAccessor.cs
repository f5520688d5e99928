/*
 * Reads Database.xml from a given folder and turns it into a NotesDatabaseInfoBean. The
 * constructor only stores the folder, and all work happens in GetNotesDatabaseInformation. That
 * method opens the file through a DBInformationReader and copies the scalar database values. It
 * then walks the ACL node to build one NotesACLInfoBean per entry, with that entry's flag and role
 * strings. Dispose releases nothing, since the class holds nothing beyond the path string.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Xml;

using MOSSConverter.MOSSAccessors.Beans;

namespace MOSSConverter.MOSSAccessors.DatabaseInfos
{
    public class NotesDatabaseInfoAccessor : IDisposable
    {

        #region "フィールド"

        /// <summary>
        /// データベース情報格納フィールド
        /// </summary>
        private string _DatabaseInfoFilePath = string.Empty;

        #endregion //"フィールド"

        #region "コンストラクタ"

        public NotesDatabaseInfoAccessor(string strDBInfoPath)
        {
            // Stored unchecked; a null or wrong folder only shows up as an ApplicationException
            // once GetNotesDatabaseInformation runs.
            this._DatabaseInfoFilePath = strDBInfoPath;
        }

        #endregion //"コンストラクタ"

        #region "IDisposable メンバ"

        /// <summary>
        /// Dispose処理
        /// </summary>
        public void Dispose()
        {
            //'ファイナライザの実行を抑止
            GC.SuppressFinalize(this);
        }

        #endregion //"IDisposable メンバ"

        #region "データベース情報取得処理"

        /// <summary>
        /// Each call re-reads the file and returns a new bean. Any failure inside the try, from a
        /// missing file to a malformed ACL entry, leaves the method as an ApplicationException.
        /// </summary>
        public NotesDatabaseInfoBean GetNotesDatabaseInformation()
        {
            //'DB情報リーダの宣言
            DBInformationReader pDBInfoReader = null;
            //'NotesDatabaseInfoBeanの宣言
            NotesDatabaseInfoBean docNotesDatabaseInfoBean = null;
            //'NotesACLInfoBeanの宣言
            NotesACLInfoBean docNotesACLInfoBean = null;
            //'XMLノードの宣言
            XmlNode pACLXmlNode = null;
            // Flag and role nodes for each ACL entry are fetched through the reader by the entry's
            // name, not read from the child node itself.
            XmlNode pFlagXmlNode = null;
            XmlNode pRoleXmlNode = null;

            // New flag and role lists are created for every ACL entry, so no two NotesACLInfoBean
            // objects share a list; each list holds the InnerText of the child nodes in document
            // order.
            ArrayList aFlagList = null;
            ArrayList aRoleList = null;
            // Filled in document order and given to the bean only after the whole ACL walk ends.
            ArrayList aACLInfoList = null;

            String strDBInfoFilePath = string.Empty;
            
            // Every ACL child must be an element with a name attribute; a child without one makes
            // the attribute read throw, which aborts the whole read through the catch below.
            try
            {
                // Database.xmlパスの作成
                strDBInfoFilePath = Path.Combine(this._DatabaseInfoFilePath, "Database.xml");

                //'Database.xmlを読み込む
                pDBInfoReader = DBInformationReader.NewInstance(DBInformationReader.DBTypeEnum.NOTES);
                pDBInfoReader.OpenXmlFile("Database.xsd", strDBInfoFilePath);

                //'NotesDatabaseInfoBeanの作成
                docNotesDatabaseInfoBean = new NotesDatabaseInfoBean();
                //'データベース名をDBから取得してNotesDatabaseInfoBeanに設定する
                docNotesDatabaseInfoBean.Title = pDBInfoReader.GetDBTitle();
                //'データベースカテゴリをDBから取得してNotesDatabaseInfoBeanに設定する
                docNotesDatabaseInfoBean.Categories = pDBInfoReader.GetCategories();
                //'データベースサーバ名をDBから取得してNotesDatabaseInfoBeanに設定する
                docNotesDatabaseInfoBean.DatabaseServerName = pDBInfoReader.GetServerName();
                //'データベースパスをDBから取得してNotesDatabaseInfoBeanに設定する
                docNotesDatabaseInfoBean.DatabasePath = pDBInfoReader.GetDBPath();
                //'デザインクラス名をDBから取得してNotesDatabaseInfoBeanに設定する
                docNotesDatabaseInfoBean.DesignClassName = pDBInfoReader.GetDesignClass();
                //'テンプレートクラス名をDBから取得してNotesDatabaseInfoBeanに設定する
                docNotesDatabaseInfoBean.TemplateClassName = pDBInfoReader.GetTemplateClass();
                //'ビルドバージョンをDBから取得してNotesDatabaseInfoBeanに設定する
                docNotesDatabaseInfoBean.BuildVersion = pDBInfoReader.GetBuildVersion();
                //'レプリカIDをDBから取得してNotesDatabaseInfoBeanに設定する
                docNotesDatabaseInfoBean.ReplicaID = pDBInfoReader.GetReplicaID();

                //'権限情報リストの作成
                aACLInfoList = new ArrayList();

                //'データベースACLノードの取得
                pACLXmlNode = pDBInfoReader.GetACL();
                //'データベースACLノード内ACLノードを列挙する。
                foreach (XmlNode pChildXmlNode in pACLXmlNode.ChildNodes)
                {
                    //'NotesACLInfoBeanの作成
                    docNotesACLInfoBean = new NotesACLInfoBean();
                    //'ACL名を取得してNotesACLInfoBeanに設定する
                    docNotesACLInfoBean.ACLName = pChildXmlNode.Attributes["name"].Value;
                    //'権限レベルを取得してNotesACLInfoBeanに設定する
                    docNotesACLInfoBean.ACLLevel = pDBInfoReader.GetACLLevel(docNotesACLInfoBean.ACLName);

                    //'ACL用フラグリスト作成
                    aFlagList = new ArrayList();
                    //'ACLのaclFlagsノードを取得する
                    pFlagXmlNode = pDBInfoReader.GetACLFlags(docNotesACLInfoBean.ACLName);
                    //'aclFlagsノード内の各ACLフラグノードを列挙する。
                    foreach (XmlNode pChildNode in pFlagXmlNode.ChildNodes)
                    {
                        //'フラグリストに追加
                        aFlagList.Add(pChildNode.InnerText);
                    }
                    //'NotesACLInfoBeanにフラグ一覧を設定する
                    docNotesACLInfoBean.FlagList = aFlagList;

                    //'ACL用ロールリスト作成
                    aRoleList = new ArrayList();
                    //'ACLのaclRolesノードを取得する
                    pRoleXmlNode = pDBInfoReader.GetACLRoles(docNotesACLInfoBean.ACLName);
                    //'aclRolesノード内の各ACLロールノードを列挙する。
                    foreach (XmlNode pChildNode in pRoleXmlNode.ChildNodes)
                    {
                        //'ロールリストに追加
                        aRoleList.Add(pChildNode.InnerText);
                    }
                    //'NotesACLInfoBeanにロール一覧を設定する
                    docNotesACLInfoBean.RoleList = aRoleList;

                    //'権限情報リストにNotesACLInfoBeanを追加
                    aACLInfoList.Add(docNotesACLInfoBean);

                }
                //'NotesDatabaseInfoBeanに権限情報一覧を設定する
                docNotesDatabaseInfoBean.AclInfoList = aACLInfoList;
                
            }
            catch (Exception e)
            {
                // e is not passed on as the inner exception, so only its message survives, not its
                // type or stack trace.
                throw new ApplicationException(e.Message);
            }

            // Reached only when the try completes, so the returned bean is never null and its
            // AclInfoList is always set, though it may be empty.
            return (docNotesDatabaseInfoBean);
        }

        #endregion //"データベース情報取得処理"




    }

}
