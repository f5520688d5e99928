/*
 * Runs the whole conversion end to end against the SharePoint stub, whose state is an XML farm
 * file named by the SHAREPOINT_FARM environment variable. The Export fixture exports the sample
 * database once and adds a second form and document. Each test copies that export into a fresh
 * profile folder with its own farm file and settings (Profile), then runs ConvertToMoss on it
 * (Convert). It then reads the farm file and log.xml back as XML to check lists, fields, views,
 * items, permissions and counts. Profile has to come first, since it sets the variable and writes
 * the settings that Convert reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.ConverterUtilities;
using MOSSConverter.MiviVio.Convert;
using MOSSConverter.MOSSAccessors.Convert;
using MOSSConverter.MOSSAccessors.Designs;
using Xunit;

namespace MOSSConverter.Tests
{
    /// <summary>ConvertToMoss from the export of the sample database into a farm of the SharePoint stand-in.</summary>
    [Collection("SharePointFarm")]
    public class ConversionTests : IClassFixture<ConversionTests.Export>
    {
        /// <summary>
        /// B1 is matched against the UNID column to find the item of the sample document the tests
        /// inspect most. UNID is that column's internal name: Notesの文書ID(UNID) with its parentheses
        /// encoded by XmlConvert.EncodeLocalName as _x0028_ and _x0029_.
        /// </summary>
        const string B1 = "6C3A9E10B2F4C1A849257455000B0001", UNID = "Notesの文書ID_x0028_UNID_x0029_";

        /// <summary>sample.nsf exported once by ConvertToXMLFiles, plus a second form 連絡|Memo (scientific Amount) with one
        /// document, and the user name dictionary.</summary>
        public class Export
        {
            /// <summary>
            /// xunit builds one Export for the class and hands it to every test, so tests copy this
            /// folder rather than change it.
            /// </summary>
            public readonly string Dir = SchemasTests.NewFolder();
            public Export()
            {
                XNamespace ns = "http://tempuri.org/Database.xsd";
                // Database.xml names sample.nsf with an empty server. ConvertToXMLFiles reads it
                // to export designs and documents into Dir.
                new XElement(ns + "database", new XElement(ns + "serverName", ""), new XElement(ns + "databasePath", "sample.nsf"))
                    .Save(Path.Combine(Dir, "Database.xml"));
                new ConvertToXMLFiles(Dir).DoProcess(new XmlLogWriter { LogFilePath = Dir, LogFileName = "log.xml" });
                // Clones the 日報 form design as 連絡. The pairs rename it (日報 to 連絡, Report to Memo),
                // turn a true value ending in </isD to false, and switch Fixed to Scientific; the
                // separate-list case expects that form's Amount column as Currency.
                Copy(Path.Combine(Dir, "designs", "Form"), "日報", "連絡", "日報<", "連絡<", "Report<", "Memo<", "true</isD", "false</isD", "Fixed", "Scientific");
                // Copies document 000/001 to 001/000 as a Memo document. Replacing B0002 with
                // C0002 in a quoted value keeps its UNID apart from its source's.
                Copy(Path.Combine(Dir, "documents"), "000/001", "001/000", "Report<", "Memo<", "B0002\"", "C0002\"");
                // The dictionary maps two Notes names to the logins taro and hanako, and the group
                // 営業部 to CN=sales, which the ACL test expects as CORP\sales.
                File.WriteAllText(Path.Combine(Dir, "UserNameConvert.xml"), "<OutputData><UserInfo>" + User("Taro Yamada", "taro")
                    + User("Hanako Sato", "hanako") + "</UserInfo><GroupInfo><Group GroupName='営業部'><Path>CN=sales,DC=CORP</Path></Group></GroupInfo></OutputData>");
            }

            static string User(string notes, string login)
            {
                return "<User><ADPath>CN=" + login + ",DC=CORP</ADPath><ADLogonAccount>" + login
                    + "</ADLogonAccount><NotesFullName><FullName>CN=" + notes + "/O=Sample</FullName></NotesFullName></User>";
            }
        }

        readonly Export export;
        public ConversionTests(Export e) { export = e; }

        /// <summary>Copies dir/from/Document.xml to dir/to with the replacements (pairs).</summary>
        static void Copy(string dir, string from, string to, params string[] pairs)
        {
            string text = File.ReadAllText(Path.Combine(dir, from, "Document.xml"));
            // Pairs apply in order, each replacing every occurrence, so a later pair sees earlier
            // changes. An odd count of strings throws on the last.
            for (int i = 0; i < pairs.Length; i += 2) text = text.Replace(pairs[i], pairs[i + 1]);
            // CreateDirectory does nothing when the folder exists, which lets from and to be the
            // same folder so a document is edited in place.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, to)).FullName, "Document.xml"), text);
        }

        static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            // Recurses so the whole export tree, designs and documents, lands under the profile's
            // Notes folder.
            foreach (string d in Directory.GetDirectories(from)) CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
        }

        static string Setting(string dir) { return Path.Combine(dir, "convertSetting.xml"); }

        /// <summary>A profile folder on a new farm: the export, and convertSetting.xml whose forms (rows made by the
        /// program's design code, as the main window makes them) go to lists of the template, titled from Subject.</summary>
        string Profile(string template, Action<OSSConvertEntryDataSet.ConvertEntryListRow> set)
        {
            string dir = SchemasTests.NewFolder();
            CopyDir(export.Dir, Path.Combine(dir, "Notes"));
            // The accounts give the logins CORP\taro and CORP\hanako that Login resolves from
            // stored user IDs. Web application W is the one every entry names unless a test
            // changes it.
            File.WriteAllText(Path.Combine(dir, "farm.xml"), "<Farm><Account login='CORP\\taro' name='山田 太郎'/><Account login='CORP\\hanako' name='佐藤 花子'/>"
                + "<WebApplication name='W' maxFileSize='1'><Site url='http://t'><Web url='http://t' title='T' template='STS'/></Site></WebApplication></Farm>");
            Environment.SetEnvironmentVariable("SHAREPOINT_FARM", Path.Combine(dir, "farm.xml"));

            // Loads the new folder's settings into the store's static dataset, which the rest of
            // this method fills and Save writes back for ConvertToMoss to read.
            OSSConvertEntryDataStore.Load(Setting(dir));
            var ds = OSSConvertEntryDataStore.ConvertEntryDataSet;
            var entry = ds.ConvertEntryList.NewConvertEntryListRow();
            entry.Enabled = entry.ConvertDocument = entry.ConvertUser = entry.DefaultForm = true;
            entry.SpsSiteName = "T";
            entry.SpsSiteURL = "http://t";
            entry.SpsWebApplicationName = "W";
            // The test's flags are set before the row joins the table and before any design code
            // reads the entry.
            set?.Invoke(entry);
            ds.ConvertEntryList.AddConvertEntryListRow(entry);
            string designs = Path.Combine(dir, "Notes", "designs");
            var design = new NotesConvertDesign { ConvertProfilePath = Setting(dir), ConvertFormFolder = Path.Combine(designs, "Form"),
                ConvertViewFolder = Path.Combine(designs, "View"), Logger = new XmlLogWriter(), TargetEntry = entry, TargetFormTable = ds.ConvertFormList };
            // CreateNotesIndex makes the form rows from the Form folder. Each row is then pointed
            // at a list named like its form, of the tested template, so InitDesignConvert can
            // build field rows from that template.
            design.CreateNotesIndex();
            foreach (OSSConvertEntryDataSet.ConvertFormListRow form in ds.ConvertFormList)
            {
                form.SpsListName = form.NtsFormName;
                form.SpsListTemplateType = template;
                form.SpsListTemplateName = CommonFunctions.ConvertTemplateName(template, CommonFunctions.TemplateNameConvertOptEnum.EtoJ);
            }
            design.InitDesignConvert();
            // Rows for the template's title column (タイトル, or 件名 on a discussion board) with no
            // Notes field are mapped to Subject, which is what gives each item its Title.
            foreach (OSSConvertEntryDataSet.ConvertDocumentFieldListRow field in ds.ConvertDocumentFieldList)
                if (field.NtsDocField == "" && (field.SpsListField == "タイトル" || field.SpsListField == "件名")) field.NtsDocField = "Subject";
            OSSConvertEntryDataStore.Save(Setting(dir));
            return dir;
        }

        /// <summary>Runs ConvertToMoss on the profile; returns the error messages it reported, after checking that progress
        /// was reported and Complete raised.</summary>
        static List<string> Convert(string dir, Action<ConvertToMoss> set = null)
        {
            var errors = new List<string>();
            int progress = 0;
            bool complete = false;
            var conv = new ConvertToMoss(dir);
            set?.Invoke(conv);
            // Only levels whose name ends in Error are kept, as message, a space and the exception
            // text. With no exception that leaves a trailing space, as the expected message in
            // AFormThatFailsIsReportedAsAnError shows.
            conv.Message += (s, l, m, e) => { if (l.ToString().EndsWith("Error")) errors.Add(m + " " + e); };
            conv.ProgressDetail += (s, n, max, d) => progress++;
            conv.Complete += s => complete = true;
            conv.DoProcess(new XmlLogWriter { LogFilePath = dir, LogFileName = "log.xml", OutputLogLevel = LogWriter.LogLevel.Detail });
            // A run that stops early fails here even when it reported no error, since Complete
            // must fire and progress must pass ten events.
            Assert.True(complete && progress > 10);
            return errors;
        }

        static XElement Farm(string dir) { return XDocument.Load(Path.Combine(dir, "farm.xml")).Root; }
        static XElement Named(XElement parent, string element, string attr, string value)
        {
            // Searches all descendants, so lists, fields and users are found at any depth. First
            // throws when nothing matches, failing the test.
            return parent.Descendants(element).First(e => (string)e.Attribute(attr) == value);
        }
        /// <summary>
        /// Null when the item has no Value of that name, which the common data test relies on.
        /// </summary>
        static string Value(XElement item, string name) { return (string)item.Elements("Value").FirstOrDefault(v => (string)v.Attribute("name") == name); }
        static XElement[] Items(XElement list, string unid) { return list.Elements("Item").Where(i => Value(i, UNID) == unid).ToArray(); }
        /// <summary>
        /// Items store Author as a user ID, and this turns it into the login through the farm's
        /// User elements.
        /// </summary>
        static string Login(XElement farm, string id) { return (string)Named(farm, "User", "id", id).Attribute("login"); }
        /// <summary>The document totals of the log.</summary>
        static string Counts(string dir)
        {
            // The last DocumentDateTime holds the latest run's totals, joined as "total added
            // updated".
            XElement total = XDocument.Load(Path.Combine(dir, "log.xml")).Descendants("DocumentDateTime").Last();
            return string.Join(" ", new[] { "TotalCount", "AddCount", "UpdateCount" }.Select(n => (string)total.Element(n)));
        }

        /// <summary>
        /// Separate GenericList lists give 日報 three items and 連絡 one; merged forms put all four
        /// into 日報. A document library makes one item per file, two here. The picture library keeps
        /// only the image, so of two documents one is added.
        /// </summary>
        [Theory]
        [InlineData("GenericList", true, false, "日報:3 連絡:1", "4 4 0")]       // separate lists
        [InlineData("Announcements", false, true, "日報:4", "4 4 0")]          // the default form's list takes every form's documents
        [InlineData("DiscussionBoard", false, false, "日報:4", "4 4 0")]       // merge, in one pass for a discussion board
        [InlineData("DocumentLibrary", false, false, "日報:2", "2 2 0")]       // merge; a file per attachment and image
        [InlineData("PictureLibrary", true, false, "日報:1 連絡:0", "2 1 0")]  // only the image
        public void ConvertsTheFormsIntoListsOfTheTemplateAndTheirDocuments(string template, bool separate, bool defaultForm, string lists, string counts)
        {
            string dir = Profile(template, e => { e.SeparateForm = separate; e.DefaultForm = defaultForm; });
            Assert.Empty(Convert(dir));

            XElement farm = Farm(dir);
            // Each list's title with its item count, in farm order, so one string checks both
            // which lists exist and how full they are.
            Assert.Equal(lists, string.Join(" ", farm.Descendants("List").Select(l => l.Attribute("title").Value + ":" + l.Elements("Item").Count())));
            XElement list = Named(farm, "List", "title", "日報");
            Assert.Equal(template, (string)list.Attribute("template"));
            Assert.Equal("NotesレプリカID = 49257455:000A1B2C", (string)list.Attribute("description"));
            Func<XElement, string, string> type = (l, f) => (string)Named(l, "Field", "name", f).Attribute("type");
            Assert.Equal("Text Number DateTime MultiChoice Choice Note", string.Join(" ", new[] { "Subject", "Amount", "ReportDate", "Category", "Status", "Body" }.Select(f => type(list, f))));
            Assert.Equal("営業 開発 総務", string.Join(" ", Named(list, "Field", "name", "Category").Elements("Choice").Select(c => c.Value)));
            Assert.Equal("RadioButtons", (string)Named(list, "Field", "name", "Status").Attribute("editFormat"));
            if (separate)
                Assert.Equal("Currency", type(Named(farm, "List", "title", "連絡"), "Amount"));

            // The Notes view: grouped by its categorized column, sorted by its sorted ones; a discussion board's is the flat view's copy.
            XElement view = Named(list, "View", "name", "日付別");
            Assert.Contains("<GroupBy Collapse=\"TRUE\"><FieldRef Name=\"Category\"></FieldRef></GroupBy><OrderBy Override=\"TRUE\"><FieldRef Name=\"Category\" Ascending=\"TRUE\">"
                + "</FieldRef><FieldRef Name=\"ReportDate\" Ascending=\"FALSE\"></FieldRef>", (string)view.Attribute("query"));
            // A discussion board's view copies the flat view, whose fields in the stub's template
            // table include BodyAndMore, so only that template has it.
            Assert.Equal(template == "DiscussionBoard", view.Elements("ViewField").Any(f => (string)f.Attribute("name") == "BodyAndMore"));
            // The list's modified column, which the Notes view lacks, is added.
            Assert.Contains(view.Elements("ViewField"), f => ((string)f.Attribute("name")).EndsWith("Modified"));

            XElement[] items = Items(list, B1);
            // Category is stored in the ;#value;#value;# multi-choice form, and Author as a user
            // ID resolved by Login.
            Assert.Equal(new[] { "5月の売上報告", "CORP\\taro", "2008-05-01T10:00:00", "1200", ";#営業;#開発;#", "未着手" }, new[] { Value(items[0], "Title"),
                Login(farm, Value(items[0], "Author")), Value(items[0], "Created"), Value(items[0], "Amount"), Value(items[0], "Category"), Value(items[0], "Status") });
            // A library item stands for one file named after the title plus the attachment. The
            // document library takes both attachment and image, while the picture library takes
            // only the image.
            if (template.EndsWith("Library"))
                Assert.Equal(template == "DocumentLibrary" ? "5月の売上報告-報告書.txt 5月の売上報告-Image1.gif" : "5月の売上報告-Image1.gif",
                    string.Join(" ", items.Select(i => (string)i.Attribute("file"))));
            else
            {
                Assert.Equal("報告書.txt Image1.gif", string.Join(" ", items[0].Elements("Attachment").Select(a => (string)a.Attribute("name"))));
                // The image in Body must point at the item's attachment, a URL built from the web
                // URL, Lists/日報/Attachments and the item ID.
                Assert.Contains("src=\"http://t/Lists/日報/Attachments/" + items[0].Attribute("id").Value + "/Image1.gif\"", Value(items[0], "Body"));
            }
            Assert.Equal(counts, Counts(dir));

            OSSConvertEntryDataStore.Load(Setting(dir));
            // The design result is written back to the settings file, so reloading it shows the
            // status.
            Assert.Equal((int)CommonValues.ConvertStatusEnum.CONVERT_SUCCESS_DESIGN, OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertEntryList[0].DesignConvertStatus);
        }

        [Theory]
        [InlineData("Hanako Sato", "変更後", "4 0 1")]
        [InlineData("Jiro Suzuki", "2件目の日報", "4 0 0")]   // an author without an account: the item is kept as it was
        public void UpdateModeUpdatesTheChangedDocumentAndASecondRunSkipsTheDesign(string author, string subject, string counts)
        {
            string dir = Profile("GenericList", null);
            Assert.Empty(Convert(dir));
            // Edits the second document in place: a new subject, a later time, and the author
            // swapped for the tested name.
            Copy(Path.Combine(dir, "Notes", "documents"), "000/001", "000/001", "2件目の日報<", "変更後<", "09:15:00<", "09:20:00<", "Hanako Sato/O=Sample</a", author + "/O=Sample</a");
            OSSConvertEntryDataStore.Load(Setting(dir));
            OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertEntryList[0].UpdateDocument = true;
            OSSConvertEntryDataStore.Save(Setting(dir));
            // Modified from the first run, for checking that an unmatched author leaves the item
            // untouched.
            string before = Value(Items(Named(Farm(dir), "List", "title", "日報"), "6C3A9E10B2F4C1A849257455000B0002").Single(), "Modified");

            Assert.Empty(Convert(dir));

            XElement list = Named(Farm(dir), "List", "title", "日報");
            Assert.Equal(4, list.Elements("Item").Count());
            XElement item = Items(list, "6C3A9E10B2F4C1A849257455000B0002").Single();
            Assert.Equal(subject, Value(item, "Subject"));
            // Hanako Sato maps to an account, so the item updates and Modified takes the edited
            // time. Jiro Suzuki is not in the dictionary, so nothing changes and the counts show
            // no update.
            Assert.Equal(subject == "変更後" ? "2008-05-03T09:20:00" : before, Value(item, "Modified"));
            // One 日付別 view means the second run did not convert the design again.
            Assert.Single(list.Elements("View").Where(v => (string)v.Attribute("name") == "日付別"));
            Assert.Equal(counts, Counts(dir));
        }

        /// <summary>An attachment named only by its name attribute, a title with line breaks, and a web application the
        /// farm lacks (the default size limit, 50 MB, holds).</summary>
        [Theory]
        [InlineData("GenericList", "W", "報告書.txt Image1.gif")]
        [InlineData("GenericList", "無い", "報告書.txt Image1.gif")]
        [InlineData("DocumentLibrary", "W", "5月の売上報告-報告書.txt 5月の売上報告-Image1.gif")]
        public void AttachmentsWithoutRefAndTitlesWithLineBreaksConvert(string template, string webApplication, string files)
        {
            // 無い is a web application the farm does not have.
            string dir = Profile(template, e => e.SpsWebApplicationName = webApplication);
            // Drops the ref attribute of the attachment and puts encoded CR LF pairs into the
            // title value.
            Copy(Path.Combine(dir, "Notes", "documents"), "000/000", "000/000", " ref=\"報告書.txt\"", "", "<value>5月の売上報告<", "<value>5月の&#xD;&#xA;売上&#xD;&#xA;報告<");
            Assert.Empty(Convert(dir));

            XElement[] items = Items(Named(Farm(dir), "List", "title", "日報"), B1);
            Assert.Equal(files, string.Join(" ", template == "GenericList" ? items[0].Elements("Attachment").Select(a => (string)a.Attribute("name"))
                : items.Select(i => (string)i.Attribute("file"))));
        }

        /// <summary>Template fields that take the Notes author (common data) after the title row get nothing, not the title.</summary>
        [Theory]
        [InlineData("Announcements", "本文 有効期限", "Expires")]
        [InlineData("PictureLibrary", "画像の作成日", "ImageCreateDate")]
        public void CommonDataInANonTextFieldTakesNoValueOfTheRowBefore(string template, string fields, string name)
        {
            string dir = Profile(template, e => e.SeparateForm = true);
            OSSConvertEntryDataStore.Load(Setting(dir));
            foreach (OSSConvertEntryDataSet.ConvertDocumentFieldListRow row in OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertDocumentFieldList)
                if (fields.Split(' ').Contains(row.SpsListField)) { row.NtsDocField = "作成者名"; row.NtsDocFieldType = "TYPE_COMMONDATA"; }
            OSSConvertEntryDataStore.Save(Setting(dir));
            Convert(dir);

            Assert.Null(Value(Items(Named(Farm(dir), "List", "title", "日報"), B1)[0], name));
        }

        /// <summary>A form whose list is not made (no list, not to be created) is an error of the run, in separate and
        /// single-list mode; a merged form without its design (folder gone) is a design error.</summary>
        [Theory]
        [InlineData(true, false, "SpsListCreate", "1 1")]
        [InlineData(false, true, "SpsListCreate", "0 1")]
        [InlineData(false, false, "連絡", "2 1")]
        public void AFormThatFailsIsReportedAsAnError(bool separate, bool defaultForm, string change, string designCounts)
        {
            string dir = Profile("GenericList", e => { e.SeparateForm = separate; e.DefaultForm = defaultForm; });
            OSSConvertEntryDataStore.Load(Setting(dir));
            // SpsListCreate false on the first form leaves its list unmade. Deleting the 連絡 design
            // folder leaves that merged form without a design.
            if (change == "SpsListCreate")
                OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertFormList[0].SpsListCreate = false;
            else
                Directory.Delete(Path.Combine(dir, "Notes", "designs", "Form", change), true);
            OSSConvertEntryDataStore.Save(Setting(dir));

            List<string> errors = Convert(dir);

            XElement design = XDocument.Load(Path.Combine(dir, "log.xml")).Descendants("DesignDateTime").Last();
            // Counted as "total errors": separate mode sees both forms with one error, single-list
            // mode one form with one error, and the merged case two forms with one error.
            Assert.Equal(designCounts, (string)design.Element("TotalCount") + " " + (string)design.Element("ErrorCount"));
            if (change == "SpsListCreate")
                Assert.Equal(new[] { "ドキュメントのコンバートでエラーがありました。ログを確認してください。 " }, errors);
        }

        [Fact]
        public void NotesAclBecomesUniqueRolesListPermissionsAndReadersItemPermissions()
        {
            string dir = Profile("GenericList", e => e.ConvertACL = e.CreateUniqueRole = e.EveryItemAccessConvert = true);
            Assert.Empty(Convert(dir));

            XElement farm = Farm(dir);
            // Every unique role of DesignUtilities except those starting with 投稿者 must exist, in
            // the same order.
            Assert.Equal(DesignUtilities.UniqueRoleStrings.Where(r => !r[0].StartsWith("投稿者")).Select(r => r[0]),
                farm.Descendants("RoleDefinition").Select(r => (string)r.Attribute("name")));
            XElement list = Named(farm, "List", "title", "日報");
            Func<XElement, string> roles = e => string.Join(" ", e.Elements("RoleAssignment").Select(a =>
                Login(farm, (string)a.Attribute("principal")) + "=" + (string)a.Element("Role").Attribute("name")));
            // Manager with NoDelete, a group as Editor; -Default- is left out.
            Assert.True((bool)list.Attribute("uniquePerms"));
            Assert.Equal("CORP\\taro=管理者(Notes・削除不可) CORP\\sales=編集者(Notes・削除可)", roles(list));
            // The reply's readers field: the user reads it, the role [Admin] has no account.
            Assert.Equal("CORP\\taro=読者(Notes)", roles(Items(list, "6C3A9E10B2F4C1A849257455000B0003").Single()));
            Assert.Equal("", roles(Items(list, B1).Single()));
        }

        [Fact]
        public void DocumentLimitStopsTheFormAfterTheLimitIsPassed()
        {
            string dir = Profile("GenericList", null);
            // With the limit set to 1, the form stops once its count passes the limit, leaving two
            // items and one reported error.
            List<string> errors = Convert(dir, c => { c.IsDocumentMaxSetting = true; c.MaxDocumentConvertCount = 1; });

            Assert.Single(errors);
            Assert.Equal(2, Named(Farm(dir), "List", "title", "日報").Elements("Item").Count());
            Assert.Contains("ドキュメントコンバート可能最大数に達しました。", File.ReadAllText(Path.Combine(dir, "log.xml")));
        }
    }
}
