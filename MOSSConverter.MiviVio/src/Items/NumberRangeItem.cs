/*
 * Exposes a numeric range item as a list of doubles read from native code: GetValues asks for the
 * entry count, then fetches each entry by index, and GetValue defers to the inherited
 * GetFirstValue.
 */
namespace MOSSConverter.MiviVio.Items
{
	public class NumberRangeItem : Item
	{
		#region *** constructors ***
		
		internal NumberRangeItem(Documents.Document doc, ConverterSchemas.ItemType wDataType, Native.BLOCKID bidItem)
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
			ushort result = Native.ObtaNixNative.GetItemNumberRangeCount(bidValue, out nCount);
			ObtaNixException.ThrowExceptionIfError(result);
			// The array is sized from the native count, so a count of zero gives an empty array
			// and the loop never runs.
			object[] values = new object[nCount];
			
			for(ushort i=0; i<nCount; i++)
			{
				double dValue;
				result = Native.ObtaNixNative.GetItemNumberRangeValue(this.bidValue, i, out dValue);
				ObtaNixException.ThrowExceptionIfError(result);
				values[i] = dValue;
			}

			return values;
		}

		#endregion
	}
}
