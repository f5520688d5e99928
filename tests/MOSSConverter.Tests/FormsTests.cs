using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.ConverterUtilities;
using MOSSConverter.MOSSConverterForms;
using Xunit;

namespace MOSSConverter.Tests
{
    // Drives the forms through their own handlers (run under Xvfb). The data is set up so that no
    // MessageBox is reached.
    [Collection("SharePointFarm")]
    public class FormsTests
    {
        const string Farm = "<Farm><WebApplication name='既定の Web サイト'><Site url='http://t'><Web url='http://t' title='A' template='STS'>"
            + "<List id='6b1e0bb5-6c6e-4a4e-9f51-0d1f2a3b4c5d' title='連絡' template='Announcements' description='d' quickLaunch='true'>"
            + "<Field name='Body' title='本文' type='Note'/><View id='7c2f1cc6-7d7f-4b5f-8a62-1e2f3a4b5c6e' name='すべてのアイテム'/></List>"
            + "<Web url='http://t/b' title='B' template='STS'/></Web></Site></WebApplication></Farm>";

        const string Design = "<document xmlns='http://tempuri.org/Document.xsd' id='{0}' refId='' type='{1}'><author/>"
            + "<created>2024-01-02T03:04:05</created><updatedBy/><modified>2024-01-02T03:04:05</modified><isDefault>{2}</isDefault>"
            + "<isPrivate>false</isPrivate><readers/><readWriters/><items/><images/><attachments/><objects/>"
            + "<designInherent><designFlags/><names><name>{0}</name></names></designInherent>{3}</document>";

        const string Form = "<formInherent><isForm>true</isForm><isSubForm>false</isSubForm><fields><field name='Subject' type='Text' flags='Editable'>"
            + "<description/><defaultValueFormula/><inputTranslationFormula/><inputValidationFormula/></field></fields></formInherent>";

        static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Click(object o, string handler)
        {
            o.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { null, null });
        }

        /// <summary>Runs the action while a timer closes each message box it shows; returns the last one's "title:text".</summary>
        internal static string CloseMessageBoxes(Action action)
        {
            string shown = null;
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                    {
                        shown = box.Text + ":" + Get<string>(box, "msgbox_text");
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }

        // A profile folder holding an export (forms Main, the default, and Sub; view ByDate), with the farm in use.
        static string Export()
        {
            string dir = SchemasTests.NewFolder();
            string[][] designs = { new[] { "Main", "Form", "true", Form }, new[] { "Sub", "Form", "false", Form },
                new[] { "ByDate", "View", "false", "<viewInherent><isView>true</isView><isFolder>false</isFolder><isCalendar>false</isCalendar><columns/></viewInherent>" } };
            foreach (string[] d in designs)
            {
                string folder = Directory.CreateDirectory(Path.Combine(dir, "Notes", "designs", d[1], d[0])).FullName;
                File.WriteAllText(Path.Combine(folder, "Document.xml"), string.Format(Design, d));
            }
            File.WriteAllText(Path.Combine(dir, "farm.xml"), Farm);
            Environment.SetEnvironmentVariable("SHAREPOINT_FARM", Path.Combine(dir, "farm.xml"));
            return dir;
        }

        // A profile whose default form Main goes into the list listName of http://t.
        static OSSConvertEntryDataSet Profile(string listName, bool create)
        {
            OSSConvertEntryDataSet ds = new OSSConvertEntryDataSet();
            OSSConvertEntryDataSet.ConvertEntryListRow entry = ds.ConvertEntryList.NewConvertEntryListRow();
            entry.SpsSiteURL = "http://t";
            entry.DefaultForm = true;
            ds.ConvertEntryList.AddConvertEntryListRow(entry);
            OSSConvertEntryDataSet.ConvertFormListRow form = ds.ConvertFormList.NewConvertFormListRow();
            form.NtsFormName = "Main";
            form.DefaultForm = true;
            form.SpsListName = listName;
            form.SpsListCreate = create;
            form.SetParentRow(entry);
            ds.ConvertFormList.AddConvertFormListRow(form);
            return ds;
        }

        static string[] Texts(ListView lv)
        {
            return lv.Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
        }

        [Fact]
        public void MainWindowCreatesAProfileFromAnExportAndOpensItAgain()
        {
            string dir = Export();
            using (frmMain frm = new frmMain())
            {
                Get<TextBox>(frm, "tbProfile").Text = dir;
                Get<TextBox>(frm, "tbNtsServer").Text = "srv/Org";
                Get<TextBox>(frm, "tbNtsDatabase").Text = "app.nsf";
                Click(frm, "btNew_Click");
                Assert.Equal(new[] { "Main|Main|カスタム リスト", "Sub||" }, Texts(Get<ListView>(frm, "lvForms")).OrderBy(t => t));
            }
            // The seed is what ConvertToXMLFiles validates and reads.
            XmlReaderSettings settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            settings.Schemas.Add(XmlAccessor.GetSchemaFromResource("Database.xsd"));
            using (XmlReader xr = XmlReader.Create(Path.Combine(dir, "Notes", "Database.xml"), settings))
            {
                Assert.Equal("srv/Org|app.nsf", string.Join("|", XDocument.Load(xr).Root.Elements().Select(e => e.Value)));
            }
            using (frmMain frm = new frmMain())
            {
                Get<TextBox>(frm, "tbProfile").Text = dir;
                Click(frm, "btOpen_Click");
                Assert.Equal(2, Get<ListView>(frm, "lvForms").Items.Count);
                Assert.Equal(1, OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertEntryList.Count);
            }
        }

        [Fact]
        public void SitesSelectBuildsItsTreeFromTheCacheFiles()
        {
            string dir = Export();
            string cache = Directory.CreateDirectory(Path.Combine(dir, "OptionSetting", "cache")).FullName;
            CommonFunctions.GetSPSWebApplications(Path.Combine(cache, "wepApp.xml"));
            CommonFunctions.GetSPSSiteLists(Path.Combine(cache, Convert.ToBase64String(Encoding.GetEncoding(932).GetBytes("既定の Web サイト")) + ".xml"), "既定の Web サイト", false);
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                using (frmSitesSelect frm = new frmSitesSelect())
                {
                    TreeView tv = Get<TreeView>(frm, "tvSitesList");
                    Assert.Equal("A/B", tv.Nodes[0].Text + "/" + tv.Nodes[0].Nodes[0].Text);
                    tv.SelectedNode = tv.Nodes[0].Nodes[0];
                    Click(frm, "lbOK_LinkClicked");
                    Assert.Equal("B|http://t/b|既定の Web サイト", frm.SelectSiteTitle + "|" + frm.SelectSiteURL + "|" + frm.WebApplicationName);
                }
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void SitesSelectWithoutACacheReturnsCancel()
        {
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = SchemasTests.NewFolder();
            // The message that tells of the missing cache is closed.
            try
            {
                CloseMessageBoxes(() =>
                {
                    using (frmSitesSelect frm = new frmSitesSelect())
                    {
                        Assert.Equal(DialogResult.Cancel, frm.ShowDialog());
                    }
                });
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void SetFormSavesANewListSettingIntoTheFormRow()
        {
            OSSConvertEntryDataSet ds = Profile("Main", true);
            OSSConvertEntryDataSet.ConvertFormListRow row = ds.ConvertFormList[0];
            using (frmConvertSetForm frm = new frmConvertSetForm(ds, row.FormID, Export()))
            {
                frm.Show();
                Get<TextBox>(frm, "tbListTitle").Text = "お知らせ一覧";
                Get<ComboBox>(frm, "cmbListTemplate").Text = "お知らせ";
                Click(frm, "lbOK_LinkClicked");
                Assert.Equal(DialogResult.OK, frm.DialogResult);
            }
            Assert.Equal("お知らせ一覧|お知らせ|Announcements|True", string.Join("|", row.SpsListName, row.SpsListTemplateName, row.SpsListTemplateType, row.SpsListCreate));
        }

        [Fact]
        public void SetFieldViewFillsItsGridsFromTheExportAndTheTargetList()
        {
            OSSConvertEntryDataSet ds = Profile("連絡", false);
            using (frmConvertSetFieldView frm = new frmConvertSetFieldView(ds, ds.ConvertFormList[0], Export()))
            {
                frm.Show();
                Func<string, string, string[]> cells = (grid, column) =>
                    Get<DataGridView>(frm, grid).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value.ToString()).ToArray();
                Assert.Contains("本文 [Note]", cells("dgFieldList1", "dspSpsField1"));
                Assert.Equal(new[] { "作成者名 [TYPE_COMMONDATA]", "更新者名 [TYPE_COMMONDATA]", "Subject [Text]" }, cells("dgFieldList2", "dspNtsFieldName"));
                Assert.Equal(new[] { "ByDate" }, cells("dgViewList", "SpsViewName"));
                Assert.Contains("すべてのアイテム", Texts(Get<ListView>(frm, "lvViewList")));
            }
        }

        [Fact]
        public void SetFieldViewOpensWithoutRowsWhenTheTargetListCannotBeRead()
        {
            OSSConvertEntryDataSet ds = Profile("連絡", false);
            ds.ConvertEntryList[0].SpsSiteURL = "http://none";
            using (frmConvertSetFieldView frm = new frmConvertSetFieldView(ds, ds.ConvertFormList[0], Export()))
            {
                Assert.Equal(0, Get<DataGridView>(frm, "dgFieldList2").Rows.Count);
            }
            // With no rows made, the next opening reads the list again.
            Assert.Equal(0, ds.ConvertDocumentFieldList.Count);
        }

        [Fact]
        public void SetFieldViewFlagsAReservedNameOnItsOwnRowAfterSorting()
        {
            OSSConvertEntryDataSet ds = Profile("連絡", false);
            ds.ConvertFormList[0].SpsListTemplateType = "Announcements";
            using (frmConvertSetFieldView frm = new frmConvertSetFieldView(ds, ds.ConvertFormList[0], Export()))
            {
                frm.Show();
                // The Subject row (the last of three) gets the template's column name タイトル.
                Get<DataTable>(frm, "dtFieldList2").Rows[2]["SpsListField"] = "タイトル";
                DataGridView grid = Get<DataGridView>(frm, "dgFieldList2");
                grid.Sort(grid.Columns["SpsFieldName"], System.ComponentModel.ListSortDirection.Descending);
                Assert.Equal(1, frm.GetType().GetMethod("errorCheck", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, null));
                Assert.Equal(new object[] { "タイトル" }, grid.Rows.Cast<DataGridViewRow>()
                    .Where(r => r.Cells["SpsFieldName"].Style.BackColor == System.Drawing.Color.PeachPuff).Select(r => r.Cells["SpsFieldName"].Value));
            }
        }

        [Fact]
        public void SelectListListsTheSiteListsAndReturnsTheChosenOne()
        {
            Export();
            using (frmConvertSelectList frm = new frmConvertSelectList(Profile("", false)))
            {
                frm.Show();
                ListView lv = Get<ListView>(frm, "lvSelectList");
                Assert.Equal(new[] { "連絡|お知らせ|d" }, Texts(lv));
                lv.Items[0].Selected = true;
                Click(frm, "lbOK_LinkClicked");
                Assert.Equal("連絡|お知らせ|d|○", string.Join("|", frm.ListTitle, frm.ListTempName, frm.ListDes, frm.ListQuick));
            }
        }

        [Fact]
        public void SelectListStaysEmptyWhenTheSiteCannotBeRead()
        {
            Export();
            OSSConvertEntryDataSet ds = Profile("", false);
            ds.ConvertEntryList[0].SpsSiteURL = "http://none";
            using (frmConvertSelectList frm = new frmConvertSelectList(ds))
            {
                Assert.Empty(Get<ListView>(frm, "lvSelectList").Items);
            }
        }
    }
}
