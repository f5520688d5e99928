/*
 * Reads a text list item from native code as a string array: GetValues fetches the entry count,
 * then each string by index, while GetValue defers to the inherited GetFirstValue.
 */
namespace MOSSConverter.MiviVio.Items
{
	public class TextListItem : Item
	{
		#region *** constructors ***
		
		internal TextListItem(Documents.Document doc, ConverterSchemas.ItemType wDataType, Native.BLOCKID bidItem)
			: base(doc, wDataType, bidItem)
		{
		}

		#endregion
		
		#region *** protected methods ***

		protected override object GetValue()
		{
			return this.GetFirstValue();
		}

		protected override object[] GetValues()
		{
			ushort nCount;
			ushort result = Native.ObtaNixNative.GetItemTextListCount(bidValue, out nCount);
			ObtaNixException.ThrowExceptionIfError(result);
			string[] values = new string[nCount];
                 
			for(ushort i=0; i<nCount; i++)
			{
				string sValue;
				result = Native.ObtaNixNative.GetItemTextListValue(this.bidValue, i, out sValue);
				ObtaNixException.ThrowExceptionIfError(result);
				// Embedded NUL characters become CRLF line breaks, so a native value "a\0b" is
				// returned as "a", CRLF, "b".
				sValue = sValue.Replace("\0", "\r\n");
				values[i] = sValue;
			}

			return values;
		}

		#endregion
	}
}
