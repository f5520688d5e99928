/*
 * Item subclass whose single value is a formula string read from the native library through
 * bidValue. Each native status code goes to ObtaNixException.ThrowExceptionIfError before
 * strRetVal is returned.
 */
using MOSSConverter.MiviVio.Documents;
using MOSSConverter.MiviVio.Native;
using MOSSConverter.ConverterSchemas;

namespace MOSSConverter.MiviVio.Items
{
	public class FormulaItem : Item
	{
		internal FormulaItem(Document doc, ItemType wDataType, BLOCKID bidItem) : base(doc, wDataType, bidItem)
		{
		}

		protected override object GetValue()
		{
			string strRetVal;

			ushort usReturn = ObtaNixNative.GetItemFormulaValue(bidValue, out strRetVal);
			ObtaNixException.ThrowExceptionIfError(usReturn);

			return strRetVal;
		}

		/// <summary>
		/// The multi-value form is left to the base class's GetValueValues.
		/// </summary>
		protected override object[] GetValues()
		{
			return GetValueValues();
		}
	}
}
