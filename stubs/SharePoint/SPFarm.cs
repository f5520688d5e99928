// Stand-in for the SharePoint 2007 server object model (Microsoft.SharePoint.dll): the types and members
// that MOSSConverter calls, doing their work on a farm kept in one XML file.
//
// Where the farm lives: the path in the environment variable SHAREPOINT_FARM, else SharePointFarm.xml
// beside this DLL. It is read on first use (and again whenever that path changes) and written back after
// each change (Update(), Add..., Delete..., BreakRoleInheritance ...). The file format:
//
// <Farm>
//   <Account login="DOMAIN\user" name="表示名"/>      accounts the directory knows (SPUtility resolves these)
//   <WebApplication name="既定の Web サイト" admin="false" maxFileSize="50" blocked="exe bat ...">
//                                                      admin: central administration; maxFileSize in MB;
//                                                      blocked: blocked file extensions, space separated
//     <Site url="http://host/sites/a" nextId="3">      a site collection; nextId numbers its users and groups
//       <User id="1" login="DOMAIN\user" name="表示名" email=""/>
//       <Group id="2" name="グループ"><Member id="1"/></Group>
//       <Web url="http://host/sites/a" title="" description="" template="STS"   the root web; template is
//            uniquePerms="true" uniqueRoles="true">                              STS, SPSPERS, SPSMSITE, SPSBWEB ...
//         <RoleDefinition name="閲覧" description="" permissions="ViewListItems, Open"/>  (SPBasePermissions names)
//         <RoleAssignment principal="1"><Role name="閲覧"/></RoleAssignment>
//         <List id="{guid}" title="" template="GenericList" description="" quickLaunch="true" nextId="1"
//               versioning="false" uniquePerms="false">   template: an SPListTemplateType name (a number for others)
//           <Field name="Title" title="タイトル" type="Text"/>   name: internal name; title: display name;
//                                                      type: an SPFieldType name; optional readOnly, hidden,
//                                                      description, maxLength, richText, ... and <Choice>a</Choice>
//           <View id="{guid}" name="すべてのアイテム" default="true" rowLimit="30" paged="true" query="&lt;OrderBy>...">
//             <ViewField name="LinkTitle"/>
//           </View>
//           <Item id="1" file="a.jpg" uniquePerms="false">   file: set on a library's file item
//             <Value name="Title">text</Value>             keyed by internal name; dates as yyyy-MM-ddTHH:mm:ss
//             <Attachment name="a.txt">(base64)</Attachment>
//             <Content>(base64 of the library file)</Content>
//             <RoleAssignment .../>
//           </Item>
//         </List>
//         <Web url="http://host/sites/a/sub" ...> ... </Web>   sub-webs nest
//       </Web>
//     </Site>
//   </WebApplication>
// </Farm>
//
// Permissions: a web, list or item without uniquePerms="true" uses the assignments of the nearest one above it
// that has them (the root web always does); a web without uniqueRoles="true" uses its parent's role definitions.
// A list template brings the Japanese built-in fields and views that the program names (see SPList.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    internal static class Farm
    {
        static XDocument doc;
        static string loadedPath;

        internal static XElement Root
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("SHAREPOINT_FARM");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Path.GetDirectoryName(typeof(Farm).Assembly.Location), "SharePointFarm.xml");
                if (doc == null || path != loadedPath)
                {
                    doc = XDocument.Load(path);
                    loadedPath = path;
                }
                return doc.Root;
            }
        }

        internal static void Save() { doc.Save(loadedPath); }

        internal static string A(this XElement e, string name) { return (string)e.Attribute(name) ?? ""; }

        internal static bool Flag(this XElement e, string name) { return (bool?)e.Attribute(name) ?? false; }

        internal static XElement Find(this IEnumerable<XElement> all, string attr, string value)
        {
            return all.FirstOrDefault(x => string.Equals(x.A(attr), value, StringComparison.OrdinalIgnoreCase));
        }

        internal static int NextId(XElement owner)
        {
            int id = (int?)owner.Attribute("nextId") ?? 1;
            owner.SetAttributeValue("nextId", id + 1);
            return id;
        }

        internal static T Parse<T>(string s) { return (T)Enum.Parse(typeof(T), s); }

        internal static bool IsUnder(string url, string baseUrl)
        {
            baseUrl = baseUrl.TrimEnd('/');
            return url.TrimEnd('/').Equals(baseUrl, StringComparison.OrdinalIgnoreCase)
                || url.StartsWith(baseUrl + "/", StringComparison.OrdinalIgnoreCase);
        }

        // The web, list or item whose role assignments apply to e.
        internal static XElement PermOwner(XElement e)
        {
            return e.AncestorsAndSelf().First(x => x.Flag("uniquePerms") || x.Parent?.Name == "Site");
        }

        internal static void BreakInheritance(XElement e, bool copy)
        {
            if (PermOwner(e) == e) return;
            if (copy) e.Add(PermOwner(e).Elements("RoleAssignment"));
            e.SetAttributeValue("uniquePerms", true);
            Save();
        }

        internal static XElement EnsureUser(XElement site, string login, string name)
        {
            XElement user = site.Elements("User").Find("login", login);
            if (user == null)
            {
                XElement account = Root.Elements("Account").Find("login", login);
                if (string.IsNullOrEmpty(name)) name = account != null ? account.A("name") : login;
                user = new XElement("User", new XAttribute("id", NextId(site)), new XAttribute("login", login),
                    new XAttribute("name", name), new XAttribute("email", ""));
                site.Add(user);
            }
            return user;
        }
    }

    public class SPException : Exception
    {
        public SPException() { }
        public SPException(string message) : base(message) { }
    }

    /// <summary>Base of the collections: a snapshot of the wrapped elements, so callers may delete while looping.</summary>
    public abstract class SPBaseCollection : IEnumerable
    {
        internal abstract IEnumerable<object> All { get; }
        public int Count { get { return All.Count(); } }
        public IEnumerator GetEnumerator() { return All.ToList().GetEnumerator(); }
    }

    public class SPSite : IDisposable
    {
        internal readonly XElement E;
        readonly string url;

        public SPSite(string requestUrl)
        {
            url = requestUrl;
            E = Farm.Root.Descendants("Site").Where(s => Farm.IsUnder(url, s.A("url")))
                .OrderByDescending(s => s.A("url").Length).FirstOrDefault()
                ?? throw new FileNotFoundException("Web アプリケーションが " + requestUrl + " に見つかりません。");
        }

        internal SPSite(XElement e) { E = e; url = e.A("url"); }

        public SPWeb RootWeb { get { return new SPWeb(E.Element("Web")); } }

        /// <summary>Opens the deepest web whose URL starts the URL this site was opened with.</summary>
        public SPWeb OpenWeb()
        {
            return new SPWeb(E.Descendants("Web").Where(w => Farm.IsUnder(url, w.A("url")))
                .OrderByDescending(w => w.A("url").Length).First());
        }

        public void Dispose() { }
    }

    public class SPWeb : IDisposable
    {
        internal readonly XElement E;
        internal SPWeb(XElement e) { E = e; }

        internal XElement SiteE { get { return E.Ancestors("Site").First(); } }
        public string Url { get { return E.A("url"); } }
        public string Title { get { return E.A("title"); } }
        public string Name { get { return E.Parent.Name == "Site" ? "" : Url.Substring(Url.TrimEnd('/').LastIndexOf('/') + 1); } }
        public string Description { get { return E.A("description"); } }
        public string WebTemplate { get { return E.A("template"); } }
        public SPWebCollection Webs { get { return new SPWebCollection(E); } }
        public SPWeb ParentWeb { get { return E.Parent.Name == "Web" ? new SPWeb(E.Parent) : null; } }
        public SPSite Site { get { return new SPSite(SiteE); } }
        public SPUserCollection SiteUsers { get { return new SPUserCollection(SiteE, null); } }
        public SPGroupCollection SiteGroups { get { return new SPGroupCollection(SiteE); } }
        public SPGroupCollection Groups { get { return new SPGroupCollection(SiteE); } }
        public SPListCollection Lists { get { return new SPListCollection(this); } }
        public SPRoleDefinitionCollection RoleDefinitions { get { return new SPRoleDefinitionCollection(E); } }
        public bool HasUniqueRoleAssignments { get { return Farm.PermOwner(E) == E; } }
        public bool HasUniqueRoleDefinitions { get { return E.Flag("uniqueRoles") || E.Parent.Name == "Site"; } }
        public void BreakRoleInheritance(bool copyRoleAssignments) { Farm.BreakInheritance(E, copyRoleAssignments); }
        public void Dispose() { }
    }

    public class SPWebCollection : SPBaseCollection
    {
        readonly XElement web;
        internal SPWebCollection(XElement web) { this.web = web; }
        internal override IEnumerable<object> All { get { return web.Elements("Web").Select(w => new SPWeb(w)); } }
    }

    public class SPPrincipal
    {
        internal readonly XElement E;
        internal SPPrincipal(XElement e) { E = e; }
        public int ID { get { return (int)E.Attribute("id"); } }
        public string Name { get { return E.A("name"); } set { E.SetAttributeValue("name", value); } }
    }

    public class SPUser : SPPrincipal
    {
        internal SPUser(XElement e) : base(e) { }
        public void Update() { Farm.Save(); }
    }

    public class SPGroup : SPPrincipal
    {
        internal SPGroup(XElement e) : base(e) { }
        public SPUserCollection Users { get { return new SPUserCollection(E.Parent, E); } }

        public void AddUser(string loginName, string email, string name, string notes) { Users.Add(loginName, email, name, notes); }
    }

    /// <summary>The site collection's users, or one group's members.</summary>
    public class SPUserCollection : SPBaseCollection
    {
        readonly XElement site, group;
        internal SPUserCollection(XElement site, XElement group) { this.site = site; this.group = group; }

        IEnumerable<XElement> Users
        {
            get { return site.Elements("User").Where(u => group == null || group.Elements("Member").Find("id", u.A("id")) != null); }
        }

        internal override IEnumerable<object> All { get { return Users.Select(u => new SPUser(u)); } }

        public SPUser this[string loginName]
        {
            get { return new SPUser(Users.Find("login", loginName) ?? throw new SPException("ユーザーが見つかりません: " + loginName)); }
        }

        public void Add(string loginName, string email, string name, string notes)
        {
            XElement user = Farm.EnsureUser(site, loginName, name);
            if (group != null && group.Elements("Member").Find("id", user.A("id")) == null)
                group.Add(new XElement("Member", new XAttribute("id", user.A("id"))));
            Farm.Save();
        }
    }

    public class SPGroupCollection : SPBaseCollection
    {
        readonly XElement site;
        internal SPGroupCollection(XElement site) { this.site = site; }
        internal override IEnumerable<object> All { get { return site.Elements("Group").Select(g => new SPGroup(g)); } }

        public SPGroup this[string name]
        {
            get { return new SPGroup(site.Elements("Group").Find("name", name) ?? throw new SPException("グループが見つかりません: " + name)); }
        }
    }

    [Flags]
    public enum SPBasePermissions : ulong
    {
        EmptyMask = 0, ViewListItems = 0x1, AddListItems = 0x2, EditListItems = 0x4, DeleteListItems = 0x8,
        ApproveItems = 0x10, OpenItems = 0x20, ViewVersions = 0x40, DeleteVersions = 0x80, CancelCheckout = 0x100,
        ManagePersonalViews = 0x200, ManageLists = 0x800, ViewFormPages = 0x1000, Open = 0x10000,
        CreateAlerts = 0x8000000000
    }

    public class SPRoleDefinition
    {
        internal readonly XElement E;
        internal SPRoleDefinition(XElement e) { E = e; }
        public SPRoleDefinition() : this(new XElement("RoleDefinition")) { }

        public string Name { get { return E.A("name"); } set { E.SetAttributeValue("name", value); } }
        public string Description { get { return E.A("description"); } set { E.SetAttributeValue("description", value); } }

        public SPBasePermissions BasePermissions
        {
            get { return Farm.Parse<SPBasePermissions>(E.A("permissions") == "" ? "EmptyMask" : E.A("permissions")); }
            set { E.SetAttributeValue("permissions", value.ToString()); }
        }

        public void Update() { Farm.Save(); }
    }

    /// <summary>A web's role definitions: its own once it has broken inheritance, else its parent's.</summary>
    public class SPRoleDefinitionCollection : SPBaseCollection
    {
        readonly XElement web;
        internal SPRoleDefinitionCollection(XElement web) { this.web = web; }

        XElement Owner { get { return web.AncestorsAndSelf("Web").First(w => w.Flag("uniqueRoles") || w.Parent.Name == "Site"); } }
        internal override IEnumerable<object> All { get { return Owner.Elements("RoleDefinition").Select(d => new SPRoleDefinition(d)); } }

        public SPRoleDefinition this[string name]
        {
            get { return new SPRoleDefinition(Owner.Elements("RoleDefinition").Find("name", name) ?? throw new ArgumentException("ロール定義が見つかりません: " + name)); }
        }

        public void Add(SPRoleDefinition role)
        {
            if (Owner.Elements("RoleDefinition").Find("name", role.Name) != null) throw new SPException("同名のロール定義があります: " + role.Name);
            Owner.Add(role.E);
            Farm.Save();
        }

        public void BreakInheritance(bool copyRoleDefinitions, bool keepRoleAssignments)
        {
            if (Owner == web) return;
            if (copyRoleDefinitions) web.Add(Owner.Elements("RoleDefinition"));
            web.SetAttributeValue("uniqueRoles", true);
            Farm.Save();
        }
    }

    public class SPRoleAssignment
    {
        internal readonly XElement E;
        internal SPRoleAssignment(XElement e) { E = e; }

        /// <summary>An assignment for a login, not yet added; adding it makes the login a site user.</summary>
        public SPRoleAssignment(string loginName, string email, string name, string notes)
            : this(new XElement("RoleAssignment", new XAttribute("login", loginName), new XAttribute("name", name ?? ""))) { }

        public SPPrincipal Member
        {
            get
            {
                XElement site = E.Ancestors("Site").FirstOrDefault();
                if (site == null) return new SPUser(new XElement("User", new XAttribute("id", 0), E.Attribute("login"), E.Attribute("name")));
                XElement p = site.Elements().Where(x => x.Name == "User" || x.Name == "Group").Find("id", E.A("principal"));
                return p.Name == "User" ? new SPUser(p) : (SPPrincipal)new SPGroup(p);
            }
        }

        public SPRoleDefinitionBindingCollection RoleDefinitionBindings { get { return new SPRoleDefinitionBindingCollection(E); } }
    }

    public class SPRoleDefinitionBindingCollection
    {
        readonly XElement assignment;
        internal SPRoleDefinitionBindingCollection(XElement assignment) { this.assignment = assignment; }

        public void Add(SPRoleDefinition role) { assignment.Add(new XElement("Role", new XAttribute("name", role.Name))); }
        public void RemoveAll() { assignment.Elements("Role").Remove(); }
    }

    /// <summary>The role assignments that apply to a web, list or item (its own, or those it inherits).</summary>
    public class SPRoleAssignmentCollection : SPBaseCollection
    {
        readonly XElement securable;
        internal SPRoleAssignmentCollection(XElement securable) { this.securable = securable; }
        internal override IEnumerable<object> All { get { return Farm.PermOwner(securable).Elements("RoleAssignment").Select(r => new SPRoleAssignment(r)); } }

        public void Add(SPRoleAssignment assignment)
        {
            if (Farm.PermOwner(securable) != securable) throw new SPException("親から権限を継承しているため、ロールを割り当てられません。");
            if (assignment.E.Attribute("principal") == null)
            {
                XElement user = Farm.EnsureUser(securable.Ancestors("Site").First(), assignment.E.A("login"), assignment.E.A("name"));
                assignment.E.SetAttributeValue("principal", user.A("id"));
                assignment.E.SetAttributeValue("login", null);
                assignment.E.SetAttributeValue("name", null);
            }
            Remove((int)assignment.E.Attribute("principal"));
            securable.Add(assignment.E);
            Farm.Save();
        }

        public void RemoveById(int id)
        {
            Remove(id);
            Farm.Save();
        }

        void Remove(int id) { securable.Elements("RoleAssignment").Where(r => (int)r.Attribute("principal") == id).Remove(); }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPUtility
    {
        /// <summary>The display name of a directory account; SPException when the directory does not know the login.</summary>
        public static string GetFullNameFromLoginEx(string login, out bool isFullName)
        {
            XElement account = Farm.Root.Elements("Account").Find("login", login) ?? throw new SPException("ユーザーが見つかりません: " + login);
            isFullName = true;
            return account.A("name");
        }

        /// <summary>The display name of a directory account, or "" when the directory does not know the login.</summary>
        public static string GetFullNameFromLogin(SPSite site, string login)
        {
            XElement account = Farm.Root.Elements("Account").Find("login", login);
            return account == null ? "" : account.A("name");
        }
    }
}

namespace Microsoft.SharePoint.Administration
{
    public class SPWebService
    {
        public static SPWebService ContentService { get { return new SPWebService(); } }
        public SPWebApplicationCollection WebApplications { get { return new SPWebApplicationCollection(); } }
    }

    public class SPWebApplicationCollection : SPBaseCollection
    {
        internal override IEnumerable<object> All { get { return Farm.Root.Elements("WebApplication").Select(a => new SPWebApplication(a)); } }

        /// <summary>The application of that name, or null.</summary>
        public SPWebApplication this[string name]
        {
            get
            {
                XElement app = Farm.Root.Elements("WebApplication").Find("name", name);
                return app == null ? null : new SPWebApplication(app);
            }
        }
    }

    public class SPWebApplication
    {
        readonly XElement E;
        internal SPWebApplication(XElement e) { E = e; }
        public string DisplayName { get { return E.A("name"); } }
        public bool IsAdministrationWebApplication { get { return E.Flag("admin"); } }
        public int MaximumFileSize { get { return (int?)E.Attribute("maxFileSize") ?? 50; } }
        public Collection<string> BlockedFileExtensions
        {
            get { return new Collection<string>(E.A("blocked").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList()); }
        }
        public SPSiteCollection Sites { get { return new SPSiteCollection(E); } }
    }

    public class SPSiteCollection : SPBaseCollection
    {
        readonly XElement app;
        internal SPSiteCollection(XElement app) { this.app = app; }
        internal override IEnumerable<object> All { get { return app.Elements("Site").Select(s => new SPSite(s)); } }
    }
}

// Namespaces that the program only names in using lines.
namespace Microsoft.SharePoint.WebControls { internal class NamespaceMarker { } }
namespace Microsoft.SharePoint.Navigation { internal class NamespaceMarker { } }
namespace Microsoft.SharePoint.WebPartPages { internal class NamespaceMarker { } }
