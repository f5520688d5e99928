using System;
using System.Xml;
using System.Xml.Schema;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.ConverterUtilities;
using MOSSConverter.MOSSAccessors.Beans;

namespace MOSSConverter.MOSSAccessors.DatabaseInfos
{
    /// <summary>
    /// Base for readers of an exported database description; callers get a concrete reader from
    /// NewInstance, call OpenXmlFile, then the Get methods.
    /// </summary>
    public abstract class DBInformationReader
    {
        public enum DBTypeEnum
        {
            NOTES = 0
        }

        /// <summary>
        /// Namespace prefix that OpenXmlFile binds to the schema's target namespace; every
        /// generated XPath step carries it.
        /// </summary>
        public static string PREFIX_DB = "db";
        /// <summary>
        /// XMLスキーマのルート要素
        /// </summary>
        public static string DB_ROOT = PREFIX_DB + ":";
        /// <summary>
        /// 入れ子のプレフィックス
        /// </summary>
        public static string DB_ACCESSOR = "/" + DB_ROOT;
        /// <summary>
        /// 置換え用文字
        /// </summary>
        public static string REPLACE_STRING = "/";


        /// <summary>
        /// ルート要素
        /// </summary>
        public static string ELEMENT_ROOT = "database";
        /// <summary>
        /// データベースタイトル要素
        /// </summary>
        public static string ELEMENT_TITLE = ELEMENT_ROOT + "/title";
        /// <summary>
        /// 分類値要素
        /// </summary>
        public static string ELEMENT_CATEGORIES = ELEMENT_ROOT + "/categories";
        /// <summary>
        /// サーバー名要素
        /// </summary>
        public static string ELEMENT_SERVERNAME = ELEMENT_ROOT + "/serverName";
        /// <summary>
        /// データベースパス要素
        /// </summary>
        public static string ELEMENT_DBPATH = ELEMENT_ROOT + "/databasePath";
        /// <summary>
        /// デザインクラス要素
        /// </summary>
        public static string ELEMENT_DESIGNCLASS = ELEMENT_ROOT + "/designClass";
        /// <summary>
        /// テンプレートクラス要素
        /// </summary>
        public static string ELEMENT_TEMPLATECLASS = ELEMENT_ROOT + "/templateClass";
        /// <summary>
        /// ビルドバージョン要素
        /// </summary>
        public static string ELEMENT_BUILDVERSION = ELEMENT_ROOT + "/buildVersion";
        /// <summary>
        /// レプリカID要素
        /// </summary>
        public static string ELEMENT_REPLICAID = ELEMENT_ROOT + "/replicaID";
        /// <summary>
        /// ACLS要素
        /// </summary>
        public static string ELEMENT_ACLS = ELEMENT_ROOT + "/acl";
        /// <summary>
        /// ACL要素
        /// </summary>
        public static string ELEMENT_ACL = ELEMENT_ACLS + @"/ac[@name='{0}']";
        /// <summary>
        /// ACLLevel要素
        /// </summary>
        public static string ELEMENT_LEVEL = ELEMENT_ACL + "/level";
        /// <summary>
        /// ACLFlags要素
        /// </summary>
        public static string ELEMENT_FLAGS = ELEMENT_ACL + "/flags";
        /// <summary>
        /// ACLRoles要素
        /// </summary>
        public static string ELEMENT_ROLES = ELEMENT_ACL + "/roles";


        /// <summary>
        /// 読み込みドキュメント
        /// </summary>
        protected XmlDocument _IMDocument;
        /// <summary>
        /// 読み込みスキーマ
        /// </summary>
        protected XmlSchema _IMSchema;
        /// <summary>
        /// 名前空間
        /// </summary>
        protected XmlNamespaceManager _IMNamespaceMgr;


        /// <summary>
        /// インスタンス作成
        /// </summary>
        public static DBInformationReader NewInstance(DBTypeEnum dbType)
        {
            // Stays null for any DBTypeEnum value without a case, so callers must check the result
            // before use.
            DBInformationReader reader = null;

            switch (dbType)
            {
                case DBTypeEnum.NOTES:
                    reader = new NotesDBInformationReader();
                    break;
                default:
                    break;
            }

            return reader;
        }

        /// <summary>
        /// ドキュメントオープン
        /// </summary>
        public abstract void OpenXmlFile(string strSchemaName, string strXmlName);

        /// <summary>
        /// データベースタイトル
        /// </summary>
        /// <returns>取得値</returns>
        public abstract string GetDBTitle();
        /// <summary>
        /// 分類値
        /// </summary>
        /// <returns>取得値</returns>
        public abstract string GetCategories();
        /// <summary>
        /// サーバー名
        /// </summary>
        /// <returns>取得値</returns>
        public abstract string GetServerName();
        /// <summary>
        /// データベースパス
        /// </summary>
        /// <returns>取得値</returns>
        public abstract string GetDBPath();
        /// <summary>
        /// デザインクラス
        /// </summary>
        /// <returns>取得値</returns>
        public abstract string GetDesignClass();
        /// <summary>
        /// テンプレートクラス
        /// </summary>
        /// <returns>取得値</returns>
        public abstract string GetTemplateClass();
        /// <summary>
        /// ビルドバージョン
        /// </summary>
        /// <returns>取得値</returns>
        public abstract string GetBuildVersion();
        /// <summary>
        /// レプリカID
        /// </summary>
        /// <returns>取得値</returns>
        public abstract string GetReplicaID();
        /// <summary>
        /// ACLノード
        /// </summary>
        /// <returns>取得値</returns>
        public abstract XmlNode GetACL();
        /// <summary>
        /// ACLLevel名称
        /// </summary>
        /// <param name="strName">Entry名</param>
        /// <returns>取得ノード</returns>
        public abstract string GetACLLevel(string strName);
        /// <summary>
        /// ACLFlagsノード
        /// </summary>
        /// <param name="strName">Entry名</param>
        /// <returns>取得ノード</returns>
        public abstract XmlNode GetACLFlags(string strName);
        /// <summary>
        /// ACLRolesノード
        /// </summary>
        /// <param name="strName">Entry名</param>
        /// <returns>取得ノード</returns>
        public abstract XmlNode GetACLRoles(string strName);

        /// <summary>
        /// パスによる単一文字列検索
        /// </summary>
        /// <param name="strXPath">検索パス</param>
        /// <returns>取得ノード</returns>
        protected string GetStringByXPath(string strXPath)
        {
            // Path example: "database/title" becomes "db:database/db:title", because "/" is
            // replaced by "/db:" and "db:" goes in front.
            XmlNode tmpNode = null;
            string tmpPath = null;
            string rtnValue = null;

            // Returns null before OpenXmlFile has loaded a document, the same as when the node is
            // absent.
            if (_IMDocument == null)
            {
                return null;
            }

            try
            {
                // A path that already begins with "/" would gain an extra "/db:" step, so paths
                // here are given without a leading slash.
                tmpPath = DB_ROOT + strXPath.Replace(REPLACE_STRING, DB_ACCESSOR);
                tmpNode = _IMDocument.SelectSingleNode(tmpPath, _IMNamespaceMgr);
                if (tmpNode != null)
                {
                    rtnValue = tmpNode.InnerText;
                }
            }
            catch
            {
                rtnValue = null;
            }

            return rtnValue;

        }
        /// <summary>
        /// パスによる検索
        /// </summary>
        /// <param name="strXPath">検索パス</param>
        /// <param name="strName">検索名称</param>
        /// <returns>取得ノード</returns>
        protected string GetStringByXPath(string strXPath, string strName)
        {
            XmlNode tmpNode = null;
            string tmpPath = null;
            string rtnValue = null;

            if (_IMDocument == null)
            {
                return null;
            }

            try
            {
                tmpPath = DB_ROOT + strXPath.Replace(REPLACE_STRING, DB_ACCESSOR);
                // Formatting happens after the prefix is added, so the value in strName is not
                // itself prefixed. XPath has no escape inside a literal, so a name holding an
                // apostrophe (O'Brien) is put in double quotes instead.
                tmpPath = Designs.DesignUtilities.FormatXPath(tmpPath, strName);
                tmpNode = _IMDocument.SelectSingleNode(tmpPath, _IMNamespaceMgr);
                if (tmpNode != null)
                {
                    rtnValue = tmpNode.InnerText;
                }
            }
            catch
            {
                rtnValue = null;
            }
            return rtnValue;
        }

        /// <summary>
        /// パスによるノード取得
        /// </summary>
        /// <param name="strXPath">検索パス</param>
        /// <returns>取得ノード</returns>
        protected XmlNode GetNodeByXPath(string strXPath)
        {
            XmlNode rtnNode = null;
            string tmpPath = null;

            if (_IMDocument == null)
            {
                return null;
            }

            try
            {
                tmpPath = DB_ROOT + strXPath.Replace(REPLACE_STRING, DB_ACCESSOR);
                rtnNode = _IMDocument.SelectSingleNode(tmpPath, _IMNamespaceMgr);
            }
            catch
            {
                rtnNode = null;
            }

            return rtnNode;
        }
        /// <summary>
        /// パスによるノード取得
        /// </summary>
        /// <param name="strXPath">検索パス</param>
        /// <returns>取得ノード</returns>
        protected XmlNodeList GetNodeListByXPath(string strXPath)
        {
            // Returns null when no document is loaded or the query fails; a query with no match
            // gives an empty list, not null.
            XmlNodeList rtnNode = null;
            string tmpPath = null;

            if (_IMDocument == null)
            {
                return null;
            }

            try
            {
                tmpPath = DB_ROOT + strXPath.Replace(REPLACE_STRING, DB_ACCESSOR);
                rtnNode = _IMDocument.SelectNodes(tmpPath, _IMNamespaceMgr);
            }
            catch
            {
                rtnNode = null;
            }

            return rtnNode;

        }
        /// <summary>
        /// パスによるノード取得
        /// </summary>
        /// <param name="strXPath">検索パス</param>
        /// <param name="strName">検索文字列</param>
        /// <returns>取得ノード</returns>
        protected XmlNode GetNodeByAttributeName(string strXPath, string strName)
        {
            XmlNode rtnNode = null;
            string tmpPath = null;

            if (_IMDocument == null)
            {
                return null;
            }

            try
            {
                // Example: ELEMENT_FLAGS with name "X" becomes
                // "db:database/db:acl/db:ac[@name='X']/db:flags".
                tmpPath = DB_ROOT + strXPath.Replace(REPLACE_STRING, DB_ACCESSOR);
                tmpPath = Designs.DesignUtilities.FormatXPath(tmpPath, strName);
                rtnNode = _IMDocument.SelectSingleNode(tmpPath, _IMNamespaceMgr);
            }
            catch
            {
                rtnNode = null;
            }

            return rtnNode;

        }
    }
}
