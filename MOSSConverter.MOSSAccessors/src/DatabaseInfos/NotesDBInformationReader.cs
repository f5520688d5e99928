/*
 * Reads database-level settings for the Notes case from a schema-validated XML file: title,
 * categories, server, path, design and template classes, build version, replica ID and ACL
 * entries. OpenXmlFile loads the document and builds the namespace manager, and it must run first.
 * Every getter reaches the document through the base-class XPath helpers, which return null while
 * no document is loaded. Each getter passes one base-class path constant to a helper, which puts
 * db: before every step and returns the matched element's text or node.
 */
using System;
using System.Xml.Schema;
using System.Xml;
using MOSSConverter.ConverterSchemas;

namespace MOSSConverter.MOSSAccessors.DatabaseInfos
{
    public class NotesDBInformationReader : DBInformationReader
    {
        public NotesDBInformationReader()
        {

        }

        #region Over-Wride Functions
        /// <summary>
        /// ドキュメントオープン
        /// </summary>
        public override void OpenXmlFile(string strSchemaName, string strXmlName)
        {
            XmlReaderSettings imReaderConfig = null;

            //Schemaの設定
            XmlReader imReader = null;

            try
            {
                //スキーマ
                _IMSchema = XmlAccessor.GetSchemaFromResource(strSchemaName);

                //スキーマ名
                imReaderConfig = new XmlReaderSettings();
                imReaderConfig.Schemas.Add(_IMSchema);
                // With ValidationType.Schema and no validation event handler set, a document that
                // breaks the schema throws during Load instead of being loaded.
                imReaderConfig.ValidationType = ValidationType.Schema;
                imReaderConfig.CloseInput = true;
                // With CheckCharacters off, characters outside the XML character range are not
                // rejected while reading.
                imReaderConfig.CheckCharacters = false;

                //ドキュメント
                using (imReader = XmlReader.Create(strXmlName, imReaderConfig))
                {
                    // The document is loaded inside the using block, so the reader is released as
                    // soon as Load returns.
                    _IMDocument = new XmlDocument();
                    _IMDocument.Load(imReader);
                }

                // The manager uses the document's NameTable and maps the db prefix to the schema's
                // target namespace. This is what lets prefixed paths such as db:database/db:title
                // match the loaded elements.
                _IMNamespaceMgr = new XmlNamespaceManager(_IMDocument.NameTable);
                _IMNamespaceMgr.AddNamespace(DBInformationReader.PREFIX_DB, _IMSchema.TargetNamespace);
            }
            catch (Exception e)
            {
                // Only the message is kept. The original exception type and stack trace are not
                // passed on as an inner exception.
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// データベースタイトル
        /// </summary>
        /// <returns>取得値</returns>
        public override string GetDBTitle()
        {
            // database/title is queried as db:database/db:title. A missing element gives null and
            // an empty one gives an empty string.
            return GetStringByXPath(DBInformationReader.ELEMENT_TITLE);
        }

        /// <summary>
        /// 分類値
        /// </summary>
        /// <returns>取得値</returns>
        public override string GetCategories()
        {
            return GetStringByXPath(DBInformationReader.ELEMENT_CATEGORIES);
        }

        /// <summary>
        /// サーバー名
        /// </summary>
        /// <returns>取得値</returns>
        public override string GetServerName()
        {
            return GetStringByXPath(DBInformationReader.ELEMENT_SERVERNAME);
        }

        /// <summary>
        /// データベースパス
        /// </summary>
        /// <returns>取得値</returns>
        public override string GetDBPath()
        {
            return GetStringByXPath(DBInformationReader.ELEMENT_DBPATH);
        }

        /// <summary>
        /// デザインクラス
        /// </summary>
        /// <returns>取得値</returns>
        public override string GetDesignClass()
        {
            return GetStringByXPath(DBInformationReader.ELEMENT_DESIGNCLASS);
        }

        /// <summary>
        /// テンプレートクラス
        /// </summary>
        /// <returns>取得値</returns>
        public override string GetTemplateClass()
        {
            return GetStringByXPath(DBInformationReader.ELEMENT_TEMPLATECLASS);
        }

        /// <summary>
        /// ビルドバージョン
        /// </summary>
        /// <returns>取得値</returns>
        public override string GetBuildVersion()
        {
            return GetStringByXPath(DBInformationReader.ELEMENT_BUILDVERSION);
        }

        /// <summary>
        /// レプリカID
        /// </summary>
        /// <returns>取得値</returns>
        public override string GetReplicaID()
        {
            return GetStringByXPath(DBInformationReader.ELEMENT_REPLICAID);
        }

        /// <summary>
        /// ACLノード
        /// </summary>
        /// <returns>取得値</returns>
        public override XmlNode GetACL()
        {
            // Returns the whole acl element so callers can walk its entries. Gives null when the
            // element is absent.
            return GetNodeByXPath(DBInformationReader.ELEMENT_ACLS);
        }

        /// <summary>
        /// ACLLevel名称
        /// </summary>
        /// <param name="strName">Entry名</param>
        /// <returns>取得ノード</returns>
        public override string GetACLLevel(string strName)
        {
            // The entry name fills the {0} in database/acl/ac[@name='{0}']/level, and the level's
            // text is returned. XPath equality makes the name match case-sensitive.
            return GetStringByXPath(DBInformationReader.ELEMENT_LEVEL, strName);
        }

        /// <summary>
        /// ACLFlagsノード
        /// </summary>
        /// <param name="strName">Entry名</param>
        /// <returns>取得ノード</returns>
        public override XmlNode GetACLFlags(string strName)
        {
            // Uses the same entry lookup as GetACLLevel but returns the flags node itself. Gives
            // null when no entry has that name or the entry has no flags element.
            return GetNodeByAttributeName(DBInformationReader.ELEMENT_FLAGS, strName);
        }

        /// <summary>
        /// ACLRolesノード
        /// </summary>
        /// <param name="strName">Entry名</param>
        /// <returns>取得ノード</returns>
        public override XmlNode GetACLRoles(string strName)
        {
            return GetNodeByAttributeName(DBInformationReader.ELEMENT_ROLES, strName);
        }
        #endregion
    }
}
