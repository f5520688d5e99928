/*
 * Base for reading one form design document from XML; NewInstance returns the Notes reader, which
 * supplies OpenXmlFile and the abstract getters. The public constants spell out the document's
 * element paths, child element names, attribute names and field type strings. The protected
 * helpers turn a slash-separated path into an XPath that has doc: before every step. They run it
 * against the loaded document or a given node and return text, a node or a node list. They share
 * _IMDocument and _IMNamespaceMgr, which must be set before any query: the path helpers return
 * null while the document is null and whenever a query fails.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Collections;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.ConverterUtilities;
using MOSSConverter.MOSSAccessors.Beans;

namespace MOSSConverter.MOSSAccessors.Designs
{
    public abstract class FormReader
    {
        public enum FormTypeEnum
        {
            NOTES = 0
        }

        /// <summary>
        /// Each member has a TYPE_ string of the same kind below, for example TEXTLIST with
        /// TextList and COMPOSITE with Composite.
        /// </summary>
        public enum DataTypeEnum
        {
            TEXT = 0,
            TEXTLIST = 1,
            NUMBER = 2,
            NUMBERRANGE = 3,
            TIME = 4,
            TIMERANGE = 5,
            FORMULA = 6,
            COMPOSITE = 7
        }

        /// <summary>
        /// An XPath that uses doc: needs _IMNamespaceMgr to declare the prefix. Without it the
        /// query throws and the helpers return null.
        /// </summary>
        public static string PREFIX_DOC = "doc";
        /// <summary>
        /// XMLスキーマのルート要素
        /// </summary>
        public static string DOC_ROOT = PREFIX_DOC + ":";
        /// <summary>
        /// 入れ子のプレフィックス
        /// </summary>
        public static string DOC_ACCESSOR = "/" + DOC_ROOT;
        /// <summary>
        /// 置換え用文字
        /// </summary>
        public static string REPLACE_STRING = "/";

        /// <summary>
        /// ルート要素
        /// </summary>
        public static string ELEMENT_ROOT                   = "document";
        /// <summary>
        /// These two begin with a slash so that concatenation yields document/designInherent/names
        /// and document/formInherent/fields with single separators.
        /// </summary>
        public static string ELEMENT_DESIGN_INHERENT        = @"/designInherent";
        public static string ELEMENT_FORM_INHERENT          = @"/formInherent";
        /// <summary>
        /// Root paths are written without prefixes and the helpers add them, so document/author is
        /// queried as doc:document/doc:author.
        /// </summary>
        public static string ELEMENT_AUTHOR                 = ELEMENT_ROOT + @"/author";
        public static string ELEMENT_CREATED                = ELEMENT_ROOT + @"/created";
        public static string ELEMENT_UPDATEBY               = ELEMENT_ROOT + @"/updatedBy";
        public static string ELEMENT_MODIFIED               = ELEMENT_ROOT + @"/modified";
        public static string ELEMENT_ISDEFAULT              = ELEMENT_ROOT + @"/isDefault";
        public static string ELEMENT_ISPRIVATE              = ELEMENT_ROOT + @"/isPrivate";
        /// <summary>
        /// After prefixing this reads doc:document/doc:designInherent/doc:names.
        /// </summary>
        public static string ELEMENT_FORMNAMES              = ELEMENT_ROOT + ELEMENT_DESIGN_INHERENT + @"/names";
        public static string ELEMENT_FIELDS                 = ELEMENT_ROOT + ELEMENT_FORM_INHERENT + @"/fields";
        public static string ELEMENT_ISFORM                 = ELEMENT_ROOT + ELEMENT_FORM_INHERENT + @"/isForm";
        public static string ELEMENT_ISSUBFORM              = ELEMENT_ROOT + ELEMENT_FORM_INHERENT+ @"/isSubForm";
        /// <summary>
        /// Each of the six item paths below selects one typed item kind under document/items, and
        /// GetNodeListByXPath returns every match of that kind.
        /// </summary>
        public static string ELEMENT_ITEMS                  = ELEMENT_ROOT + @"/items";
        public static string ELEMENT_TEXTITEM               = ELEMENT_ITEMS + @"/textItem";
        public static string ELEMENT_TEXTLISTITEM           = ELEMENT_ITEMS + @"/textListItem";
        public static string ELEMENT_NUMBERITEM             = ELEMENT_ITEMS + @"/numberItem";
        public static string ELEMENT_NUMBERRANGEITEM        = ELEMENT_ITEMS + @"/numberRangeItem";
        public static string ELEMENT_TIMEITEM               = ELEMENT_ITEMS + @"/timeItem";
        public static string ELEMENT_TIMERANGEITEM          = ELEMENT_ITEMS + @"/timeRangeItem";
        /// <summary>
        /// These are bare child names with no slash, suited to GetNodeByElement, which prefixes a
        /// name once and searches relative to a given node.
        /// </summary>
        public static string ELEMENT_VALUE                  = @"value";
        public static string ELEMENT_DESCRIPTION            = @"description";
        public static string ELEMENT_DEFAULTVALUEFORMULA    = @"defaultValueFormula";
        public static string ELEMENT_KEYWORDFORMULA         = @"keywordFormula";
        public static string ELEMENT_KEYWORDS               = @"keywords";
        public static string ELEMENT_KEYWORD                = @"keyword";
        public static string ELEMENT_DATETIMEFORMAT         = @"dateTimeFormat";
        public static string ELEMENT_NUMBERFORMAT           = @"numberFormat";
        /// <summary>
        /// These are attribute names read from XmlNode.Attributes. Among the helpers here only
        /// ATTR_NAME is used, by the node-based GetNodeByAttributeName.
        /// </summary>
        public static string ATTR_ID                        = @"id";
        public static string ATTR_REFID                     = @"refId";
        public static string ATTR_TYPE                      = @"type";
        public static string ATTR_NAME                      = @"name";
        public static string ATTR_REF                       = @"ref";
        public static string ATTR_FLAGS                     = @"flags";
        public static string ATTR_STRUCTURE                 = @"structure";
        public static string ATTR_DIGITS                    = @"digits";
        public static string ATTR_FORMAT                    = @"format";
        public static string ATTR_ATTRIBUTES                = @"attributes";
        /// <summary>
        /// The eight type strings pair with the eight DataTypeEnum members, and TYPE_RICHTEXT holds
        /// the same Composite spelling as COMPOSITE.
        /// </summary>
        public static string TYPE_TEXT                      = @"Text";
        public static string TYPE_TEXTLIST                  = @"TextList";
        public static string TYPE_NUMBER                    = @"Number";
        public static string TYPE_NUMBERRANGE               = @"NumberRange";
        public static string TYPE_TIME                      = @"Time";
        public static string TYPE_TIMERANGE                 = @"TimeRange";
        public static string TYPE_FORMULA                   = @"Formula";
        public static string TYPE_RICHTEXT                  = @"Composite";
        /// <summary>
        /// The {0} placeholder has the form that DesignUtilities.FormatXPath fills in the
        /// two-argument helpers. Appended to a path, it selects elements whose name attribute
        /// equals the value, case-sensitively.
        /// </summary>
        public static string WHERE_CONDITION                = @"[@name='{0}']";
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
        public static FormReader NewInstance(FormTypeEnum formType)
        {
            FormReader reader = null;

            switch (formType)
            {
                case FormTypeEnum.NOTES :
                    reader = new NotesFormReader();
                    break;
                // Types other than NOTES fall through with a null reader, so the caller checks the
                // result.
                default:
                    break;
            }

            return reader;
        }

        /// <summary>
        /// ドキュメントオープン
        /// </summary>
        public abstract void OpenXmlFile(string strSchemaName, string strXmlName);

        #region Getメソッド
        /// <summary>
        /// ドキュメントID
        /// </summary>
        /// <returns>取得値</returns>
        public abstract string GetID();
        /// <summary>
        /// リプレカID
        /// </summary>
        /// <returns>取得値</returns>
        public abstract string GetRefID();
        /// <summary>
        /// ドキュメント作成者
        /// </summary>
        /// <returns>取得値</returns>
        public abstract string GetAuthor();
        /// <summary>
        /// ドキュメント更新者
        /// </summary>
        /// <returns>取得値</returns>
        public abstract string GetUpdatedBy();
        /// <summary>
        ///  ドキュメント作成日
        /// </summary>
        /// <returns>取得値</returns>
        public abstract string GetCreatedDate();
        /// <summary>
        ///  ドキュメント更新日
        /// </summary>
        /// <returns>取得値</returns>
        public abstract string GetModifiedDate();
        /// <summary>
        /// フォーム名
        /// </summary>
        /// <returns>取得値</returns>
        public abstract ArrayList GetFormNames();
        /// <summary>
        /// フィールド定義ノード
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract XmlNode GetItems();
        /// <summary>
        /// フィールド定義ノード
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract XmlNode GetFields();
        /// <summary>
        /// 数式ノード
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract XmlNode GetKeywordFormula(XmlNode parentNode);
        /// <summary>
        /// キーワードノード
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract XmlNode GetKeywords(XmlNode parentNode);
        /// <summary>
        /// 日付フォーマットノード
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract XmlNode GetDateTimeFormat(XmlNode parentNode);
        /// <summary>
        /// 数値フォーマットノード
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract XmlNode GetNumberFormat(XmlNode parentNode);
        /// <summary>
        /// 説明欄ノード
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract string GetFieldDescription(XmlNode parentNode);
        /// <summary>
        /// 初期値数式ノード
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract string GetFieldDefaultValueFormula(XmlNode parentNode);
        /// <summary>
        /// デフォルトフォームチェック
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract bool IsDefault();
        /// <summary>
        /// プライベートフォームチェック
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract bool IsPrivate();
        /// <summary>
        /// フォームチェック
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract bool IsForm();
        /// <summary>
        /// サブフォームチェック
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract bool IsSubForm();
        #endregion

        #region Getメソッド(Itemsコレクション)
        /// <summary>
        /// テキストタイプフィールド
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract XmlNodeList GetTextItems();
        /// <summary>
        /// テキストリストタイプフィールド
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract XmlNodeList GetTextListItems();
        /// <summary>
        /// 数値タイプフィールド
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract XmlNodeList GetNumberItems();
        /// <summary>
        /// 数値レンジタイプフィールド
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract XmlNodeList GetNumberRangeItems();
        /// <summary>
        /// 日時タイプフィールド
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract XmlNodeList GetTimeItems();
        /// <summary>
        /// 日時レンジタイプフィールド
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract XmlNodeList GetTimeRangeItems();
        /// <summary>
        /// 名称による単一フィールド定義
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract XmlNode GetItem(XmlNode parentNode, string strName);
        /// <summary>
        /// 名称による単一フィールド定義
        /// </summary>
        /// <returns>取得ノード</returns>
        public abstract XmlNode GetItem(string strXPath, string strName);
        #endregion

        #region Common functions

        /// <summary>
        /// パスによる単一文字列検索
        /// </summary>
        /// <param name="strXPath">検索パス</param>
        /// <returns>取得ノード</returns>
        protected string GetStringByXPath(string strXPath)
        {
            XmlNode tmpNode = null;
            string tmpPath = null;
            string rtnValue = null;

            // With no document loaded this returns null at once instead of throwing.
            if (_IMDocument == null)
            {
                return null;
            }

            try
            {
                // Every slash is replaced, so document/isDefault becomes
                // doc:document/doc:isDefault; a slash inside a predicate literal in strXPath would
                // be replaced too.
                tmpPath = DOC_ROOT + strXPath.Replace(REPLACE_STRING, DOC_ACCESSOR);
                // SelectSingleNode returns the first match in document order, so any later
                // duplicates are ignored.
                tmpNode = _IMDocument.SelectSingleNode(tmpPath, _IMNamespaceMgr);
                if (tmpNode != null)
                {
                    // InnerText joins the text of all descendants. An element that is present but
                    // empty gives an empty string, and an absent one gives null.
                    rtnValue = tmpNode.InnerText;
                }
            }
            catch
            {
                // Errors such as an undeclared prefix become null, so null covers no document, no
                // match and failure alike.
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
                tmpPath = DOC_ROOT + strXPath.Replace(REPLACE_STRING, DOC_ACCESSOR);
                // The name is inserted after prefixing, so it stays unprefixed inside the
                // predicate; a name holding an apostrophe is put in double quotes instead.
                tmpPath = DesignUtilities.FormatXPath(tmpPath, strName);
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

            // Unlike GetStringByXPath this returns the node itself, so callers can read its
            // attributes or children.
            if (_IMDocument == null)
            {
                return null;
            }

            try
            {
                tmpPath = DOC_ROOT + strXPath.Replace(REPLACE_STRING, DOC_ACCESSOR);
                rtnNode = _IMDocument.SelectSingleNode(tmpPath, _IMNamespaceMgr);
            }
            catch
            {
                rtnNode = null;
            }

            return rtnNode;
        }

        /// <summary>
        /// 要素名称によるノード取得
        /// </summary>
        /// <param name="parentNode">親ノード</param>
        /// <param name="strElement">検索要素</param>
        /// <returns>取得ノード</returns>
        protected XmlNode GetNodeByElement(XmlNode parentNode, string strElement)
        {
            XmlNode rtnNode = null;
            string tmpPath = null;

            // This checks parentNode rather than _IMDocument; a null parent gives null.
            if (parentNode == null)
            {
                return null;
            }

            try
            {
                // strElement is prefixed once and skips the slash replacement, so it handles a
                // single name: keywordFormula becomes doc:keywordFormula and matches only direct
                // children of parentNode.
                tmpPath = DOC_ROOT + strElement;
                rtnNode = parentNode.SelectSingleNode(tmpPath, _IMNamespaceMgr);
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
            XmlNodeList rtnNode = null;
            string tmpPath = null;

            if (_IMDocument == null)
            {
                return null;
            }

            try
            {
                tmpPath = DOC_ROOT + strXPath.Replace(REPLACE_STRING, DOC_ACCESSOR);
                // SelectNodes gives an empty list when nothing matches. Null comes only from a
                // missing document or an error, so callers handle both.
                rtnNode = _IMDocument.SelectNodes(tmpPath, _IMNamespaceMgr);
            }
            catch
            {
                rtnNode = null;
            }

            return rtnNode;

        }
        /// <summary>
        /// 属性名称によるノード取得
        /// </summary>
        /// <param name="parentNode">親ノード</param>
        /// <param name="strName">検索文字列</param>
        /// <returns>取得ノード</returns>
        protected XmlNode GetNodeByAttributeName(XmlNode parentNode, string strName)
        {
            XmlNode ret = null;

            // Only the direct children of parentNode are searched, not deeper descendants.
            if (parentNode == null)
            {
                return null;
            }

            try
            {
                foreach (XmlNode node in parentNode.ChildNodes)
                {
                    // A child without a name attribute, such as a text or comment node, is passed
                    // over.
                    if (node.Attributes != null && node.Attributes[ATTR_NAME] != null && node.Attributes[ATTR_NAME].Value.Equals(strName, StringComparison.OrdinalIgnoreCase))
                    {
                        // The first matching child wins, and the comparison ignores case, so
                        // Subject matches SUBJECT. A null strName never matches, and the result
                        // stays null.
                        ret = node;
                        break;
                    }
                }
            }
            catch
            {
                // Any failure while walking the children gives null, the same result as no match.
                ret = null;
            }

            return ret;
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
                tmpPath = DOC_ROOT + strXPath.Replace(REPLACE_STRING, DOC_ACCESSOR);
                tmpPath = DesignUtilities.FormatXPath(tmpPath, strName);
                // Unlike the node-based overload, this one matches the name through XPath, so the
                // match is exact and case-sensitive, and the path decides which elements are
                // searched.
                rtnNode = _IMDocument.SelectSingleNode(tmpPath, _IMNamespaceMgr);
            }
            catch
            {
                rtnNode = null;
            }

            return rtnNode;

        }

        #endregion
    }
}
