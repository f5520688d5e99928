/*
 * Wraps a data document and reads its "Form" item as text; construction is passed straight to the
 * base document.
 */
using System;

using MOSSConverter.ConverterSchemas;
using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.Items;
using MOSSConverter.MiviVio.CDRecords;
using MOSSConverter.MiviVio.Databases;

namespace MOSSConverter.MiviVio.Documents
{
	/// <summary>
    /// A standard data document.
	/// </summary>
	public class DataDocument : Document
	{
        internal DataDocument(Database db, IntPtr hNote, DocumentType wType)
            : base(db, hNote, wType)
        {
        }

		public string Form
		{
			get
			{
				Item item = GetItem("Form");
				// A missing item yields null, while a present item whose value is not a string
				// throws InvalidCastException on the cast.
				if(item == null) return null;
				else return (string)(item.Value);
			}
		}
	}
}
