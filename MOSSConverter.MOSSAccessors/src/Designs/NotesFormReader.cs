/*
 * Loads a Notes form design from an XML file, validating it against a schema read from resources,
 * and answers questions about the loaded design. OpenXmlFile must run first, because it fills the
 * document, schema and namespace manager fields that the other methods read. It also binds
 * PREFIX_DOC to the schema's target namespace, so inherited path helpers can resolve prefixed
 * names. The getters pass element-path constants to those helpers and turn a missing value into
 * null or an empty string. Flag elements are parsed into booleans that fall back to false.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Collections;
using MOSSConverter.ConverterSchemas;

namespace MOSSConverter.MOSSAccessors.Designs
{
    public class NotesFormReader : FormReader
    {
        public NotesFormReader()
        {
        }

        public override void OpenXmlFile(string strSchemaName,
                                         string strXmlName)
        {
            XmlReaderSettings settings = null;

            try
            {
                //Load schame from resource
                _IMSchema = XmlAccessor.GetSchemaFromResource(strSchemaName);

                settings = new XmlReaderSettings();
                // The schema must be in the set before the reader is created for
                // ValidationType.Schema to check the file; with no validation event handler
                // attached, a schema error throws during Load.
                settings.Schemas.Add(_IMSchema);

                settings.ValidationType = ValidationType.Schema;
                settings.CloseInput = true;
                // Turns off the reader's check that characters fall within the XML character
                // range, so such characters do not stop the load.
                settings.CheckCharacters = false;

                using (XmlReader objReader = XmlReader.Create(strXmlName, settings))
                {
                    _IMDocument = new XmlDocument();
                    _IMDocument.Load(objReader);
                }
                // The manager is built from the loaded document's name table, so it can only be
                // created after Load; binding PREFIX_DOC to the schema's target namespace is what
                // lets prefixed paths match elements in that namespace.
                _IMNamespaceMgr = new XmlNamespaceManager(_IMDocument.NameTable);
                _IMNamespaceMgr.AddNamespace(PREFIX_DOC, _IMSchema.TargetNamespace);
                
            }
            catch (Exception ex)
            {
                // Every failure, from a missing schema resource to a validation error, reaches the
                // caller as an ApplicationException carrying only the original message; the inner
                // exception and its stack trace are not kept.
                throw new ApplicationException(ex.Message);
            }

        }

        /// <summary>
        /// When the root has no id attribute, the indexer yields null and reading Value throws,
        /// which the catch turns into null, so a missing id looks the same to the caller as no
        /// loaded file.
        /// </summary>
        public override string GetID()
        {
            string strRet = null;
            if (_IMDocument == null)
                return null;

            try
            {
                strRet = _IMDocument.DocumentElement.Attributes[ATTR_ID].Value;
            }
            catch
            {
                strRet = null;
            }
            return strRet;
        }

        /// <summary>
        /// Same pattern as GetID for the reference id attribute.
        /// </summary>
        public override string GetRefID()
        {
            string strRet = null;
            if (_IMDocument == null)
                return null;

            try
            {
                strRet = _IMDocument.DocumentElement.Attributes[ATTR_REFID].Value;
            }
            catch
            {
                strRet = null;
            }
            return strRet;
        }
        /// <summary>
        /// Each of these four getters hands its element path to the inherited string helper and
        /// returns that result unchanged.
        /// </summary>
        public override string GetAuthor()
        {
            return GetStringByXPath(ELEMENT_AUTHOR);
        }
        public override string GetUpdatedBy()
        {
            return GetStringByXPath(ELEMENT_UPDATEBY);
        }
        public override string GetCreatedDate()
        {
            return GetStringByXPath(ELEMENT_CREATED);
        }
        public override string GetModifiedDate()
        {
            return GetStringByXPath(ELEMENT_MODIFIED);
        }

        /// <summary>
        /// Returns the inner text of each child of the form names element, in document order. If
        /// that element is missing, or no file is loaded, the list is empty.
        /// </summary>
        public override ArrayList GetFormNames()
        {
            ArrayList arrFormNames = null;
            XmlNode objNode = null;
            objNode = GetNodeByXPath(ELEMENT_FORMNAMES);

            arrFormNames = new ArrayList();
            if (objNode == null) { return arrFormNames; }
            // ChildNodes includes non-element children, so the text of a comment child would be
            // added as a name too.
            foreach (XmlNode objNameNode in objNode.ChildNodes)
            {
                arrFormNames.Add(objNameNode.InnerText);
            }
            return arrFormNames;
        }
       
        public override System.Xml.XmlNode GetItems()
        {
            return GetNodeByXPath(ELEMENT_ITEMS);
        }

        public override System.Xml.XmlNode GetFields()
        {
            return GetNodeByXPath(ELEMENT_FIELDS);
        }

        public override XmlNode GetKeywordFormula(XmlNode parentNode)
        {
            return GetNodeByElement(parentNode, ELEMENT_KEYWORDFORMULA);
        }

        public override XmlNode GetKeywords(XmlNode parentNode)
        {
            return GetNodeByElement(parentNode, ELEMENT_KEYWORDS);
        }

        public override XmlNode GetDateTimeFormat(XmlNode parentNode)
        {
            return GetNodeByElement(parentNode, ELEMENT_DATETIMEFORMAT);
        }

        public override XmlNode GetNumberFormat(XmlNode parentNode)
        {
            return GetNodeByElement(parentNode, ELEMENT_NUMBERFORMAT);
        }

        /// <summary>
        /// Unlike GetID, this yields an empty string rather than null when parentNode is null, the
        /// description element is missing or the lookup throws.
        /// </summary>
        public override string GetFieldDescription(XmlNode parentNode)
        {
            XmlNode objDescription = null;
            string strDescription = null;
            if (parentNode == null)
                return "";
            try
            {
                objDescription = GetNodeByElement(parentNode, ELEMENT_DESCRIPTION);
                if (objDescription != null)
                    strDescription = objDescription.InnerText;
                else
                    strDescription = "";
            }
            catch
            {
                strDescription = "";
            }
            return strDescription;
        }

        /// <summary>
        /// Same empty-string fallbacks as GetFieldDescription, applied to the default value formula
        /// element.
        /// </summary>
        public override string GetFieldDefaultValueFormula(XmlNode parentNode)
        {
            XmlNode objFormula = null;
            string strFormula = null;
            if (parentNode == null)
                return "";
            try
            {
                objFormula = GetNodeByElement(parentNode, ELEMENT_DEFAULTVALUEFORMULA);
                if (objFormula != null)
                    strFormula = objFormula.InnerText;
                else
                    strFormula = "";
            }
            catch
            {
                strFormula = "";
            }
            return strFormula;
        }

        /// <summary>
        /// Boolean.Parse accepts only "True" or "False" in any letter case with surrounding white
        /// space; a null from a missing element or unloaded file, or other text such as "1", throws
        /// and is caught, so the flag reads false.
        /// </summary>
        public override bool IsDefault()
        {
            bool bRet = false;
            try
            {
                bRet = Boolean.Parse(GetStringByXPath(ELEMENT_ISDEFAULT));
            }
            catch
            {
                bRet = false;
            }
            return bRet;
        }
        /// <summary>
        /// IsPrivate, IsForm and IsSubForm follow IsDefault exactly, each reading its own flag
        /// element.
        /// </summary>
        public override bool IsPrivate()
        {
            bool bRet = false;
            try
            {
                bRet = Boolean.Parse(GetStringByXPath(ELEMENT_ISPRIVATE));
            }
            catch
            {
                bRet = false;
            }
            return bRet;
        }

        public override bool IsForm()
        {
            bool bRet = false;
            try
            {
                bRet = Boolean.Parse(GetStringByXPath(ELEMENT_ISFORM));
            }
            catch
            {
                bRet = false;
            }
            return bRet;
        }

        public override bool IsSubForm()
        {
            bool bRet = false;
            try
            {
                bRet = Boolean.Parse(GetStringByXPath(ELEMENT_ISSUBFORM));
            }
            catch
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Each list getter returns the inherited node-list helper's result unchanged, with no null
        /// check here.
        /// </summary>
        public override XmlNodeList GetTextItems()
        {
            return GetNodeListByXPath(ELEMENT_TEXTITEM);
        }

        public override XmlNodeList GetTextListItems()
        {
            return GetNodeListByXPath(ELEMENT_TEXTLISTITEM);
        }

        public override XmlNodeList GetNumberItems()
        {
            return GetNodeListByXPath(ELEMENT_NUMBERITEM);
        }

        public override XmlNodeList GetNumberRangeItems()
        {
            return GetNodeListByXPath(ELEMENT_NUMBERRANGEITEM);
        }

        public override XmlNodeList GetTimeItems()
        {
            return GetNodeListByXPath(ELEMENT_TIMEITEM);
        }

        public override XmlNodeList GetTimeRangeItems()
        {
            return GetNodeListByXPath(ELEMENT_TIMERANGEITEM);
        }

        /// <summary>
        /// One overload searches the children of a node already in hand, the other starts from an
        /// element path; both delegate directly to the inherited name-lookup helpers.
        /// </summary>
        public override XmlNode GetItem(XmlNode parentNode,
                                        string strName)
        {
            return GetNodeByAttributeName(parentNode, strName);
        }

        public override XmlNode GetItem(string strXPath,
                                        string strName)
        {
            return GetNodeByAttributeName(strXPath, strName);
        }

    }
}
