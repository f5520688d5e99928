/*
 * Marshals the fixed header of this record type into Tag once in the constructor and exposes its
 * version and signature fields unchanged; no bytes after the header are read.
 */
using System;
using System.Runtime.InteropServices;
using MOSSConverter.MiviVio.Native;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDEnd : CDRecord
    {
        /// <summary>
        /// Pack = 1 keeps the fields byte-adjacent, so the struct matches the record bytes with no
        /// padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        internal struct Tag
        {
            public BSIG Header;
            public UInt16 Version;
            public UInt16 Signature;
        }

        private Tag tag;

        internal CDEnd(MOSSConverter.MiviVio.Items.Item item, IntPtr lpvRecord, CDRecordType wRecordType, UInt32 dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
        }

        public UInt16 Version
        {
            get
            {
                return tag.Version;
            }
        }

        public UInt16 Signature
        {
            get
            {
                return tag.Signature;
            }
        }
    }
}
