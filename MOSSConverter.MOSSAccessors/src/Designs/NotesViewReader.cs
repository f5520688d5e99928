/*
 * Loads a view-design XML file and checks it against a schema obtained through
 * XmlAccessor.GetSchemaFromResource. It then answers queries through XPath helpers and fields
 * inherited from ViewReader. OpenXmlFile must run first, because it fills the inherited schema,
 * document and namespace manager that the other calls read. The getters return metadata strings,
 * view names, boolean flags, typed item node lists and per-column title, formula and sort
 * settings. The ID, flag and column getters catch their own failures and fall back to null, an
 * empty string or false instead of throwing.
 */
using System;
using System.Collections;
using System.Xml;
using MOSSConverter.ConverterSchemas;
namespace MOSSConverter.MOSSAccessors.Designs
{
    public class NotesViewReader : ViewReader
    {
        public NotesViewReader() : base() { }
        //
        // ファイルを開く
        //
        public override void OpenXmlFile(string strSchemaName, string strXmlName)
        {
            XmlReaderSettings settings = null;
            try
            {
                // The schema is kept in the inherited field so that its target namespace can be
                // bound to the prefix once the document has loaded.
                this._IMSchema = XmlAccessor.GetSchemaFromResource(strSchemaName);
                settings = new XmlReaderSettings();
                settings.Schemas.Add(this._IMSchema);
                // With schema validation on and no validation handler set, a document that does
                // not match the schema makes Load throw, and the catch below rewraps that error.
                settings.ValidationType = ValidationType.Schema;
                // CloseInput makes disposing the reader also close the file that XmlReader.Create
                // opened from the path.
                settings.CloseInput = true;
                // Turning off character checking lets the reader accept characters outside the XML
                // character ranges instead of failing on them.
                settings.CheckCharacters = false;
                using (XmlReader xmlReader = XmlReader.Create(strXmlName, settings))
                {
                    this._IMDocument = new XmlDocument();
                    this._IMDocument.Load(xmlReader);
                }
                // The manager binds PREFIX_DOC to the schema's namespace, so XPath expressions
                // using that prefix match the document's namespaced elements.
                this._IMNamespaceMgr = new XmlNamespaceManager(this._IMDocument.NameTable);
                this._IMNamespaceMgr.AddNamespace(PREFIX_DOC, this._IMSchema.TargetNamespace);
            }
            catch (Exception e)
            {
                // Any failure, from schema lookup to validation, leaves only its message text in
                // the new ApplicationException; the original exception is not attached as inner
                // exception.
                throw new ApplicationException(e.Message);
            }
        }
        //
        // ドキュメントID取得
        //
        public override string GetID()
        {
            string retStr = null;
            if (this._IMDocument == null) { return null; }
            // A missing attribute makes the indexer return null, and the NullReferenceException
            // from reading Value is caught, so the result is null, just as for an unloaded
            // document.
            try { retStr = this._IMDocument.DocumentElement.Attributes[ATTR_ID].Value; }
            catch { retStr = null; }
            return retStr;
        }
        //
        // 親ドキュメントID取得
        //
        public override string GetRefID()
        {
            string retStr = null;
            if (this._IMDocument == null) { return null; }
            // Same pattern as GetID, but it reads the root's parent-reference attribute; a missing
            // attribute also yields null.
            try { retStr = this._IMDocument.DocumentElement.Attributes[ATTR_REFID].Value; }
            catch { retStr = null; }
            return retStr;
        }
        //
        // 作成者・更新者・日時
        //
        public override string GetAuthor() { return GetStringByXPath(ELEMENT_AUTHOR); }
        public override string GetUpdatedBy() { return GetStringByXPath(ELEMENT_UPDATEBY); }
        public override string GetCreatedDate() { return GetStringByXPath(ELEMENT_CREATED); }
        public override string GetModifiedDate() { return GetStringByXPath(ELEMENT_MODIFIED); }
        public override ArrayList GetViewNames()
        {
            ArrayList arrList = null;
            XmlNode wkNode = null;
            wkNode = this.GetNodeByXPath(ELEMENT_VIEWNAMES);
            arrList = new ArrayList();
            // Before the file is loaded, or without a names element, the list is empty.
            if (wkNode == null) { return arrList; }
            // Each child node's InnerText becomes one entry, in document order, and children are
            // not filtered by name.
            foreach (XmlNode nd in wkNode.ChildNodes)
            {
                arrList.Add(nd.InnerText);
            }
            return arrList;
        }
        //
        // アイテム情報
        //
        public override XmlNode GetItems() { return GetNodeByXPath(ELEMENT_ITEMS); }
        //
        // 列情報
        //
        public override XmlNode GetColumns() { return GetNodeByXPath(ELEMENT_COLUMNS); }
        //
        // View定義
        //
        public override bool IsDefault()
        {
            bool isDef = false;
            // bool.Parse ignores case and surrounding white space, so "TRUE" gives true, while
            // "1", an empty string or a null result throws and ends as false.
            try { isDef = bool.Parse(this.GetStringByXPath(ELEMENT_ISDEFAULT)); }
            catch { isDef = false; }
            return isDef;
        }
        //
        public override bool IsPrivate()
        {
            bool bRet = false;
            // Same rule as IsDefault: only a true or false literal is read, and anything else,
            // null included, gives false.
            try { bRet = bool.Parse(this.GetStringByXPath(ELEMENT_ISPRIVATE)); }
            catch { bRet = false; }
            return bRet;
        }
        //
        public override bool IsView()
        {
            bool bRet = false;
            // A missing or unreadable flag element counts as false, so an incomplete file reads as
            // not a view.
            try { bRet = bool.Parse(this.GetStringByXPath(ELEMENT_ISVIEW)); }
            catch { bRet = false; }
            return bRet;
        }
        //
        public override bool IsFolder()
        {
            bool bRet = false;
            try { bRet = bool.Parse(this.GetStringByXPath(ELEMENT_ISFOLDER)); }
            catch { bRet = false; }
            return bRet;
        }
        //
        public override bool IsCalendar()
        {
            bool bRet = false;
            try { bRet = bool.Parse(this.GetStringByXPath(ELEMENT_ISCALENDAR)); }
            catch { bRet = false; }
            return bRet;
        }
        //
        // テキストフィールド
        //
        public override XmlNodeList GetTextItems() { return GetNodeListByXPath(ELEMENT_TEXTITEM); }
        //
        // テキストリストフィールド
        //
        public override XmlNodeList GetTextListItems() { return GetNodeListByXPath(ELEMENT_TEXTLISTITEM); }
        //
        // 数値フィールド
        //
        public override XmlNodeList GetNumberItems() { return GetNodeListByXPath(ELEMENT_NUMBERITEM); }
        //
        // 数値範囲フィールド
        //
        public override XmlNodeList GetNumberRangeItems() { return GetNodeListByXPath(ELEMENT_NUMBERRANGEITEM); }
        //
        // 日時フィールド
        //
        public override XmlNodeList GetTimeItems() { return GetNodeListByXPath(ELEMENT_TIMEITEM); }
        //
        // 日時範囲フィールド
        //
        public override XmlNodeList GetTimeRangeItems() { return GetNodeListByXPath(ELEMENT_TIMERANGEITEM); }
        //
        // 指定した名前のアイテムを取得
        //
        public override XmlNode GetItem(XmlNode parentNode, string strName) { return GetNodeByAttributeName(parentNode, strName); }
        /// <summary>
        /// The two overloads differ only in how the search scope is given, a node or an XPath
        /// string, and both pass the name through unchanged.
        /// </summary>
        public override XmlNode GetItem(string strXPath, string strName) { return GetNodeByAttributeName(strXPath, strName); }
        //
        // 列定義
        //
        public override string GetColumnTitle(XmlNode parentNode)
        {
            XmlNode nd = null;
            string rtnTitle = string.Empty;
            // A null column yields null, while a missing title element or any lookup failure
            // yields an empty string, so callers can tell the two cases apart.
            if (parentNode == null) { return null; }
            try
            {
                nd = GetNodeByElement(parentNode, ELEMENT_TITLE);
                if (nd != null)
                {
                    rtnTitle = nd.InnerText;
                }
                else
                {
                    rtnTitle = "";
                }
            }
            catch { rtnTitle = ""; }
            return rtnTitle;
        }
        public override string GetColumnFormula(XmlNode parentNode)
        {
            XmlNode nd = null;
            string wkFormula = string.Empty;
            if (parentNode == null) { return null; }
            try
            {
                // Same rule as the title: null for no column, and an empty string when the formula
                // element is absent or the lookup throws.
                nd = GetNodeByElement(parentNode, ELEMENT_FORMULA);
                if (nd != null)
                {
                    wkFormula = nd.InnerText;
                }
                else
                {
                    wkFormula = "";
                }
            }
            catch { wkFormula = ""; }
            return wkFormula;
        }
        public override string GetColumnSortOrder(XmlNode parentNode)
        {
            XmlNode nd = null;
            string rtnString = string.Empty;
            if (parentNode == null) { return null; }
            try
            {
                // The sort order is returned as the element's raw text, and it is not parsed or
                // checked here.
                nd = GetNodeByElement(parentNode, ELEMENT_SORTORDER);
                if (nd != null)
                {
                    rtnString = nd.InnerText;
                }
                else
                {
                    rtnString = "";
                }
            }
            catch { rtnString = ""; }
            return rtnString;
        }
        public override bool GetColumnSortCategorize(XmlNode parentNode)
        {
            XmlNode nd = null;
            bool isRtn = false;
            // Unlike the string getters, a null column gives false, which is the same result as a
            // missing or unparsable element.
            if (parentNode == null) { return false; }
            try
            {
                nd = GetNodeByElement(parentNode, ELEMENT_ISSORTCATEGORIZE);
                if (nd != null)
                {
                    // For example, " True " parses to true, while "yes" throws inside the try and
                    // the method returns false.
                    isRtn = bool.Parse(nd.InnerText);
                }
                else
                {
                    isRtn = false;
                }
            }
            catch { isRtn = false; }
            return isRtn;
        }
    }
}
