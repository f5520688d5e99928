/*
 * Marshals the graphic record header once in the constructor and turns its destination size into
 * pixels on demand. Size uses the stored values directly when the header version and flag say they
 * are already pixels; otherwise it converts them from twips at 96 pixels per inch. IsResize
 * reports whether the resize field is nonzero.
 */
using System;
using MOSSConverter.MiviVio.Native;
using System.Runtime.InteropServices;
using System.Drawing;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDGraphic : CDRecord
    {
        public enum VersionEnum : byte
        {
            VERSION1 = 0,
            VERSION2 = 1,
            VERSION3 = 2,
        }

        [Flags]
        public enum FlagEnum : byte
        {
            DESTSIZE_IS_PIXELS = 0x01,
            SPANSLINES = 0x02,
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        internal struct Tag
        {
            public LSIG Header;
            public RECTSIZE DestSize;
            public RECTSIZE CropSize;
            public CROPRECT CropOffset;
            public UInt16 fResize;
            public VersionEnum Version;
            public FlagEnum bFlags;
            public UInt16 wReserved;
        }

        private Tag tag;

        internal CDGraphic(MOSSConverter.MiviVio.Items.Item item, IntPtr lpvRecord, CDRecordType wRecordType, UInt32 dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
        }

        public virtual bool IsResize
        {
            get
            {
                // Any nonzero value counts as true, not only 1.
                return tag.fResize != 0;
            }
        }

        public virtual Size Size
        {
            get
            {
                Size sz;
                // From VERSION3 on the destination size may be stored in pixels; the flag is
                // ignored for older versions.
                if (tag.Version >= VersionEnum.VERSION3 && (tag.bFlags & FlagEnum.DESTSIZE_IS_PIXELS) != 0)
                {
                    sz = new Size(tag.DestSize.width, tag.DestSize.height);
                }
                else
                {
                    // Twips to pixels at 96 per inch, using integer division that truncates: a
                    // width of 2880 twips gives 2880 * 96 / 1440 = 192 pixels, and 100 twips gives
                    // 6, not 6.67.
                    int width = tag.DestSize.width * 96 / 1440;
                    int height = tag.DestSize.height * 96 / 1440;
                    sz = new Size(width, height);
                }

                return sz;
            }
        }
    }
}
