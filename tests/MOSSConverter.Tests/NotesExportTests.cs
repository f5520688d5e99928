using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MiviVio;
using MOSSConverter.MiviVio.Convert;
using MOSSConverter.MiviVio.Databases;
using Xunit;

namespace MOSSConverter.Tests
{
    /// <summary>Export of Notes databases (in the Notes stand-in's text format) to XML files and to text.</summary>
    public class NotesExportTests
    {
        static readonly XNamespace D = "http://tempuri.org/Document.xsd";
        static readonly byte[] Gif = Convert.FromBase64String("R0lGODlhAQABAIAAAP8AAAAAACwAAAAAAQABAAACAkQBADs=");
        const string U = "00000000000000000000000000000";

        // CD records and binary values, as hex (little-endian)
        static string Le(long v, int n) { string r = ""; for (int i = 0; i < n; i++) r += ((v >> (8 * i)) & 0xFF).ToString("X2"); return r; }
        static string H(string s) { return BitConverter.ToString(Encoding.UTF8.GetBytes(s)).Replace("-", ""); }
        static string Pad(string h) { return h.Length % 4 == 2 ? h + "00" : h; }
        static string W(int sig, string body) { return Pad(Le(sig, 2) + Le(4 + body.Length / 2, 2) + body); }
        static string B(int sig, string body) { return Pad(Le(sig, 1) + Le(2 + body.Length / 2, 1) + body); }
        static string L(int sig, string body) { return Pad(Le(sig, 2) + Le(6 + body.Length / 2, 4) + body); }
        static string Text(string s, long font = 0x0A000001) { return W(0xFF85, Le(font, 4) + H(s)); }
        static string Field(string name, int type, string nfmt)
        {
            return W(0xFF8A, Le(2, 2) + Le(type, 2) + Le(0, 2) + nfmt + Le(0, 4) + Le(0x0A000001, 4) + Le(0, 8)
                + Le(H(name).Length / 2, 2) + Le(0, 4) + H(name));
        }
        static string Column(string name, int flags1, int type, ref string strings)
        {
            string formula = H(name) + "00";
            strings += H(name) + H(name) + formula;
            return Le(0x4356, 2) + Le(flags1, 2) + Le(H(name).Length / 2, 2) + Le(H(name).Length / 2, 2)
                + Le(formula.Length / 2, 2) + Le(0, 2) + Le(80, 2) + Le(0x0A000001, 4) + Le(0, 10) + Le(type, 2) + Le(0, 2);
        }

        static string Note(string cls, string unid, string modified, string items)
        {
            return "note = " + cls + "\nunid = " + unid + "\ncreated = 2008-01-01 09:00:00\nmodified = " + modified + "\n" + items;
        }

        static string Doc(string n, string subject, string modified)
        {
            return Note("document", U + "D0" + n, modified, "Form text summary = rpt\nSubject text summary = " + subject
                + "\nAmount number summary = 12.5\nTags textlist summary = a|b\nWhen time summary = 2008-02-01 09:00:00\n"
                + "$UpdatedBy textlist names = CN=A/O=B\n");
        }

        /// <summary>A database of one form, one view and two documents.</summary>
        static string SmallDatabase(string modified2 = "2008-02-01 10:00:00", string subject2 = "件名2")
        {
            string strings = "";
            string cols = Column("Cat", 3, 2, ref strings) + Column("Subject", 5, 2, ref strings);
            string vf = "0100" + Le(2, 2) + Le(2, 2) + Le(0, 4) + cols + strings + Le(38, 2) + Le(0, 20) + "AD2B" + Le(0, 14)
                + string.Concat(Enumerable.Repeat(Le(0x4246, 2) + Le(0, 44), 2));
            return "title = テスト\ncreated = 2008-01-01 09:00:00\nmodified = 2008-01-02 09:00:00\nroles = Admin\n"
                + "acl = manager person Admin CN=A/O=B\n"
                + Note("form default", U + "F01", "2008-01-01 09:00:00", "$TITLE text summary = 日報|rpt\n$Body composite - = "
                    + Text("金額") + Field("Amount", 768, "02010100") + Field("When", 1024, "00000000") + "\n")
                + Note("view", U + "F02", "2008-01-01 09:00:00", "$TITLE text summary = 一覧\n$ViewFormat viewformat = " + vf + "\n")
                + Doc("1", "件名1", "2008-02-01 10:00:00") + Doc("2", subject2, modified2);
        }

        static string WriteDatabase(string dir, string text)
        {
            string path = Path.Combine(dir, "test.nsf");
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Runs ConvertToXMLFiles on out (seeded with the database path) and fails on any error it reports.</summary>
        static void Export(string outDir, string nsf)
        {
            string seed = Path.Combine(outDir, "Database.xml");
            if (!File.Exists(seed))
            {
                new XDocument(new XElement(XName.Get("database", "http://tempuri.org/Database.xsd"),
                    new XElement(XName.Get("serverName", "http://tempuri.org/Database.xsd"), ""),
                    new XElement(XName.Get("databasePath", "http://tempuri.org/Database.xsd"), nsf))).Save(seed);
            }
            Run(new ConvertToXMLFiles(outDir), outDir);
        }

        static void Run(NotesRecursiver conv, string logDir)
        {
            List<string> errors = new List<string>();
            conv.Message += (s, level, msg, ex) =>
            {
                if (level == NotesRecursiver.MessageLevel.FatalError || level == NotesRecursiver.MessageLevel.DocumentError)
                    errors.Add(msg + " " + ex);
            };
            LogWriter log = new XmlLogWriter();
            log.LogFilePath = logDir;
            log.LogFileName = "log.xml";
            conv.DoProcess(log);
            Assert.Empty(errors);
        }

        static XElement Load(string dir, params string[] path)
        {
            return XDocument.Load(Path.Combine(dir, Path.Combine(path), "Document.xml")).Root;
        }

        static string Item(XElement doc, string name)
        {
            return string.Join("|", doc.Element(D + "items").Elements().Single(e => (string)e.Attribute("name") == name)
                .Elements(D + "value").Select(v => v.Value));
        }

        [Fact]
        public void ExportWritesDesignsAndDocumentsWithTheirValues()
        {
            string dir = SchemasTests.NewFolder();
            Export(dir, WriteDatabase(dir, SmallDatabase()));

            Assert.Equal("テスト", XDocument.Load(Path.Combine(dir, "Database.xml")).Root.Elements().First(e => e.Name.LocalName == "title").Value);
            XElement[] fields = Load(dir, "designs", "Form", "日報").Descendants(D + "field").ToArray();
            XElement field = fields[0];
            Assert.Equal(new[] { "Amount", "Number", "2", "Fixed", "Punctuated" }, new[] { (string)field.Attribute("name"),
                (string)field.Attribute("type"), (string)field.Element(D + "numberFormat").Attribute("digits"),
                (string)field.Element(D + "numberFormat").Attribute("format"), (string)field.Element(D + "numberFormat").Attribute("attributes") });
            // a time field keeps its date/time format and gets no number format
            Assert.Equal(new[] { "When:Time:dateTimeFormat" }, fields.Skip(1).Select(f => (string)f.Attribute("name") + ":"
                + (string)f.Attribute("type") + ":" + string.Join(",", f.Elements().Select(e => e.Name.LocalName).Where(n => n.EndsWith("Format")))));
            XElement[] cols = Load(dir, "designs", "View", "一覧").Descendants(D + "column").ToArray();
            Assert.Equal(new[] { "Cat:Ascending:true", "Subject:Descending:false" }, cols.Select(c => (string)c.Attribute("name") + ":"
                + c.Element(D + "sortOrder").Value + ":" + c.Element(D + "isSortCategorize").Value));
            XElement doc = Load(dir, "documents", "000", "000");
            Assert.Equal(new[] { "件名1", "12.5", "a|b", "2008-02-01T09:00:00", "rpt" }, new[] { Item(doc, "Subject"), Item(doc, "Amount"),
                Item(doc, "Tags"), Item(doc, "When"), doc.Element(D + "documentInherent").Element(D + "form").Value });
            Assert.Equal("件名2", Item(Load(dir, "documents", "000", "001"), "Subject"));
        }

        [Fact]
        public void ReexportSkipsUnchangedDocumentsAndRewritesAChangedOne()
        {
            string dir = SchemasTests.NewFolder();
            string nsf = WriteDatabase(dir, SmallDatabase());
            Export(dir, nsf);
            string[] marks = { Path.Combine(dir, "documents", "000", "000", "mark"), Path.Combine(dir, "documents", "000", "001", "mark") };
            foreach (string m in marks) File.WriteAllText(m, "");

            WriteDatabase(dir, SmallDatabase("2008-03-01 10:00:00", "変更後"));
            Export(dir, nsf);

            Assert.True(File.Exists(marks[0]));
            Assert.False(File.Exists(marks[1]));
            Assert.Equal("変更後", Item(Load(dir, "documents", "000", "001"), "Subject"));
        }

        [Fact]
        public void RichTextBecomesHtmlWithPlaceholders()
        {
            string dir = SchemasTests.NewFolder();
            string file = Le(0, 6) + Le(5, 2) + Le(0, 8) + Le(3, 4) + Le(0, 16) + H("a.txt");
            string body = W(0xFF82, Le(1, 2) + Le(3, 2) + Le(0, 10) + Le(0, 52)) + B(0x83, Le(1, 2))
                + Text("赤", 0x0C020101) + B(0x81, "") + Text("普通")
                + B(0xA3, Le(0, 12)) + B(0xA4, Le(0, 16)) + Text("c1") + B(0xA4, "0001" + Le(0, 14)) + Text("c2") + B(0xA5, Le(0, 4))
                + L(0x99, Le(0, 22)) + L(0x7D, Le(1, 2) + Le(1, 4) + Le(Gif.Length, 4) + Le(1, 4) + Le(0, 8))
                + L(0x7C, Le(Gif.Length, 2) + Le(Gif.Length + 1, 2) + BitConverter.ToString(Gif).Replace("-", ""))
                + W(0xFFA9, Le(4, 2) + Le(0, 4) + Le(12, 2) + H("a.txt") + "00" + H("a.txt") + "00") + Text("a.txt") + B(0xAA, "")
                + W(0xFF91, Le(0, 2) + H("link") + "0000");
            string link = "0000000100000002/" + U + "F02/" + U + "D02";
            string unid = U + "D01";
            Directory.CreateDirectory(Path.Combine(dir, "test.nsf.files", unid));
            File.WriteAllText(Path.Combine(dir, "test.nsf.files", unid, "a.txt"), "abc");
            Export(dir, WriteDatabase(dir, "title = R\n" + Note("document", unid, "2008-01-01 09:00:00",
                "Body composite - = " + body + "\n$FILE object - = " + file + "\n$Links notelinklist = " + link + "\n")));

            string html = Item(Load(dir, "documents", "000", "000"), "Body");
            Assert.Contains("<p style=\"text-align:center;", html);
            Assert.Contains("<span style=\"font:bold 12pt &#39;Default Sans Serif&#39;;color:#FF0000;\">赤</span>", html);
            Assert.Matches("<p [^>]*><span style=\"font:10pt &#39;Default Sans Serif&#39;;color:#000000;\">普通</span>", html);
            Assert.Matches("<table [^>]*>\\s*<tr>\\s*<td [^>]*><span[^>]*>c1</span></td><td [^>]*><span[^>]*>c2</span></td>\\s*</tr>\\s*</table>", html);
            Assert.Contains("src=\"" + DocumentPlaceHolder.MakeImageUrlString("Image1.gif") + "\">", html);
            Assert.Contains("<a href=\"" + DocumentPlaceHolder.MakeAttachmentUrlString("a.txt") + "\"><span", html);
            Assert.Contains("<a href=\"" + DocumentPlaceHolder.MakeLinkUrlString("notes:///" + link) + "\" title=\"link\"><img", html);
            Assert.Equal("abc", File.ReadAllText(Path.Combine(dir, "documents", "000", "000", "attachments", "a.txt")));
            Assert.Equal(Gif, File.ReadAllBytes(Path.Combine(dir, "documents", "000", "000", "images", "Image1.gif")));
        }

        [Fact]
        public void PixelSizedGraphicAndBitmapWithPatternsButNoColorTable()
        {
            string dir = SchemasTests.NewFolder();
            // version 3 graphic, size 20x10 in pixels, resized; an 8x1 monochrome bitmap: one segment, no colour table, one pattern
            string body = L(0x99, Le(20, 2) + Le(10, 2) + Le(0, 12) + Le(1, 2) + Le(2, 1) + Le(1, 1) + Le(0, 2))
                + L(149, Le(0, 16) + Le(8, 2) + Le(1, 2) + Le(1, 2) + Le(1, 2) + Le(1, 2) + Le(1, 2) + Le(0, 2) + Le(1, 2))
                + L(150, Le(0, 8) + Le(1, 2) + Le(2, 2) + "0180") + L(152, Le(0, 24));
            Export(dir, WriteDatabase(dir, "title = R\n" + Note("document", U + "D01", "2008-01-01 09:00:00", "Body composite - = " + body + "\n")));

            Assert.Contains("<img width=\"20\" height=\"10\" border=\"0\" src=\"" + DocumentPlaceHolder.MakeImageUrlString("Image1.bmp"),
                Item(Load(dir, "documents", "000", "000"), "Body"));
            using (var bmp = new System.Drawing.Bitmap(Path.Combine(dir, "documents", "000", "000", "images", "Image1.bmp")))
                Assert.Equal(new[] { "ffffffff", "ff000000" }, new[] { bmp.GetPixel(0, 0).Name, bmp.GetPixel(1, 0).Name });
        }

        [Fact]
        public void ItemCollectionContainsItsOwnItems()
        {
            string dir = SchemasTests.NewFolder();
            using (Database db = new Database(WriteDatabase(dir, SmallDatabase())))
            using (var form = db.FindFormDocument("rpt"))
            {
                var items = new MOSSConverter.MiviVio.Items.ItemCollection(form, form.Handle);
                Assert.True(items.Contains(items.First()));
            }
        }

        [Fact]
        public void TextDumpListsDatabaseDesignsAndDocumentItems()
        {
            string dir = SchemasTests.NewFolder();
            StringWriter sw = new StringWriter();
            Run(new ConvertToTextWriter("", WriteDatabase(dir, SmallDatabase()), sw), dir);
            string[] lines = sw.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            Assert.Contains("Database::Title = テスト", lines);
            Assert.Equal(new[] { "Form", "View", "Document", "Document" }, lines.Where(l => l.StartsWith("Document::Type = ")).Select(l => l.Substring(17)));
            Assert.Contains("Item::Type = Number,MOSSConverter.MiviVio.Items.NumberItem", lines);
            Assert.Contains("Item::Value = " + 12.5, lines);
        }

        [Fact]
        public void MissingDatabaseThrowsAndMissingFormIsNull()
        {
            string dir = SchemasTests.NewFolder();
            Assert.Throws<ObtaNixException>(() => new Database(Path.Combine(dir, "none.nsf")));
            using (Database db = new Database(WriteDatabase(dir, SmallDatabase())))
            {
                Assert.Null(db.FindFormDocument("none"));
                using (var form = db.FindFormDocument("RPT"))
                    Assert.Equal("日報", form.Title);
                Assert.Equal(new[] { "CN=A/O=B:Manager:Person" }, db.ACL.Select(a => a.Name + ":" + a.Level + ":" + a.Flags));
            }
        }
    }
}
