/*
 * Item subclass that reads its value as text and uses the base class's GetValueValues for multiple
 * values.
 */
using MOSSConverter.MiviVio.Documents;
using MOSSConverter.MiviVio.Native;
using MOSSConverter.ConverterSchemas;

namespace MOSSConverter.MiviVio.Items
{
	public class UnexpectedItem : Item
	{
		internal UnexpectedItem(Document doc, ItemType wDataType, BLOCKID bidItem) : base(doc, wDataType, bidItem)
		{
		}		

		protected override object GetValue()
		{
			string value = GetTextValue();

			// Empty text means no value, so callers get null rather than "".
			if (value.Length == 0)
			{
				value = null;
			}

			return value;
		}

		protected override object[] GetValues()
		{
			return GetValueValues();
		}
	}
}
