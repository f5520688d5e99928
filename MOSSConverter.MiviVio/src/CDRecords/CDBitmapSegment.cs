/*
 * Holds one bitmap segment's pixel data. The constructor reads the packed header and copies the
 * DataSize bytes that directly follow it in native memory into a managed array, which GetData
 * hands out for decoding.
 */
using System;
using System.Runtime.InteropServices;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDBitmapSegment : CDRecord
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct Tag
        {
            public Native.LSIG Header;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public UInt32[] Tumbler;
            public UInt16 ScanlineCount;
            public UInt16 DataSize;
        }
        private Tag tag;
        private byte[] bData;

        internal CDBitmapSegment(Items.Item item, IntPtr lpvRecord, Native.CDRecordType wRecordType, uint dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
            bData = new byte[tag.DataSize];
            // With Pack = 1, Marshal.SizeOf gives the exact header length, so the copy starts at
            // the first byte after the header.
            lpvRecord = new IntPtr(lpvRecord.ToInt64() + Marshal.SizeOf(typeof(Tag)));
            Marshal.Copy(lpvRecord, bData, 0, bData.Length);
        }

        internal virtual byte[] GetData()
        {
            return bData;
        }
    }
}
