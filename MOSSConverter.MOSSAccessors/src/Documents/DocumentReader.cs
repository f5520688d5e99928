/*
 * Defines the base reader for converted document XML: a table of element paths, attribute names
 * and type values, abstract getters for concrete readers to implement, and protected helpers that
 * evaluate those paths against a loaded XmlDocument. The path helpers read _IMDocument and
 * _IMNamespaceMgr, which must be set first. Each rewrites a plain path such as
 * "document/items/textItem" into a namespace-prefixed XPath and runs it through the manager. They
 * return null when no document is loaded or evaluation throws, so callers cannot tell a missing
 * node from a failure. NewInstance picks the concrete reader from a DocumentTypeEnum value.
 */
using System;
using System.Xml;
using System.Xml.Schema;

namespace MOSSConverter.MOSSAccessors.Documents
{
    public abstract class DocumentReader
    {
        #region Class Members
        /// <summary>
        /// DOC_ROOT and DOC_ACCESSOR are computed from PREFIX_DOC once, when the type initializes;
        /// assigning PREFIX_DOC later does not change them.
        /// </summary>
        public static string PREFIX_DOC = "doc";
        public static string DOC_ROOT = PREFIX_DOC + ":";
        public static string DOC_ACCESSOR = "/" + PREFIX_DOC + ":";
        /// <summary>
        /// Every "/" in a path, including one inside a predicate, becomes DOC_ACCESSOR, so paths
        /// are written with no leading slash and no prefixes: "document/items/textItem" becomes
        /// "document/doc:items/doc:textItem", and prepending DOC_ROOT gives
        /// "doc:document/doc:items/doc:textItem".
        /// </summary>
        public static string REPLACE_STRING = "/";
        #region Element Names
        public static string ELEMENT_ROOT = "document";
        /// <summary>
        /// Carries its own leading slash so that ELEMENT_FORM composes to
        /// "document/documentInherent/form".
        /// </summary>
        public static string ELEMENT_INHERENT = "/documentInherent";
        public static string ELEMENT_AUTHOR = ELEMENT_ROOT + "/author";
        public static string ELEMENT_CREATED = ELEMENT_ROOT + "/created";
        public static string ELEMENT_UPDATEBY = ELEMENT_ROOT + "/updatedBy";
        public static string ELEMENT_MODIFIED = ELEMENT_ROOT + "/modified";
        public static string ELEMENT_FORM = ELEMENT_ROOT + ELEMENT_INHERENT + "/form";
        public static string ELEMENT_READERS = ELEMENT_ROOT + "/readers";
        public static string ELEMENT_READWRITERS = ELEMENT_ROOT + "/readWriters";
        public static string ELEMENT_ITEMS = ELEMENT_ROOT + "/items";
        public static string ELEMENT_IMAGES = ELEMENT_ROOT + "/images";
        public static string ELEMENT_ATTACHMENTS = ELEMENT_ROOT + "/attachments";
        public static string ELEMENT_TEXTITEM = ELEMENT_ITEMS + "/textItem";
        public static string ELEMENT_TEXTLISTITEM = ELEMENT_ITEMS + "/textListItem";
        public static string ELEMENT_NUMBERITEM = ELEMENT_ITEMS + "/numberItem";
        public static string ELEMENT_NUMBERRANGEITEM = ELEMENT_ITEMS + "/numberRangeItem";
        public static string ELEMENT_TIMEITEM = ELEMENT_ITEMS + "/timeItem";
        public static string ELEMENT_TIMERANGEITEM = ELEMENT_ITEMS + "/timeRangeItem";
        /// <summary>
        /// Unlike the paths above, these two are bare element names with no root path in front.
        /// </summary>
        public static string ELEMENT_VALUE = "value";
        public static string ELEMENT_USERNAME = "userName";
        #endregion

        #region Attribute Names
        public static string ATTR_ID = "id";
        public static string ATTR_REFID = "refId";
        public static string ATTR_TYPE = "type";      //for Item Type
        public static string ATTR_NAME = "name";      //for Item Name
        public static string ATTR_REF = "ref";
        #endregion

        #region Attribute Values
        public static string TYPE_TEXT = "Text";
        public static string TYPE_TEXTLIST = "TextList";
        public static string TYPE_NUMBER = "Number";
        public static string TYPE_NUMBERRANGE = "NumberRange";
        public static string TYPE_TIME = "Time";
        public static string TYPE_TIMERANGE = "TimeRange";
        public static string TYPE_FORMULA = "Formula";
        public static string TYPE_RICHTEXT = "Composite";
        #endregion

        #region WHERE CONDITION
        /// <summary>
        /// Filled in with string.Format after the "/" rewrite; a name holding an apostrophe is put
        /// in double quotes instead.
        /// </summary>
        public static string WHERE_CONDITION = "[@name='{0}']";
        #endregion

        /// <summary>
        /// Its eight members line up one to one, in the same order, with the eight TYPE_ strings
        /// above, but nothing here converts between them.
        /// </summary>
        public enum DataTypeEnum {
            TEXT,
            TEXTLIST,
            NUMBER,
            NUMBERRANGE,
            TIME,
            TIMERANGE,
            FORMULA,
            COMPOSITE
         }

        public enum DocumentTypeEnum {
            NOTES
        } 
        #endregion

        #region Instance Members
        /// <summary>
        /// While this is null, each path-based helper returns null without evaluating anything.
        /// </summary>
        protected XmlDocument     _IMDocument;
        /// <summary>
        /// Must bind PREFIX_DOC to the document's namespace; without that binding a prefixed XPath
        /// throws when evaluated, and the helpers catch this and return null.
        /// </summary>
        protected XmlNamespaceManager _IMNamespaceMgr;
        protected XmlSchema _IMSchema;

        public abstract void OpenXmlFile(string strSchemaName,
                                         string strXmlName);
        public abstract string GetID();
        public abstract string GetRefID();
        public abstract string GetAuthor();
        public abstract string GetUpdatedBy();
        public abstract string GetCreatedDate();
        public abstract string GetModifiedDate();        
        public abstract string GetFormName();
        public abstract XmlNode GetReaders();
        public abstract XmlNode GetReadWriters();
        public abstract XmlNode GetItems();
        public abstract XmlNode GetImages();
        public abstract XmlNode GetAttachments();
        public abstract XmlNodeList GetTextItems();
        public abstract XmlNodeList GetTextListItems();
        public abstract XmlNodeList GetNumberItems();
        public abstract XmlNodeList GetNumberRangeItems();
        public abstract XmlNodeList GetTimeItems();
        public abstract XmlNodeList GetTimeRangeItems();
        public abstract XmlNode GetItem(XmlNode parentNode,
                                         string strName);
        public abstract XmlNode GetItem(string strXPath,
                                         string strName);

        /// <summary>
        /// Any value other than NOTES, such as an out-of-range integer cast to the enum, falls
        /// through the switch and returns null.
        /// </summary>
        public static DocumentReader NewInstance(DocumentTypeEnum docType) {
            DocumentReader objDocumentReader = null;
            switch (docType)
            {
                case DocumentTypeEnum.NOTES:
                    objDocumentReader = new NotesDocumentReader();
                    break;
            }
            return objDocumentReader;
        }
        #region Protected Methods
        /// <summary>
        /// Return the text of specified XPath,maybe null
        /// For single-child tag only
        /// </summary>
        protected string GetStringByXPath(string strXPath)
        {
            XmlNode objNode = null;
            string strXPathWithNS = null;
            string strRet = null;
            if (_IMDocument == null)
                return null;
            try
            {
                // DOC_ROOT is prepended because the first step, the root element, has no slash in
                // front of it for Replace to prefix.
                strXPathWithNS = DOC_ROOT + 
                    strXPath.Replace(REPLACE_STRING, DOC_ACCESSOR);

                // SelectSingleNode takes the first match in document order, and InnerText joins
                // the text of all its descendants.
                objNode = _IMDocument.SelectSingleNode(strXPathWithNS,
                                                       _IMNamespaceMgr);
                // A path that matches nothing leaves strRet null, the same result as an exception.
                if (objNode != null)
                {
                    strRet = objNode.InnerText;
                }
            }
            catch
            {
                strRet = null;
            }
            return strRet;
        }

        /// <summary>
        /// Return the text of specified XPath with Name Condition ,maybe null
        /// For single-child tag only
        /// </summary>
        protected string GetStringByXPath(string strXPath,
                                          string strName)
        {
            XmlNode objNode = null;
            string strXPathWithNS = null;
            string strRet = null;
            if (_IMDocument == null)
                return null;
            try
            {
                strXPathWithNS = DOC_ROOT +
                    strXPath.Replace(REPLACE_STRING, DOC_ACCESSOR);

                // The name is applied only after the "/" rewrite, so a slash inside the name is
                // not turned into a prefixed step.
                strXPathWithNS = Designs.DesignUtilities.FormatXPath(strXPathWithNS, strName);

                objNode = _IMDocument.SelectSingleNode(strXPathWithNS,
                                                       _IMNamespaceMgr);
                if (objNode != null)
                {
                    strRet = objNode.InnerText;
                }
            }
            catch
            {
                strRet = null;
            }

            return strRet;
        }

        /// <summary>
        /// Returns the node itself rather than its text; null for no document, no match or an
        /// evaluation error.
        /// </summary>
        protected XmlNode GetNodeByXPath(string strXPath)
        {
            XmlNode objNode = null;
            string strXPathWithNS = null;
            if (_IMDocument == null)
                return null;
            try
            {
                strXPathWithNS = DOC_ROOT +
                    strXPath.Replace(REPLACE_STRING, DOC_ACCESSOR);

                objNode = _IMDocument.SelectSingleNode(strXPathWithNS,
                                                       _IMNamespaceMgr);
            }
            catch
            {
                objNode = null;
            }
            return objNode;
        }

        protected XmlNodeList GetNodeListByXPath(string strXPath)
        {
            XmlNodeList objNodeList = null;
            string strXPathWithNS = null;
            if (_IMDocument == null)
                return null;
            try
            {
                strXPathWithNS = DOC_ROOT +
                    strXPath.Replace(REPLACE_STRING, DOC_ACCESSOR);
                // SelectNodes gives an empty list, not null, when nothing matches, so null here
                // means no document was loaded or the path could not be evaluated.
                objNodeList = _IMDocument.SelectNodes(strXPathWithNS,
                                                      _IMNamespaceMgr);
            }
            catch
            {
                objNodeList = null;
            }
            return objNodeList;
        }

        /// <summary>
        /// Scans only the direct children of parentNode and returns the first whose name attribute
        /// equals strName, ignoring case; it does not read _IMDocument, so it works on any node,
        /// and a null strName matches nothing.
        /// </summary>
        protected XmlNode GetNodeByAttributeName(XmlNode parentNode, 
                                                  string strName) 
        {
            XmlNode objNode = null;
            if (parentNode == null)
                return null;
            try 
            {
                foreach (XmlNode objChildNode in parentNode.ChildNodes) 
                {
                    // A child that lacks a name attribute, or is a text or comment node with null
                    // Attributes, is passed over.
                    if (objChildNode.Attributes != null && objChildNode.Attributes[ATTR_NAME] != null && objChildNode.Attributes[ATTR_NAME].Value.Equals(strName,StringComparison.OrdinalIgnoreCase) ) 
                    {
                        objNode = objChildNode;
                        break;
                    }                        
                }
            }
            catch 
            {
                objNode = null;
            }
            return objNode;
        }

        protected XmlNode GetNodeByAttributeName(string strXPath,
                                                 string strName)
        {
            XmlNode objNode = null;
            string strXPathWithNS = null;
            if (_IMDocument == null)
                return null;
            try
            {
                strXPathWithNS = DOC_ROOT +
                    strXPath.Replace(REPLACE_STRING, DOC_ACCESSOR);
                // Here the match is left to the XPath engine evaluating the formatted path, not to
                // the ordinal ignore-case comparison used by the node overload above.
                strXPathWithNS = Designs.DesignUtilities.FormatXPath(strXPathWithNS, strName);
                objNode = _IMDocument.SelectSingleNode(strXPathWithNS,
                                                       _IMNamespaceMgr);
            }
            catch
            {
                objNode = null;
            }
            return objNode;
        }
        #endregion

        #endregion Instance Members
    }
}
