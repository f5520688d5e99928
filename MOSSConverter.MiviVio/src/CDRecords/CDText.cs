/*
 * Holds one text run. The header gives the font identifier, and the string after the header is
 * read once in the constructor with NULs turned into line breaks. FontColor and FontInfo resolve
 * the font identifier again on every read.
 */
using System;
using MOSSConverter.MiviVio.Native;
using System.Runtime.InteropServices;
using System.Drawing;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDText : CDRecord
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        internal struct Tag
        {
            public WSIG Header;
            public UInt32 FontID;
        }

        private Tag tag;
        private string sText;

        internal CDText(MOSSConverter.MiviVio.Items.Item item, IntPtr lpvRecord, CDRecordType wRecordType, UInt32 dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
            UInt32 dwTagSize = (UInt32)Marshal.SizeOf(typeof(Tag));
            // Subtracting the header size gives the text length, clamped to 0 when the record is
            // no longer than the header.
            dwRecordLen = (dwRecordLen > dwTagSize) ? dwRecordLen - dwTagSize : 0;

            UInt16 wError = ObtaNixNative.GetCDRecordString(lpvRecord, dwTagSize, dwRecordLen, out sText);
            ObtaNixException.ThrowExceptionIfError(wError);
            sText = sText.Replace("\0", "\r\n");
        }

        public Color FontColor
        {
            get
            {
                // The native lookup yields a palette index for the font, and ColorPallet then maps
                // that index to a Color.
                byte bColorNumber = ObtaNixNative.GetFontColor(tag.FontID);
                return ColorPallet[bColorNumber];
            }
        }

        public Fonts.FontInfo FontInfo
        {
            get
            {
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
