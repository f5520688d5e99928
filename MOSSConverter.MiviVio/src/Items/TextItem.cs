/*
 * Reads a text item's string through a native call bounded by the stored value length, and exposes
 * it either as one value or as a one-element list.
 */
using System;
using MOSSConverter.MiviVio.Native;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MiviVio.Documents;

namespace MOSSConverter.MiviVio.Items
{
	public class TextItem : Item
	{
		internal TextItem(Document doc, ItemType wDataType, BLOCKID bidItem) :
			base(doc, wDataType, bidItem) { }

		protected override object GetValue()
		{
			string str;
			ushort wStatus = ObtaNixNative.GetItemTextValue(bidValue, dwValueLen, out str);
			ObtaNixException.ThrowExceptionIfError(wStatus);
			// Embedded null characters become line breaks, so "a\0b" reads back as "a\r\nb".
			str = str.Replace("\0", "\r\n");
			return str;
		}

		protected override object[] GetValues()
		{
			string str = Value as string;
			if (str == null) { return new string[0]; }
			return new string[] { str };
		}
	}
}
