using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MOSSConverter.ConverterSchemas;
using Xunit;

namespace MOSSConverter.Tests
{
    [Collection("SharePointFarm")]
    public class SchemasTests
    {
        internal static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mossconv-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void XmlLogWriterLeavesOutLowerLevelsAndBalancesGroups()
        {
            LogWriter log = new XmlLogWriter();
            Assert.Throws<NullReferenceException>(() => log.OpenLogFile());
            log.LogFilePath = NewFolder();
            log.LogFileName = "log.xml";
            log.OutputLogLevel = LogWriter.LogLevel.Simple;
            log.OpenLogFile();
            Assert.True(log.IsOpened);
            log.WriteMossLogGroupEntryStartMessage(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Document, "from", "to");
            // A Normal group left out at Simple is not closed either.
            log.WriteNotesDocumentGroupEntryStartMessage(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.DocID, "doc", LogWriter.MessageLevel.None, "id");
            log.WriteNotesDocumentGroupEntryEndMessage(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.DocID);
            log.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.List, "a", "b", LogWriter.MessageLevel.Error, "E1", "kept");
            log.WriteEntry(LogWriter.LogLevel.Normal, LogWriter.LogMessageType.List, "a", "b", LogWriter.MessageLevel.Information, "I1", "dropped");
            log.WriteMossLogGroupEntryEndMessage(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Document);
            log.WriteEntry(LogWriter.LogLevel.Simple, LogWriter.LogMessageType.Others, "c", "d", LogWriter.MessageLevel.Warning, "W1", "after");
            log.CloseLogFile();

            XDocument doc = XDocument.Load(Path.Combine(log.LogFilePath, "log.xml"));
            Assert.Equal("MOSSConverterLog", doc.Root.Name.LocalName);
            XElement group = doc.Root.Element("DetailGroup");
            Assert.Equal(new[] { "kept" }, group.Elements("LogMessage").Select(e => e.Value));
            Assert.Equal("E", (string)group.Element("LogMessage").Attribute("MsgLevel"));
            Assert.Equal(new[] { "after" }, doc.Root.Elements("LogMessage").Select(e => e.Value));
        }

        [Fact]
        public void ProfileEditsThatFailedToBeWrittenAreWrittenByTheNextSave()
        {
            string file = Path.Combine(NewFolder(), "p", "convertSetting.xml");
            OSSConvertEntryDataStore.Load(file);
            OSSConvertEntryDataSet.ConvertEntryListRow entry = OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertEntryList.NewConvertEntryListRow();
            entry.SpsSiteURL = "http://t";
            OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertEntryList.AddConvertEntryListRow(entry);
            // The profile folder is missing, so the first write fails.
            Assert.ThrowsAny<IOException>(() => OSSConvertEntryDataStore.Save(file));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            OSSConvertEntryDataStore.Save(file);
            OSSConvertEntryDataStore.ReLoad(file);
            Assert.Equal("http://t", OSSConvertEntryDataStore.ConvertEntryDataSet.ConvertEntryList[0].SpsSiteURL);
        }

        [Fact]
        public void ProfileRoundTripKeepsRelationsAndKeys()
        {
            OSSConvertEntryDataSet ds = new OSSConvertEntryDataSet();
            OSSConvertEntryDataSet.ConvertEntryListRow entry = ds.ConvertEntryList.NewConvertEntryListRow();
            entry.SpsSiteURL = "http://localhost/sites/a";
            ds.ConvertEntryList.AddConvertEntryListRow(entry);
            OSSConvertEntryDataSet.ConvertFormListRow form = ds.ConvertFormList.NewConvertFormListRow();
            form.NtsFormName = "Main";
            form.SetParentRow(entry);
            ds.ConvertFormList.AddConvertFormListRow(form);
            OSSConvertEntryDataSet.ConvertDocumentFieldListRow field = ds.ConvertDocumentFieldList.NewConvertDocumentFieldListRow();
            field.NtsDocField = "Subject";
            field.SetParentRow(form);
            ds.ConvertDocumentFieldList.AddConvertDocumentFieldListRow(field);
            OSSConvertEntryDataSet.ConvertViewListRow view = ds.ConvertViewList.NewConvertViewListRow();
            view.NtsViewName = "All";
            view.SetParentRow(form);
            ds.ConvertViewList.AddConvertViewListRow(view);

            string file = Path.Combine(NewFolder(), "convertSetting.xml");
            OSSConvertEntryDataStore.Load(file);
            OSSConvertEntryDataStore.ConvertEntryDataSet.Merge(ds);
            OSSConvertEntryDataStore.Save(file);
            OSSConvertEntryDataStore.ReLoad(file);

            OSSConvertEntryDataSet back = OSSConvertEntryDataStore.ConvertEntryDataSet;
            Assert.Equal("http://localhost/sites/a", back.ConvertEntryList[0].SpsSiteURL);
            Assert.False(back.ConvertEntryList[0].Enabled);
            OSSConvertEntryDataSet.ConvertFormListRow form2 = back.ConvertFormList.FindByFormID(form.FormID);
            Assert.Equal("Main", form2.NtsFormName);
            Assert.Equal("Subject", form2.GetConvertDocumentFieldListRows().Single().NtsDocField);
            Assert.Equal("All", form2.GetConvertViewListRows().Single().NtsViewName);
            Assert.NotNull(back.ConvertDocumentFieldList.FindByFormIDFieldID(form.FormID, field.FieldID));
            Assert.NotNull(back.ConvertViewList.FindByFormIDViewID(form.FormID, view.ViewID));

            OSSConvertEntryDataSet.ConvertFormListRow second = back.ConvertFormList.NewConvertFormListRow();
            back.ConvertFormList.AddConvertFormListRow(second);
            Assert.NotEqual(form2.FormID, second.FormID);
        }
    }
}
