/*
 * Reads a begin record from rich-text data. The base CDRecord keeps the pointer, type and length,
 * and the constructor copies the fixed header, version and signature into a managed struct that
 * the properties return.
 */
using System;
using System.Runtime.InteropServices;
using MOSSConverter.MiviVio.Items;
using MOSSConverter.MiviVio.Native;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDBegin : CDRecord
    {
        /// <summary>
        /// Pack = 1 matches the unpadded record bytes, because padding would shift where Version
        /// and Signature are read from.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct Tag
        {
            public BSIG Header;
            public ushort Version;
            public ushort Signature;
        }

        /// <summary>
        /// The actual structure.
        /// </summary>
        CDBegin.Tag tag;

        internal CDBegin(Item item, IntPtr lpvRecord, CDRecordType wRecordType, uint dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            this.tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
        }

        public ushort Version
        {
            get { return tag.Version; }
        }

        public ushort Signature
        {
            get { return tag.Signature; }
        }
    }
}
