/*
 * An Item subclass that returns null for its single value and delegates multi-value reads to
 * GetValueValues.
 */
using SchemaTypes = MOSSConverter.ConverterSchemas;
using MOSSConverter.MiviVio.Documents;
using MOSSConverter.MiviVio.Native;

namespace MOSSConverter.MiviVio.Items
{
	public class UnknownItem : Item
	{
		internal UnknownItem(Document doc, SchemaTypes.ItemType wDataType, BLOCKID bidItem) :
			base(doc, wDataType, bidItem)
		{
		}

		protected override object GetValue()
		{
			// Callers asking for a single value receive null.
			return null;
		}

		protected override object[] GetValues()
		{
			return this.GetValueValues();
		}
	}
}
