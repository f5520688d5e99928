/*
 * Reads a single numeric item value from native code: GetValue fetches one double through the
 * item's bidValue handle and checks the returned status, while GetValues hands off to the
 * inherited GetValueValues.
 */
namespace MOSSConverter.MiviVio.Items
{
	public class NumberItem : Item
	{
		#region *** constructors ***
		
		internal NumberItem(Documents.Document doc, ConverterSchemas.ItemType wDataType, Native.BLOCKID bidItem)
			: base(doc, wDataType, bidItem)
		{
		}

		#endregion
	
		#region *** protected methods ***

		protected override object GetValue()
		{
			double dValue;
			ushort result = Native.ObtaNixNative.GetItemNumberValue(this.bidValue, out dValue);
			ObtaNixException.ThrowExceptionIfError(result);

			return dValue;
		}

		protected override object[] GetValues()
		{
			return this.GetValueValues();
		}

		#endregion
	}
}
