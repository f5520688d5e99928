/*
 * Wraps one CDButton record. The fixed header is marshalled from the record pointer into Tag, and
 * the text that follows the header is read once in the constructor through the native string
 * reader. Flags and the font identifier come straight from the header. FontColor and FontInfo
 * resolve the font identifier again on every read.
 */
using System;
using System.Runtime.InteropServices;
using MOSSConverter.MiviVio.Native;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDButton : CDRecord
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        internal struct Tag
        {
            public WSIG Header;
            public FlagEnum Flags;
            public UInt16 Width;
            public UInt16 Height;
            public UInt16 Lines;
            public UInt32 FontID;
        }

        [Flags]
        public enum FlagEnum : ushort
        {
            UNUSED = 0x0000,
            RUNFLAG_SCRIPT = 0x0001,
            RUNFLAG_NOWRAP = 0x0002,
            RUNFLAG_RTL = 0x0100,
            RUNFLAG_FIXED = 0x0200,
            RUNFLAG_MINIMUM = 0x0400,
            RUNFLAG_CONTENT = 0x0800,
            RUNFLAG_PROPORTIONAL = 0x4000,
            FOCUS_ON = 0x8000,
            EDGE_ROUNDED = 0x1000,
            EDGE_SQUARE = 0x2000,
        }

        private Tag tag;
        private string sText;

        internal CDButton(Items.Item item, IntPtr lpvRecord, CDRecordType wRecordType, UInt32 dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
            // The text starts right after the packed header, so the header size is both the read
            // offset and the amount taken off the record length; a record no longer than the
            // header leaves a length of 0.
            UInt32 dwHeaderLen = (UInt32)Marshal.SizeOf(typeof(Tag));
            dwRecordLen = (dwRecordLen > dwHeaderLen) ? dwRecordLen - dwHeaderLen : 0;

            UInt16 wError = ObtaNixNative.GetCDRecordString(lpvRecord, dwHeaderLen, dwRecordLen, out sText);
            ObtaNixException.ThrowExceptionIfError(wError);
            // Embedded NUL characters become line breaks, so "OK\0Cancel" is stored as two lines.
            sText = sText.Replace("\0", "\r\n");
        }

        public FlagEnum Flags
        {
            get
            {
                return tag.Flags;
            }
        }

        public System.Drawing.Color FontColor
        {
            get
            {
                // The native call maps the font identifier to a palette index, which then selects
                // the colour from ColorPallet.
                byte bColorNumber = ObtaNixNative.GetFontColor(tag.FontID);
                return ColorPallet[bColorNumber];
            }
        }

        public Fonts.FontInfo FontInfo
        {
            get
            {
                // A new FontInfo is built on every read from the owning document and the font
                // identifier.
                return new Fonts.FontInfo(Item.Document, tag.FontID);
            }
        }

        public string Text
        {
            get
            {
                return sText;
            }
        }

    }
}
