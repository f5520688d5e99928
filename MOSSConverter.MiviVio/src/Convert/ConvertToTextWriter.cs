/*
 * Writes a plain-text dump of a database to the TextWriter given at construction. Overrides of
 * NotesRecursiver receive the database and its design and data document collections. DumpDatabase
 * writes one line per database property. The two collection overrides each write a heading, then
 * pass each document to DumpDocumentCollection together with the matching per-document method.
 * Each document prints its metadata after a dashed separator, followed by its items and their
 * values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MOSSConverter.MiviVio.Convert;

namespace MOSSConverter.MiviVio.Convert
{
    public class ConvertToTextWriter : NotesRecursiver
    {
        /// <summary>
        /// The writer belongs to the caller: nothing here flushes or closes it, which is why
        /// Initialize and Cleanup are empty.
        /// </summary>
        protected TextWriter writer;

        public ConvertToTextWriter(string sServerName, string sDatabasePath, TextWriter writer)
            : base(sServerName, sDatabasePath)
        {
            this.writer = writer;
        }

        protected override void Initialize()
        {
        }

        protected override void Cleanup()
        {
        }

        protected override void DumpDatabase(Databases.Database db)
        {
            writer.WriteLine("Database::Categories = " + db.Categories);
            writer.WriteLine("Database::DatabasePath = " + db.DatabasePath);
            writer.WriteLine("Database::DesignClass = " + db.DesignClass);
            writer.WriteLine("Database::FullPath = " + db.FullPath);
            writer.WriteLine("Database::ServerName = " + db.ServerName);
            writer.WriteLine("Database::TemplateClass = " + db.TemplateClass);
            writer.WriteLine("Database::Title = " + db.Title);
        }

        protected override void DumpDesignDocumentCollection(Documents.DocumentCollection docs, LogHelper hlp)
        {
            writer.WriteLine("Database::Designs");
            // The delegate picks which per-document writer runs for each document, so design and
            // data documents can be formatted separately, though both print the same fields.
            DumpDocumentCollection(docs, new DumpDocumentDelegate(this.DumpDesignDocument), hlp);
        }

        protected override void DumpDataDocumentCollection(Documents.DocumentCollection docs, LogHelper hlp)
        {
            writer.WriteLine("Database::Documents");
            DumpDocumentCollection(docs, new DumpDocumentDelegate(this.DumpDataDocument), hlp);
        }

        protected virtual void DumpDesignDocument(Documents.Document doc, LogHelper hlp)
        {
            writer.WriteLine("------------------------------------------------------------");
            writer.WriteLine("Document::Author = " + doc.Author);
            writer.WriteLine("Document::Accessed = " + doc.Accessed.ToString());
            writer.WriteLine("Document::Created = " + doc.Created.ToString());
            writer.WriteLine("Document::Modified = " + doc.Modified.ToString());
            writer.WriteLine("Document::ParentUNID = " + doc.ParentUNID);
            writer.WriteLine("Document::Type = " + doc.Type.ToString());
            writer.WriteLine("Document::UNID = " + doc.UNID);
            writer.WriteLine("Document::UpdatedBy = " + doc.UpdatedBy);
            writer.WriteLine("Document::Title = " + doc.Title);

            DumpItemCollection(doc.Items);
        }

        protected virtual void DumpDataDocument(Documents.Document doc, LogHelper hlp)
        {
            writer.WriteLine("------------------------------------------------------------");
            writer.WriteLine("Document::Author = " + doc.Author);
            writer.WriteLine("Document::Accessed = " + doc.Accessed.ToString());
            writer.WriteLine("Document::Created = " + doc.Created.ToString());
            writer.WriteLine("Document::Modified = " + doc.Modified.ToString());
            writer.WriteLine("Document::ParentUNID = " + doc.ParentUNID);
            writer.WriteLine("Document::Type = " + doc.Type.ToString());
            writer.WriteLine("Document::UNID = " + doc.UNID);
            writer.WriteLine("Document::UpdatedBy = " + doc.UpdatedBy);
            writer.WriteLine("Document::Title = " + doc.Title);

            DumpItemCollection(doc.Items);
        }

        /// <summary>
        /// Items are written in collection order; an item with no values writes only its three
        /// header lines.
        /// </summary>
        protected virtual void DumpItemCollection(ICollection<Items.Item> items)
        {
            foreach (Items.Item item in items)
            {
                writer.WriteLine("Item::Name = " + item.Name);
                // Prints both the stored item type and the runtime class of the Item object,
                // showing which Item subclass produced the values.
                writer.WriteLine("Item::Type = " + item.Type.ToString() + "," + item.GetType().ToString());
                writer.WriteLine("Item::Flags = " + item.Flags.ToString());

                foreach (object value in item.Values)
                {
                    string str = value.ToString();
                    // Values are cut to their first 85 characters, so a 200-character value prints
                    // 85 characters and shorter ones print whole.
                    if (str.Length > 85)
                        str = str.Substring(0, 85);
                    writer.WriteLine("Item::Value = " + str);
                }
            }
        }
    }
}
