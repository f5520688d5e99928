/*
 * Holds one metafile segment's bytes. The constructor reads the packed header and copies the
 * DataSize bytes that follow it into an array, which GetData returns. SegSize is read but not used
 * here.
 */
using System;
using System.Runtime.InteropServices;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDWinMetaSegment : CDRecord
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct Tag
        {
            public Native.LSIG Header;
            public ushort DataSize;
            public ushort SegSize;
        }
        private Tag tag;
        private byte[] bData;

        internal CDWinMetaSegment(Items.Item item, IntPtr lpvRecord, Native.CDRecordType wRecordType, uint dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
            bData = new byte[tag.DataSize];
            // Pack = 1 makes Marshal.SizeOf the exact header length, so the copy begins right
            // after the header.
            lpvRecord = new IntPtr(lpvRecord.ToInt64() + Marshal.SizeOf(typeof(Tag)));
            Marshal.Copy(lpvRecord, bData, 0, bData.Length);
        }

        internal virtual byte[] GetData()
        {
            return bData;
        }
    }
}
