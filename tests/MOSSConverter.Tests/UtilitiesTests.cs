/*
 * Tests the farm-reading helpers in CommonFunctions, the alias warning and FieldReservationChecker
 * against a small farm described in XML. Each farm test first calls UseFarm, which writes the XML
 * to a fresh folder, sets the process-wide SHAREPOINT_FARM variable to that file and returns an
 * OptionSetting/cache folder. The cache builders then write XML files into that folder, and the
 * tests load those files back and compare the values they expect.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.ConverterUtilities;
using Xunit;

namespace MOSSConverter.Tests
{
    // SHAREPOINT_FARM is process-wide: classes that point it at their own farm share this collection.
    [Collection("SharePointFarm")]
    public class UtilitiesTests
    {
        /// <summary>
        /// One admin application, one application whose top web A holds B→C, D (SPSBWEB)→E and P
        /// (SPSPERS) with three lists, and one application with no sites.
        /// </summary>
        const string Farm = @"<Farm>
  <WebApplication name='全体管理' admin='true'><Site url='http://ca'><Web url='http://ca' title='CA' template='CENTRALADMIN'/></Site></WebApplication>
  <WebApplication name='既定の Web サイト'>
    <Site url='http://t'>
      <Web url='http://t' title='A' template='STS'>
        <Web url='http://t/b' title='B' template='STS'><Web url='http://t/b/c' title='C' template='STS'/></Web>
        <Web url='http://t/news' title='D' template='SPSBWEB'><Web url='http://t/news/e' title='E' template='STS'/></Web>
        <Web url='http://t/my' title='P' template='SPSPERS'>
          <List id='6b1e0bb5-6c6e-4a4e-9f51-0d1f2a3b4c5d' title='お知らせ' template='Announcements' description='連絡' quickLaunch='true'/>
          <List id='7c2f1cc6-7d7f-4b5f-8a62-1e2f3a4b5c6e' title='作業' template='107'/>
          <List id='8d3a2dd7-8e8a-4c6a-9b73-2f3a4b5c6d7f' title='文書' template='DocumentLibrary'/>
        </Web>
      </Web>
    </Site>
  </WebApplication>
  <WebApplication name='イントラ'/>
</Farm>";

        // Writes the farm into a new folder, points the stand-in at it and returns OptionSetting/cache there.
        static string UseFarm()
        {
            string dir = SchemasTests.NewFolder();
            File.WriteAllText(Path.Combine(dir, "farm.xml"), Farm);
            // Each test calls this before any CommonFunctions call, so the variable names a farm
            // file that exists.
            Environment.SetEnvironmentVariable("SHAREPOINT_FARM", Path.Combine(dir, "farm.xml"));
            return Directory.CreateDirectory(Path.Combine(dir, "OptionSetting", "cache")).FullName;
        }

        [Fact]
        public void WebApplicationCacheListsTheNonAdminApplications()
        {
            string wepApp = Path.Combine(UseFarm(), "wepApp.xml");
            CommonFunctions.GetSPSWebApplications(wepApp);
            XmlDocument doc = new XmlDocument();
            doc.Load(wepApp);
            // The admin application is left out even though it comes first, while the application
            // with no sites is still listed, in document order.
            Assert.Equal(new[] { "既定の Web サイト", "イントラ" },
                doc.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.Attributes["appName"].InnerText));
        }

        [Theory]
        [InlineData(false, "A0 B1 C2 E1")]
        [InlineData(true, "A0 B1 C2 E1 P1")]
        public void SiteCacheNestsWebsByDepthAndTakesPersonalSitesOnlyWhenAsked(bool personal, string expected)
        {
            string appName = "既定の Web サイト";
            // The cache file is named by the Base64 of the application name's code-page-932 bytes,
            // plus ".xml".
            string file = Path.Combine(UseFarm(), Convert.ToBase64String(Encoding.GetEncoding(932).GetBytes(appName)) + ".xml");
            CommonFunctions.GetSPSSiteLists(file, appName, personal);
            XElement[] sites = XDocument.Load(file).Descendants("siteData").ToArray();
            // Each entry is the title followed by SiteNodeIndex: D never appears, its child E is
            // at index 1, and P appears only with personal set.
            Assert.Equal(expected, string.Join(" ", sites.Select(s => (string)s.Attribute("SiteTitle") + (string)s.Attribute("SiteNodeIndex"))));
            // sites[2] is C, whose grandparent element is A's siteData, so webs are nested inside
            // their parents through one intermediate element.
            Assert.Equal("A", (string)sites[2].Parent.Parent.Attribute("SiteTitle"));
            Assert.Equal("http://t/b", (string)sites[1].Attribute("SiteURL"));
        }

        [Fact]
        public void SpsListTableShowsTheSupportedListsWithJapaneseTemplateNames()
        {
            UseFarm();
            OSSConvertEntryDataSet ds = new OSSConvertEntryDataSet();
            OSSConvertEntryDataSet.ConvertEntryListRow entry = ds.ConvertEntryList.NewConvertEntryListRow();
            entry.SpsSiteURL = "http://t/my";
            ds.ConvertEntryList.AddConvertEntryListRow(entry);
            DataTable lists = CommonFunctions.GetSpsListTable(entry);
            // The list with template 107 is dropped. The second column is the template's display
            // name, and quickLaunch='true' yields ○ while a missing attribute yields an empty
            // value.
            Assert.Equal(new[] { "お知らせ|お知らせ|Announcements|連絡|○", "文書|ドキュメントライブラリ|DocumentLibrary||" },
                lists.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }

        [Fact]
        public void WarningForAFailedConversionIsShownInADialog()
        {
            // The message box that the null alias string's warning shows, with no title.
            string shown = FormsTests.CloseMessageBoxes(() => Assert.Null(CommonFunctions.ConvertStringToAlias((string)null)));
            // The expected text is the message of the NullReferenceException from splitting a null
            // string, prefixed by ":" because the title is empty.
            Assert.Equal(":" + Record.Exception(() => ((string)null).Split('|')).Message, shown);
        }

        [Fact]
        public void FieldReservationCheckerMarksTheTemplatesOwnFieldNames()
        {
            DataTable fields = new DataTable();
            fields.Columns.Add("SpsListField");
            fields.Columns.Add("ErrorResult", typeof(bool));
            fields.Rows.Add("顧客名", false);
            fields.Rows.Add("本文", false);
            // 本文 is flagged as one of DiscussionBoard's own field names, and 顧客名 keeps false.
            DataTable result = new FieldReservationChecker("DiscussionBoard").ExecuteCheck(fields);
            Assert.Equal(new object[] { "顧客名", false, "本文", true }, result.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray));
            // A template name the checker does not handle is rejected in the constructor.
            Assert.Throws<ArgumentException>(() => new FieldReservationChecker("Survey"));
        }
    }
}
