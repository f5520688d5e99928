/*
 * Copies everything after the header of a color table record into a byte array. The length is the
 * record length minus the packed header size, and GetTable returns that array as it is.
 */
using System;
using System.Runtime.InteropServices;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDColorTable : CDRecord
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct Tag
        {
            public Native.LSIG Header;
        }

        private Tag tag;
        private byte[] bTable;

        internal CDColorTable(Items.Item item, IntPtr lpvRecord, Native.CDRecordType wRecordType, uint dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            this.tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
            // Only the bytes after the header are kept; the bitmap saver reads them as three bytes
            // per color.
            dwRecordLen -= (UInt32)Marshal.SizeOf(typeof(Tag));
            bTable = new byte[dwRecordLen];
            lpvRecord = new IntPtr(lpvRecord.ToInt64() + Marshal.SizeOf(typeof(Tag)));
            Marshal.Copy(lpvRecord, bTable, 0, bTable.Length);
        }

        internal virtual byte[] GetTable()
        {
            return bTable;
        }
    }
}
