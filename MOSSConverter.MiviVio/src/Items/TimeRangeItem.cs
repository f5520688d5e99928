using System;
using MOSSConverter.MiviVio.Documents;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MiviVio.Native;

namespace MOSSConverter.MiviVio.Items
{
	/// <summary>
	/// Provides basic handling of a TIMERANGE item.
	/// </summary>
	public class TimeRangeItem : Item
	{
		/// <summary>
		/// This constructor must be used by derived classes.
		/// </summary>
		internal TimeRangeItem(Document doc, ItemType wDataType, BLOCKID bidItem)
			: base(doc, wDataType, bidItem)
		{
		}

		/// <summary>
		/// Gets the (first value, if multi-value) TIMERANGE value of a TIMDATA_PAIR or TIMERANGE item.
		/// If the TIMERANGE is empty, it returns null.
		/// </summary>
		protected override object GetValue()
		{
			return GetFirstValue();
		}

		/// <summary>
		/// Gets the value(s) (as an array) of a TIMEDATA_PAIR or TIMERANGE item.
		/// </summary>
		protected override object[] GetValues()
		{
			ushort nCount;
			ushort wResult = ObtaNixNative.GetItemTimeRangeCount(bidValue, out nCount);
			ObtaNixException.ThrowExceptionIfError(wResult);

			// The array keeps one slot per native entry, so indexes line up with the native value
			// positions.
			object[] avValue = new object[nCount];
			for (ushort w = 0; w < nCount; w++)
			{
				string strValue;
				wResult = ObtaNixNative.GetItemTimeRangeValue(bidValue, w, out strValue);
				ObtaNixException.ThrowExceptionIfError(wResult);
				// An empty string marks an empty range entry and leaves a null slot instead of
				// being parsed.
				if (strValue.Length > 0)
				{
					// DateTime.Parse uses the current culture and throws FormatException on text
					// it cannot read.
					avValue[w] = DateTime.Parse(strValue);
				}
				else
				{
					avValue[w] = null;
				}
			}
			return avValue;
		}
	}
}
