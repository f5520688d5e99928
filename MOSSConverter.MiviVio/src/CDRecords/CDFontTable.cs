/*
 * Reads a font table record into a map from face ID to face name. The packed header is followed by
 * Fonts entries of 34 bytes each. For every entry, the native helpers read the ID byte at offset 0
 * and a face string of up to 32 bytes at offset 2, and the pointer then moves 34 bytes on.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDFontTable : CDRecord
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct Tag
        {
            public Native.WSIG Header;
            public UInt16 Fonts;
        }
        private Tag tag;
        private Dictionary<int, string> dicFontFace;

        internal CDFontTable(Items.Item item, IntPtr lpvRecord, Native.CDRecordType wRecordType, uint dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
            IntPtr lpc = new IntPtr(lpvRecord.ToInt64() + Marshal.SizeOf(typeof(Tag)));
            dicFontFace = new Dictionary<int, string>();
            for (int i = 0; i < tag.Fonts; i++)
            {
                byte bID;
                UInt16 sts = Native.ObtaNixNative.GetCDRecordByte(lpc, 0, out bID);
                // Any non-zero status throws and stops the constructor, so no partial table is
                // kept.
                ObtaNixException.ThrowExceptionIfError(sts);
                string sFace;
                sts = Native.ObtaNixNative.GetCDRecordSZString(lpc, 2, 32, out sFace);
                ObtaNixException.ThrowExceptionIfError(sts);
                // Add throws if two entries share an ID.
                dicFontFace.Add(bID, sFace);
                lpc = new IntPtr(lpc.ToInt64() + 34);
            }
        }

        public IDictionary<int, string> FontFaces
        {
            get { return dicFontFace; }
        }
    }
}
