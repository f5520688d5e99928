/*
 * Reads a reference list from the native library. GetValues fetches the entry count, then reads
 * each entry by index, and GetValue defers to the base class's GetFirstValue.
 */
using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.Documents;
using MOSSConverter.ConverterSchemas;

namespace MOSSConverter.MiviVio.Items
{
	public class RefListItem : Item
	{
		internal RefListItem(Document doc, ItemType wDataType, BLOCKID bidItem) : base(doc, wDataType, bidItem)
		{
		}		
		
		protected override object GetValue()
		{
			return GetFirstValue();
		}

		protected override object[] GetValues()
		{
			ushort usRLCount;
			
			ushort usReturn = ObtaNixNative.GetItemRefListCount(bidValue, out usRLCount);
			ObtaNixException.ThrowExceptionIfError(usReturn);
						
			string[] arrValues = new string[usRLCount];
			
			// A count of zero skips the loop and returns an empty array; a count of 3 fills slots
			// 0, 1 and 2 in order.
			for (ushort i=0; i<usRLCount; i++)
			{
				string strVal;
				
				usReturn = ObtaNixNative.GetItemRefListValue(bidValue, i, out strVal);
				ObtaNixException.ThrowExceptionIfError(usReturn);

				arrValues[i] = strVal;
			}

			return arrValues;
		}
	}
}
