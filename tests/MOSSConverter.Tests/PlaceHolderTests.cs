using System.IO;
using System.Xml;
using System.Xml.Schema;
using MOSSConverter.ConverterSchemas;
using Xunit;

namespace MOSSConverter.Tests
{
    public class PlaceHolderTests
    {
        const string Doc = "<document xmlns='http://tempuri.org/Document.xsd' id='U1' refId='' type='{0}'>"
            + "<author>A</author><created>2024-01-02T03:04:05+09:00</created><updatedBy>B</updatedBy>"
            + "<modified>2024-01-02T03:04:05+09:00</modified><isDefault>false</isDefault><isPrivate>false</isPrivate>"
            + "<readers /><readWriters><userName>CN=B</userName></readWriters>"
            + "<items><textItem name='Body' type='CompositeData' flags='Summary'><value>&lt;p&gt;x&lt;/p&gt;</value></textItem>"
            + "<numberItem name='N' type='Number' flags='0' /><timeItem name='T' type='DateTime' flags='0'><value /></timeItem></items>"
            + "<images /><attachments><file name='a.txt' ref='a.txt' /></attachments><objects />{1}</document>";

        static void Validate(string schema, string xml)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.Schemas.Add(XmlAccessor.GetSchemaFromResource(schema));
            settings.ValidationType = ValidationType.Schema;
            using (XmlReader xr = XmlReader.Create(new StringReader(xml), settings))
            {
                while (xr.Read()) ;
            }
        }

        [Fact]
        public void ExportedXmlValidatesAndMisspeltElementFails()
        {
            Validate("Document.xsd", string.Format(Doc, "DataDocument", "<documentInherent><form>F</form></documentInherent>"));
            string form = "<designInherent><designFlags /><names><name>F</name></names></designInherent>"
                + "<formInherent><isForm>true</isForm><isSubForm>false</isSubForm><fields><field name='N' type='Number' flags='KeywordsField'>"
                + "<description /><defaultValueFormula /><inputTranslationFormula /><inputValidationFormula />"
                + "<numberFormat digits='2' format='Fixed' attributes='0' /><keywordFormula /><keywords><keyword value='One'>1</keyword></keywords>"
                + "</field></fields></formInherent>";
            Validate("Document.xsd", string.Format(Doc, "FormDocument", form));
            Assert.Throws<XmlSchemaValidationException>(() => Validate("Document.xsd", string.Format(Doc, "FormDocument", form.Replace("isSubForm", "isSubFrom"))));
            // The seed Database.xml that ConvertToXMLFiles.Initialize reads holds only these two.
            Validate("Database.xsd", "<database xmlns='http://tempuri.org/Database.xsd'><serverName /><databasePath>a.nsf</databasePath></database>");
        }

        [Fact]
        public void ReplaceTurnsPlaceHoldersIntoUrls()
        {
            string note = "Notes://srv/R1/V1/N1", view = "Notes://srv/R1/V1/00000000000000000000000000000000";
            string html = "<a href=\"" + DocumentPlaceHolder.MakeAttachmentUrlString("資料 1&2.doc") + "\">a</a>"
                + "<img src=\"" + DocumentPlaceHolder.MakeImageUrlString("Image1.png") + "\">"
                + "<a href=\"" + DocumentPlaceHolder.MakeLinkUrlString(note) + "\"><img src=\"" + DocumentPlaceHolder.MakeResourceUrlString(DocumentPlaceHolder.ResourceId.DocumentIcon) + "\"></a>"
                + "<a href=\"" + DocumentPlaceHolder.MakeLinkUrlString(view) + "\">v</a>";
            DocumentPlaceHolder holder = new DocumentPlaceHolder();
            holder.EscapeAttachmentName = delegate(string s) { return s.Replace(" ", "_"); };
            holder.AttachmentUrlFormat = "/Lists/L/Attachments/1/{0}";
            holder.ImageUrlFormat = "img/{0}";
            holder.ResorceUrlFormat = "http://sv" + holder.ResorceUrlFormat;
            holder.SearchItemUrlFormat = "/search.aspx?k={5}";
            holder.SearchListUrlFormat = "/search.aspx?k={3}";
            holder.LinkSetting = LinkSettingType.SPS;
            Assert.Equal("<a href=\"/Lists/L/Attachments/1/資料_1&amp;2.doc\">a</a><img src=\"img/Image1.png\">"
                + "<a href=\"/search.aspx?k=N1\"><img src=\"http://sv/_layouts/images/DocumentIcon.gif\"></a><a href=\"/search.aspx?k=R1\">v</a>", holder.Replace(html));
            holder.LinkSetting = LinkSettingType.Direct;
            Assert.Contains("<a href=\"" + note + "\">", holder.Replace(html));
            holder.LinkSetting = LinkSettingType.Disabled;
            Assert.EndsWith("<a><img src=\"http://sv/_layouts/images/DocumentIcon.gif\"></a><a>v</a>", holder.Replace(html));
        }
    }
}
