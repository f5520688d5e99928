// Stand-in for the SharePoint 2007 server object model (Microsoft.SharePoint.dll): lists, their fields, views,
// items, attachments and library files, kept in the farm file (format: SPFarm.cs).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public enum SPListTemplateType { GenericList = 100, DocumentLibrary = 101, Announcements = 104, DiscussionBoard = 108, PictureLibrary = 109 }

    public enum SPFieldType
    {
        Invalid = 0, Text = 2, Note = 3, DateTime = 4, Choice = 6, Boolean = 8, Number = 9, Currency = 10, Computed = 12,
        MultiChoice = 15, File = 18, Attachments = 19, User = 20
    }

    public enum SPAddFieldOptions { AddToAllContentTypes = 4 }
    public enum SPRichTextMode { Compatible, FullHtml }
    public enum SPDateTimeFieldFormatType { DateOnly, DateTime }
    public enum SPChoiceFormatType { Dropdown, RadioButtons }

    public struct SPContentTypeId
    {
        public static SPContentTypeId Empty { get { return new SPContentTypeId(); } }
        /// <summary>
        /// Always gives Empty in this stub, while SharePoint's Parent gives the ID of the content
        /// type this one derives from.
        /// </summary>
        public SPContentTypeId Parent { get { return Empty; } }
    }

    public class SPListCollection : SPBaseCollection
    {
        // Built-in fields (internal:display:type[:r for read-only]) and views (name:fields:sort field) of each template.
        const string Common = "Author:作成者:User:r|Editor:更新者:User:r|Created:作成日時:DateTime:r|Modified:更新日時:DateTime:r|";
        const string ListFields = "|Attachments:添付ファイル:Attachments";
        const string LibraryFields = "|FileLeafRef:名前:File|Last_x0020_Modified:最終更新日時:DateTime:r";
        /// <summary>
        /// Each template gets only these few built-in fields and views. A real SharePoint list
        /// carries more, such as ID and ContentType, so here the field indexer throws
        /// ArgumentException for a built-in field that SharePoint would have.
        /// </summary>
        static readonly Dictionary<SPListTemplateType, string[]> Templates = new Dictionary<SPListTemplateType, string[]>
        {
            { SPListTemplateType.Announcements, new[] { "Title:タイトル:Text|Body:本文:Note|Expires:有効期限:DateTime" + ListFields, "すべてのアイテム:Attachments LinkTitle Modified:" } },
            { SPListTemplateType.DiscussionBoard, new[] { "Title:件名:Text|Body:本文:Note" + ListFields, "スレッド形式:Threading Author Modified:ThreadIndex|フラット形式:BodyAndMore Author Modified:Created" } },
            { SPListTemplateType.GenericList, new[] { "Title:タイトル:Text" + ListFields, "すべてのアイテム:Attachments LinkTitle:" } },
            { SPListTemplateType.DocumentLibrary, new[] { "Title:タイトル:Text" + LibraryFields, "すべてのドキュメント:DocIcon LinkFilename Modified Editor:" } },
            { SPListTemplateType.PictureLibrary, new[] { "Title:タイトル:Text|ImageCreateDate:画像の作成日:DateTime|Description:説明:Text|Keywords:キーワード:Text" + LibraryFields,
                "すべての画像:DocIcon LinkFilename Thumbnail:|選択した画像:DocIcon LinkFilename Thumbnail:" } },
        };

        readonly XElement web;
        internal SPListCollection(SPWeb web) { this.web = web.E; }
        internal override IEnumerable<object> All { get { return web.Elements("List").Select(l => new SPList(l)); } }

        public bool IncludeRootFolder { get; set; }

        public SPList this[string title]
        {
            get { return new SPList(web.Elements("List").Find("title", title) ?? throw new ArgumentException("リストが見つかりません: " + title)); }
        }

        public SPList this[Guid id]
        {
            get { return new SPList(web.Elements("List").Find("id", id.ToString()) ?? throw new ArgumentException("リストが見つかりません: " + id)); }
        }

        /// <summary>Creates a list with its template's built-in fields and views and returns its ID.</summary>
        public Guid Add(string title, string description, SPListTemplateType template)
        {
            if (web.Elements("List").Find("title", title) != null) throw new SPException("同じ名前のリストが既に存在します: " + title);
            string[] def = Templates[template];
            Guid id = Guid.NewGuid();
            web.Add(new XElement("List", new XAttribute("id", id), new XAttribute("title", title), new XAttribute("template", template.ToString()),
                new XAttribute("description", description ?? ""), new XAttribute("quickLaunch", false),
                (Common + def[0]).Split('|').Select(f => f.Split(':')).Select(f => new XElement("Field", new XAttribute("name", f[0]),
                    new XAttribute("title", f[1]), new XAttribute("type", f[2]), f.Length > 3 ? new XAttribute("readOnly", true) : null)),
                def[1].Split('|').Select(v => v.Split(':')).Select((v, i) => SPViewCollection.NewView(v[0], v[1].Split(' '),
                    v[2] == "" ? "" : "<OrderBy><FieldRef Name=\"" + v[2] + "\"/></OrderBy>", 30, true, i == 0))));
            Farm.Save();
            return id;
        }

        public void Delete(Guid id) { this[id].Delete(); }
    }

    public class SPList
    {
        internal readonly XElement E;
        internal SPList(XElement e) { E = e; }

        public Guid ID { get { return Guid.Parse(E.A("id")); } }
        public string Title { get { return E.A("title"); } set { E.SetAttributeValue("title", value); } }
        public string Description { get { return E.A("description"); } set { E.SetAttributeValue("description", value); } }
        public bool OnQuickLaunch { get { return E.Flag("quickLaunch"); } set { E.SetAttributeValue("quickLaunch", value); } }
        public bool EnableVersioning { get { return E.Flag("versioning"); } set { E.SetAttributeValue("versioning", value); } }
        public SPListTemplateType BaseTemplate { get { return Farm.Parse<SPListTemplateType>(E.A("template")); } }
        public SPWeb ParentWeb { get { return new SPWeb(E.Parent); } }
        public SPFieldCollection Fields { get { return new SPFieldCollection(E); } }
        public SPViewCollection Views { get { return new SPViewCollection(this); } }
        public SPListItemCollection Items { get { return new SPListItemCollection(this, ItemElements(false)); } }
        public SPListItemCollection Folders { get { return new SPListItemCollection(this, ItemElements(true)); } }
        public SPFolder RootFolder { get { return new SPFolder(this); } }

        IEnumerable<XElement> ItemElements(bool folders) { return E.Elements("Item").Where(i => i.Flag("folder") == folders); }

        bool IsLibrary { get { return BaseTemplate == SPListTemplateType.DocumentLibrary || BaseTemplate == SPListTemplateType.PictureLibrary; } }

        /// <summary>The list's folder, relative to its web: "Lists/title", or "title" for a library.</summary>
        internal string FolderUrl { get { return (IsLibrary ? "" : "Lists/") + Title; } }

        /// <summary>Server-relative, e.g. /sites/a/Lists/title/AllItems.aspx.</summary>
        public string DefaultViewUrl
        {
            get
            {
                string url = ParentWeb.Url;
                int path = url.IndexOf('/', url.IndexOf("//") + 2);
                // The page is always AllItems.aspx, whichever view carries the default flag, while
                // SharePoint gives the URL of the list's actual default view.
                return (path < 0 ? "" : url.Substring(path).TrimEnd('/')) + "/" + FolderUrl + (IsLibrary ? "/Forms" : "") + "/AllItems.aspx";
            }
        }

        /// <summary>Items matching the query's &lt;Where&gt;&lt;Eq&gt; (FieldRef by internal name, Value as text); all items without a Where.</summary>
        public SPListItemCollection GetItems(SPQuery query)
        {
            // Only the first Eq anywhere in the query counts, so a second Eq under And is dropped
            // and OrderBy, other operators and row limits are not applied. SharePoint runs the
            // whole CAML query.
            XElement eq = XElement.Parse("<Query>" + query.Query + "</Query>").Descendants("Eq").FirstOrDefault();
            if (eq == null) return Items;
            string field = eq.Element("FieldRef").A("Name"), value = eq.Element("Value").Value;
            return new SPListItemCollection(this, ItemElements(false).Where(i => i.Elements("Value").Any(v => v.A("name") == field && v.Value == value)));
        }

        public void Update() { Farm.Save(); }

        public void Delete()
        {
            E.Remove();
            Farm.Save();
        }

        public bool HasUniqueRoleAssignments { get { return Farm.PermOwner(E) == E; } }
        public void BreakRoleInheritance(bool copyRoleAssignments) { Farm.BreakInheritance(E, copyRoleAssignments); }
        public SPRoleAssignmentCollection RoleAssignments { get { return new SPRoleAssignmentCollection(E); } }
    }

    public class SPQuery
    {
        public string Query { get; set; }
    }

    public class SPFieldCollection : SPBaseCollection
    {
        readonly XElement list;
        internal SPFieldCollection(XElement list) { this.list = list; }
        internal override IEnumerable<object> All { get { return list.Elements("Field").Select(SPField.Wrap); } }

        /// <summary>The field of that display name (or internal name), as the subclass for its type.</summary>
        public SPField this[string name]
        {
            get
            {
                return SPField.Wrap(list.Elements("Field").Find("title", name) ?? list.Elements("Field").Find("name", name)
                    ?? throw new ArgumentException("フィールドが見つかりません: " + name));
            }
        }

        /// <summary>Adds a field and returns its internal name (the display name, XML-encoded, made unique).</summary>
        public string Add(string displayName, SPFieldType type, bool required)
        {
            if (list.Elements("Field").Find("title", displayName) != null) throw new SPException("同じ名前の列が既に存在します: " + displayName);
            string name = XmlConvert.EncodeLocalName(displayName), unique = name;
            for (int i = 1; list.Elements("Field").Find("name", unique) != null; i++) unique = name + i;
            list.Add(new XElement("Field", new XAttribute("name", unique), new XAttribute("title", displayName),
                new XAttribute("type", type.ToString()), new XAttribute("required", required)));
            Farm.Save();
            return unique;
        }

        /// <summary>Adds the field that &lt;Field Type="..." DisplayName="..."/&gt; describes.</summary>
        public string AddFieldAsXml(string schemaXml, bool addToDefaultView, SPAddFieldOptions options)
        {
            XElement field = XElement.Parse(schemaXml);
            // addToDefaultView and options are ignored and no view gains the field, whereas
            // SharePoint adds it to the default view when addToDefaultView is true. Only
            // DisplayName, Type and Required are read from the schema.
            return Add(field.A("DisplayName"), Farm.Parse<SPFieldType>(field.A("Type")), field.Flag("Required"));
        }
    }

    public class SPField
    {
        internal readonly XElement E;
        internal SPField(XElement e) { E = e; }

        internal static SPField Wrap(XElement e)
        {
            switch (Farm.Parse<SPFieldType>(e.A("type")))
            {
                case SPFieldType.Text: return new SPFieldText(e);
                case SPFieldType.Note: return new SPFieldMultiLineText(e);
                case SPFieldType.Number: return new SPFieldNumber(e);
                case SPFieldType.DateTime: return new SPFieldDateTime(e);
                case SPFieldType.Choice: return new SPFieldChoice(e);
                case SPFieldType.MultiChoice: return new SPFieldMultiChoice(e);
                default: return new SPField(e);
            }
        }

        public string InternalName { get { return E.A("name"); } }
        public string Title { get { return E.A("title"); } }
        public SPFieldType Type { get { return Farm.Parse<SPFieldType>(E.A("type")); } }
        public string TypeAsString { get { return E.A("type"); } }
        public bool Hidden { get { return E.Flag("hidden"); } }
        public bool ReadOnlyField { get { return E.Flag("readOnly"); } set { E.SetAttributeValue("readOnly", value); } }
        public string Description { get { return E.A("description"); } set { E.SetAttributeValue("description", value); } }
        public string DefaultValue { get { return E.A("default"); } set { E.SetAttributeValue("default", value); } }
        public virtual void Update() { Farm.Save(); }
    }

    public class SPFieldText : SPField
    {
        internal SPFieldText(XElement e) : base(e) { }
        public int MaxLength { get { return (int?)E.Attribute("maxLength") ?? 255; } }
    }

    public class SPFieldMultiLineText : SPField
    {
        internal SPFieldMultiLineText(XElement e) : base(e) { }
        public bool RichText { get { return E.Flag("richText"); } set { E.SetAttributeValue("richText", value); } }
        public SPRichTextMode RichTextMode { get { return Farm.Parse<SPRichTextMode>(E.A("richTextMode") == "" ? "Compatible" : E.A("richTextMode")); } set { E.SetAttributeValue("richTextMode", value.ToString()); } }
        public bool UnlimitedLengthInDocumentLibrary { get { return E.Flag("unlimitedLength"); } }
    }

    public class SPFieldNumber : SPField
    {
        internal SPFieldNumber(XElement e) : base(e) { }
        public bool ShowAsPercentage { get { return E.Flag("percentage"); } set { E.SetAttributeValue("percentage", value); } }
    }

    public class SPFieldDateTime : SPField
    {
        internal SPFieldDateTime(XElement e) : base(e) { }
        public SPDateTimeFieldFormatType DisplayFormat { get { return Farm.Parse<SPDateTimeFieldFormatType>(E.A("format") == "" ? "DateTime" : E.A("format")); } set { E.SetAttributeValue("format", value.ToString()); } }
    }

    public class SPFieldMultiChoice : SPField
    {
        readonly StringCollection choices = new StringCollection();
        internal SPFieldMultiChoice(XElement e) : base(e) { choices.AddRange(e.Elements("Choice").Select(c => c.Value).ToArray()); }

        /// <summary>Changed in place; Update() stores it.</summary>
        public StringCollection Choices { get { return choices; } }
        public bool FillInChoice { get { return E.Flag("fillIn"); } set { E.SetAttributeValue("fillIn", value); } }

        public override void Update()
        {
            E.Elements("Choice").Remove();
            E.Add(choices.Cast<string>().Select(c => new XElement("Choice", c)));
            base.Update();
        }
    }

    public class SPFieldChoice : SPFieldMultiChoice
    {
        internal SPFieldChoice(XElement e) : base(e) { }
        public SPChoiceFormatType EditFormat { get { return Farm.Parse<SPChoiceFormatType>(E.A("editFormat") == "" ? "Dropdown" : E.A("editFormat")); } set { E.SetAttributeValue("editFormat", value.ToString()); } }
    }

    public class SPViewCollection : SPBaseCollection
    {
        readonly SPList list;
        internal SPViewCollection(SPList list) { this.list = list; }
        internal override IEnumerable<object> All { get { return list.E.Elements("View").Select(v => new SPView(list, v)); } }

        public SPView this[string name]
        {
            get { return new SPView(list, list.E.Elements("View").Find("name", name) ?? throw new ArgumentException("ビューが見つかりません: " + name)); }
        }

        public SPView Add(string name, StringCollection fields, string query, uint rowLimit, bool paged, bool makeDefault)
        {
            return Add(name, fields.Cast<string>(), query, rowLimit, paged, makeDefault);
        }

        internal SPView Add(string name, IEnumerable<string> fields, string query, uint rowLimit, bool paged, bool makeDefault)
        {
            if (list.E.Elements("View").Find("name", name) != null) throw new SPException("同じ名前のビューが既に存在します: " + name);
            if (makeDefault) foreach (XElement v in list.E.Elements("View")) v.SetAttributeValue("default", false);
            XElement view = NewView(name, fields, query, rowLimit, paged, makeDefault);
            list.E.Add(view);
            Farm.Save();
            return new SPView(list, view);
        }

        internal static XElement NewView(string name, IEnumerable<string> fields, string query, uint rowLimit, bool paged, bool makeDefault)
        {
            return new XElement("View", new XAttribute("id", Guid.NewGuid()), new XAttribute("name", name), new XAttribute("default", makeDefault),
                new XAttribute("rowLimit", rowLimit), new XAttribute("paged", paged), new XAttribute("query", query ?? ""),
                fields.Select(f => new XElement("ViewField", new XAttribute("name", f))));
        }

        public void Delete(Guid viewId)
        {
            list.E.Elements("View").Where(v => v.A("id") == viewId.ToString()).Remove();
            Farm.Save();
        }
    }

    public class SPView
    {
        readonly SPList list;
        readonly XElement E;
        internal SPView(SPList list, XElement e) { this.list = list; E = e; }

        public Guid ID { get { return Guid.Parse(E.A("id")); } }
        public string Title { get { return E.A("name"); } }
        public bool Hidden { get { return E.Flag("hidden"); } }
        public string Query { get { return E.A("query"); } set { E.SetAttributeValue("query", value); } }
        public SPViewFieldCollection ViewFields { get { return new SPViewFieldCollection(E); } }
        /// <summary>
        /// Kept only on this object and not in the farm file, so Update does not store it as
        /// SharePoint does.
        /// </summary>
        public SPContentTypeId ContentTypeId { get; set; }

        /// <summary>A new view of the list with this view's fields and query.</summary>
        public SPView Clone(string name, uint rowLimit, bool paged, bool makeDefault)
        {
            return list.Views.Add(name, E.Elements("ViewField").Select(f => f.A("name")).ToList(), Query, rowLimit, paged, makeDefault);
        }

        public void Update() { Farm.Save(); }
    }

    public class SPViewFieldCollection : SPBaseCollection
    {
        readonly XElement view;
        internal SPViewFieldCollection(XElement view) { this.view = view; }
        internal override IEnumerable<object> All { get { return view.Elements("ViewField").Select(f => f.A("name")); } }
        public string this[int index] { get { return view.Elements("ViewField").ElementAt(index).A("name"); } }
        public void Add(string name) { view.Add(new XElement("ViewField", new XAttribute("name", name))); }
    }

    public class SPListItemCollection : SPBaseCollection
    {
        readonly SPList list;
        readonly IEnumerable<XElement> items;
        internal SPListItemCollection(SPList list, IEnumerable<XElement> items) { this.list = list; this.items = items; }
        internal override IEnumerable<object> All { get { return items.Select(i => new SPListItem(list, i)); } }

        /// <summary>A new item; it joins the list, with an ID, on its first Update().</summary>
        public SPListItem Add() { return new SPListItem(list, new XElement("Item")); }

        public SPListItem GetItemById(int id)
        {
            return new SPListItem(list, list.E.Elements("Item").Find("id", id.ToString()) ?? throw new ArgumentException("アイテムが見つかりません: " + id));
        }

        public void DeleteItemById(int id) { GetItemById(id).Delete(); }
    }

    public abstract class SPItem
    {
        public abstract SPFieldCollection Fields { get; }
        public abstract object this[string fieldName] { get; set; }
    }

    public class SPListItem : SPItem
    {
        internal readonly SPList List;
        internal readonly XElement E;
        bool modifiedSet;
        internal SPListItem(SPList list, XElement e) { List = list; E = e; }

        public int ID { get { return (int?)E.Attribute("id") ?? 0; } }
        public override SPFieldCollection Fields { get { return List.Fields; } }
        public SPAttachmentCollection Attachments { get { return new SPAttachmentCollection(this); } }

        /// <summary>By display or internal name; read back typed: DateTime, double (Number, Currency), bool, else string.</summary>
        public override object this[string fieldName]
        {
            get
            {
                SPField field = List.Fields[fieldName];
                XElement value = E.Elements("Value").Find("name", field.InternalName);
                if (value == null) return null;
                switch (field.Type)
                {
                    case SPFieldType.DateTime: return DateTime.Parse(value.Value, CultureInfo.InvariantCulture);
                    case SPFieldType.Number:
                    case SPFieldType.Currency: return double.Parse(value.Value, CultureInfo.InvariantCulture);
                    case SPFieldType.Boolean: return value.Value == "1" || value.Value.Equals("true", StringComparison.OrdinalIgnoreCase);
                    default: return value.Value;
                }
            }
            set
            {
                string name = List.Fields[fieldName].InternalName;
                modifiedSet |= name == "Modified";
                Set(name, value);
            }
        }

        void Set(string name, object value)
        {
            E.Elements("Value").Where(v => v.A("name") == name).Remove();
            if (value != null)
                E.Add(new XElement("Value", new XAttribute("name", name),
                    value is DateTime ? ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss") : Convert.ToString(value, CultureInfo.InvariantCulture)));
        }

        /// <summary>Saves the item: a new one joins the list with the next ID; Created is set once, Modified unless it was assigned.</summary>
        public void Update()
        {
            if (E.Parent == null)
            {
                E.SetAttributeValue("id", Farm.NextId(List.E));
                List.E.Add(E);
            }
            // Author and Editor are never filled in this stub. SharePoint sets them to the current
            // user when they are not assigned.
            if (E.Elements("Value").Find("name", "Created") == null) Set("Created", DateTime.Now);
            if (!modifiedSet) Set("Modified", DateTime.Now);
            modifiedSet = false;
            Farm.Save();
        }

        public void Delete()
        {
            E.Remove();
            Farm.Save();
        }

        public bool HasUniqueRoleAssignments { get { return Farm.PermOwner(E) == E; } }
        public void BreakRoleInheritance(bool copyRoleAssignments) { Farm.BreakInheritance(E, copyRoleAssignments); }
        public SPRoleAssignmentCollection RoleAssignments { get { return new SPRoleAssignmentCollection(E); } }
    }

    /// <summary>An item's attachments (names); stored with the item on its Update().</summary>
    public class SPAttachmentCollection : SPBaseCollection
    {
        readonly SPListItem item;
        internal SPAttachmentCollection(SPListItem item) { this.item = item; }
        internal override IEnumerable<object> All { get { return item.E.Elements("Attachment").Select(a => a.A("name")); } }
        public string this[int index] { get { return item.E.Elements("Attachment").ElementAt(index).A("name"); } }
        public string UrlPrefix { get { return item.List.ParentWeb.Url + "/" + item.List.FolderUrl + "/Attachments/" + item.ID + "/"; } }

        public void Add(string leafName, byte[] data)
        {
            if (item.E.Elements("Attachment").Find("name", leafName) != null) throw new SPException("同じ名前の添付ファイルが既に存在します: " + leafName);
            item.E.Add(new XElement("Attachment", new XAttribute("name", leafName), Convert.ToBase64String(data)));
        }
    }

    public class SPFolder
    {
        readonly SPList list;
        internal SPFolder(SPList list) { this.list = list; }
        public SPFileCollection Files { get { return new SPFileCollection(list); } }
    }

    /// <summary>A library's files: each one is an item of the library, holding the file's bytes.</summary>
    public class SPFileCollection : SPBaseCollection
    {
        readonly SPList list;
        internal SPFileCollection(SPList list) { this.list = list; }
        IEnumerable<XElement> Files { get { return list.E.Elements("Item").Where(i => i.Attribute("file") != null); } }
        internal override IEnumerable<object> All { get { return Files.Select(f => new SPFile(list, f)); } }
        public SPFile this[int index] { get { return new SPFile(list, Files.ElementAt(index)); } }

        public SPFile Add(string urlOfFile, byte[] data) { return Add(urlOfFile, data, false); }

        public SPFile Add(string urlOfFile, byte[] data, bool overwrite)
        {
            string name = urlOfFile.Substring(urlOfFile.LastIndexOf('/') + 1);
            XElement file = Files.Find("file", name);
            if (file != null && !overwrite) throw new SPException("同じ名前のファイルが既に存在します: " + name);
            SPListItem item = new SPListItem(list, file ?? new XElement("Item", new XAttribute("file", name)));
            item.E.SetElementValue("Content", Convert.ToBase64String(data));
            item["FileLeafRef"] = name;
            item.Update();
            return new SPFile(list, item.E);
        }

        public SPFile Add(string urlOfFile, byte[] data, SPUser createdBy, SPUser modifiedBy, DateTime timeCreated, DateTime timeLastModified)
        {
            SPFile file = Add(urlOfFile, data, false);
            SPListItem item = file.Item;
            item["Author"] = createdBy.ID;
            item["Editor"] = modifiedBy.ID;
            item["Created"] = timeCreated;
            item["Modified"] = timeLastModified;
            item.Update();
            return file;
        }
    }

    public class SPFile
    {
        public enum SPCheckOutStatus { None }

        readonly SPList list;
        readonly XElement E;
        internal SPFile(SPList list, XElement e) { this.list = list; E = e; }

        public string Name { get { return E.A("file"); } }
        /// <summary>Relative to the web: library/name.</summary>
        public string Url { get { return list.FolderUrl + "/" + Name; } }
        public SPListItem Item { get { return new SPListItem(list, E); } }
        /// <summary>Nothing checks files out here.</summary>
        public SPCheckOutStatus CheckOutStatus { get { return SPCheckOutStatus.None; } }
        public DateTime TimeLastModified { get { return (DateTime)Item["Modified"]; } }
    }
}
