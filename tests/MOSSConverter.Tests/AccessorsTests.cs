/*
 * Tests ListAccessor and ListFieldAccessor against a farm file holding one web, and checks that
 * the Notes design readers give no names before they load a file. The first test builds a form
 * with three field rows, creates a list from it, then adds a row and updates the list.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.SharePoint;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MOSSAccessors;
using MOSSConverter.MOSSAccessors.Beans;
using MOSSConverter.MOSSAccessors.Designs;
using Xunit;

namespace MOSSConverter.Tests
{
    /// <summary>
    /// xunit does not run tests of one collection in parallel, which matters because each test
    /// points the process-wide SHAREPOINT_FARM variable at its own farm file.
    /// </summary>
    [Collection("SharePointFarm")]
    public class AccessorsTests
    {
        /// <summary>
        /// A TYPE_COMMONDATA row maps to the list field Notesの作成者名(Author) and adds no bean field.
        /// Any other type must be an ItemType name, or Enum.Parse throws.
        /// </summary>
        static void AddField(OSSConvertEntryDataSet ds, OSSConvertEntryDataSet.ConvertFormListRow form, NotesFormBean bean,
                             string name, string type, bool convert)
        {
            var row = ds.ConvertDocumentFieldList.NewConvertDocumentFieldListRow();
            row.NtsDocField = name;
            row.NtsDocFieldType = type;
            row.SpsListField = type == "TYPE_COMMONDATA" ? "Notesの作成者名(Author)" : name;
            row.ConvertField = convert;
            row.ListFieldCreate = true;
            row.SetParentRow(form);
            ds.ConvertDocumentFieldList.AddConvertDocumentFieldListRow(row);
            if (type != "TYPE_COMMONDATA")
                bean.FieldList.Add(new NotesFieldBean { FieldName = name, FieldType = (ItemType)Enum.Parse(typeof(ItemType), type) });
        }

        [Fact]
        public void CreateListMakesTheFormFieldsAndUpdateListAddsAMissingOne()
        {
            string farm = Path.Combine(SchemasTests.NewFolder(), "farm.xml");
            File.WriteAllText(farm, "<Farm><WebApplication name='W'><Site url='http://t'><Web url='http://t' title='T' template='STS'/></Site></WebApplication></Farm>");
            // The SharePoint stub reads and saves the farm named here, so this must precede
            // opening the site.
            Environment.SetEnvironmentVariable("SHAREPOINT_FARM", farm);

            var ds = new OSSConvertEntryDataSet();
            var form = ds.ConvertFormList.NewConvertFormListRow();
            form.NtsFormName = "Memo";
            ds.ConvertFormList.AddConvertFormListRow(form);
            var bean = new NotesFormBean { FieldList = new ArrayList() };
            AddField(ds, form, bean, "Subject", "Text", true);
            AddField(ds, form, bean, "作成者名", "TYPE_COMMONDATA", true);
            AddField(ds, form, bean, "Skipped", "Text", false);

            var accessor = new ListAccessor(new SPSite("http://t").OpenWeb(), new XmlLogWriter());
            int created = 0;
            accessor.CreatedField += () => created++;
            SPList list = accessor.CreateList("メモ", "", true, SPListTemplateType.GenericList, form, bean);

            // Two rows have ConvertField set, Subject and the common data row. Skipped does not,
            // and so gets no field, as the Throws check confirms.
            Assert.Equal(2, created);
            Assert.Equal(SPFieldType.Text, list.Fields["Subject"].Type);
            Assert.Equal(SPFieldType.Text, list.Fields["Notesの作成者名(Author)"].Type);
            Assert.NotNull(list.Fields["Notesの文書ID(UNID)"]);
            Assert.Throws<ArgumentException>(() => list.Fields["Skipped"]);

            // A rich text field of the form, as MiviVio writes its type, becomes a multi-line field.
            AddField(ds, form, bean, "Body", "Composite", true);
            // Body is missing from the list, so UpdateList must add it, with the Composite type
            // giving a Note field.
            accessor.UpdateList("メモ", form, bean, "");
            Assert.Equal(SPFieldType.Note, new SPSite("http://t").OpenWeb().Lists["メモ"].Fields["Body"].Type);

            // The discussion update date column that is made here defaults to today.
            Assert.Equal("[today]", new ListFieldAccessor(list, new XmlLogWriter()).AddDiscussionUpdateDateField().DefaultValue);
        }

        [Fact]
        public void DesignReadersGiveNoNamesBeforeAFileIsLoaded()
        {
            Assert.Empty(new NotesViewReader().GetViewNames());
            Assert.Empty(new NotesFormReader().GetFormNames());
        }
    }
}
