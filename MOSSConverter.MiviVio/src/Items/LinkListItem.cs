/*
 * Reads a link-list item's strings through native calls, fetching the entry count first and then
 * each entry by index, turning any error status into an exception.
 */
using MOSSConverter.MiviVio.Native;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MiviVio.Documents;

namespace MOSSConverter.MiviVio.Items
{
	public class LinkListItem : Item
	{
		internal LinkListItem(Document doc, ItemType wDataType, BLOCKID bidItem)
			: base(doc, wDataType, bidItem) { }

		protected override object GetValue()
		{
			return GetFirstValue();
		}

		protected override object[] GetValues()
		{
			ushort cValues;
			ushort wStatus = ObtaNixNative.GetItemLinkListCount(bidValue, out cValues);
			ObtaNixException.ThrowExceptionIfError(wStatus);

			// Sized from the reported count, so a count of zero yields an empty array rather than
			// null.
			string[] links = new string[cValues];
			for (ushort i = 0; i < cValues; i++)
			{
				string str;
				wStatus = ObtaNixNative.GetItemLinkListValue(bidValue, i, out str);
				ObtaNixException.ThrowExceptionIfError(wStatus);
				links[i] = str;
			}
			return links;
		}
	}
}
