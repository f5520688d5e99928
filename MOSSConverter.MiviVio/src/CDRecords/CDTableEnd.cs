/*
 * Marshals the fixed header of this record type, including a spare 32-bit field, into Tag in the
 * constructor; the class adds no public members, so callers use it only through what CDRecord
 * provides.
 */
using System;
using System.Runtime.InteropServices;
using MOSSConverter.MiviVio.Native;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDTableEnd : CDRecord
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        internal struct Tag
        {
            public BSIG Header;
            public UInt32 Spare;
        }

        private Tag tag;

        internal CDTableEnd(MOSSConverter.MiviVio.Items.Item item, IntPtr lpvRecord, CDRecordType wRecordType, UInt32 dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
        }
    }
}
