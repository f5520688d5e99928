using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.ConverterUtilities;
using MOSSConverter.MiviVio.Convert;
using MOSSConverter.MOSSConverterForms;
using Xunit;

namespace MOSSConverter.Tests
{
    // The main window's job list, the option screen, the site cache and delete (under Xvfb; no MessageBox is reached).
    [Collection("SharePointFarm")]
    public class JobsTests
    {
        const string Farm = "<Farm><WebApplication name='全体管理' admin='true'/><WebApplication name='既定の Web サイト'><Site url='http://t'>"
            + "<Web url='http://t' title='A' template='STS'><List id='6b1e0bb5-6c6e-4a4e-9f51-0d1f2a3b4c5d' title='連絡' template='GenericList' nextId='3'>"
            + "<Item id='1'><Value name='Title'>a</Value></Item><Item id='2'><Value name='Title'>b</Value></Item></List>"
            + "<Web url='http://t/b' title='B' template='STS'/></Web></Site></WebApplication><WebApplication name='イントラ'/></Farm>";

        static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Call(object o, string method, params object[] args)
        {
            o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        // Pumps the window's messages (the worker updates the list through them) until done.
        static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(120);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        static frmMain Open(string dir)
        {
            frmMain frm = new frmMain();
            frm.Show();
            Get<TextBox>(frm, "tbProfile").Text = dir;
            Call(frm, "btOpen_Click", null, null);
            return frm;
        }

        static string[] Column(frmMain frm, int column)
        {
            return Get<ListView>(frm, "lvJobs").Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToArray();
        }

        static void RunAll(frmMain frm)
        {
            Call(frm, "btRun_Click", null, null);
            Pump(() => Get<Button>(frm, "btRun").Enabled);
        }

        // A folder with the farm in use and the working folder moved there (restored by the caller).
        static string UseFarm(string farm)
        {
            string dir = SchemasTests.NewFolder();
            File.WriteAllText(Path.Combine(dir, "farm.xml"), farm);
            Environment.SetEnvironmentVariable("SHAREPOINT_FARM", Path.Combine(dir, "farm.xml"));
            return dir;
        }

        [Fact]
        public void QueueMarksAFailedExportAnAbortedTrialAndASkippedOne()
        {
            string dir = SchemasTests.NewFolder();
            using (frmMain frm = Open(dir))
            {
                // No Notes/Database.xml: the export returns without Complete or Abort.
                Call(frm, "AddJob", new ConvertToXMLFiles(Path.Combine(dir, "Notes")), "エクスポート");
                Call(frm, "AddJob", new VirtualConverter(), "試行");
                Call(frm, "AddJob", new VirtualConverter(), "試行");
                Get<ListView>(frm, "lvJobs").Items[2].Selected = true;
                Call(frm, "btSkip_Click", null, null);
                Call(frm, "btRun_Click", null, null);
                Pump(() => Column(frm, 4)[1].StartsWith("Step1"));
                Call(frm, "btAbort_Click", null, null);
                Pump(() => Get<Button>(frm, "btRun").Enabled);
                Assert.Equal(new[] { "失敗", "中止", "スキップ" }, Column(frm, 3));
            }
        }

        [Fact]
        public void LogThatCannotBeOpenedIsReportedAndTheWindowStaysOpen()
        {
            string dir = SchemasTests.NewFolder();
            using (frmMain frm = Open(dir))
            {
                Call(frm, "AddJob", new ConvertToXMLFiles(Path.Combine(dir, "Notes")), "エクスポート");
                RunAll(frm);
                ListView jobs = Get<ListView>(frm, "lvJobs");
                ProcessItem item = (ProcessItem)jobs.Items[0].Tag;
                // The failed export (no Database.xml) wrote no log: one is put where the job names it.
                string log = Path.Combine(item.LogFilePath, item.LogFileName);
                File.WriteAllText(log, "<log/>");
                jobs.Items[0].Selected = true;
                // No program opens .xml files on this machine, so starting the log fails; the message is closed.
                string shown = FormsTests.CloseMessageBoxes(() => Call(frm, "btLog_Click", null, null));
                Assert.StartsWith("ログ:", shown);
                Assert.EndsWith(log, shown);
                Assert.True(frm.Visible && !frm.IsDisposed);
            }
        }

        [Fact]
        public void OptionsSavedAreReadBackAndCancelledEditsAreDropped()
        {
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = SchemasTests.NewFolder();
            try
            {
                frmOption.LoadOptions();
                using (frmOption frm = new frmOption())
                {
                    frm.Show();
                    Get<DataGridView>(frm, "dgNumbers").Rows.Cast<DataGridViewRow>()
                        .Single(r => (string)r.Cells["Name"].Value == "ConvertDocumentMaxCount").Cells["Value"].Value = 5;
                    Call(frm, "btOK_Click", null, null);
                }
                using (frmOption frm = new frmOption())
                {
                    frm.Show();
                    CommonFunctions.GetOptionSetting(CommonValues.OptionSettingNameNumbers.ConvertDocumentMaxCount).Value = 7;
                    frm.Close();
                }
                Assert.Equal(5, CommonFunctions.GetOptionSetting(CommonValues.OptionSettingNameNumbers.ConvertDocumentMaxCount).Value);
                frmOption.LoadOptions();
                Assert.Equal(5, CommonFunctions.GetOptionSetting(CommonValues.OptionSettingNameNumbers.ConvertDocumentMaxCount).Value);
                Assert.Equal((int)LogWriter.LogLevel.Normal, CommonFunctions.GetOptionSetting(CommonValues.OptionSettingNameNumbers.LogLevel).Value);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void CacheGeneratedFromTheFarmIsWhatSitesSelectLists()
        {
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = UseFarm(Farm);
            try
            {
                frmOption.CreateCache();
                using (frmSitesSelect frm = new frmSitesSelect())
                {
                    Assert.Equal(new[] { "既定の Web サイト", "イントラ" }, Get<ComboBox>(frm, "cbWebAppName").Items.Cast<string>());
                    TreeView tv = Get<TreeView>(frm, "tvSitesList");
                    Assert.Equal("A/B", tv.Nodes[0].Text + "/" + tv.Nodes[0].Nodes[0].Text);
                }
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void DeleteItemsEmptiesTheConvertedListAndKeepsIt()
        {
            string dir = UseFarm(Farm);
            OSSConvertEntryDataSet ds = new OSSConvertEntryDataSet();
            OSSConvertEntryDataSet.ConvertEntryListRow entry = ds.ConvertEntryList.NewConvertEntryListRow();
            entry.SpsSiteURL = "http://t";
            ds.ConvertEntryList.AddConvertEntryListRow(entry);
            OSSConvertEntryDataSet.ConvertFormListRow form = ds.ConvertFormList.NewConvertFormListRow();
            form.NtsFormName = "Main";
            form.SpsListName = "連絡";
            form.SetParentRow(entry);
            ds.ConvertFormList.AddConvertFormListRow(form);
            ds.WriteXml(Path.Combine(dir, "convertSetting.xml"), System.Data.XmlWriteMode.IgnoreSchema);
            using (frmMain frm = Open(dir))
            {
                Call(frm, "DeleteConverted", false);
            }
            XElement list = XDocument.Load(Path.Combine(dir, "farm.xml")).Descendants("List").Single();
            Assert.Equal("連絡", (string)list.Attribute("title"));
            Assert.Empty(list.Elements("Item"));
        }

        [Fact]
        public void ConversionJobOfAnExportedProfileCompletesWithTheDocumentLimitAndLeavesItsLog()
        {
            string dir = SchemasTests.NewFolder(), prof = Path.Combine(dir, "p"), logs = Path.Combine(dir, "log");
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(frmMain).Assembly.Location), "SharePointFarm.xml"), Path.Combine(dir, "farm.xml"));
            Environment.SetEnvironmentVariable("SHAREPOINT_FARM", Path.Combine(dir, "farm.xml"));
            using (frmMain frm = new frmMain())
            {
                Get<TextBox>(frm, "tbProfile").Text = prof;
                Get<TextBox>(frm, "tbNtsDatabase").Text = "sample.nsf";
                Call(frm, "btNew_Click", null, null);
            }
            new ConvertToXMLFiles(Path.Combine(prof, "Notes")).DoProcess(new XmlLogWriter { LogFilePath = dir, LogFileName = "export.xml" });
            using (frmMain frm = Open(prof))
            {
                OSSConvertEntryDataSet.ConvertEntryListRow entry = OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertEntryList[0];
                entry.Enabled = entry.ConvertDocument = true;
                entry.SpsSiteURL = "http://localhost";
                entry.SpsWebApplicationName = "既定の Web サイト";
                CommonFunctions.GetOptionSetting(CommonValues.OptionSettingNameStrings.LogFilePath).Value = logs;
                CommonFunctions.GetOptionSetting(CommonValues.OptionSettingNameFlags.IsDocMaxCountSetting).Value = true;
                CommonFunctions.GetOptionSetting(CommonValues.OptionSettingNameNumbers.ConvertDocumentMaxCount).Value = 1;
                Get<ComboBox>(frm, "cbJobKind").SelectedIndex = 2;
                Call(frm, "btAdd_Click", null, null);
                RunAll(frm);
                Assert.Equal("完了", Column(frm, 3)[0]);
                string log = Directory.GetFiles(logs, "SPSConverter_*.xml").Single();
                Assert.Equal(Path.GetFileName(log) + " (" + new FileInfo(log).Length + ")", Column(frm, 6)[0]);
                Assert.True(File.Exists(Path.Combine(logs, "MOSSConverter.xsl")));
            }
            // The limit stops the conversion once more than one document is added.
            Assert.Equal(2, XDocument.Load(Path.Combine(dir, "farm.xml")).Descendants("List")
                .Single(l => (string)l.Attribute("title") == "日報").Elements("Item").Count());
        }
    }
}
