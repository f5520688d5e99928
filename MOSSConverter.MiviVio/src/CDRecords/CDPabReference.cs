using System;
using System.Runtime.InteropServices;

using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.Items;

namespace MOSSConverter.MiviVio.CDRecords
{
	/*
	 * Structure returned by CDRecords for pabreference elements
	 */
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	struct PabReferenceTag  
	{
		public BSIG Header;                         // TYPE and length of substructure information
	    public ushort PABID;						// PABID of PAB style representing this element
	}

	/// <summary>
    /// Converter-Specific record describing the Paragraph Attribute bundle to use.
	/// </summary>
    public class CDPabReference : CDRecord
    {
        PabReferenceTag tag;
        internal CDPabReference(Item item, IntPtr lpvRecord, CDRecordType wRecordType, uint dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            // Only the PAB id is kept; the definition is looked up when it is needed.
            tag = (PabReferenceTag)Marshal.PtrToStructure(lpvRecord, typeof(PabReferenceTag));
        }

        public CDPabDefinition GetPabDefinition()
        {
            // PAB definitions are stored on the root composite item, so this record's item must be
            // a CompositeItem or the cast throws.
            CompositeItem root = ((CompositeItem)Item).RootItem;
            CDPabDefinition pab;
            // Returns null when no definition with this id has been collected, never throws.
            if (!root.PabDefinitions.TryGetValue(tag.PABID, out pab))
            {
                pab = null;
            }
            return pab;
        }
    }
}
