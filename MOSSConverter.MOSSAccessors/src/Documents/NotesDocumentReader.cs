/*
 * Loads one exported document's XML, validated against a schema obtained through XmlAccessor, and
 * exposes its parts through the XPath helpers and fields inherited from DocumentReader.
 * OpenXmlFile must run first, because it fills the inherited document, schema and namespace
 * manager that the getters read. The ID and parent ID come from root attributes, and the metadata
 * and form name come back as strings. The reader and editor lists, items, images and attachments
 * come back as nodes. Item nodes are grouped by text, number and time type, single or range.
 */
using System;
using System.Xml;
using MOSSConverter.ConverterSchemas;
namespace MOSSConverter.MOSSAccessors.Documents
{
    public class NotesDocumentReader : DocumentReader
    {
        public NotesDocumentReader() : base() { }
        //
        // ファイルを開く
        //
        public override void OpenXmlFile(string strSchemaName, string strXmlName)
        {
            XmlReaderSettings settings = null;
            try
            {
                this._IMSchema = XmlAccessor.GetSchemaFromResource(strSchemaName);
                settings = new XmlReaderSettings();
                settings.Schemas.Add(this._IMSchema);
                // Loading follows the same steps as the view reader: schema validation makes Load
                // throw on a mismatching document, disposing the reader closes the file, and
                // character checking is off.
                settings.ValidationType = ValidationType.Schema;
                settings.CloseInput = true;
                settings.CheckCharacters = false;
                using (XmlReader xmlReader = XmlReader.Create(strXmlName, settings))
                {
                    this._IMDocument = new XmlDocument();
                    this._IMDocument.Load(xmlReader);
                }
                this._IMNamespaceMgr = new XmlNamespaceManager(this._IMDocument.NameTable);
                this._IMNamespaceMgr.AddNamespace(PREFIX_DOC, this._IMSchema.TargetNamespace);
            }
            catch (Exception e)
            {
                // Only the message survives the rewrap, so callers catch ApplicationException for
                // any load failure, whether the file is missing or fails validation.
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
            // A missing ID attribute makes reading Value throw inside the try, so the result is
            // null rather than an exception.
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
            // The parent reference follows the same rule, and a document without that attribute
            // gives null.
            try { retStr = this._IMDocument.DocumentElement.Attributes[ATTR_REFID].Value; }
            catch { retStr = null; }
            return retStr;
        }
        public override string GetAuthor() { return GetStringByXPath(ELEMENT_AUTHOR); }
        public override string GetUpdatedBy() { return GetStringByXPath(ELEMENT_UPDATEBY); }
        public override string GetCreatedDate() { return GetStringByXPath(ELEMENT_CREATED); }
        public override string GetModifiedDate() { return GetStringByXPath(ELEMENT_MODIFIED); }
        public override string GetFormName() { return GetStringByXPath(ELEMENT_FORM); }
        /// <summary>
        /// The access lists come back as whole nodes, and their entries are left for the caller to
        /// walk.
        /// </summary>
        public override XmlNode GetReaders() { return GetNodeByXPath(ELEMENT_READERS); }
        public override XmlNode GetReadWriters() { return GetNodeByXPath(ELEMENT_READWRITERS); }
        public override XmlNode GetItems() { return GetNodeByXPath(ELEMENT_ITEMS); }
        public override XmlNode GetImages() { return GetNodeByXPath(ELEMENT_IMAGES); }
        public override XmlNode GetAttachments() { return GetNodeByXPath(ELEMENT_ATTACHMENTS); }
        public override XmlNodeList GetTextItems() { return GetNodeListByXPath(ELEMENT_TEXTITEM); }
        public override XmlNodeList GetTextListItems() { return GetNodeListByXPath(ELEMENT_TEXTLISTITEM); }
        public override XmlNodeList GetNumberItems() { return GetNodeListByXPath(ELEMENT_NUMBERITEM); }
        public override XmlNodeList GetNumberRangeItems() { return GetNodeListByXPath(ELEMENT_NUMBERRANGEITEM); }
        public override XmlNodeList GetTimeItems() { return GetNodeListByXPath(ELEMENT_TIMEITEM); }
        public override XmlNodeList GetTimeRangeItems() { return GetNodeListByXPath(ELEMENT_TIMERANGEITEM); }
        /// <summary>
        /// Lookup by name can search under a given node or under whatever an XPath string selects.
        /// </summary>
        public override XmlNode GetItem(XmlNode parentNode, string strName) { return GetNodeByAttributeName(parentNode, strName); }
        public override XmlNode GetItem(string strXPath, string strName) { return GetNodeByAttributeName(strXPath, strName); }
    }
}
