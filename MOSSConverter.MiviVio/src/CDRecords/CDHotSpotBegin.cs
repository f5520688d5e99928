/*
 * Decodes a hot-spot header and, in the constructor, turns the data after it into the string array
 * held in Texts. A chain of checks picks one decoding per record, and the first match wins. No
 * data, an active object, OLE rich text or the ACTION flag give an empty array. SCRIPT gives one
 * string, FORMULA or a button type gives one formula text, FILE gives NUL-separated parts, and
 * anything else gives one string. Type and flags are exposed as read.
 */
using System;
using System.Runtime.InteropServices;
using MOSSConverter.MiviVio.Native;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDHotSpotBegin : CDRecord
    {
        public enum TypeEnum : ushort
        {
            POPUP = 1,
            HOTREGION = 2,
            BUTTON = 3,
            FILE = 4,
            SECTION = 7,
            ANY = 8,
            HOTLINK = 11,
            BUNDLE = 12,
            V4_SECTION = 13,
            SUBFORM = 14,
            ACTIVEOBJECT = 15,
            OLERICHTEXT = 18,
            EMBEDDEDVIEW = 19,
            EMBEDDEDFPANE = 20,
            EMBEDDEDNAV = 21,
            MOUSEOVER = 22,
            FILEUPLOAD = 24,
            EMBEDDEDOUTLINE = 27,
            EMBEDDEDCTL = 28,
            EMBEDDEDCALENDARCTL = 30,
            EMBEDDEDSCHEDCTL = 31,
            RCLINK = 32,
            EMBEDDEDEDITCTL = 34,
            CONTACTLISTCTL = 36,
        }

        [Flags]
        public enum FlagEnum : uint
        {
            BEGIN = 0x00000001,
            END = 0x00000002,
            BOX = 0x00000004,
            NOBORDER = 0x00000008,
            FORMULA = 0x00000010,
            MOVIE = 0x00000020,
            IGNORE = 0x00000040,
            ACTION = 0x00000080,
            SCRIPT = 0x00000100,
            INOTES = 0x00001000,
            ISMAP = 0x00002000,
            INOTES_AUTO = 0x00004000,
            ISMAP_INPUT = 0x00008000,
            SIGNED = 0x00010000,
            ANCHOR = 0x00020000,
            COMPUTED = 0x00040000,
            TEMPLATE = 0x00080000,
            HIGHLIGHT = 0x00100000,
            EXTACTION = 0x00200000,
            NAMEDELEM = 0x00400000,
            WEBJAVASCRIPT = 0x00800000,
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        internal struct Tag
        {
            public WSIG Header;
            public TypeEnum Type;
            public FlagEnum Flags;
            public UInt16 DataLength;
        }

        private Tag tag;
        private string[] sTexts;

        internal CDHotSpotBegin(MOSSConverter.MiviVio.Items.Item item, IntPtr lpvRecord, CDRecordType wRecordType, UInt32 dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
            UInt32 dwHeaderLen = (UInt32)Marshal.SizeOf(typeof(Tag));
            dwRecordLen = (dwRecordLen > dwHeaderLen) ? dwRecordLen - dwHeaderLen : 0;
            // The data length is clamped to what the record holds: a header claiming 50 bytes in a
            // record with 30 bytes after the header reads only 30.
            UInt32 dwDataLen = Math.Min(tag.DataLength, dwRecordLen);

            // Every exit from the constructor assigns sTexts, so Texts is never null, and the
            // early returns use an empty array.
            if (tag.DataLength == 0)
            {
                sTexts = new string[0];
                return;
            }

            // These payloads are not decoded; they yield an empty array even though DataLength is
            // nonzero.
            if (tag.Type == TypeEnum.ACTIVEOBJECT)
            {
                sTexts = new string[0];
                return;
            }

            if (tag.Type == TypeEnum.OLERICHTEXT)
            {
                sTexts = new string[0];
                return;
            }

            if ((tag.Flags & FlagEnum.ACTION) != 0)
            {
                sTexts = new string[0];
                return;
            }

            string sSource;

            // Checked before FORMULA, so a record with both flags is read as plain text, with
            // embedded NULs turned into line breaks.
            if ((tag.Flags & FlagEnum.SCRIPT) != 0)
            {
                UInt16 wError = ObtaNixNative.GetCDRecordString(lpvRecord, dwHeaderLen, dwDataLen, out sSource);
                ObtaNixException.ThrowExceptionIfError(wError);
                sSource = sSource.Replace("\0", "\r\n");
                sTexts = new string[] { sSource };
                return;
            }

            if ((tag.Flags & FlagEnum.FORMULA) != 0 || tag.Type == TypeEnum.BUTTON)
            {
                // Unlike the string reads, this call is passed only the start offset and not the
                // clamped length dwDataLen.
                UInt16 wError = ObtaNixNative.GetCDRecordFormula(lpvRecord, dwHeaderLen, out sSource);
                ObtaNixException.ThrowExceptionIfError(wError);
                sTexts = new string[] { sSource };
                return;
            }

            if (tag.Type == TypeEnum.FILE)
            {
                UInt16 wError = ObtaNixNative.GetCDRecordString(lpvRecord, dwHeaderLen, dwDataLen, out sSource);
                ObtaNixException.ThrowExceptionIfError(wError);
                // File data keeps its NUL separators as array boundaries: "a.txt\0b.txt" gives two
                // entries, and a trailing NUL adds a final empty string.
                sTexts = sSource.Split('\0');
                return;
            }

            {
                // Fallback for every other type: one string, with NULs turned into line breaks.
                UInt16 wError = ObtaNixNative.GetCDRecordString(lpvRecord, dwHeaderLen, dwDataLen, out sSource);
                ObtaNixException.ThrowExceptionIfError(wError);
                sSource = sSource.Replace("\0", "\r\n");
                sTexts = new string[] { sSource };
            }
        }

        public TypeEnum HotSpotType
        {
            get
            {
                return tag.Type;
            }
        }

        public FlagEnum Flags
        {
            get
            {
                return tag.Flags;
            }
        }

        public string[] Texts
        {
            get
            {
                return sTexts;
            }
        }
    }
}
