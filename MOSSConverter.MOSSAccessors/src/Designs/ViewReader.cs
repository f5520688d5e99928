/*
 * Abstract base for reading a view design out of an XML document whose elements are queried under
 * the "doc" prefix. NewInstance picks the concrete reader from ViewTypeEnum. The protected helpers
 * all read _IMDocument and _IMNamespaceMgr, and the document-level ones return null until
 * _IMDocument is set, so a subclass must load these fields before any getter can answer. Each
 * helper turns a slash-separated path built from the ELEMENT_ constants into a prefixed XPath,
 * such as "document/author" into "doc:document/doc:author". Any exception during a query is
 * swallowed and reported as null.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Collections;
using Microsoft.SharePoint;

namespace MOSSConverter.MOSSAccessors.Designs
{

    public abstract class ViewReader
    {
        #region XML Element Definition

        /// <summary>
        /// Queries use this prefix, so _IMNamespaceMgr must bind it. Without that binding the XPath
        /// engine throws, and the helpers' catch blocks turn every lookup into null.
        /// </summary>
        public static string PREFIX_DOC = "doc";
        /// <summary>
        /// DOC_ROOT is put before the whole path and DOC_ACCESSOR replaces every REPLACE_STRING, so
        /// each step gets the prefix. For example "document/designInherent/names" becomes
        /// "doc:document/doc:designInherent/doc:names".
        /// </summary>
        public static string DOC_ROOT = "doc:";
        public static string DOC_ACCESSOR = "/doc:";
        public static string REPLACE_STRING = "/";

        /// <summary>
        /// Paths built on this name have no leading slash. Evaluated from the document node, they
        /// select the root element itself as the first step.
        /// </summary>
        public static string ELEMENT_ROOT = "document";
        /// <summary>
        /// These two begin with a slash so that appending them to ELEMENT_ROOT gives exactly one
        /// separator.
        /// </summary>
        public static string ELEMENT_DESIGN_INHERENT = "/designInherent";
        public static string ELEMENT_VIEW_INHERENT = "/viewInherent";
        public static string ELEMENT_AUTHOR = ELEMENT_ROOT + "/author";
        public static string ELEMENT_CREATED = ELEMENT_ROOT + "/created";
        public static string ELEMENT_UPDATEBY = ELEMENT_ROOT + "/updatedBy";
        public static string ELEMENT_MODIFIED = ELEMENT_ROOT + "/modified";
        public static string ELEMENT_ISDEFAULT = ELEMENT_ROOT + "/isDefault";
        public static string ELEMENT_ISPRIVATE = ELEMENT_ROOT + "/isPrivate";
        public static string ELEMENT_VIEWNAMES = ELEMENT_ROOT + ELEMENT_DESIGN_INHERENT + "/names";
        public static string ELEMENT_COLUMNS = ELEMENT_ROOT + ELEMENT_VIEW_INHERENT + "/columns";
        public static string ELEMENT_ISVIEW = ELEMENT_ROOT + ELEMENT_VIEW_INHERENT + "/isView";
        public static string ELEMENT_ISFOLDER = ELEMENT_ROOT + ELEMENT_VIEW_INHERENT + "/isFolder";
        public static string ELEMENT_ISCALENDAR = ELEMENT_ROOT + ELEMENT_VIEW_INHERENT + "/isCalendar";
        public static string ELEMENT_ITEMS = ELEMENT_ROOT + "/items";
        public static string ELEMENT_TEXTITEM = ELEMENT_ITEMS + "/textItem";
        public static string ELEMENT_TEXTLISTITEM = ELEMENT_ITEMS + "/textListItem";
        public static string ELEMENT_NUMBERITEM = ELEMENT_ITEMS + "/numberItem";
        public static string ELEMENT_NUMBERRANGEITEM = ELEMENT_ITEMS + "/numberRangeItem";
        public static string ELEMENT_TIMEITEM = ELEMENT_ITEMS + "/timeItem";
        public static string ELEMENT_TIMERANGEITEM = ELEMENT_ITEMS + "/timeRangeItem";
        /// <summary>
        /// These are single-step names. GetNodeByElement prefixes only the start of its argument,
        /// so one-step names like these come out fully prefixed there.
        /// </summary>
        public static string ELEMENT_VALUE = "value";
        public static string ELEMENT_TITLE = "title";
        public static string ELEMENT_FORMULA = "formula";
        public static string ELEMENT_SORTORDER = "sortOrder";
        public static string ELEMENT_ISSORTCATEGORIZE = "isSortCategorize";

        /// <summary>
        /// Attribute names stay unprefixed because the helpers add "doc:" only to element steps.
        /// ATTR_NAME is the attribute matched by GetNodeByAttributeName.
        /// </summary>
        public static string ATTR_ID = "id";
        public static string ATTR_REFID = "refId";
        public static string ATTR_TYPE = "type";
        public static string ATTR_NAME = "name";
        public static string ATTR_REF = "ref";
        public static string ATTR_FLAGS = "flags1";
        public static string TYPE_TEXT = "Text";
        public static string TYPE_TEXTLIST = "TextList";
        public static string TYPE_NUMBER = "Number";
        public static string TYPE_NUMBERRANGE = "NumberRange";
        public static string TYPE_TIME = "Time";
        public static string TYPE_TIMERANGE = "TimeRange";
        public static string TYPE_FORMULA = "Formula";
        public static string TYPE_RICHTEXT = "Composite";
        /// <summary>
        /// Filled in with string.Format; a name holding an apostrophe is put in double quotes
        /// instead.
        /// </summary>
        public static string WHERE_CONDITION = "[@name='{0}']";

        #endregion

        #region Enum

        /// <summary>
        /// The values are fixed explicitly at 0 to 7 in declaration order, so an int cast of a
        /// member always gives the same code.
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
        /// NOTES is the only member, and it is the only case NewInstance handles.
        /// </summary>
        public enum ViewTypeEnum
        {
            NOTES = 0
        }

        #endregion

        // IM Notes XML Schema
        protected XmlDocument _IMDocument = null;
        /// <summary>
        /// This is passed to every query, both document-wide and parent-relative, so it must be set
        /// together with _IMDocument.
        /// </summary>
        protected XmlNamespaceManager _IMNamespaceMgr = null;
        protected XmlSchema _IMSchema = null;

        /// <summary>
        ///  Create Child Instance for particular view type
        /// </summary>
        public static ViewReader NewInstance(ViewTypeEnum viewType)
        {
            // Any value with no case, such as a cast integer like (ViewTypeEnum)1, leaves this
            // null, and the caller receives null.
            ViewReader mViewReaderObj = null;
            switch (viewType)
            {
                case ViewTypeEnum.NOTES:
                    mViewReaderObj = new NotesViewReader();
                    break;
            }

            return mViewReaderObj;
        }

        /// <summary>
        /// The document-level helpers below return null while _IMDocument is null, so this has to
        /// run before the other getters give results.
        /// </summary>
        public abstract void OpenXmlFile(string strSchemaName, string strXmlName);

        public abstract string GetID();
        public abstract string GetRefID();
        public abstract string GetAuthor();
        public abstract string GetUpdatedBy();
        public abstract string GetCreatedDate();
        public abstract string GetModifiedDate();

        public abstract ArrayList GetViewNames();
        public abstract XmlNode GetItems();
        public abstract XmlNode GetColumns();
        public abstract bool IsDefault();
        public abstract bool IsPrivate();
        public abstract bool IsView();
        public abstract bool IsFolder();
        public abstract bool IsCalendar();

        public abstract XmlNodeList GetTextItems();
        public abstract XmlNodeList GetTextListItems();
        public abstract XmlNodeList GetNumberItems();
        public abstract XmlNodeList GetNumberRangeItems();
        public abstract XmlNodeList GetTimeItems();
        public abstract XmlNodeList GetTimeRangeItems();
        public abstract XmlNode GetItem(XmlNode parentNode, string strName);
        public abstract XmlNode GetItem(string strXPath, string strName);

        public abstract string GetColumnTitle(XmlNode parentNode);
        public abstract string GetColumnFormula(XmlNode parentNode);
        public abstract string GetColumnSortOrder(XmlNode parentNode);
        public abstract bool GetColumnSortCategorize(XmlNode parentNode);

        /// <summary>
        /// Returns the InnerText of the first node matching the prefixed path. The result is null
        /// when no document is loaded, nothing matches, or the query throws. A matched element with
        /// no text yields an empty string, not null.
        /// </summary>
        protected string GetStringByXPath(string strXPath)
        {
            XmlNode xml = null;
            string buffer = null;
            string value = null;

            // check if the document is loaded
            if (_IMDocument == null)
            {
                return null;
            }

            try
            {
                // Example: "document/created" becomes "document/doc:created" after Replace, then
                // "doc:document/doc:created" once DOC_ROOT is added.
                buffer = DOC_ROOT + strXPath.Replace(REPLACE_STRING, DOC_ACCESSOR);
                xml = _IMDocument.SelectSingleNode(buffer, _IMNamespaceMgr);
                if (xml != null)
                {
                    value = xml.InnerText;
                }
            }
            catch
            {
                // This also covers a null strXPath, whose Replace call throws before any query
                // runs.
                value = null;
            }

            return value;
        }

        /// <summary>
        /// Works like the single-argument overload but narrows the path by strName. Prefixing runs
        /// before FormatXPath, so whatever FormatXPath adds never passes through the slash
        /// replacement.
        /// </summary>
        protected string GetStringByXPath(string strXPath, string strName)
        {
            XmlNode xml = null;
            string buffer = null;
            string value = null;

            // check if the document is loaded
            if (_IMDocument == null)
            {
                return null;
            }

            try
            {
                buffer = DOC_ROOT + strXPath.Replace(REPLACE_STRING, DOC_ACCESSOR);
                buffer = DesignUtilities.FormatXPath(buffer, strName);
                xml = _IMDocument.SelectSingleNode(buffer, _IMNamespaceMgr);
                if (xml != null)
                {
                    value = xml.InnerText;
                }

            }
            catch
            {
                value = null;
            }

            return value;
        }

        /// <summary>
        /// Uses the same path rewriting and null rules as GetStringByXPath but returns the first
        /// matching node itself.
        /// </summary>
        protected XmlNode GetNodeByXPath(string strXPath)
        {
            XmlNode xmlNode = null;
            string buffer = null;

            // check if the document is loaded
            if (_IMDocument == null)
            {
                return null;
            }

            try
            {
                buffer = DOC_ROOT + strXPath.Replace(REPLACE_STRING, DOC_ACCESSOR);
                xmlNode = _IMDocument.SelectSingleNode(buffer, _IMNamespaceMgr);
            }
            catch
            {
                xmlNode = null;
            }

            return xmlNode;
        }

        /// <summary>
        /// Queries relative to parentNode and does not check _IMDocument. Only DOC_ROOT is put in
        /// front, with no slash replacement: "title" becomes "doc:title", a direct child, while
        /// "a/b" would become "doc:a/b", leaving the second step without the prefix.
        /// </summary>
        protected XmlNode GetNodeByElement(XmlNode parentNode, string strElement)
        {
            XmlNode xmlNode = null;
            string buffer = null;

            if (parentNode == null)
            {
                return null;
            }

            try
            {
                buffer = DOC_ROOT + strElement;
                xmlNode = parentNode.SelectSingleNode(buffer, _IMNamespaceMgr);
            }
            catch
            {
                xmlNode = null;
            }

            return xmlNode;
        }

        /// <summary>
        /// Returns all matches in document order. When nothing matches, the result is an empty list
        /// rather than null. Null means no document was loaded or the query threw.
        /// </summary>
        protected XmlNodeList GetNodeListByXPath(string strXPath)
        {
            XmlNodeList xmlNodeList = null;
            string buffer = null;

            // check if the document is loaded
            if (_IMDocument == null)
            {
                return null;
            }

            try
            {
                buffer = DOC_ROOT + strXPath.Replace(REPLACE_STRING, DOC_ACCESSOR);
                xmlNodeList = _IMDocument.SelectNodes(buffer, _IMNamespaceMgr);
            }
            catch
            {
                xmlNodeList = null;
            }

            return xmlNodeList;
        }

        /// <summary>
        /// Scans only the direct children of parentNode, without XPath. The name comparison is
        /// ordinal and ignores case, and the first match wins, so "Subject" finds a child named
        /// "subject". A null strName matches nothing because Equals returns false, which gives
        /// null.
        /// </summary>
        protected XmlNode GetNodeByAttributeName(XmlNode parentNode, string strName)
        {
            XmlNode xmlNode = null;

            if (parentNode == null)
            {
                return null;
            }

            try
            {
                foreach (XmlNode xmlChildNode in parentNode.ChildNodes)
                {
                    // A child without a name attribute, or a text or comment node, is passed over.
                    if (xmlChildNode.Attributes != null && xmlChildNode.Attributes[ATTR_NAME] != null && xmlChildNode.Attributes[ATTR_NAME].Value.Equals(strName, StringComparison.OrdinalIgnoreCase))
                    {
                        xmlNode = xmlChildNode;
                        break;
                    }
                }
            }
            catch
            {
                xmlNode = null;
            }

            return xmlNode;
        }

        /// <summary>
        /// Here matching is done by the XPath query built through FormatXPath, not by the
        /// case-insensitive child scan of the other overload. The search also covers the whole
        /// document path instead of one parent's children.
        /// </summary>
        protected XmlNode GetNodeByAttributeName(string strXPath, string strName)
        {
            XmlNode xmlNode = null;
            string buffer = null;

            // check if the document is loaded
            if (_IMDocument == null)
            {
                return null;
            }

            try
            {
                // The path is prefixed first and then handed to FormatXPath with the name, in the
                // same order as the two-argument GetStringByXPath.
                buffer = DOC_ROOT + strXPath.Replace(REPLACE_STRING, DOC_ACCESSOR);
                buffer = DesignUtilities.FormatXPath(buffer, strName);
                xmlNode = _IMDocument.SelectSingleNode(buffer, _IMNamespaceMgr);
            }
            catch
            {
                xmlNode = null;
            }

            return xmlNode;
        }
    }
}
